using System.Collections.Generic;
using System.IO;
using ServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LobbyJobTests
{
    /// <summary>
    /// Gathers the machine id of every tile in hierarchy order, keeping only the first occurrence
    /// of each id. The result is the list of distinct machines shown, and its Count is a machine
    /// count, not a tile count.
    /// </summary>
    static List<long> Shown()
    {
        List<long> ids = new List<long>();
        foreach (UIShopItem tile in Player.Find("List/Content").GetComponentsInChildren<UIShopItem>())
            if (!ids.Contains(tile.ID)) ids.Add(tile.ID);
        return ids;
    }

    /// <summary>
    /// Returns whether the named child of the first tile for that machine is active. If no tile
    /// shows the machine, it returns false, so a machine that a filter hides reads as having no
    /// badge.
    /// </summary>
    static bool Badge(long machine, string badge)
    {
        foreach (UIShopItem tile in Player.Find("List/Content").GetComponentsInChildren<UIShopItem>())
            if (tile.ID == machine) return tile.transform.Find(badge).gameObject.activeSelf;
        return false;
    }

    [Fact]
    public void TilesShowNamePriceAndBadgesAndFiltersAndSortChangeTheList()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            Engine.Run(0.5f);
            // tile1 is the first tile in the list. Its name text comes from the item model that
            // ShopManager records for that machine's modelid.
            UIShopItem first = Player.Find("List/Content/tile1").GetComponent<UIShopItem>();
            string name = first.transform.Find("itemName").GetComponent<Text>().text;
            Assert.Equal(ItemManager.getInstance()[ShopManager.getInstance()[first.ID].modelid].name, name);
            // The price text is the machine's cost followed by the fixed per-play suffix, e.g. a
            // cost of 10 shows as "10／次".
            Assert.Equal(ShopManager.getInstance()[first.ID].cost + "／次", first.transform.Find("cost").GetComponent<Text>().text);
            // These badge states come from the seed data loaded at startup. Each check pairs a
            // badge that must be on with one that must be off, so a tile showing every badge
            // fails.
            Assert.True(Badge(5, "repair") && !Badge(5, "busy"));
            Assert.True(Badge(6, "soldout") && !Badge(6, "repair"));
            Assert.True(Badge(2, "newItem") && Badge(4, "creative") && !Badge(4, "newItem") && !Badge(1, "newItem"));

            game.Click("Filters/doll");
            Engine.Run(0.5f);
            // The ids are compared as a sorted set, so these checks test which machines each
            // filter keeps, not their order.
            Assert.Equal(new long[] { 1, 2, 5 }, new SortedSet<long>(Shown()));
            game.Click("Filters/others");
            Engine.Run(0.5f);
            Assert.Equal(new long[] { 3, 4, 6 }, new SortedSet<long>(Shown()));
            game.Click("Filters/hot");
            Engine.Run(0.5f);
            Assert.Equal(new long[] { 2, 6 }, new SortedSet<long>(Shown()));

            // The sort must keep all six machines. It only has to produce a different order within
            // five more clicks, so the test accepts any order change rather than one fixed order.
            game.Click("Filters/sort");
            Engine.Run(0.5f);
            List<long> before = Shown();
            Assert.Equal(6, before.Count);
            bool changed = false;
            for (int i = 0; i < 5 && !changed; i++)
            {
                Engine.Run(0.01f);
                game.Click("Filters/sort");
                Engine.Run(0.5f);
                changed = !string.Join(",", before).Equals(string.Join(",", Shown()));
            }
            Assert.True(changed);
        }
    }

    [Fact]
    public void StatusPushesChangeTheTilesAndRefreshAsksForTheListAgain()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            Engine.Run(0.5f);
            // Marks machine 1 for maintenance on the server side before the pushes. Machine 1's
            // repair badge is awaited together with the pushed changes.
            game.Server.SetMaintain(1, true);
            game.Server.Broadcast(1035, "{\"no\": 2, \"is_play\": 1}");
            game.Server.Broadcast(1018, "{\"model\": 103, \"no\": 3, \"nickname\": \"幸运星\"}");
            game.Server.Broadcast(1031, "{\"no\": 4, \"monitor_num\": 7, \"wait_num\": 2}");
            // All pushed changes are awaited in one condition because the pushes may be handled in
            // any order across engine steps.
            Assert.True(Engine.RunUntil(() => Badge(1, "repair") && Badge(2, "busy") && Badge(3, "repair") && ShopManager.getInstance()[4].watch == 7));
            Assert.Equal(2, ShopManager.getInstance()[4].wait);

            // Clearing the local maintain flag on machine 5 and the hot list means only a fresh
            // list from the server can restore them. That is how the test proves refresh really
            // asks again.
            ShopManager.getInstance()[5].maintain = 0;
            ShopManager.getInstance().HotItems.Clear();
            game.Click("Buttons/refresh");
            Assert.True(Engine.RunUntil(() => Badge(5, "repair") && ShopManager.getInstance().HotItems.Count == 2));
            // Player.Show dumps the UI as text; the part after "refresh " up to the line end is
            // that button's state. The button is off right after a refresh and interactable again
            // after 10 s, so its cooldown is at most ten seconds.
            Assert.Equal("[button off]", Player.Show().Split("refresh ")[1].Split('\n')[0]);
            Engine.Run(10f);
            Assert.True(Player.Find("Buttons/refresh").GetComponent<Button>().interactable);
        }
    }

    [Fact]
    public void AWonMachineIsUnderRepairInTheLobbyUntilTheServerRestocksIt()
    {
        // restockSeconds is set in the setup callback, which runs before Server.Start, so the 3 s
        // restock applies from the start.
        using (Game game = new Game(server => server.Settings.restockSeconds = 3))
        {
            game.LogOn();
            WatchPlayJobTests.Enter(game, 1);
            WatchPlayJobTests.StartPlaying(game);
            game.Server.NextCatch = GameServer.Catch.Win;
            game.Click("controlPanel/catch");
            game.Click("win/again");
            // After a win, asking to play again is refused with the message for code -13.
            // Confirming the dialog returns to the lobby.
            Assert.Equal(ErrorMessage.GetContext(-13), game.Text("U_MessageDialog/content"));
            game.Click("U_MessageDialog/confirm");
            Assert.True(game.Wait("U_Shop") && Engine.RunUntil(() => Badge(1, "repair")));
            WatchPlayJobTests.Tap(1);
            // Tapping a machine that is under repair opens no loading dialog, meaning no entry was
            // attempted.
            Assert.Null(Player.Find("U_LoadingDialog"));

            // Once the server restocks (3 s here), the repair badge clears and the machine can be
            // entered again.
            Assert.True(Engine.RunUntil(() => !Badge(1, "repair")));
            WatchPlayJobTests.Enter(game, 1);
        }
    }

    [Fact]
    public void ASwipeOnTheListScrollsItAndItsTopRowMovesToTheEnd()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            Engine.Run(0.5f);
            Transform content = Player.Find("List/Content").transform;
            Assert.Equal("tile1", content.GetChild(0).name);
            // An empty reply from Player.Execute means the swipe command was accepted.
            Assert.Equal(string.Empty, Player.Execute("swipe 540 400 540 1000"));
            Engine.Run(0.1f);
            // After the swipe, tile3 leads and tile1 is second to last. The top row, tile1 and the
            // tile after it, was recycled to the end rather than scrolled out.
            Assert.Equal("tile3", content.GetChild(0).name);
            Assert.Equal("tile1", content.GetChild(content.childCount - 2).name);
            Assert.Equal(20f, ((RectTransform)content).anchoredPosition.y);
        }
    }

    [Fact]
    public void BackFromAMachineTheListOpensAtItPastAMachineWithNoKnownPrize()
    {
        // Adds a seventh machine whose modelid matches no item, so the list must cope with a
        // machine that has no known prize.
        string seed = Stage.Seed(s => s["machines"].AsArray().Add(new System.Text.Json.Nodes.JsonObject { ["index"] = 7, ["modelid"] = 999, ["fee"] = 20, ["flag"] = 0 }));
        using (Game game = new Game(s => s.Settings.seed = seed))
        {
            game.LogOn();
            // Setting sortid to 0 places machine 7 ahead of 1..6, which each get their own number.
            // The list must then skip past it when reopening at machine 4.
            ShopManager.getInstance()[7].sortid = 0;
            for (long no = 1; no <= 6; no++)
                ShopManager.getInstance()[no].sortid = no;
            WatchPlayJobTests.Enter(game, 4);
            Engine.Run(1f);
            game.Click("U_Watching/back");
            Assert.True(game.Wait("U_Shop"));
            Engine.Run(0.5f);
            // On returning from machine 4, the list opens with that machine as its first tile.
            Assert.Equal(4, Player.Find("List/Content/tile1").GetComponent<UIShopItem>().ID);
        }
    }

    /// <summary>The strip slides every 5 s and a tap during a slide opens nothing: this waits until
    /// a slide has just ended (next is shown only while one runs), so the next 5 s are calm.</summary>
    static void BetweenSlides()
    {
        // 7 s covers one full 5 s period plus margin, so a slide is bound to start. The 2 s wait
        // then bounds how long a slide may run.
        Assert.True(Engine.RunUntil(() => Player.Find("Banner/strip/next") != null, 7f));
        Assert.True(Engine.RunUntil(() => Player.Find("Banner/strip/next") == null, 2f));
    }

    [Fact]
    public void ABannerOpensWhatItsStatusSays()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            BannerItem banner = Player.Find("Banner/strip/current").GetComponent<BannerItem>();
            // Waits until the banner's image has loaded before the test starts tapping it.
            Assert.True(Engine.RunUntil(() => banner.GetComponent<Image>().sprite != null, 3f));
            BetweenSlides();
            // The first argument sets the banner's status, which decides what a tap opens: 0 opens
            // help without the invite button, 3 opens it with the button.
            banner.SetImage(0, null);
            game.Click("Banner/strip/current");
            Assert.True(game.Wait("U_Help"));
            Assert.Null(Player.Find("U_Help/invite"));
            game.Click("U_Help/close");
            BetweenSlides();
            banner.SetImage(3, null);
            game.Click("Banner/strip/current");
            Assert.NotNull(Player.Find("U_Help/invite"));
            game.Click("U_Help/close");
            // Opening the lottery twice and coming back must not add a second lobby; the
            // single-Shop assertion after the loop checks this.
            for (int visit = 0; visit < 2; visit++)
            {
                // The current banner is looked up again on each pass because the lobby was left
                // and re-entered.
                banner = Player.Find("Banner/strip/current").GetComponent<BannerItem>();
                BetweenSlides();
                banner.SetImage(2, null);
                game.Click("Banner/strip/current");
                game.Click("U_Lottery/close");
                Assert.True(game.Wait("U_Shop"));
                Engine.Run(1f);
            }
            Assert.Single(UIRoot.Root.GetComponentsInChildren<Shop>());
            banner = Player.Find("Banner/strip/current").GetComponent<BannerItem>();
            BetweenSlides();
            banner.SetImage(4, null);
            game.Click("Banner/strip/current");
            Assert.Contains("http://www.clawgame.example/event.html", Application.OpenedUrls);
            // A finger's tap, which the phone also reports as the mouse, opens it once.
            Application.OpenedUrls.Clear();
            Player.Execute("tap 540 1600");
            Engine.Run(0.2f);
            // Exactly one URL opens although the tap reaches the game as both touch and mouse.
            Assert.Single(Application.OpenedUrls);
            BetweenSlides();
            banner.SetImage(5, null);
            game.Click("Banner/strip/current");
            // Status 5 opens nothing, not even the help page.
            Assert.Null(Player.Find("U_Help"));
        }
    }

    [Fact]
    public void PromoQuickStartEntersThatMachineAndClosingItLeadsToCheckIn()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            Assert.True(game.Wait("U_AdvDialog/content/U_AdItem"));
            // The promo dialog holds exactly two children.
            Assert.Equal(2, Player.Find("U_AdvDialog/content").transform.childCount);
            game.Click("U_AdvDialog/content/U_AdItem/start");
            // Quick start enters machine 4. Entering closes the promo dialog and skips the
            // check-in dialog.
            Assert.True(Engine.RunUntil(() => GameManager.getInstance().CurrentGame == 4));
            Assert.Null(Player.Find("U_AdvDialog"));
            Assert.Null(Player.Find("U_CheckinDialog"));
        }
        // A second, fresh Game checks the other branch: closing the promo leads to check-in within
        // 2 s.
        using (Game game = new Game())
        {
            game.LogOn();
            game.Click("U_AdvDialog/close");
            Assert.True(game.Wait("U_CheckinDialog", 2f));
        }
    }

    [Fact]
    public void InfoMenuOpensHelpContactForecastAndTheInviteThatCopiesItsLink()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            // InfoMenu opens the menu only when it is closed, so consecutive calls work whether or
            // not a dialog left it open.
            game.InfoMenu("help");
            Assert.True(game.Wait("U_Help"));
            Assert.Null(Player.Find("U_Help/invite"));
            game.Click("U_Help/close");
            game.InfoMenu("contact");
            Assert.Contains("客服", game.Text("U_ContactUs/text"));
            game.Click("U_ContactUs/close");
            game.InfoMenu("forecast");
            Assert.Equal("周末上新：鲨鱼公仔与创意台灯", game.Text("U_ForecastDialog/content"));
            game.Click("U_ForecastDialog/close");
            Engine.Run(0.5f);
            Assert.Null(Player.Find("U_ForecastDialog"));
            game.InfoMenu("invite");
            game.Click("U_Help/invite");
            // The copied invite link carries the logged-on account's id, 10001. ClipboardJava.Text
            // holds what was copied.
            Assert.Equal("http://www.clawgame.example/invite.html?zlmId=10001", ClipboardJava.Text);
            Assert.Equal("邀请地址已经复制到剪贴板。", game.Text("U_MessageDialog/content"));
            game.Click("U_MessageDialog/confirm");
            Engine.Run(0.5f);
            // Confirming the message also closes the help page behind it within half a second.
            Assert.Null(Player.Find("U_Help"));
        }
    }

    [Fact]
    public void FeedbackRefusesAnEmptyTextAndSendsTheAdvice()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            game.InfoMenu("feedback");
            // Confirming with no text shows an error line and sends nothing.
            game.Click("U_FeedbackDialog/confirm");
            Assert.Equal("请输入您的意见或建议。", game.Text("U_FeedbackDialog/errorMsg"));
            game.Type("U_FeedbackDialog/edit", "希望多上新娃娃");
            game.Click("U_FeedbackDialog/confirm");
            Assert.True(game.Wait("U_MessageDialog"));
            Assert.Equal("感谢您的反馈！", game.Text("U_MessageDialog/content"));
            // The server records each piece of feedback as "account id: text", and exactly one was
            // sent.
            Assert.Equal(new[] { "10001: 希望多上新娃娃" }, game.Server.Feedback);
            Engine.Run(0.5f);
            Assert.Null(Player.Find("U_FeedbackDialog"));
        }
    }

    [Fact]
    public void TheFirstTimeGuideShowsUntilDoneAndTheAccountFileRemembersIt()
    {
        string account;
        using (Game game = new Game())
        {
            game.LogOn();
            Assert.NotNull(Player.Find("U_Shop/Guide/mask11"));
            game.Click("Guide/done");
            Assert.Null(Player.Find("U_Shop/Guide"));
            // The guide's done state is stored in account.txt, which is read here before the Game
            // is disposed.
            account = File.ReadAllText(Path.Combine(Application.persistentDataPath, "account.txt"));
        }
        // Game sets persistentDataPath to a new folder before running the setup callback. Writing
        // account.txt there lets the second run start with the first run's account file.
        using (Game game = new Game(server => File.WriteAllText(Path.Combine(Application.persistentDataPath, "account.txt"), account)))
        {
            game.LogOn();
            Engine.Run(0.5f);
            Assert.Null(Player.Find("U_Shop/Guide"));
        }
    }

    [Fact]
    public void ACatchBroadcastRunsAcrossTheWinTicker()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            game.Server.Broadcast(1018, "{\"model\": 101, \"no\": 1, \"nickname\": \"幸运星\"}");
            // The ticker may hold several scrolling lights, so every one is checked for the win
            // message. The message names the player and the prize for model 101.
            Assert.True(Engine.RunUntil(() =>
            {
                foreach (UIScrollLight light in Player.Find("U_Shop/Ticker").GetComponentsInChildren<UIScrollLight>())
                    if (light.Content == "恭喜玩家幸运星获得小熊玩偶玩偶！") return true;
                return false;
            }, 30f));
        }
    }
}
