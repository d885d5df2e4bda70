/*
 * Drives the catch-log and replay views end to end through a logged-on Game. Each test opens a
 * log, either its own through the info menu or another player's from a machine's catch row. It
 * then reads the texts and sprites that the server's account data fills in, and clicks through
 * favourites, head photos, replay controls and sharing. Waits go through WatchPlayJobTests.Until,
 * because log fields and replay files arrive some time after the click that asks for them.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RecordJobTests
{
    /// <summary>
    /// Returns the name of the sprite on the Image at path, or null when the object is absent or
    /// shows no sprite; tests compare it to sprite names to tell which icon a button shows.
    /// </summary>
    static string Face(string path)
    {
        GameObject go = Player.Find(path);
        return go == null || go.GetComponent<Image>().sprite == null ? null : go.GetComponent<Image>().sprite.name;
    }

    static void OpenOwnLog(Game game)
    {
        game.InfoMenu("history");
        // The log view appears before its data does; waiting for a non-empty nickname makes sure
        // the counts and rows read next belong to the loaded account.
        Assert.True(WatchPlayJobTests.Until(() => Player.Find("U_CatchLog/nickname") != null && game.Text("U_CatchLog/nickname") != ""));
    }

    [Fact]
    public void Job24_TheOwnCatchLogListsTheCatchesAndTakesAHeadPhotoFromTheAlbum()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            OpenOwnLog(game);
            Assert.Equal("娃娃达人", game.Text("U_CatchLog/nickname"));
            Assert.Equal("2", game.Text("U_CatchLog/winCount"));
            Assert.Equal("0", game.Text("U_CatchLog/favouriteCount"));
            // Two rows, one per catch, matching the win count of 2 above.
            Assert.Equal(2, Player.Find("U_CatchLog/ScrollView/content").GetComponentsInChildren<UICatchItem>().Length);
            // Favouriting is disabled on one's own log.
            Assert.False(Player.Find("U_CatchLog/addFavourite").GetComponent<Button>().interactable);
            Assert.Equal("defaultSprite", Face("U_CatchLog/headIcon"));

            game.Click("U_CatchLog/menu");
            // The picture entry of the log's menu sets the head photo; HeadURL changing from empty
            // to the server account's headurl shows that the reply has arrived.
            game.Click("U_CatchLog/contextMenu/picture");
            Assert.True(WatchPlayJobTests.Until(() => AccountManager.getInstance().HeadURL != ""));
            Assert.Equal(game.Server.GetAccount(10001).headurl, AccountManager.getInstance().HeadURL);
            // The icon changes only once the image at that URL has loaded, so this needs its own
            // wait.
            Assert.True(WatchPlayJobTests.Until(() => Face("U_CatchLog/headIcon") != "defaultSprite"));

            game.Click("U_CatchLog/close");
            // Half a second lets the close finish before the view is checked as gone.
            Engine.Run(0.5f);
            Assert.Null(Player.Find("U_CatchLog"));
        }
    }

    [Fact]
    public void Job24_APlayerFromAMachinesCatchRowGetsAFavourite()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            // Machine 3's catch rows lead to another player's log, whose nickname and win count
            // differ from the logged-on account's.
            WatchPlayJobTests.Enter(game, 3);
            game.Click("U_CatchLine/navigator");
            Assert.True(WatchPlayJobTests.Until(() => Player.Find("U_CatchLog/nickname") != null && game.Text("U_CatchLog/nickname") != ""));
            Assert.Equal("抓娃娃小能手", game.Text("U_CatchLog/nickname"));
            Assert.Equal("3", game.Text("U_CatchLog/winCount"));
            // Another player's log has no menu, and so no photo entry.
            Assert.Null(Player.Find("U_CatchLog/menu"));
            Assert.Null(Player.Find("U_CatchLog/contextMenu/photo"));
            game.Click("U_CatchLog/addFavourite");
            Assert.True(WatchPlayJobTests.Until(() => game.Text("U_CatchLog/favouriteCount") == "1"));
            // Favouriting records the logged-on account 10001 among the fans of account 10002 on
            // the server.
            Assert.Contains(10001L, game.Server.GetAccount(10002).fans);
        }
    }

    [Fact]
    public void Job25_AReplayFromACatchRowPlaysPausesSeeksShowsTheTimeAndCloses()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            WatchPlayJobTests.Enter(game, 3);
            game.Click("U_CatchLine/view");
            // The play button showing the pause sprite means playback has begun; the clip was
            // saved first as tmp.mp4 under persistentDataPath.
            Assert.True(WatchPlayJobTests.Until(() => Face("U_MoviePlayer/play") == "pauseSprite"));
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "tmp.mp4")));
            Assert.Null(Player.Find("U_MoviePlayer/loading"));
            // Another player's replay offers no share button.
            Assert.Null(Player.Find("U_MoviePlayer/share"));

            game.Click("U_MoviePlayer/play");
            Assert.Equal("playSprite", Face("U_MoviePlayer/play"));
            // The clip lasts 10 s, so halfway reads 00:00:05.
            Player.Execute("drag U_MoviePlayer/progress 0.5");
            Assert.Equal("00:00:05", game.Text("U_MoviePlayer/time"));
            game.Click("U_MoviePlayer/timeStyle");
            // After timeStyle the time shows what is left: at 0.2 of 10 s, 2 s have played, shown
            // as 00:00:08.
            Player.Execute("drag U_MoviePlayer/progress 0.2");
            Assert.Equal("00:00:08", game.Text("U_MoviePlayer/time"));

            game.Click("U_MoviePlayer/play");
            // Nine seconds covers the 8 s still to play; at the end the button returns to the play
            // sprite and the last frame stays up.
            Engine.Run(9f);
            Assert.Equal("playSprite", Face("U_MoviePlayer/play"));
            Assert.NotNull(Player.Find("U_MoviePlayer/lastFrame"));
            game.Click("U_MoviePlayer/close");
            // Close removes the player at once, with no frames run.
            Assert.Null(Player.Find("U_MoviePlayer"));
        }
    }

    [Fact]
    public void Job25_TheOwnReplayIsSharedToTheChatAppAndClosesWithTheLog()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            OpenOwnLog(game);
            // U_CatchBlock/view is the replay button on a row of one's own log.
            game.Click("U_CatchBlock/view");
            game.Click("U_MoviePlayer/share");
            game.Click("U_MoviePlayer/contextMenu/shareMsg");
            // Shares records each share call; the last one must be a video message linking to the
            // replay file on the local HTTP port.
            Assert.Matches("^video msg http://127.0.0.1:\\d+/files/replay/\\d+\\.mp4$", UnityPluginsJava.Shares[UnityPluginsJava.Shares.Count - 1]);
            // Closing the log also takes down the replay player opened over it.
            game.Click("U_CatchLog/close");
            Assert.Null(Player.Find("U_MoviePlayer"));
        }
    }

    [Fact]
    public void TheInfoLogAndShareMenusComeInOnTheirButtonAndLeaveOnCancel()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            Assert.Null(Player.Find("U_Shop/Info"));
            game.Click("U_Shop/Buttons/info");
            Assert.NotNull(Player.Find("U_Shop/Info/history"));
            // The info button toggles its menu, so a second click removes it.
            game.Click("U_Shop/Buttons/info");
            Assert.Null(Player.Find("U_Shop/Info"));

            OpenOwnLog(game);
            Assert.Null(Player.Find("U_CatchLog/contextMenu"));
            game.Click("U_CatchLog/menu");
            game.Click("U_CatchLog/contextMenu/cancel");
            Assert.Null(Player.Find("U_CatchLog/contextMenu"));

            game.Click("U_CatchBlock/view");
            Assert.Null(Player.Find("U_MoviePlayer/contextMenu"));
            game.Click("U_MoviePlayer/share");
            game.Click("U_MoviePlayer/contextMenu/cancel");
            Assert.Null(Player.Find("U_MoviePlayer/contextMenu"));
        }
    }

    [Fact]
    public void WithoutTheChatAppTheOwnReplayOffersNoShare()
    {
        // WxSupport is static and outlives the Game, so the finally block restores it for the
        // tests that follow.
        UnityPluginsJava.WxSupport = false;
        try
        {
            using (Game game = new Game())
            {
                game.LogOn();
                OpenOwnLog(game);
                game.Click("U_CatchBlock/view");
                // Whether the share button appears is settled once loading is done, so it is
                // checked only after the loading mark goes.
                Assert.True(WatchPlayJobTests.Until(() => Player.Find("U_MoviePlayer/loading") == null));
                Assert.Null(Player.Find("U_MoviePlayer/share"));
            }
        }
        finally
        {
            UnityPluginsJava.WxSupport = true;
        }
    }
}
