/*
 * Checks the form before and during login: grid headers set at start, the texts for login success
 * and failure, logout, and the push connection that replays reports after a new login. These tests
 * build Harness without LoggedIn and call Login themselves.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    public class StartAndLoginTests
    {
        [Fact]
        public void WindowOpensWithHeadersAndKindRefillsFType()
        {
            using (Harness h = new Harness())
            {
                Assert.Equal("訊息", h.Header("Info", 1));
                Assert.Equal("委託型態", h.Header("dgv4010", 0));
                Assert.Equal("在途股數", h.Header("dgv7012", 5));
                Assert.StartsWith("M:", h.Text("cbWsFtype"));
                h.Select("cbWsKind", "4310");
                // Choosing kind 4310 refills cbWsFtype, so its text changes from the M: item to
                // the A: item.
                Assert.StartsWith("A:現股以張數顯示", h.Text("cbWsFtype"));
            }
        }

        [Fact]
        public void LoginShowsAccountsAndServerTimeThenLogoutDisconnects()
        {
            using (Harness h = new Harness())
            {
                h.Login();
                Assert.Contains("9A95-0012345;9A95-0067890", h.WaitInfo("登入成功:"));
                h.WaitInfo("註冊:[");
                // The server time label starts with -- until login sets a time.
                Harness.WaitFor(() => !h.Text("labelServerTime").StartsWith("--"), "server time");
                h.Click("btnLogout");
                h.WaitInfo("取消註冊");
                h.WaitInfo("斷線:");
            }
        }

        [Fact]
        public void WrongPasswordAndUnknownIdFailWithTheirTexts()
        {
            using (Harness h = new Harness())
            {
                h.Login(password: "bad");
                Assert.Contains("密碼錯誤", h.WaitInfo("登入失敗 CODE = 2"));
                // After the failed login, the test waits for the disconnect line before it tries
                // again with an unknown id.
                h.WaitInfo("斷線:");
                h.Login(id: "nobody");
                h.WaitInfo("登入失敗 CODE = 1 查無此使用者");
                Assert.DoesNotContain(h.Info(), l => l.StartsWith("登入成功"));
            }
        }

        [Fact]
        public void PushLoginCarriesReportsAndRecoveryReplaysThem()
        {
            using (Harness h = new Harness())
            {
                h.Ui(() => { h.Get<System.Windows.Forms.CheckBox>("cbConn2Push").Checked = true; h.Get<System.Windows.Forms.CheckBox>("cbRecoverSecu").Checked = true; });
                h.Login();
                h.WaitInfo("AS400 連線成功");
                // With both the push connection and recovery checked, the line that ends recovery
                // names both login accounts.
                Assert.Equal("結束回補 Topic:[證券回報 9A95-0012345;9A95-0067890]", h.WaitInfo("結束回補"));
                h.Buy("2330", "1", "600");
                h.Click("btnLogout");
                h.WaitInfo("AS400 連線斷線");
                h.Login();
                // After logging in again, the replay is expected to report a count of 2 following
                // the one buy.
                h.WaitInfo("筆數:2]");
            }
        }
    }
}
