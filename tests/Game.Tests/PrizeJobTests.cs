/*
 * Prize-side tests through the lobby: cart, address book, orders, points shop and gift codes, each
 * on a fresh Game with the seeded account. The checks read the client UI through paths and Row,
 * and then compare with the server's own record for account 10001 via GetAccount. Row locates list
 * entries by their text because their paths are not fixed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 17-21: cart, addresses, orders, points exchange, gift codes.</summary>
public class PrizeJobTests
{
    /// <summary>The active row of type T showing the text.</summary>
    public static T Row<T>(string text) where T : Component
    {
        // GetComponentsInChildren skips inactive objects by default. Among matches, the one latest
        // in hierarchy order wins. With no match, Last throws, which fails the test.
        return UIRoot.Root.GetComponentsInChildren<T>().Last(r => r.GetComponentsInChildren<Text>().Any(t => t.text == text));
    }

    [Fact]
    public void TheCartShipsTheCheckedDollToTheCurrentAddressAndItBecomesAnOrder()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            game.Click("U_Shop/Buttons/cart");
            // The seeded cart holds exactly two items.
            Assert.True(Engine.RunUntil(() => UIRoot.Root.GetComponentsInChildren<UICartItem>().Length == 2));
            Assert.Equal("张三", game.Text("U_Cart/addressBar/username"));
            UICartItem bear = Row<UICartItem>("小熊玩偶");
            Assert.Contains("内下单，逾期视为放弃。", bear.transform.Find("expire").GetComponent<Text>().text);
            // The check box is clicked by object since the row has no fixed path. The engine step
            // lets the selection count update.
            Player.Click(bear.transform.Find("check").gameObject);
            Engine.Step(0.05f);
            Assert.Equal("1", game.Text("U_Cart/bottomBar/badge/selCount"));
            game.Click("U_Cart/order");
            // Ordering removes the shipped doll from the cart list and from the server's cart, as
            // item 101.
            Assert.True(Engine.RunUntil(() => UIRoot.Root.GetComponentsInChildren<UICartItem>().Length == 1), Player.Show());
            Assert.Null(Player.Find("U_Cart/bottomBar/badge"));
            Assert.DoesNotContain(game.Server.GetAccount(10001).cart, d => (long)d["ID"] == 101);
            game.Click("U_Cart/showOrder");
            // The order list now holds the seeded order plus the new one.
            Assert.True(Engine.RunUntil(() => UIRoot.Root.GetComponentsInChildren<UIOrderItem>().Length == 2));
            Assert.NotNull(Row<UIOrderItem>("小熊玩偶"));
        }
    }

    [Fact]
    public void AGuestWithoutAnAddressIsAskedToBindAndTheRulesPageOpens()
    {
        // The cached SDK state makes the guest log on by itself, so the test waits for the lobby
        // instead of calling LogOn.
        using (Game game = new Game(null, false, "{\"platform\":1,\"autoLogin\":true}"))
        {
            Assert.True(game.Wait("U_Shop", 30f));
            game.Click("U_Shop/Buttons/cart");
            // The guest's cart is empty, so the order button is absent.
            Assert.NotNull(Player.Find("U_Cart/emptyLabel"));
            Assert.Null(Player.Find("U_Cart/order"));
            game.Click("U_Cart/help");
            Assert.Contains("7天内", game.Text("U_CartRule/rule"));
            game.Click("U_CartRule/close");
            game.Click("U_Cart/selAddr");
            // A guest trying to pick an address gets a refusal; confirming it leads to the SDK
            // screen, not the address list.
            Assert.StartsWith("游客帐号不支持地址管理功能", game.Text("U_MessageDialog/content"));
            game.Click("U_MessageDialog/confirm");
            Assert.True(game.Wait("U_NorvelinSDK"));
            Assert.Null(Player.Find("U_Address"));
        }
    }

    [Fact]
    public void AnAddedAddressIsListedChosenForTheCartAndTheOldOneRemoved()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            game.Click("U_Shop/Buttons/cart");
            game.Click("U_Cart/addressBar/changeAddr");
            game.Click("U_Address/content/U_Add_Addr");
            game.Type("U_NewAddress/username", "李四");
            game.Type("U_NewAddress/tel", "13900000000");
            // Selecting the province (index 4) fills the city dropdown with four options.
            Player.Select("U_NewAddress/province", 4);
            Assert.Equal(4, Player.Find("U_NewAddress/city").GetComponent<Dropdown>().options.Count);
            Player.Select("U_NewAddress/city", 1);
            game.Type("U_NewAddress/zipCode", "063000");
            game.Type("U_NewAddress/addr", "路北区建设路2号");
            game.Click("U_NewAddress/confirm");
            Assert.True(Engine.RunUntil(() => Player.Find("U_NewAddress") == null && UIRoot.Root.GetComponentsInChildren<UIAddressItem>().Length == 2), Player.Show());
            // The new row shows province, city and street joined by hyphens.
            Player.Click(Row<UIAddressItem>("河北省-唐山市-路北区建设路2号").gameObject);
            game.Click("U_Address/selAddr");
            Assert.Equal("李四", game.Text("U_Cart/addressBar/username"));
            game.Click("U_Cart/addressBar/changeAddr");
            Player.Click(Row<UIAddressItem>("张三").gameObject);
            game.Click("U_Address/delAddr");
            Assert.True(Engine.RunUntil(() => UIRoot.Root.GetComponentsInChildren<UIAddressItem>().Length == 1));
            // After deleting the old address, the server holds one address, the one with the new
            // phone.
            Assert.Equal("13900000000", (string)game.Server.GetAccount(10001).addresses.Single()["phone"]);
        }
    }

    [Fact]
    public void TheOrdersShowTheShippedParcelWithItsRecipientAndWaybill()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            game.Click("U_Shop/Buttons/cart");
            game.Click("U_Cart/showOrder");
            Assert.True(game.Wait("U_Order/group/U_OrderItem"), Player.Show());
            Assert.Equal("动漫手办", game.Text("U_OrderItem/username"));
            Assert.Equal("1", game.Text("U_OrderItem/count"));
            Assert.StartsWith("下单时间 ", game.Text("U_Order/time"));
            // The recipient and waybill bar stays hidden until the order is expanded with ctrl.
            Assert.Null(Player.Find("U_Order/infoBar"));
            game.Click("U_Order/ctrl");
            Assert.Equal("运单号: SF1234567890", game.Text("U_Order/infoBar/express"));
            Assert.Equal("张三", game.Text("U_Order/infoBar/user"));
            game.Click("U_OrderView/showCart");
            Assert.True(game.Wait("U_Cart"));
        }
    }

    [Fact]
    public void PointsBuyCoinsOnceAndThenFallShort()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            game.InfoMenu("accumulate");
            Assert.True(Engine.RunUntil(() => UIRoot.Root.GetComponentsInChildren<UIAccuItem>().Length == 4));
            // The 1000-point item is marked sold out.
            Assert.True(Row<UIAccuItem>("所需积分：1000").transform.Find("soldout").gameObject.activeSelf);
            game.Click("U_Accumulate/help");
            Assert.Contains("积分商城", game.Text("U_AccuRule/rule"));
            game.Click("U_AccuRule/close");
            Player.Click(Row<UIAccuItem>("所需积分：100").transform.Find("exchange").gameObject);
            Engine.Step(0.05f);
            Assert.Equal("确认花费100积分兑换该商品？", game.Text("U_MessageDialog/content"));
            game.Click("U_MessageDialog/confirm");
            Assert.True(game.Wait("U_BonusDialog/bonusContaier/U_BonusItem"));
            Assert.Equal("50", game.Text("U_BonusItem/count"));
            Assert.True(Engine.RunUntil(() => AccountManager.getInstance().Accumulate == 50));
            // 100 points bought 50 coins. From 50 points and 550 coins afterwards, the account
            // started with 150 points and 500 coins.
            Assert.Equal(550, AccountManager.getInstance().Money);
            game.Click("U_BonusDialog/confirm");
            Engine.Run(0.5f);
            Player.Click(Row<UIAccuItem>("所需积分：100").transform.Find("exchange").gameObject);
            Engine.Step(0.05f);
            // A second exchange fails because 50 points are fewer than the 100 needed.
            Assert.StartsWith("当前积分不足！", game.Text("U_MessageDialog/content"));
            game.Click("U_MessageDialog/confirm");
            // Confirming the shortfall closes the points shop and returns to the lobby.
            Assert.True(Engine.RunUntil(() => Player.Find("U_Accumulate") == null && Player.Find("U_Shop") != null));
            Assert.Equal(50, game.Server.GetAccount(10001).points);
        }
    }

    [Fact]
    public void AGiftCodeGivesItsRewardAndAnEmptyOrWrongCodeShowsTheErrorLine()
    {
        using (Game game = new Game())
        {
            game.LogOn();
            game.InfoMenu("exchange");
            Assert.Null(Player.Find("U_ExchangeDialog/errorMsg"));
            game.Click("U_ExchangeDialog/confirm");
            // An empty code shows the error line, which is absent until then.
            Assert.True(game.Wait("U_ExchangeDialog/errorMsg"));
            game.Type("U_ExchangeDialog/edit", "COIN999");
            game.Click("U_ExchangeDialog/confirm");
            Engine.Run(1f);
            // An unknown code leaves the error line showing and the dialog open.
            Assert.NotNull(Player.Find("U_ExchangeDialog/errorMsg"));
            game.Type("U_ExchangeDialog/edit", "DOLL107");
            game.Click("U_ExchangeDialog/confirm");
            Assert.True(game.Wait("U_BonusDialog/bonusContaier/U_BonusItem"));
            Assert.Equal("卡通钥匙扣", game.Text("U_BonusItem/title"));
            Assert.Single(UIRoot.Root.GetComponentsInChildren<UIBonusItem>());
            Assert.True(Engine.RunUntil(() => Player.Find("U_ExchangeDialog") == null));
            // A doll code puts exactly one bonus into the dialog, closes the exchange dialog and
            // adds item 107 to the cart.
            Assert.Contains(CartManager.getInstance().GetItems(CartManager.ASCEND), d => d.ID == 107);
            game.Click("U_BonusDialog/confirm");
            Engine.Run(0.5f);
            game.InfoMenu("exchange");
            game.Type("U_ExchangeDialog/edit", "COIN100");
            game.Click("U_ExchangeDialog/confirm");
            Assert.True(game.Wait("U_BonusDialog/bonusContaier/U_BonusItem"));
            Assert.Equal("100", game.Text("U_BonusItem/count"));
            // 600 coins is the seeded 500 plus the code's 100.
            Assert.Equal(600, AccountManager.getInstance().Money);
        }
    }
}
