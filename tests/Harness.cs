/*
 * Runs the main form on one shared STA message-loop thread and gives tests blocking access to its
 * private controls. Each Harness starts a gateway server on two fresh loopback ports, creates and
 * shows a Form1 on that thread, and types the ports into the form's port boxes; Dispose closes the
 * form. Every control access is marshalled through Invoke on the static ui control, and results
 * that arrive later are awaited by polling in WaitFor. Tests run one at a time, because the
 * assembly attribute turns off parallel collections and all forms share the one UI thread.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Smart;
using TradeComExample_ZENREREX;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Drives the real Form1 on its own UI thread against the stand-in server, started in-process on free loopback ports.</summary>
    public sealed class Harness : IDisposable
    {
        /// <summary>
        /// Created once per test process; its handle binds every Invoke to the thread that StartUi
        /// starts.
        /// </summary>
        static readonly Control ui = StartUi();
        public readonly Form1 Form;
        public readonly GatewayServer.Server Server;

        static Control StartUi()
        {
            Control c = new Control();
            ManualResetEvent ready = new ManualResetEvent(false);
            // CreateControl must run on the new thread so the handle belongs to it, and the event
            // is set only afterwards, so Invoke can be used as soon as StartUi returns. The thread
            // is a background thread, so its endless message loop does not keep the process alive.
            Thread t = new Thread(() => { c.CreateControl(); ready.Set(); Application.Run(); }) { IsBackground = true };
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            ready.WaitOne();
            return c;
        }

        public Harness()
        {
            // Each port comes from a listener bound to port 0, which reads the port the system
            // assigned and then stops.
            int port = FreePort(), pushPort = FreePort();
            Server = new GatewayServer.Server(AppDomain.CurrentDomain.BaseDirectory);
            Server.Start(port, pushPort);
            Form = Ui(() => { Form1 f = new Form1(); f.Show(); return f; });
            Set("cbPort", port.ToString());
            Set("cbPort2", pushPort.ToString());
        }

        static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose() { Ui(() => Form.Close()); }

        public T Ui<T>(Func<T> f) { return (T)ui.Invoke(f); }
        public void Ui(Action a) { ui.Invoke(a); }
        /// <summary>
        /// Reads a private instance field of Form1 by reflection, so names must be the form's field
        /// names; for an unknown name GetField returns null and the GetValue call throws.
        /// </summary>
        public T Get<T>(string name) { return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form); }
        public void Set(string name, string text) { Ui(() => Get<Control>(name).Text = text); }

        public void Select(string combo, string code)
        {
            // Selects the first item whose text starts with the code; if no item matches,
            // FindIndex gives -1, which clears the selection.
            Ui(() => { ComboBox c = Get<ComboBox>(combo); c.SelectedIndex = c.Items.Cast<object>().ToList().FindIndex(i => i.ToString().StartsWith(code)); });
        }

        /// <summary>Shows the button's tab page, as a user would, and clicks it.</summary>
        public void Click(string button)
        {
            Ui(() =>
            {
                Button b = Get<Button>(button);
                // Walks up from the button and selects every enclosing tab page in its parent tab
                // control, so that nested tabs all show the button before it is clicked.
                for (Control c = b; c.Parent != null; c = c.Parent)
                    if (c is TabPage) ((TabControl)c.Parent).SelectedTab = (TabPage)c;
                b.PerformClick();
            });
        }

        public static void WaitFor(Func<bool> done, string what)
        {
            // Polls every 50 ms for up to 10 seconds, and the assert fails the test with the
            // description once the deadline passes while done is still false.
            for (DateTime end = DateTime.Now.AddSeconds(10); !done(); Thread.Sleep(50))
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
        }

        /// <summary>
        /// Column 1 of the Info grid holds the message text, and the cast expects each value to be
        /// a string or null.
        /// </summary>
        public string[] Info() { return Ui(() => Get<DataGridView>("Info").Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[1].Value).ToArray()); }

        public string WaitInfo(string part)
        {
            WaitFor(() => Info().Any(l => l.Contains(part)), part);
            // Returns the earliest matching line, which can be older than the line that ended the
            // wait.
            return Info().First(l => l.Contains(part));
        }

        public int Rows(string grid) { return Ui(() => Get<DataGridView>(grid).Rows.Count); }
        public string Cell(string grid, int row, int col) { return Ui(() => Convert.ToString(Get<DataGridView>(grid).Rows[row].Cells[col].Value)); }
        public string Header(string grid, int col) { return Ui(() => Get<DataGridView>(grid).Columns[col].HeaderText); }
        public string Text(string name) { return Ui(() => Get<Control>(name).Text); }

        /// <summary>Clicks 登入 and answers the component's login dialog.</summary>
        public void Login(string id = "A123456789", string password = "1234")
        {
            // BeginInvoke queues the click without waiting, so this thread can still find and fill
            // the dialog even if the click handler does not return while the dialog is open.
            ui.BeginInvoke((Action)(() => Get<Button>("btnLogin").PerformClick()));
            LoginForm dialog = null;
            WaitFor(() => (dialog = Ui(() => Application.OpenForms.OfType<LoginForm>().FirstOrDefault())) != null, "login dialog");
            Ui(() => { dialog.tbID.Text = id; dialog.tbPassword.Text = password; dialog.btnOK.PerformClick(); });
        }

        /// <summary>Logs in and waits for the subscription, so that reports reach the form.</summary>
        public Harness LoggedIn()
        {
            Login();
            WaitInfo("註冊");
            return this;
        }

        public void Order(string stock, char side, string qty, string price, string modType = "O", string ordNo = "", string tif = "ROD")
        {
            // Broker and account are the first pair returned at login; an empty ordNo is written
            // for new orders.
            Set("tbSBroke", "9A95"); Set("tbSAcct", "0012345"); Set("tbStockID", stock); Set("tbSBS", side.ToString());
            Set("tbSQty", qty); Set("tbSPrice", price); Set("tbSOrdNo", ordNo);
            Select("cbSModType", modType); Select("cbROD", tif);
            Click("btnSecOrd");
        }

        /// <summary>A limit buy at the reference price, which fills at once; waits for its deal report.</summary>
        public void Buy(string stock, string lots, string price)
        {
            // Counts the deal rows before ordering, so that only a new deal ends the wait and a
            // deal from an earlier order does not.
            int deals = Rows("dgv4011");
            Order(stock, 'B', lots, price);
            WaitFor(() => Rows("dgv4011") > deals, "deal of " + stock);
        }
    }
}
