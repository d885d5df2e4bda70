/*
 * Drives account flows end to end through the game's UI. Panels are clicked and typed into by
 * path, simulated time moves through Engine.Run and RunUntil, and each outcome is checked on
 * AccountManager and on the account records game.Server holds. Each test builds its own Game in a
 * using block. Some build two in turn, and the second reads what the first left in a shared folder
 * or starts from a cached login JSON given as the third constructor argument. Server answers are
 * set before acting, through the first-argument callback or fields such as LoginResult and
 * RefuseTcp.
 */
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>Jobs 3-8: phone account upkeep, chat-app sign-in, bind, session guard, rename and log out, version gate.</summary>
public class AccountJobTests
{
    /// <summary>
    /// A cached login with platform 1 and autoLogin set. Given as the third Game argument, it makes
    /// the game sign in by itself at start, and the tests using it get guest behaviour such as the
    /// refused rename.
    /// </summary>
    const string Guest = "{\"platform\":1,\"autoLogin\":true}";

    /// <summary>The seeded phone account's log on, without waiting for the lobby.</summary>
    static void LogOnAs(Game game, string passwd)
    {
        // Leaves the entry screen for the login panel, where the next three steps type and click;
        // nothing here waits, so callers assert the outcome themselves.
        game.Click("entry/norvelinEntry");
        game.Type("login/mobilePhone", "13800000000");
        game.Type("login/passwd", passwd);
        game.Click("login/logon");
    }

    static void OpenRegist(Game game)
    {
        // A signed-in guest reaches the register panel the same way once game.InfoMenu("login")
        // has brought the entry screen back, and FillRegist expects to start on that panel.
        game.Click("entry/norvelinEntry");
        game.Click("login/toRegist");
    }

    /// <summary>Fills the register panel for a phone the server stand-in does not know yet.</summary>
    static void FillRegist(Game game, string phone)
    {
        game.Type("regist/mobilePhone", phone);
        game.Click("regist/verification");
        // Waiting for the board lets the code request finish before the server's LastVerifyCode is
        // read below.
        Assert.True(game.Wait("errBoard/errMsg"));
        game.Type("regist/code", game.Server.LastVerifyCode);
        game.Type("regist/passwd", "abc123");
    }

    [Fact]
    public void RegisterWithAVerificationCodeSignsANewPhoneAccountIn()
    {
        using (Game game = new Game())
        {
            OpenRegist(game);
            FillRegist(game, "13900000001");
            Assert.Equal("电话已呼出，会告知验证码，请注意接听", game.Text("errBoard/errMsg"));
            game.Click("regist/verification");
            // A second request straight away gets the too-frequent message; RunUntil is needed
            // because the new text only arrives as simulated time passes.
            Assert.True(Engine.RunUntil(() => game.Text("errBoard/errMsg") == "请求验证码太频繁，请稍后再试"));
            // Without the agreement ticked the register button does nothing.
            Player.Toggle("regist/agree");
            game.Click("regist/regist");
            // Two simulated seconds with no lobby show that the unticked click signed nothing in.
            Assert.False(game.Wait("U_Shop", 2f));
            // Toggling again restores the tick, so the agreement starts ticked; the bind test
            // below relies on that and clicks register directly.
            Player.Toggle("regist/agree");
            game.Click("regist/regist");
            Assert.True(game.Wait("U_Shop", 30f), Player.Show());
            Assert.True(AccountManager.getInstance().isPlatformAccount);
            Assert.Equal("13900000001", game.Server.GetAccount(AccountManager.getInstance().AccountID).phone);
        }
    }

