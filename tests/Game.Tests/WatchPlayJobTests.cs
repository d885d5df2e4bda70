/*
 * Plays machines end to end against the game's server object. The tests enter a machine's watch
 * view, book a busy machine, and play rounds through the claw controls with preset win or lose
 * results. They also cover paying with free plays, coins and discounts, chatting, and the timeouts
 * after a round. The static helpers are shared with other test classes: Tap and Enter open a
 * machine, StartPlaying waits for a round, and Until is the common wait with a 15 s limit.
 */
using System;
using ServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WatchPlayJobTests
{
    /// <summary>Steps in small frames, so that a server's real-time reply comes early in game time.</summary>
    internal static bool Until(Func<bool> condition)
    {
        // Returns false when the limit passes, so callers assert on the result.
        return Engine.RunUntil(condition, 15f, 0.01f);
    }

    static bool Shown(string path)
    {
        return Until(() => Player.Find(path) != null);
    }

    /// <summary>Taps the lobby tile of machine no.</summary>
    internal static void Tap(long no)
    {
        // Only the first tile with the ID is clicked; nothing is clicked when no tile has it.
        foreach (UIShopItem tile in Player.Find("U_Shop").GetComponentsInChildren<UIShopItem>())
            if (tile.ID == no)
            {
                Player.Click(tile.gameObject);
                break;
            }
    }

    /// <summary>Taps the lobby tile of machine no: 1001 goes out behind the loading dialog.</summary>
    internal static void Enter(Game game, long no)
    {
        Tap(no);
        // The loading dialog must be up right after the tap, before any frame runs.
        Assert.NotNull(Player.Find("U_LoadingDialog"));
        Assert.True(game.Wait("U_Watching"), Player.Show());
        // CurrentGame holds the machine being watched or played, and goes back to 0 on leaving.
        Assert.Equal(no, GameManager.getInstance().CurrentGame);
    }

    static MultiStatusImage.Status State(string view)
    {
        return Player.Find(view + "/play").GetComponent<MultiStatusImage>().State;
    }

    /// <summary>The catch button is shown and can be pressed: a round is under way.</summary>
    static bool CatchReady()
    {
        GameObject button = Player.Find("controlPanel/catch");
        return button != null && button.GetComponent<Button>().interactable;
    }

    internal static void StartPlaying(Game game)
    {
        game.Click("U_Watching/play");
        Assert.True(Shown("U_Playing"), Player.Show());
        // The playing view appears before the round begins; the catch button becomes usable only
        // once the round starts.
        Assert.True(Until(CatchReady));
    }

    [Fact]
    public void Job13_WatchAMachineSwitchCamerasSeeItsCatchesAndPrizeThenLeave()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            Enter(game, 2);
            Engine.Run(1f);
            // A play on machine 2 costs 30.
            Assert.Equal("30／次", game.Text("U_Watching/cost"));
            // The video stream points at the local server's HTTP port.
            Assert.Equal("rtsp://127.0.0.1:" + game.Server.HttpPort + "/", GstUnityBridgeTexture.getInstance().VideoUrl);
            Assert.Null(Player.Find("video/loading"));
            UICatchItem[] rows = Player.Find("U_Watching/content").GetComponentsInChildren<UICatchItem>();
            Assert.Equal(3, rows.Length);
            // Rows are addressed by index; the labels of the first and third rows start with the
            // catcher's nickname.
            Assert.StartsWith("娃娃达人\n", game.Text("U_CatchLine/label[1]"));
            Assert.StartsWith("夜猫子\n", game.Text("U_CatchLine/label[3]"));
            Assert.Equal("1人", game.Text("U_Watching/watch"));

            // The camera button switches to the second camera: connection 1, a loading mark until
            // the stream is up, and the picture turned 270 degrees.
            game.Click("video/button");
            Assert.NotNull(Player.Find("video/loading"));
            Assert.Equal(1, WebVideoManager.getInstance().ConnectionID);
            Assert.Equal("camera2", Player.Find("video/sprite").GetComponent<Image>().sprite.name);
            Engine.Run(1f);
            Assert.Null(Player.Find("video/loading"));
            Assert.Equal(270f, Player.Find("video/webCamera").transform.localEulerAngles.z, 1);

            game.Click("U_WatchItem");
            Assert.NotNull(Player.Find("bigImg"));
            game.Click("bigImg/close");
            Assert.Null(Player.Find("bigImg"));
            game.Click("U_Watching/desc");
            Assert.Equal("材质：水晶绒", game.Text("detail/material"));
            game.Click("detail/close");
            Assert.Null(Player.Find("detail"));

            game.Click("U_Watching/back");
            Assert.True(game.Wait("U_Shop"));
            Assert.Null(Player.Find("U_Watching"));
            // Leaving the machine resets CurrentGame.
            Assert.Equal(0, GameManager.getInstance().CurrentGame);
        }
    }

    [Fact]
    public void Job14_ABusyMachineIsBookedAndStartsWhenTheServerSaysItIsReady()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            // Account 10002 takes machine 1 first; waiting until the lobby sees it busy makes the
            // watch view open in the booking state.
            game.Server.Occupy(1, 10002, true);
            Assert.True(Until(() => ShopManager.getInstance()[1].Busy));
            Enter(game, 1);
            Assert.Equal(MultiStatusImage.Status.BOOK, State("U_Watching"));
            game.Click("U_Watching/play");
            Assert.True(Until(() => State("U_Watching") == MultiStatusImage.Status.RESERVATION));
            Assert.False(Player.Find("U_Watching/play").GetComponent<Button>().interactable);
            // The queue shows one person waiting.
            Assert.True(Until(() => game.Text("U_Watching/queue") == "1人"));

            game.Server.Occupy(1, 10002, false);
            // Freeing the machine starts play by itself, with no click.
            Assert.True(Shown("U_Playing"), Player.Show());
            Assert.Equal(2, AccountManager.getInstance().Ticket);
        }
    }

    [Fact]
    public void Job15_PlayMovesTheClawAndShowsTheWinAndTheLosePanels()
    {
        using (Game game = new Game())
        {
            // With one free play, the first round costs no coins and leaves Ticket at 0.
            game.Server.GetAccount(10001).free = 1;
            game.LogOn();
            Enter(game, 1);
            game.Click("U_Watching/play");
            Assert.True(Shown("U_Playing"), Player.Show());
            Assert.Equal(0, AccountManager.getInstance().Ticket);
            // The catch button stays disabled while the start bar shows.
            Assert.False(Player.Find("controlPanel/catch").GetComponent<Button>().interactable);
            Assert.NotNull(Player.Find("startBar"));
            Assert.True(Until(CatchReady));
            Assert.Null(Player.Find("startBar"));
            Engine.Run(5f);
            // Five seconds into a 30 s round (see the time-out test) leaves 25 s, or 26 s allowing
            // a second of slack for when the round began.
            Assert.Matches("^2[56]s$", game.Text("clock/time"));

            game.Server.NextCatch = GameServer.Catch.Lose;
            game.Click("controlPanel/up");
            game.Click("controlPanel/catch");
            Assert.True(Shown("U_Playing/lose"));
            Assert.Equal("再玩2局9.0折优惠", game.Text("lose/saleGroup/sale"));
            // The server keeps the claw commands in order; one up press and one catch must produce
            // exactly these five.
            Assert.Equal(new string[] { "1005 1 ButtonNumtri", "1005 1 ButtonDev", "1005 1 Up", "1006 1 Up", "1007 1" }, game.Server.ClawCommands());

            game.Click("lose/again");
            Assert.True(Until(CatchReady));
            // This second play is paid. Against the 440 left after three paid plays below, that is
            // 40 coins for two plays, so 20 each.
            Assert.Equal(480, AccountManager.getInstance().Money);
            game.Server.NextCatch = GameServer.Catch.Win;
            game.Click("controlPanel/catch");
            Assert.True(Shown("U_Playing/win"));
            Assert.Equal("小熊玩偶", game.Text("win/itemName"));
            game.Click("win/share");
            game.Click("U_InviteDialog/shareMsg");
            // Shares records the invite's image message.
            Assert.Contains("image msg 邀请好友", UnityPluginsJava.Shares);
        }
    }

    [Fact]
    public void TheFourthPlayInARowIsChargedTheDiscountTheLosePanelAnnounced()
    {
        using (Game game = new Game())
        {
            // With no free plays, every round is paid.
            game.Server.GetAccount(10001).free = 0;
            game.LogOn();
            Enter(game, 1);
            StartPlaying(game);
            // Three losses in a row: StartPlaying starts the first round, and the again button
            // starts the later ones.
            for (int i = 0; i < 3; i++)
            {
                if (i > 0)
                {
                    game.Click("lose/again");
                    Assert.True(Until(CatchReady));
                }
                game.Server.NextCatch = GameServer.Catch.Lose;
                game.Click("controlPanel/catch");
                Assert.True(Shown("U_Playing/lose"));
            }
            // After the third loss, the offer applies to the very next play.
            Assert.Equal("下一局9.0折优惠", game.Text("lose/saleGroup/sale"));
            Assert.Equal(440, AccountManager.getInstance().Money);

            game.Click("lose/again");
            Assert.True(Until(CatchReady));
            // The fourth play takes 18 coins, which is 0.9 of the 20 each earlier play cost.
            Assert.Equal(422, AccountManager.getInstance().Money);
            game.Server.NextCatch = GameServer.Catch.Lose;
            game.Click("controlPanel/catch");
            // The watch button returns to watching machine 1 rather than the lobby.
            game.Click("lose/watch");
            Assert.True(game.Wait("U_Watching"));
            Assert.Equal(1, GameManager.getInstance().CurrentGame);
        }
    }

    [Fact]
    public void Job15_TooFewCoinsOpensTheTopUpPromptAndSendsNothing()
    {
        using (Game game = new Game())
        {
            Account account = game.Server.GetAccount(10001);
            account.free = 0;
            // 5 coins is not enough for a play.
            account.money = 5;
            game.LogOn();
            Enter(game, 1);
            game.Click("U_Watching/play");
            Assert.Equal("当前小游币不足，是否前往充值？", game.Text("U_MessageDialog/content"));
            game.Click("U_MessageDialog/cancel");
            Engine.Run(1f);
            Assert.Null(Player.Find("U_MessageDialog"));
            Assert.Null(Player.Find("U_Playing"));
            // The server's balance is untouched, because nothing was sent.
            Assert.Equal(5, account.money);
        }
    }

    [Fact]
    public void Job16_ChatSendsTheTypedLineToTheRoomAndKeepsBannedWordsBack()
    {
        using (Game game = new Game())
        {
            int replies = 0;
            Action<TcpMessage.RecvChatMessage> heard = r => replies++;
            // The handler counts the chat messages received. It is static, and Stage's pruning
            // keeps handlers whose target isn't a Unity object, so the finally block removes it.
            ResponsePack<TcpMessage.RecvChatMessage>.callBack += heard;
            try
            {
                game.LogOn();
                Enter(game, 1);
                game.Click("chat/open");
                Player.Type("keyboard", "加油");
                // The room echoes the typed line, prefixed with the sender's nickname.
                Assert.True(Until(() => Player.Show().Contains("\"娃娃达人: 加油\"")), Player.Show());
                game.Server.PushChat(1, "幸运星", "冲鸭");
                Assert.True(Until(() => Player.Show().Contains("\"幸运星: 冲鸭\"")), Player.Show());

                game.Click("chat/open");
                Player.Type("keyboard", "有外挂吗");
                // A condition that never holds just runs the engine for a second, giving the
                // banned line time to arrive if it had been sent.
                Engine.RunUntil(() => false, 1f, 0.01f);
                // Only the typed line and the pushed line came back.
                Assert.Equal(2, replies);
            }
            finally
            {
                ResponsePack<TcpMessage.RecvChatMessage>.callBack -= heard;
            }
        }
    }

    [Fact]
    public void AResultBeforeTheWaitPanelKeepsItAwayAndTheLosePanelReturnsToTheLobbyAfterTenSeconds()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            Enter(game, 1);
            StartPlaying(game);
            game.Server.NextCatch = GameServer.Catch.Lose;
            game.Click("controlPanel/catch");
            // Frames of 0.002 s catch the result as soon as it arrives, before the wait panel
            // would show.
            Assert.True(Engine.RunUntil(() => Player.Find("U_Playing/lose") != null, 15f, 0.002f));
            Engine.Run(6f);
            Assert.Null(Player.Find("U_Playing/waitResult"));
            Assert.NotNull(Player.Find("U_Playing/lose"));
            // 11 s after the lose panel appeared, past its 10 s, the lobby is back.
            Engine.Run(5f);
            Assert.NotNull(Player.Find("U_Shop"));
            Assert.Null(Player.Find("U_Playing"));
        }
    }

    [Fact]
    public void WhenTheGameTimeRunsOutTheControlsStopAndBackLeavesForTheLobby()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            Enter(game, 1);
            StartPlaying(game);
            // 31 s passes the end of the 30 s round, so the clock disappears and the controls
            // lock.
            Engine.Run(31f);
            Assert.Null(Player.Find("clock/time"));
            Assert.False(Player.Find("controlPanel/up").GetComponent<Button>().interactable);
            // Five more seconds bring up the wait-for-result panel.
            Engine.Run(5f);
            Assert.NotNull(Player.Find("U_Playing/waitResult"));
            game.Click("U_Playing/back");
            Assert.True(game.Wait("U_Shop"));
            // The lobby sees machine 1 as free again.
            Assert.True(Until(() => !ShopManager.getInstance()[1].Busy));
        }
    }

    [Fact]
    public void AMachineTakenJustBeforeThePlayAnswersBusyAndTheButtonTurnsToBooking()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            Enter(game, 1);
            // The machine is taken after entering, so the play button still offers play.
            game.Server.Occupy(1, 10002, true);
            Player.Click("U_Watching/play");
            Assert.True(Shown("U_MessageDialog"));
            // The busy reply shows the text for code -14 and switches the button to booking, which
            // stays clickable.
            Assert.Equal(ErrorMessage.GetContext(-14), game.Text("U_MessageDialog/content"));
            Assert.Equal(MultiStatusImage.Status.BOOK, State("U_Watching"));
            Assert.True(Player.Find("U_Watching/play").GetComponent<Button>().interactable);
        }
    }
}
