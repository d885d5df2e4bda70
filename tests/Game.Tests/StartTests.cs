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
            Engine.Run(1f);
            Assert.Null(Player.Find("U_Login"));
            Assert.Equal(10001, AccountManager.getInstance().AccountID);
            System.Collections.Generic.HashSet<long> shown = new System.Collections.Generic.HashSet<long>();
            foreach (UIShopItem tile in Player.Find("U_Shop").GetComponentsInChildren<UIShopItem>())
                shown.Add(tile.ID);
            Assert.Equal(new long[] { 1, 2, 3, 4, 5, 6 }, new System.Collections.Generic.SortedSet<long>(shown));
        }
    }
}
