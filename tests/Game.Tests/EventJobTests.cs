/*
 * Covers the lobby's daily check-in, the three-reel lottery, the mailbox and the ranking boards.
 * Lobby builds a Game, optionally on a seed file, and lets the test change game.Server before
 * logging on. It then closes the promo dialog, leaving the check-in dialog open. Lottery adds a
 * seed built by Stage.Seed and opens the lottery panel. Draw, Landed and Rows act on and read
 * those panels, and the money asserts count from the 500 coins the account holds after logging on.
 */
using System;
using System.Collections.Generic;
using ServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EventJobTests
{
    /// <summary>
    /// Reel names under U_Lottery; Draw stops them in this order and Landed reads each one.
    /// </summary>
    static readonly string[] Reels = { "left", "middle", "right" };

    /// <summary>Sets the server up (on a seed file, if given), logs on and closes the hot-machine promo; the check-in dialog follows.</summary>
    static Game Lobby(Action<GameServer> setup = null, string seed = null)
    {
        // The cast gives the conditional a delegate type to pair with null, because a lambda with
        // untyped parameters has none of its own; with no seed, the constructor gets no callback.
        Game game = new Game(seed == null ? null : (Action<GameServer>)(s => s.Settings.seed = seed));
        // Setup runs between construction and LogOn, so any account changes it makes are what the
        // log on loads.
        if (setup != null) setup(game.Server);
        game.LogOn();
        game.Click("U_AdvDialog/close");
        return game;
    }

    static Button Button(string path)
    {
        return Player.Find(path).GetComponent<Button>();
    }

    /// <summary>Opens the lottery, draws and stops the three reels in turn.</summary>
    static void Draw(Game game)
    {
        game.Click("U_Lottery/play");
        // The stops are clicked once the right reel's stop button is interactable, then from left
        // to right.
        Assert.True(Engine.RunUntil(() => Button("right/stop").interactable));
        foreach (string reel in Reels)
            game.Click(reel + "/stop");
    }

    /// <summary>The tile a stopped reel shows in its middle row.</summary>
    static string Landed(string reel)
    {
        // Child 2 of the grid is taken as the middle row.
        return Player.Find("U_Lottery/" + reel + "/grid").transform.GetChild(2).Find("title").GetComponent<Text>().text;
    }

    static List<string> Rows()
    {
        List<string> rows = new List<string>();
        // One string per row in display order, nickname and points joined by a space, compared
        // against whole arrays in the rank test.
        foreach (Transform row in Player.Find("U_Rank/content").transform)
            rows.Add(row.Find("nickname").GetComponent<Text>().text + " " + row.Find("point").GetComponent<Text>().text);
        return rows;
    }

    [Fact]
    public void CheckinClaimsTodaysTileOnceAndShowsTheBonus()
    {
        using (Game game = Lobby())
        {
            Assert.Equal("金币 X 10", game.Text("board/day1/gain"));
            Assert.Equal("卡通钥匙扣 X 1", game.Text("board/day7/gain"));
            Assert.False(Button("board/day2").interactable);
            game.Click("board/day1");
            Assert.True(game.Wait("U_BonusDialog"));
            Assert.Equal("10", game.Text("U_BonusItem/count"));
            // 500 + 10 for day 1.
            Assert.Equal(510, AccountManager.getInstance().Money);
            Engine.Run(1f);
            // The check-in dialog closes by itself within a second while the bonus dialog stays.
            Assert.Null(Player.Find("U_CheckinDialog"));
            game.Click("U_BonusDialog/confirm");
            // The dialog opened again the same day (as on a quick re-login): the server refuses.
            CheckinDialog.Show();
            game.Click("board/day1");
            Assert.True(game.Wait("U_MessageDialog"));
            Assert.Equal("用户已经签到。", game.Text("U_MessageDialog/content"));
            Assert.Equal(510, AccountManager.getInstance().Money);
        }
    }

    [Fact]
    public void CheckinAfterTwoDaysOffersTheThirdDay()
    {
        // Check-ins yesterday and the day before make day 3 the one to claim, so day 1 is disabled
        // and day 4 is not yet interactable.
        using (Game game = Lobby(s => s.GetAccount(10001).checkins.AddRange(new DateTime[] { DateTime.Now.AddDays(-2), DateTime.Now.AddDays(-1) })))
        {
            Assert.False(Player.Find("board/day1").GetComponent<Button>().enabled);
            Assert.False(Button("board/day4").interactable);
            game.Click("board/day3");
            Assert.True(game.Wait("U_BonusDialog"));
            // 500 + 20 for day 3.
            Assert.Equal(520, AccountManager.getInstance().Money);
        }
    }

    [Fact]
    public void LotteryDrawStopsThreeReelsOnThePrizeAndGrantsIt()
    {
        // With NextLottery at 2, the draw below ends on the 50-coin prize on every reel.
        using (Game game = Lobby(s => s.NextLottery = 2))
        {
            game.Click("U_CheckinDialog/close");
            Assert.Equal(6, LotteryManager.getInstance().ItemCount);
            game.Click("Buttons/welfare");
            Assert.Equal("今天还有5次机会", game.Text("U_Lottery/tips"));
            Draw(game);
            Assert.True(game.Wait("rewardPad"));
            Assert.Equal("金币*50", game.Text("rewardPad/title"));
            foreach (string reel in Reels)
                Assert.Equal("金币*50", Landed(reel));
            // The credit is checked 2.5 s later: 500 + 50, with one draw logged.
            Engine.Run(2.5f);
            Assert.Equal(550, AccountManager.getInstance().Money);
            Assert.Equal(1, LotteryManager.getInstance().LogCount);
            game.Click("rewardPad/btn");
            // After a win, the tips show a countdown and play is disabled; 31 s of simulated time
            // enables it again.
            Assert.StartsWith("将于00:00:", game.Text("U_Lottery/tips"));
            Assert.False(Button("U_Lottery/play").interactable);
            Engine.Run(31f);
            Assert.True(Button("U_Lottery/play").interactable);
            game.Click("U_Lottery/help");
            Assert.True(game.Wait("U_Help"));
            game.Click("U_Help/close");
            game.Click("U_Lottery/back");
            Engine.Run(1f);
            Assert.Null(Player.Find("U_Lottery"));
            Assert.NotNull(Player.Find("U_Shop"));
        }
    }

    [Fact]
    public void LotteryMissLandsOnUnequalReelsAndSendsThePlayerToCatchDolls()
    {
        // With NextLottery at 0, the reels land with left and middle equal but right different,
        // and no coins are added.
        using (Game game = Lobby(s => s.NextLottery = 0))
        {
            game.Click("U_CheckinDialog/close");
            game.Click("Buttons/welfare");
            Draw(game);
            Assert.True(game.Wait("U_MessageDialog"));
            Assert.Equal("亲爱的，还是去抓娃娃吧。", game.Text("U_MessageDialog/content"));
            Assert.Equal(Landed("left"), Landed("middle"));
            Assert.NotEqual(Landed("left"), Landed("right"));
            Assert.Equal(500, AccountManager.getInstance().Money);
            game.Click("U_MessageDialog/confirm");
            Engine.Run(1f);
            Assert.Null(Player.Find("U_Lottery"));
            Assert.NotNull(Player.Find("U_Shop"));
        }
    }

    [Fact]
    public void LotteryDrawTheServerRefusesAfterAWinLandsAsAMiss()
    {
        using (Game game = Lobby(s => s.NextLottery = 2))
        {
            game.Click("U_CheckinDialog/close");
            game.Click("Buttons/welfare");
            Draw(game);
            game.Click("rewardPad/btn");
            // The client's countdown runs on simulated time; the server's clock still holds the cooldown.
            Engine.Run(31f);
            // The server's refusal still ends the round, with unequal reels and Money left at 550.
            Draw(game);
            Assert.True(game.Wait("U_MessageDialog"));
            Assert.NotEqual(Landed("left"), Landed("right"));
            Assert.Equal(550, AccountManager.getInstance().Money);
        }
    }

    /// <summary>Logs on to a server whose seed the change makes, and opens the lottery.</summary>
    static Game Lottery(Action<System.Text.Json.Nodes.JsonObject> change, long next)
    {
        Game game = Lobby(s => s.NextLottery = next, Stage.Seed(change));
        game.Click("U_CheckinDialog/close");
        game.Click("Buttons/welfare");
        return game;
    }

    [Fact]
    public void ADrawStartedRightAfterAWinStillGetsTheWonReward()
    {
        // The seed sets the lottery's limit and cooldown to 0, and play is pressed again straight
        // after the win.
        using (Game game = Lottery(seed => { seed["lottery"]["limit"] = 0; seed["lottery"]["cooldown"] = 0; }, 2))
        {
            Draw(game);
            Assert.True(game.Wait("rewardPad"));
            game.Click("rewardPad/btn");
            // The next answer is a miss, so Money at 550 after 2.5 s shows that the first win's 50
            // still arrived.
            game.Server.NextLottery = 0;
            game.Click("U_Lottery/play");
            Engine.Run(2.5f);
            Assert.Equal(550, AccountManager.getInstance().Money);
        }
    }

    [Fact]
    public void AMissWithASingleLotteryItemStillEndsTheRound()
    {
        // RemoveRange(1, 5) drops five of the six items and leaves only the first; a miss still
        // ends with the message dialog.
        using (Game game = Lottery(seed => seed["lottery"]["items"].AsArray().RemoveRange(1, 5), 0))
        {
            Draw(game);
            Assert.True(game.Wait("U_MessageDialog"));
            Assert.Equal("亲爱的，还是去抓娃娃吧。", game.Text("U_MessageDialog/content"));
        }
    }

    [Fact]
    public void LotteryAfterTheDailyLimitOffersNoDraw()
    {
        using (Game game = Lobby(s =>
        {
            // Five draws logged 5 to 1 minutes ago use up the five daily chances the other tests
            // start with.
            for (int i = 5; i > 0; i--)
                s.GetAccount(10001).lotteryLog.Add(new System.Text.Json.Nodes.JsonObject { ["bonus"] = 0, ["count"] = 0, ["date"] = DateTime.Now.AddMinutes(-i).ToString("yyyy-MM-dd HH:mm:ss") });
        }))
        {
            game.Click("U_CheckinDialog/close");
            game.Click("Buttons/welfare");
            Assert.Equal("今天机会已经用完", game.Text("U_Lottery/tips"));
            Assert.False(Button("U_Lottery/play").interactable);
        }
    }

    [Fact]
    public void MailListsReadsAndCollectsAttachmentsOnce()
    {
        using (Game game = Lobby())
        {
            game.Click("U_CheckinDialog/close");
            game.Click("Buttons/mail");
            // Waits for the first mail row before reading the list.
            Assert.True(game.Wait("U_MailBox/content/U_MailItem"));
            Transform list = Player.Find("U_MailBox/content").transform;
            Assert.Equal("维护公告", list.GetChild(0).Find("title").GetComponent<Text>().text);
            // The third mail shows newSprite until it is read; collecting its attachments turns it
            // to normalSprite.
            Assert.Equal("newSprite", list.GetChild(2).GetComponent<Image>().sprite.name);
            Player.Click(list.GetChild(2).gameObject);
            Assert.True(game.Wait("U_Mail"));
            Assert.Equal("欢迎来到抓娃娃", game.Text("U_Mail/title"));
            Assert.Equal("——系统", game.Text("U_Mail/sender"));
            Assert.Equal("2026-01-01", game.Text("U_Mail/time"));
            Assert.Equal(2, Player.Find("U_Mail/bouns").transform.childCount);
            game.Click("U_Mail/read");
            Assert.True(game.Wait("U_BonusDialog"));
            // Collecting the two attachments gives 600 coins and 5 tickets.
            Assert.Equal(600, AccountManager.getInstance().Money);
            Assert.Equal(5, AccountManager.getInstance().Ticket);
            Assert.Equal("normalSprite", list.GetChild(2).GetComponent<Image>().sprite.name);
            game.Click("U_BonusDialog/confirm");
            game.Click("U_Mail/close");
            Engine.Run(1f);
            Player.Click(list.GetChild(2).gameObject);
            Assert.True(game.Wait("U_Mail"));
            // On reopening, the read button is disabled, so attachments are collected only once.
            Assert.False(Player.Find("U_Mail/read").GetComponent<Button>().enabled);
        }
    }

    [Fact]
    public void RankShowsTheFourBoardsWithOnesOwnPlaceAndLeaves()
    {
        using (Game game = Lobby())
        {
            game.Click("U_CheckinDialog/close");
            game.InfoMenu("ranking");
            // The default board lists four players, with one's own place, 3, shown in the header.
            Assert.Equal(new string[] { "夜猫子 800", "抓娃娃小能手 600", "娃娃达人 420", "幸运星 150" }, Rows());
            Assert.Equal("3", game.Text("U_Rank/rank"));
            Assert.Equal("娃娃达人", game.Text("U_Rank/nickname"));
            Assert.Equal("420", game.Text("U_Rank/point"));
            Assert.Equal("4", game.Text("U_RankItem/rank"));
            // claw and week switch boards separately; the week boards have three rows, and the own
            // place changes with the board.
            game.Click("U_Rank/claw");
            Assert.Equal(new string[] { "抓娃娃小能手 3", "娃娃达人 2", "夜猫子 2", "幸运星 1" }, Rows());
            Assert.Equal("2", game.Text("U_Rank/rank"));
            Assert.Equal("抓取榜", game.Text("U_Rank/rankName"));
            game.Click("U_Rank/week");
            Assert.Equal(new string[] { "抓娃娃小能手 400", "幸运星 150", "娃娃达人 120" }, Rows());
            game.Click("U_Rank/claw");
            Assert.Equal(new string[] { "娃娃达人 2", "抓娃娃小能手 2", "幸运星 1" }, Rows());
            Assert.Equal("1", game.Text("U_Rank/rank"));
            // back returns to the info menu, while close also closes U_Shop/Info.
            game.Click("U_Rank/back");
            Engine.Run(1f);
            Assert.Null(Player.Find("U_Rank"));
            Assert.NotNull(Player.Find("U_Shop/Info"));
            game.InfoMenu("ranking");
            game.Click("U_Rank/close");
            Engine.Run(1f);
            Assert.Null(Player.Find("U_Rank"));
            Assert.Null(Player.Find("U_Shop/Info"));
        }
    }
}
