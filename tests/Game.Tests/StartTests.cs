/*
 * Checks the start-up paths: the login screen and config request, phone logon to the lobby, and a
 * cached guest's automatic sign-in. It also covers lists the server fails to send, screen
 * rotation, and the retry dialog for a failed config reply. Each test builds its own Game, and the
 * constructor arguments choose the server setup and start data.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsTheLoginScreenWithTheBuildAndAsksForTheConfig()
    {
        using (Game game = new Game())
        {
            Assert.StartsWith("Build 1.0.7", game.Text("U_Login/version"));
            Assert.True(game.Wait("entry/norvelinEntry"));
            Assert.Equal(0, AccountManager.getInstance().config.errcode);
        }
    }

    [Fact]
    public void PhoneAccountLogOnLeadsThroughTheLoadingBarToTheLobby()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            // A second lets the login view leave.
            Engine.Run(1f);
            Assert.Null(Player.Find("U_Login"));
            Assert.Equal(10001, AccountManager.getInstance().AccountID);
            // A set, so each machine counts once however many tiles show it; the sorted copy makes
            // the comparison independent of order.
            System.Collections.Generic.HashSet<long> shown = new System.Collections.Generic.HashSet<long>();
            foreach (UIShopItem tile in Player.Find("U_Shop").GetComponentsInChildren<UIShopItem>())
                shown.Add(tile.ID);
            Assert.Equal(new long[] { 1, 2, 3, 4, 5, 6 }, new System.Collections.Generic.SortedSet<long>(shown));
        }
    }
}

public class StartPathTests
{
    [Fact]
    public void ACachedGuestSignsInStraightThroughTheDeviceLogin()
    {
        // The third argument supplies start data; with autoLogin the guest reaches the lobby
        // without the SDK view.
        using (Game game = new Game(null, false, "{\"platform\":1,\"autoLogin\":true}"))
        {
            // On timeout, Player.Show() dumps the scene as the failure message.
            Assert.True(game.Wait("U_Shop", 30f), Player.Show());
            Assert.Null(Player.Find("U_NorvelinSDK"));
            Assert.False(AccountManager.getInstance().isPlatformAccount);
            Assert.True(AccountManager.getInstance().AccountID > 0);
        }
    }

    [Fact]
    public void ListsTheServerFailsToSendStillEndTheLoadingBarAndTheLobbyOpens()
    {
        // Every listed path or number fails on the server; logon must still finish, and the banner
        // list ends up empty.
        string[] failing = { "/cartinfo.php", "/cartinfo2.php", "/listcard.php", "/listusercard.php", "/bannerlist.php", "/queryaddress.php",
            "/listshopitem.php", "/rankconsume.php", "/rankclaw.php", "/rankconsumeweek.php", "/rankclawweek.php", "1022", "1025", "1026", "1036" };
        using (Game game = new Game(server => server.Failing.UnionWith(failing)))
        {
            game.LogOn();
            Assert.Empty(MixDataManager.getInstance().Banners);
        }
    }

    [Fact]
    public void TurningTheScreenAppliesTheOtherOrientationToTheCanvasAndThePrefabs()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            RectTransform list = (RectTransform)Player.Find("U_Shop/List").transform;
            RectTransform root = (RectTransform)UIRoot.Root.transform;
            // Portrait sizes come first; rotating swaps the root to 1920x1080 and gives the list
            // its landscape size.
            Assert.Equal(new Vector2(1000, 1200), list.rect.size);
            Assert.Equal(new Vector2(1080, 1920), root.rect.size);
            Player.Execute("rotate");
            // 0.2 s lets the new layout apply.
            Engine.Run(0.2f);
            Assert.Equal(new Vector2(1200, 800), list.rect.size);
            Assert.Equal(new Vector2(1920, 1080), root.rect.size);
            Player.Execute("rotate");
            Engine.Run(0.2f);
            Assert.Equal(new Vector2(1000, 1200), list.rect.size);
        }
    }

    [Fact]
    public void AConfigReplyWithAnErrorShowsTheRetryDialogWhoseConfirmAsksAgain()
    {
        // Passing true makes the config reply carry an error.
        using (Game game = new Game(null, true))
        {
            Assert.Equal("登录失败，按确定重试。", game.Text("U_MessageDialog/content"));
            Assert.NotNull(Player.Find("U_Login"));
            Assert.Null(Player.Find("U_NorvelinSDK"));
            GameObject dialog = Player.Find("U_MessageDialog");
            game.Click("U_MessageDialog/confirm");
            // Unity compares a destroyed object as equal to null, so this waits for the old dialog
            // to go and for a new one to follow the repeated request.
            Assert.True(Engine.RunUntil(() => dialog == null && Player.Find("U_MessageDialog") != null));
            Assert.Null(Player.Find("U_NorvelinSDK"));
        }
    }
}
