/*
 * Exercises lobby and background services after logon. These cover the tap ring, banner and tile
 * swipes, the filter bar arrows and the refresh countdown. They also cover lobby music, push
 * notifications through the server's URLs, and the ping lag mark and clocks. Timing is checked by
 * running the engine for set spans of game time.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenServiceJobTests
{
    [Fact]
    public void TapRingSwipesFilterArrowsAndTheRefreshCountdown()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            Player.Execute("tap 540 300");
            // The ring is expected after two frames and gone within a second.
            Engine.Step(0.05f);
            Engine.Step(0.05f);
            Assert.NotNull(Player.Find("UIRoot/Ring"));
            Engine.Run(1f);
            Assert.Null(Player.Find("UIRoot/Ring"));

            Image banner = Player.Find("Banner/strip/current").GetComponent<Image>();
            // Banner images load from the server, so the first sprite must be present before the
            // swipe.
            Assert.True(Engine.RunUntil(() => banner.sprite != null, 3f));
            Engine.Run(0.5f);
            Sprite shown = banner.sprite;
            Player.Execute("swipe 900 1600 200 1600");
            Engine.Run(0.5f);
            // Mid-slide the strip is offset; a second later a different banner is showing.
            Assert.NotEqual(0f, ((RectTransform)Player.Find("Banner/strip").transform).anchoredPosition.x);
            Engine.Run(1f);
            Assert.NotSame(shown, banner.sprite);

            Assert.Null(Player.Find("tile1/idBar"));
            // A right-to-left then left-to-right swipe over the tiles brings up each tile's id
            // bar.
            Player.Execute("swipe 900 400 100 400");
            Player.Execute("swipe 100 400 900 400");
            Engine.Run(0.5f);
            UIShopItem tile = Player.Find("tile1").GetComponent<UIShopItem>();
            Assert.Equal(tile.ID.ToString(), game.Text("tile1/idBar/id"));

            Assert.Null(Player.Find("FilterBar/left"));
            game.Click("FilterBar/right");
            Engine.Run(0.5f);
            // One step right slides the filters 320 to the left and hides the right arrow, just as
            // the left arrow was hidden at the start.
            Assert.Equal(-320f, ((RectTransform)Player.Find("FilterBar/Filters").transform).anchoredPosition.x);
            Assert.Null(Player.Find("FilterBar/right"));
            game.Click("FilterBar/left");
            Engine.Run(0.5f);
            Assert.Equal(0f, ((RectTransform)Player.Find("FilterBar/Filters").transform).anchoredPosition.x);

            game.Click("Buttons/refresh");
            // The countdown starts at 10 and shows two digits; after 3.5 s three whole seconds
            // have passed, giving 07.
            Assert.Equal("10", game.Text("refresh/timeLabel"));
            Engine.Run(3.5f);
            Assert.Equal("07", game.Text("refresh/timeLabel"));
            Engine.Run(7f);
            // By 10.5 s the label is hidden and the button works again.
            Assert.False(Player.Find("refresh/timeLabel").GetComponent<Text>().enabled);
            Assert.True(Player.Find("Buttons/refresh").GetComponent<Button>().interactable);
        }
    }

    [Fact]
    public void LobbyPlaylistChainsOnceAfterEachLoginAndGameMusicStopsIt()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            // Played records the clips started on the first AudioSource; the same list is read
            // again after each step.
            List<string> played = AudioManager.getInstance().GetComponents<AudioSource>()[0].Played;
            Assert.Single(played);
            Assert.StartsWith("lobby", played[0]);
            game.InfoMenu("logout");
            Assert.True(game.Wait("entry/norvelinEntry", 20f));
            game.LogOn();
            // Each login adds one lobby track, not an extra one for every earlier login.
            Assert.Equal(2, played.Count);
            // Running 200 s in 1 s steps lets the first track end and chain to a different one.
            Engine.Run(200f, 1f);
            Assert.Equal(3, played.Count);
            Assert.NotEqual(played[1], played[2]);

            AudioManager.getInstance().EnterGame();
            AudioManager.getInstance().GameWin();
            Engine.Run(300f, 1f);
            // Only play and win follow: the game clips stop the lobby chain for the whole 300 s.
            Assert.Equal(new[] { "play", "win" }, played.GetRange(3, played.Count - 3));
        }
    }

    [Fact]
    public void NotificationServiceGetsTheServersUrlsAndAReadNoticeReachesTheServer()
    {
        using (Game game = new Game())
        {
            // The notification service starts with the Game, before logon.
            Assert.True(NotificationUtilJava.Started);
            game.LogOn();
            string site = "http://127.0.0.1:" + game.Server.HttpPort;
            // These URLs come from the server list that Stage writes.
            Assert.Equal(site + "/notify.php", NotificationUtilJava.NotifyUrl);
            Assert.Equal(site + "/readpush.php", NotificationUtilJava.ReadUrl);

            long no = game.Server.PushNotification("周末活动", "新娃娃上架了");
            string notice;
            using (HttpClient http = new HttpClient())
                notice = http.GetStringAsync(NotificationUtilJava.NotifyUrl).Result;
            // Delivering the fetched notice as the platform would must mark it read on the server.
            AndroidJava.UnitySendMessage("Managers", "iOSNotification", notice);
            Assert.True(Engine.RunUntil(() => game.Server.IsNotificationRead(no)));
        }
    }

    [Fact]
    public void SlowPingAnswersRaiseTheLagMarkAndTheClocksRun()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            Image mark = Player.Find("Status/sprite").GetComponent<Image>();
            // A 400 ms delay on each ping reply raises the mark; dropping the delay to 0 clears
            // it.
            game.Server.PingDelayMs = 400;
            Assert.True(Engine.RunUntil(() => mark.enabled, 20f));
            game.Server.PingDelayMs = 0;
            Assert.True(Engine.RunUntil(() => !mark.enabled, 20f));

            double before = TimeManager.getInstance().getDelta(DateTime.Now).TotalSeconds;
            Assert.InRange(before, -30, 5);
            Engine.Run(60f, 1f);
            // 60 s of engine time shifts the delta by about 60 s while the wall clock barely
            // moves, so TimeManager's time runs with the engine.
            Assert.InRange(TimeManager.getInstance().getDelta(DateTime.Now).TotalSeconds - before, -62, -58);

            DateTime now = DateTime.Now;
            // Either minute is accepted, because the bar may have been drawn just before the
            // minute turned.
            Assert.Contains(game.Text("Status/timeBar"), new[] { now.ToString("HH:mm"), now.AddMinutes(-1).ToString("HH:mm") });
            Assert.Equal(now.ToString("MM-dd"), game.Text("Status/dateBar"));
        }
    }
}