    [Fact]
    public void AWrongPasswordShowsItsErrorAfterTheSwitchAccountStripWhichCanStopALogOn()
    {
        using (Game game = new Game())
        {
            LogOnAs(game, "654321");
            // The switch-account strip with the cached user name comes up before the password is
            // rejected; by the next asserts it is gone and the login panel is back.
            Assert.Equal("用户名：13800000000", game.Text("changeAccount/account"));
            Assert.Equal("用户名或密码不正确", game.Text("errBoard/errMsg"));
            Assert.NotNull(Player.Find("login/logon"));
            Assert.Null(Player.Find("changeAccount"));
            game.Type("login/mobilePhone", "13800000000");
            game.Type("login/passwd", "123456");
            game.Click("login/logon");
            // One real second, then a single 0.05 s engine step, so this second attempt's
            // switch-account strip is up for the click; the asserts after it show that the click
            // cancels the log on.
            Thread.Sleep(1000);
            Engine.Step(0.05f);
            game.Click("changeAccount/changeAccount");
            Assert.NotNull(Player.Find("login/logon"));
            Assert.False(game.Wait("U_Shop", 3f));
        }
    }

    [Fact]
    public void ChangingThePasswordLogsOnWithTheNewOne()
    {
        using (Game game = new Game())
        {
            game.Click("entry/norvelinEntry");
            game.Click("login/toChangePwd");
            game.Type("changePwd/mobilePhone", "13800000000");
            game.Click("changePwd/verification");
            Assert.True(game.Wait("errBoard/errMsg"));
            // A wrong code first: the board, hidden again after its 30 s, shows the new error.
            Engine.Run(31f);
            Assert.Null(Player.Find("errBoard"));
            // A code other than the issued one fails, and the new password typed here stays in its
            // field for the retry below.
            game.Type("changePwd/code", "000000");
            game.Type("changePwd/passwd", "new-pass");
            game.Click("changePwd/changePwd");
            // RunUntil rather than game.Wait, because the board was closed by the 31 s run and
            // must reappear with the server's answer.
            Assert.True(Engine.RunUntil(() => Player.Find("errBoard/errMsg") != null), Player.Show());
            Assert.Equal("手机验证码错误", game.Text("errBoard/errMsg"));
            game.Click("changePwd/verification");
            Assert.True(game.Wait("errBoard/errMsg"));
            // Only the code field is retyped with the freshly issued code; the phone and the new
            // password are kept.
            game.Type("changePwd/code", game.Server.LastVerifyCode);
            game.Click("changePwd/changePwd");
            Assert.True(game.Wait("U_Shop", 30f), Player.Show());
            Assert.Equal(10001, AccountManager.getInstance().AccountID);
            Assert.Equal("new-pass", NorvelinAccount.data.passwd);
        }
    }

    [Fact]
    public void ThePhoneAccountCachedByALogOnSignsInByItselfAtTheNextStart()
    {
        // Both Game instances get the same folder as the fourth argument, so the second starts
        // with whatever the first stored there.
        string folder = Stage.Folder();
        using (Game game = new Game(null, false, null, folder))
        {
            game.LogOn();
        }
        using (Game game = new Game(null, false, null, folder))
        {
            Assert.Equal("用户名：13800000000", game.Text("changeAccount/account"));
            Assert.True(game.Wait("U_Shop", 30f), Player.Show());
            Assert.Equal(10001, AccountManager.getInstance().AccountID);
        }
    }

    [Fact]
    public void TheChatAppSignsInThroughThePlugInAndBindsAGuest()
    {
        using (Game game = new Game())
        {
            game.Click("entry/wechatEntry");
            Assert.True(game.Wait("U_Shop", 30f), Player.Show());
            Assert.True(AccountManager.getInstance().isPlatform(3));
        }
        using (Game game = new Game(null, false, Guest))
        {
            Assert.True(game.Wait("U_Shop", 30f), Player.Show());
            long guest = AccountManager.getInstance().AccountID;
            // From the guest's lobby, the info menu's login entry brings back the entry screen, so
            // the same button binds instead of signing in.
            game.InfoMenu("login");
            game.Click("entry/wechatEntry");
            Assert.True(Engine.RunUntil(() => AccountManager.getInstance().isPlatformAccount), Player.Show());
            // Binding keeps the guest's ID, and the server stores an id with the chat-app prefix
            // on that account.
            Assert.Equal(guest, AccountManager.getInstance().AccountID);
            Assert.StartsWith("wx-", game.Server.GetAccount(guest).wxid);
        }
    }

