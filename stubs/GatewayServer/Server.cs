// Stand-in for the broker's trading server: a console program on 127.0.0.1 that the stand-in
// gateway (stubs/Gateway) talks to, one BinaryFormatter object per message each way. It reads
// users.txt and stocks.txt beside it and keeps orders, deals, positions and applications in memory
// from its start. Lines typed on its console push the server notices.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using Intelligence;
using Package;
using Smart;

namespace GatewayServer
{
    public partial class Server
    {
        class User { public string Id, Password; public string[] Accounts; }
        class Session { public TcpClient Client; public User User; public bool Subscribed; public Session Push; }
        class Stock { public string No, Name, Market, Category, MarginRate, ShortRate; public decimal RefPrice; }

        const string Usage = "usage: 5002 text | 5003 text | 6002 code | 7014 code | 7015 code | 7016 code | 7018 text";
        readonly Dictionary<string, User> users = new Dictionary<string, User>();
        readonly Dictionary<string, Stock> stocks = new Dictionary<string, Stock>();
        readonly List<Session> sessions = new List<Session>();

        static void Main(string[] args)
        {
            Server server = new Server(AppDomain.CurrentDomain.BaseDirectory);
            int port = args.Length > 0 ? int.Parse(args[0]) : 8000, pushPort = args.Length > 1 ? int.Parse(args[1]) : 8001;
            server.Start(port, pushPort);
            Console.WriteLine("127.0.0.1:{0} push {1}; {2}", port, pushPort, Usage);
            string line;
            while ((line = Console.ReadLine()) != null)
                if (!server.Notice(line)) Console.WriteLine(Usage);
            Thread.Sleep(Timeout.Infinite);
        }

        public Server(string dir)
        {
            foreach (string[] f in Lines(dir, "users.txt"))
                users[f[0]] = new User { Id = f[0], Password = f[1], Accounts = f[2].Split(';') };
            foreach (string[] f in Lines(dir, "stocks.txt"))
                stocks[f[0]] = new Stock { No = f[0], Name = f[1], Market = f[2], Category = f[3], RefPrice = decimal.Parse(f[4]),
                    MarginRate = f[5], ShortRate = f[6] };
        }

        static IEnumerable<string[]> Lines(string dir, string name)
        {
            return File.ReadAllLines(Path.Combine(dir, name), Encoding.UTF8).Where(l => l.Trim() != "").Select(l => l.Trim().Split(','));
        }

        public void Start(int port, int pushPort)
        {
            foreach (int p in new[] { port, pushPort })
            {
                TcpListener listener = new TcpListener(IPAddress.Loopback, p);
                listener.Start();
                Run(() => { while (true) Accept(listener.AcceptTcpClient()); });
            }
            Run(() =>
            {
                for (; ; Thread.Sleep(1000))
                    lock (this) foreach (Session s in sessions.Where(s => s.User != null).ToList()) Send(s, DateTime.Now);
            });
        }

        static void Run(ThreadStart body) { new Thread(body) { IsBackground = true }.Start(); }

        void Accept(TcpClient client)
        {
            Session s = new Session { Client = client };
            Send(s, "交易伺服器(模擬) 歡迎");
            Run(() =>
            {
                BinaryFormatter formatter = new BinaryFormatter();
                try { while (true) Handle(s, (object[])formatter.Deserialize(client.GetStream())); }
                catch (Exception) { }
                Drop(s);
            });
        }

        void Send(Session s, object o)
        {
            try { lock (s) new BinaryFormatter().Serialize(s.Client.GetStream(), o); }
            catch (Exception) { }
        }

        void Status(Session s, COM_STATUS status, string text) { Send(s, new object[] { status, Encoding.UTF8.GetBytes(text) }); }

        void Drop(Session s)
        {
            lock (this) { sessions.Remove(s); sessions.ForEach(m => { if (m.Push == s) m.Push = null; }); }
            s.Client.Close();
        }

        void Handle(Session s, object[] a)
        {
            lock (this)
            {
                string name = (string)a[0];
                if (name == "Login" || name == "LoginPush") Login(s, name == "LoginPush", (string)a[1], (string)a[2]);
                else if (s.User == null) return;
                else if (name == "Logout") Drop(s);
                else if (name == "Subscribe") { s.Subscribed = true; Status(s, COM_STATUS.Register_Success, Topic(s.User)); }
                else if (name == "Recover") Recover(s);
                else
                    try { Trade(s, a); }
                    catch (Exception ex) { Console.WriteLine("{0}: {1}", name, ex.Message); }
            }
        }

        static string Topic(User u) { return "證券回報 " + string.Join(";", u.Accounts); }

        void Login(Session s, bool toPush, string id, string password)
        {
            User u;
            int code = (int)(!users.TryGetValue(id, out u) ? STMessageCode.IdNotFound
                : u.Password != password ? STMessageCode.PasswordError : STMessageCode.Success);
            Session m = sessions.LastOrDefault(x => x.User == u && x.Push == null);
            if (toPush && code == 0 && m != null)
            {
                m.Push = s;
                Status(s, COM_STATUS.Login_Conn2Push_Success, "推播伺服器 " + id);
            }
            else if (toPush) { Status(s, COM_STATUS.Login_Conn2Push_Fail, TaiFexCom.MessageOf(code)); s.Client.Close(); }
            else
            {
                Send(s, new P001503 { Code = code });
                if (code != 0) { Status(s, COM_STATUS.Login_Fail, TaiFexCom.MessageOf(code)); s.Client.Close(); return; }
                s.User = u;
                sessions.Add(s);
                Status(s, COM_STATUS.Login_Success, string.Join(";", u.Accounts));
            }
        }

        void Recover(Session s)
        {
            List<PackageBase> kept = reports.Where(r => s.User.Accounts.Contains(r.Key)).Select(r => r.Value).ToList();
            Send(s, new object[] { RECOVER_STATUS.Start, 0u, Topic(s.User) });
            kept.ForEach(p => Send(s, p));
            Send(s, new object[] { RECOVER_STATUS.End, (uint)kept.Count, Topic(s.User) });
        }

        /// <summary>Pushes one console line's notice to every logged-in connection; false when the line cannot be read.</summary>
        public bool Notice(string line)
        {
            string[] w = line.Trim().Split(new[] { ' ' }, 2);
            int code = 0;
            bool isCode = w.Length == 2 && int.TryParse(w[1], out code);
            PackageBase p = null;
            if (w.Length == 2)
                switch (w[0])
                {
                    case "5002": p = new PT05002 { Text = w[1] }; break;
                    case "5003": p = new PT05003 { Text = w[1] }; break;
                    case "7018": p = new P007018 { Info = w[1] }; break;
                    case "6002": if (isCode) p = new PT06002 { ErrorCode = code }; break;
                    case "7014": if (isCode) p = new P007014 { Code = code }; break;
                    case "7015": if (isCode) p = new P007015 { Code = code }; break;
                    case "7016": if (isCode) p = new P007016 { Code = code }; break;
                }
            if (p == null) return false;
            lock (this) sessions.ForEach(s => Send(s, p));
            return true;
        }
    }
}
