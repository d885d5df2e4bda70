/*
 * Checks paying for coins through the SDK pay panel, claiming card rewards and the two newbie card
 * dialogs, each on a fresh Game whose account starts at 500 coins, as the money asserts show. A
 * payment only counts once UnityPluginsJava.PayAnswersPaid is set and the server marks the order
 * paid. The order ID comes from the BeginPay event the client sent to Umeng.GA.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 22-23: top-up and cards for sale, my cards, the newbie offers.</summary>
public class CardJobTests
{
    /// <summary>
    /// Buys the row whose text is 330 and checks that the SDK panel asks 30.00 for it. The caller
    /// picks the wallet button, and the wait ends on the result dialog.
    /// </summary>
    static void Pay(Game game, string wallet)
    {
        Player.Click(PrizeJobTests.Row<UIPayItem>("330").transform.Find("payButton").gameObject);
        Assert.Equal("30.00", game.Text("U_NorvelinSDK/pay/cost"));
        game.Click("U_NorvelinSDK/pay/" + wallet);
        Assert.True(game.Wait("U_MessageDialog/content"));
    }

    [Fact]
    public void BillingAnswersUnpaidUnlessTheTestPaysAndThenTheDeliveryCreditsTheCoins()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            game.Click("U_Shop/Buttons/pay");
            Assert.Equal(6, Player.Find("U_PayDialog/content").GetComponentsInChildren<UIPayItem>().Length);
            Assert.Equal("送6", game.Text("U_PayItem/first/present"));
            Pay(game, "aliPay");
            Assert.Equal("充值失败！", game.Text("U_MessageDialog/content"));
            game.Click("U_MessageDialog/confirm");
            // Five and a half seconds, then a further second, show Money staying at 500, so the
            // unpaid order credited nothing.
            Engine.Run(5.5f);
            Assert.False(Engine.RunUntil(() => AccountManager.getInstance().Money != 500, 1f));
            UnityPluginsJava.PayAnswersPaid = true;
            try
            {
                Engine.Run(0.5f);
                Pay(game, "wxPay");
                // The order ID is the second word of the last BeginPay event; marking it paid on
                // the server gives the success text and lets delivery credit the coins.
                Assert.True(game.Server.MarkOrderPaid(Umeng.GA.Events.Last(e => e.StartsWith("BeginPay ")).Split(' ')[1]));
                Assert.Equal("恭喜您，充值成功！", game.Text("U_MessageDialog/content"));
            }
            finally
            {
                // The flag is static, so it is cleared in finally to keep other tests on unpaid
                // answers.
                UnityPluginsJava.PayAnswersPaid = false;
            }
            // 500 coins plus the 330 bought gives 830.
            Assert.True(Engine.RunUntil(() => AccountManager.getInstance().Money == 830), Player.Show());
        }
    }

    [Fact]
    public void TodaysCardRewardIsClaimedOnceAndAMissingCardIsOfferedForSale()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            game.InfoMenu("myCard");
            Assert.Equal(2, Player.Find("U_MyCardDialog/content").GetComponentsInChildren<UIMyCardItem>().Length);
            UIMyCardItem week = PrizeJobTests.Row<UIMyCardItem>("周卡：立得180金币，7天每天领40金币");
            Assert.Equal("剩余5天", week.transform.Find("tips").GetComponent<Text>().text);
            Player.Click(week.transform.Find("payButton").gameObject);
            Assert.True(game.Wait("U_BonusDialog/bonusContaier/U_BonusItem"));
            Assert.Equal("40", game.Text("U_BonusItem/count"));
            // Claiming today's 40 coins: 500 + 40 = 540.
            Assert.Equal(540, AccountManager.getInstance().Money);
            // The row is found again after the claim, and its claim button is no longer
            // interactable.
            week = PrizeJobTests.Row<UIMyCardItem>("周卡：立得180金币，7天每天领40金币");
            Assert.False(week.transform.Find("payButton").GetComponent<ExtButton>().interactable);
            Player.Click(PrizeJobTests.Row<UIMyCardItem>("月卡：立得680金币，30天每天领30金币").transform.Find("payButton").gameObject);
            Assert.True(game.Wait("U_PayDialog"));
        }
    }

    [Fact]
    public void ANewbieWeekCardUnclaimedTodayOpensItsDialogOnceAtLogin()
    {
        using (Game game = new Game())
        {
            // A card record bought now with an empty last_get, which the login treats as not yet
            // claimed today.
            game.Server.GetAccount(10001).cards.Add(new System.Text.Json.Nodes.JsonObject
            {
                ["id"] = 9001, ["cardid"] = 20006, ["buy_time"] = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), ["last_get"] = ""
            });
            game.LogOn();
            Assert.True(game.Wait("U_NewbieWeekCardDialog/days/day7/gain"));
            Assert.Single(UIRoot.Root.GetComponentsInChildren<NewbieWeekCardDialog>());
            // A higher sibling index than U_Shop puts the dialog after the shop in the hierarchy,
            // drawn above it.
            Assert.True(Player.Find("U_NewbieWeekCardDialog").transform.GetSiblingIndex() > Player.Find("U_Shop").transform.GetSiblingIndex());
            Assert.Equal("金币 X 50", game.Text("days/day7/gain"));
            Assert.False(Player.Find("days/day2").GetComponent<ExtButton>().interactable);
            // Only day 1 can be claimed; its bonus is 50 and the dialog then closes by itself.
            game.Click("U_NewbieWeekCardDialog/days/day1");
            Assert.True(game.Wait("U_BonusDialog/bonusContaier/U_BonusItem"));
            Assert.Equal("50", game.Text("U_BonusItem/count"));
            Assert.True(Engine.RunUntil(() => Player.Find("U_NewbieWeekCardDialog") == null));
        }
    }

    [Fact]
    public void ANewAccountIsOfferedTheNewbieCardForALimitedTimeAndAsAGuestAskedToBindToPay()
    {
        using (Game game = new Game(null, false, "{\"platform\":1,\"autoLogin\":true}"))
        {
            Assert.True(game.Wait("U_NewbieLimitBuyDialog/item", 30f));
            Engine.Run(2f);
            Assert.Equal("新手周卡：立得60金币，7天每天领50金币", game.Text("U_NewbieLimitBuyDialog/item/cardDesc"));
            Assert.StartsWith("剩余23:59:5", game.Text("U_NewbieLimitBuyDialog/countdown"));
            game.Click("U_NewbieLimitBuyDialog/item/payButton");
            // A guest pressing pay gets the bind message, and cancelling leaves the SDK pay panel
            // closed.
            Assert.Equal("游客您好，为了您的资金安全，充值前请前往绑定帐号。", game.Text("U_MessageDialog/content"));
            game.Click("U_MessageDialog/cancel");
            Engine.Run(1f);
            Assert.Null(Player.Find("U_NorvelinSDK"));
        }
    }
}