    [Theory]
    [InlineData(4)]
    [InlineData(5)]
    [InlineData(6)]
    public void ACachedPlatformFourToSixFailsToSignInWithTheRetryDialog(int platform)
    {
        // The cached login JSON is built from each platform value; each shows the retry dialog,
        // with no U_NorvelinSDK panel open.
        using (Game game = new Game(null, false, "{\"platform\":" + platform + ",\"autoLogin\":true}"))
        {
            Assert.Equal("登录失败，按确定重试。", game.Text("U_MessageDialog/content"));
            Assert.Null(Player.Find("U_NorvelinSDK"));
        }
    }

    [Fact]
    public void TheInfoMenuLoginBindsTheGuestToANewPhoneAccount()
    {
        using (Game game = new Game(null, false, Guest))
        {
            Assert.True(game.Wait("U_Shop", 30f), Player.Show());
            long guest = AccountManager.getInstance().AccountID;
            // ID and nickname are kept to show that the bind changes neither.
            string name = AccountManager.getInstance().NickName;
            game.InfoMenu("login");
            OpenRegist(game);
            FillRegist(game, "13900000002");
            // No agree toggle is needed here, since the agreement starts ticked.
            game.Click("regist/regist");
            Assert.True(Engine.RunUntil(() => AccountManager.getInstance().isPlatformAccount), Player.Show());
            Assert.True(AccountManager.getInstance().isPlatform(2));
            Assert.Equal(guest, AccountManager.getInstance().AccountID);
            Assert.Equal(name, AccountManager.getInstance().NickName);
            Assert.Equal("13900000002", game.Server.GetAccount(guest).phone);
            Assert.NotNull(Player.Find("U_Shop/Info/logout"));
            Assert.Null(Player.Find("U_Shop/Info/login"));
        }
    }

    [Fact]
    public void AnotherDeviceLoggingInShowsTheKickOffDialogThatQuits()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            game.Server.KickOff(10001);
            Assert.Equal("账户在其他设备登录。", game.Text("U_MessageDialog/content"));
            game.Click("U_MessageDialog/confirm");
            Assert.True(Engine.Quit);
        }
    }

    [Fact]
    public void ADroppedSocketShowsTheNetworkDialogWhoseRetrySignsInAgain()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            // All sockets are dropped; the retry dialog's confirm goes through U_Login and back to
            // the lobby as the same account.
            game.Server.DropAll();
            Assert.Equal("网络连接异常。", game.Text("U_MessageDialog/content"));
            Assert.Equal("重试", game.Text("U_MessageDialog/confirm/label"));
            game.Click("U_MessageDialog/confirm");
            Assert.True(game.Wait("U_Login"));
            Assert.True(game.Wait("U_Shop", 30f), Player.Show());
            Assert.Equal(10001, AccountManager.getInstance().AccountID);
        }
    }

    [Fact]
    public void ARefusedConnectShowsTheRedirectText()
    {
        using (Game game = new Game())
        {
            // The TCP connect made by the log on is refused, which gives the connection-failed
            // dialog instead of the lobby.
            game.Server.RefuseTcp = true;
            LogOnAs(game, "123456");
            Assert.Equal("网络连接失败，请检查网络后重试。", game.Text("U_MessageDialog/content"));
        }
    }

    [Fact]
    public void ARenameGoesThroughTheEditDialogAndAGuestIsRefused()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            game.InfoMenu("editBtn");
            game.Type("U_EditDialog/edit", "阿明");
            game.Click("U_EditDialog/confirm");
            Assert.True(Engine.RunUntil(() => AccountManager.getInstance().NickName == "阿明"));
            Assert.Equal("阿明", game.Server.GetAccount(10001).nickname);
        }
        using (Game game = new Game(null, false, Guest))
        {
            Assert.True(game.Wait("U_Shop", 30f), Player.Show());
            game.InfoMenu("editBtn");
            Assert.Equal("当前为游客账号，无法修改昵称，请前往绑定帐号。", game.Text("U_MessageDialog/content"));
            Assert.Null(Player.Find("U_EditDialog"));
        }
    }

    [Fact]
    public void LoggingOutLeadsBackToTheLoginScreen()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            game.Click("U_Shop/Buttons/cart");
            Assert.True(Engine.RunUntil(() => UIRoot.Root.GetComponentsInChildren<UICartItem>().Length == 2));
            // Ticks one cart row found by its item text; the missing badge after the second
            // sign-in shows this tick was not kept.
            Player.Click(PrizeJobTests.Row<UICartItem>("小熊玩偶").transform.Find("check").gameObject);
            game.Click("U_Cart/close");
            game.InfoMenu("logout");
            Assert.True(game.Wait("entry/norvelinEntry"), Player.Show());
            Assert.Null(Player.Find("U_Shop"));
            Assert.Equal(0, AccountManager.getInstance().AccountID);

            // Signing in again starts the cart's selection and the banners afresh.
            game.LogOn();
            Assert.Equal(6, MixDataManager.getInstance().Banners.Count);
            game.Click("U_Shop/Buttons/cart");
            Assert.True(Engine.RunUntil(() => UIRoot.Root.GetComponentsInChildren<UICartItem>().Length == 2));
            Assert.Null(Player.Find("U_Cart/bottomBar/badge"));
        }
    }

    [Fact]
    public void ATcpLoginAnsweredMinusSixteenShowsTheMaintenanceDialogThatQuits()
    {
        // The callback makes the server answer the TCP login with -16; confirming the resulting
        // dialog sets Engine.Quit.
        using (Game game = new Game(server => server.LoginResult = -16))
        {
            LogOnAs(game, "123456");
            Assert.Equal("系统维护中。。。", game.Text("U_MessageDialog/content"));
            game.Click("U_MessageDialog/confirm");
            Assert.True(Engine.Quit);
        }
    }

    [Fact]
    public void ATcpLoginAnsweredWithAnotherErrorOffersTheRetryDialogThatSignsInAgain()
    {
        using (Game game = new Game(server => server.LoginResult = -1))
        {
            LogOnAs(game, "123456");
            Assert.Equal("登录失败，按确定重试。", game.Text("U_MessageDialog/content"));
            // Resetting LoginResult to 0 before confirming lets the retried login reach the lobby.
            game.Server.LoginResult = 0;
            game.Click("U_MessageDialog/confirm");
            Assert.True(game.Wait("U_Shop", 30f), Player.Show());
        }
    }

    [Fact]
    public void ATcpLoginAnsweredMinusSeventeenOffersTheDownloadPanelThatFetchesTheApk()
    {
        using (Game game = new Game(server => server.LoginResult = -17))
        {
            LogOnAs(game, "123456");
            // With -17 the update action sits on the cancel button, so cancel, not confirm, starts
            // the download.
            Assert.Equal("APP版本过低", game.Text("U_MessageDialog/title"));
            Assert.Equal("立即更新", game.Text("U_MessageDialog/cancel/label"));
            game.Click("U_MessageDialog/cancel");
            Assert.True(Engine.RunUntil(() => Player.Find("upgrade/percent") != null && game.Text("upgrade/percent") == "100%"), Player.Show());
            Assert.Contains("progress [slider 100]", Player.Show());
            string apk = Path.Combine(Application.persistentDataPath, "files", "clawgame.apk");
            // The downloaded file lands under persistentDataPath/files, is recorded in
            // UniAndroidPermission.Installed, and holds the 64 bytes served.
            Assert.Contains(apk, UniAndroidPermission.Installed);
            Assert.Equal(64, new FileInfo(apk).Length);
            game.Click("upgrade/close");
            Assert.True(Engine.RunUntil(() => Player.Find("U_NorvelinSDK") == null));
        }
    }
}
