/*
 * A Unity view that shows a wrapping, scrollable list of shops filtered by options from a radio
 * group, and routes its buttons to other views and dialogs. When an option arrives as JSON,
 * createShops rebuilds shopList from ShopManager, drops shops whose item is unknown or fails
 * ShopOption.filter, and fills the grid's child slots through a LoadingTask, starting at the last
 * entered shop. headCursor and tileCursor hold the data indices of the top slot and of the next
 * slot to fill at the bottom, and onItemScroll moves both modulo the list length. Tapping a shop
 * sends a device request, and the reply goes to the loading dialog, whose end callback copies
 * camera fields and switches to the watching view. Data reloads automatically every 600 seconds,
 * and at most every 10 seconds on a manual refresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Option;
using LitJson;
using TcpMessage;

public class Shop : UIView
{
    [SerializeField]
    private ScrollGrid shopItems;

    [SerializeField]
    private UIInfo info;

    [SerializeField]
    private int radioGroup = -1;

    [SerializeField]
    private InviteDialog share;

    [SerializeField]
    private UIGuide guide;

    /// <summary>
    /// Each field is a 4-bit code where 15 means no restriction, and filter compares it against
    /// part of an item's data, with all defaults at 15.
    /// </summary>
    public class ShopOption
    {
        public int country=15;
        public int type=15;
        public int newbie = 15;
        public int hot = 15;
        public int creative = 15;
        public int belong = 15;

        public bool isEmpty()
        {
            // The AND is 15 only when each of the four fields has its low four bits set, so the
            // defaults count as empty; creative and belong are not part of this test.
            return (country & type & newbie & hot) == 15;
        }

        public bool filter(int flag, int _country,int _belong)
        {
            if(belong!=15 && belong != _belong)
            {
                return false;
            }
            if(country !=15 && country != _country)
            {
                return false;
            }
            // The flag packs four nibbles, so flag 0x1203 gives type 3, newbie 0, hot 2 and
            // creative 1.
            int thetype = (flag) & 0x0F;
            // A positive type keeps only that type, while zero or a negative type excludes one:
            // type -3 keeps every item except type 3, type 0 drops type 0 items, and -15 keeps
            // all.
            if (type > 0)
            {
                if (type != 15 && type != thetype)
                {
                    return false;
                }
            }
            else
            {
                if (Math.Abs(type) != 15 && Math.Abs(type) == thetype)
                {
                    return false;
                }
            }
            int thenewbie = (flag >> 4) & 0x0F;
            if(newbie != 15 && newbie != thenewbie)
            {
                return false;
            }
            int thehot = (flag >>8) & 0x0F;
            if (hot != 15 && hot != thehot)
            {
                return false;
            }
            int thecreative = (flag >>12) & 0x0F;
            if(creative != 15 && creative != thecreative)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Set by enterShop to the loading dialog's OK handler and cleared after one reply, so replies
    /// arriving when no request is pending are ignored.
    /// </summary>
    private System.Action<object> onResponse;

    private List<ShopInfo> shopList;
    private int headCursor = 0;
    /// <summary>
    /// Static, so the id of the last entered shop survives this view being destroyed and lets the
    /// next rebuild reopen the list at that shop.
    /// </summary>
    private static long lastShop;

    // 尾的游标
    private int tileCursor = 0;

    /// <summary>
    /// Starts at -10 so the first manual Refresh passes its 10 second check at once, while
    /// autoRefresh first fires when Time.time reaches 590.
    /// </summary>
    private float stamp = -10;

    /// <summary>
    /// Shop item clicks are wired to enterShop once per child of the grid, so slots added to the
    /// grid later get no handler.
    /// </summary>
    protected override void onCreate()
    {
        ResponsePack<RecvGameDeviceInfo>.callBack += onEnterShop;
        ResponsePack<RecvDeviceAndStorage>.callBack += onRefresh;
        RadioGroupManager.getInstance().AddSelectChangedListener(radioGroup, OnOptionChanged);
        base.onCreate();

        info.onClick += OnMethod;

        for (int i = 0; i < shopItems.transform.childCount; i++)
        {
            UIShopItem item = shopItems.transform.GetChild(i).GetComponent<UIShopItem>();
            item.onClick += enterShop;
        }

        shopItems.onItemScroll += onItemScroll;
        share.gameObject.SetActive(true);
      
    }

    void Update()
    {
        autoRefresh();
    }

    /// <summary>
    /// The ResponsePack callbacks are static events, so without removing them they would keep
    /// calling into this destroyed view.
    /// </summary>
    protected override void onDestroy()
    {
        ResponsePack<RecvGameDeviceInfo>.callBack -= onEnterShop;
        ResponsePack<RecvDeviceAndStorage>.callBack -= onRefresh;
        RadioGroupManager.getInstance().RemoveSelectChangedListener(radioGroup, OnOptionChanged);
        base.onDestroy();
    }

    public static bool showHideID=false;
    public void ShowHideShopID(Vector2 a) {
        showHideID = !showHideID;
        // Every component on this object and its children with a ShowHideID method is called, and
        // it can read the toggled static flag.
        this.gameObject.BroadcastMessage("ShowHideID");
    }

    private void OnMethod(string method)
    {
        // The method name from the info bar is invoked by name, and SendMessage also reaches
        // private methods on this object such as ShowExchange.
        gameObject.SendMessage(method);
    }

    void createShops(ShopOption option)
    {
        if (shopItems != null)
        {
        // The guide target is cleared before the rebuild; onCreateShop sets it again to the first
        // slot.
        guide.SetTarget(11, null, Vector3.zero);
            shopList = ShopManager.getInstance().GetShops(option.isEmpty() ? ShopManager.ASCENDEX : ShopManager.ASCEND);
            // With a filter active the saved shop is forgotten, so FindIndex finds nothing and the
            // list starts at index 0.
            if (!option.isEmpty())
                lastShop = 0;
            headCursor = 0;
            tileCursor = 0;
            // Walks backwards so Remove does not shift indices that have not been visited yet.
            for (int i = shopList.Count - 1; i >= 0; i--)
            {
                ShopInfo shop = shopList[i];
                ItemInfo item = ItemManager.getInstance()[shop.modelid];
                // Shops whose model id has no item are dropped, as are those whose item fails the
                // filter.
                if (item == null)
                {
                    shopList.Remove(shop);
                }
                else if (!option.filter(item.type, item.country,item.belong))
                {
                    shopList.Remove(shop);
                }
            }

            // headCursor is lastShop's place in the list that is left, or the top if it was removed.
            headCursor = Math.Max(shopList.FindIndex(shop => shop.shopid == lastShop), 0);

            // The saved shop is used once per rebuild.
            lastShop = 0;
            // An empty list leaves both cursors at 0 and fills no slots; onItemScroll checks for
            // this case.
            if (shopList.Count == 0)
                return;

            List<object> data = new List<object>();
            // 当前的游标位置
            tileCursor = headCursor;
            // Each slot is paired with a data index: with 5 shops, headCursor 3 and 4 slots the
            // pairs are (3,0), (4,1), (0,2), (1,3), leaving tileCursor at 2, and with fewer shops
            // than slots indices repeat.
            for (int i = 0; i < shopItems.transform.childCount; i++)
            {
                object info = new object[2] { tileCursor , i};

                // 游标下位
                tileCursor = (tileCursor + 1) % shopList.Count;

                data.Add(info);
            }
            LoadingTask task = transform.GetComponent<LoadingTask>();
            if (task != null)
            {
                task.RunTask(data, onCreateShop, 6);
            }
        }
    }

    bool onCreateShop(object data)
    {
        // Returns false without touching any slot when the index is out of range for the current
        // list or the slot is out of range for the grid.
        object[] args = data as object[];
        int theOffset = (int)args[0];
        int i = (int)args[1];

        if (theOffset >= shopList.Count || theOffset < 0)
            return false;
        if (i >= shopItems.transform.childCount || i < 0)
            return false;
        UIShopItem item = shopItems.transform.GetChild(i).GetComponent<UIShopItem>();
        ShopInfo info = shopList[theOffset];
        item.SetInfo(info);
        if(i == 0)
        { 
            // Slot 0 becomes the target of guide step 11.
            guide.SetTarget(11, item.transform as RectTransform, new Vector3(0, 0, 0));
        }
        return true;
    }

    // up或down，注意：是把它们甩上天空，商店栏会反向
    public bool onItemScroll(Transform item, ScrollDirection dir)
    {
        if (shopList.Count == 0)
            return true;

        UIShopItem shopItem = item.GetComponent<UIShopItem>();
        if (shopItem == null)
            return true;

        switch (dir)
        {
            case ScrollDirection.DOWN:
                {
                    // 游标刷的是尾部，所以数据也是尾部
                    ShopInfo info = shopList[tileCursor];

                    // 头部标知递增1
                    headCursor = (headCursor + 1) % shopList.Count;
                    // 尾部在下方
                    tileCursor = (tileCursor + 1) % shopList.Count;

                    shopItem.SetInfo(info);
                }
                break;
            case ScrollDirection.UP:
                {
                    // 头部标知递减1
                    headCursor = (headCursor - 1 + shopList.Count) % shopList.Count;

                    // 尾部在上方
                    tileCursor = (tileCursor - 1 + shopList.Count) % shopList.Count;

                    // 游标刷的是头部，数据也是头部
                    ShopInfo info = shopList[headCursor];

                    shopItem.SetInfo(info);
                }
                break;
        }
        return true;
    }

    private void OnOptionChanged(string option)
    {
        if (!string.IsNullOrEmpty(option))
        {
            // Fields missing from the JSON keep their default of 15, so they do not restrict.
            ShopOption op = JsonMapper.ToObject<ShopOption>(option);
            createShops(op);
        }
    }

    public void QuickEnterShop(long shopid)
    {
        enterShop(shopid);
    }

    private void enterShop(long shopid)
    {
        lock (this)
        {
            // Recorded before any check, so the next rebuild starts at this shop even when it is
            // not entered.
            lastShop = shopid;

            ShopInfo shop = ShopManager.getInstance()[shopid];
            if (shop != null)
            {
                // A shop under repair or sold out, or server maintenance, sends nothing.
                if (shop.Repair || shop.Soldout || NetworkManager.getInstance().IsMaintain)
                {
                }
                else
                {
                    GameDeviceInfoRequest request = new GameDeviceInfoRequest();
                    request.no = "" + shopid;
                    TcpRequest.getInstance().Send(request);
                    LoadingDialog ld = LoadingDialog.Show<RecvGameDeviceInfo>(onLoadingEndEnterShop);
                    this.onResponse = ld.OnLoadingOK;
                }
            }
        }
    }

    /// <summary>
    /// Runs for every RecvGameDeviceInfo received, but forwards it only while a request from this
    /// view is pending.
    /// </summary>
    private void onEnterShop(RecvGameDeviceInfo info)
    {
        if (onResponse != null)
        {
            onResponse(info);
            onResponse = null;
        }
    }

    private void onLoadingEndEnterShop(RecvGameDeviceInfo info)
    {
        ShopInfo shop = ShopManager.getInstance()[info.no];
        if (shop != null)
        {
            // The camera and stream addresses from the reply are stored on the shop before the
            // video binding and EnterShop use it.
            shop.camera1 = info.camera1;
            shop.camera1_port = info.camera1_port;
            shop.camera2 = info.camera2;
            shop.camera2_port = info.camera2_port;
            shop.localip1 = info.localip1;
            shop.localip2 = info.localip2;
            shop.rtmp1 = info.rtmp1;
            shop.rtmp2 = info.rtmp2;
            WebVideoManager.getInstance().BindShop(info.no);
            GameManager.getInstance().EnterShop(info.no);
            // The watching view is moved in from one screen width to the right while this view
            // moves one width left, passing RemoveView as the callback.
            UIView watchingView = UIRoot.Root.AddView("UI/U_Watching", new Vector3(0f, 0f, 0f), new Vector3(1f, 1f, 1f), Quaternion.identity);
            watchingView.Move(new Vector2(ScreenMonitor.Width, 0), new Vector3(0, 0), null);
            this.Move(new Vector2(0, 0), new Vector2(-ScreenMonitor.Width, 0), RemoveView);
        }
    }
    
    void autoRefresh()
    {
        float theTime = Time.time;
        // Shares stamp with Refresh, so a manual reload also pushes back the next automatic one.
        if (theTime - stamp >= 600f)
        {
            stamp = theTime;
            ItemManager.getInstance().LoadData();
            ShopManager.getInstance().LoadData();
        }
    }

    public void Refresh(Animation anim)
    {
        float theTime = Time.time;
        
        // The animation plays on every press, even when the 10 second limit skips the reload.
        anim.Play();
        
        if (theTime - stamp >= 10f)
        {
            stamp = theTime;
            ItemManager.getInstance().LoadData();
            ShopManager.getInstance().LoadData();
        }
    }

    private void onRefresh(RecvDeviceAndStorage result)
    {
        if(result.result == 0)
        {
            // Only a result of 0 updates the slots, and DontRequireReceiver avoids errors for
            // children without UpdateStatus.
            shopItems.BroadcastMessage("UpdateStatus", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void BuyGame()
    {
        PayDialog.Show(()=> 
        {
            info.onAccountLogin();
        });
    }

    public void Cart()
    {
        UIView view = UIRoot.Root.AddView("UI/U_Cart", new Vector3(0f, 0f, 0f), new Vector3(1f, 1f, 1f), Quaternion.identity);
        view.Move(new Vector2(ScreenMonitor.Width, 0), new Vector3(0, 0), null);
        this.Move(new Vector2(0, 0), new Vector2(-ScreenMonitor.Width, 0), RemoveView);
    }

    public void Mail()
    {
        MailBox.Show();
    }

    public void Info()
    {
        // Toggles the info bar, while ShowInfobar sets it explicitly.
        if (info.Visible)
        {
            info.Hide();
        }
        else
        {
            info.Show();
        }
    }

    public void ShowInfobar(bool show)
    {
        if (show)
        {
            info.Show();
        }
        else
        {
            info.Hide();
        }
    }

    public void ShowRanking()
    {
        UIView view = UIRoot.Root.AddView("UI/U_Rank", new Vector3(0f, 0f, 0f), new Vector3(1f, 1f, 1f), Quaternion.identity);
        view.Move(new Vector2(ScreenMonitor.Width, 0), new Vector3(0, 0), null);
        this.Move(new Vector2(0, 0), new Vector2(-ScreenMonitor.Width, 0), RemoveView);
    }

    public void ShowHistory()
    {
        // Unlike the other full views, this one opens without moving or removing the shop view.
        CatchLog view = UIRoot.Root.AddView<CatchLog>("UI/U_CatchLog", new Vector3(0f, 0f, 0f), new Vector3(1f, 1f, 1f), Quaternion.identity);
        view.Move(new Vector2(ScreenMonitor.Width, 0), new Vector3(0, 0), null);
        view.SetInfo(AccountManager.getInstance().AccountID);
    }

    public void ShowAccumulate()
    {
        UIView view = UIRoot.Root.AddView("UI/U_Accumulate", new Vector3(0f, 0f, 0f), new Vector3(1f, 1f, 1f), Quaternion.identity);
        view.Move(new Vector2(ScreenMonitor.Width, 0), new Vector3(0, 0), null);
        this.Move(new Vector2(0, 0), new Vector2(-ScreenMonitor.Width, 0), RemoveView);
    }

    public void ShowWelfare()
    {
        UIView view = UIRoot.Root.AddView("UI/U_Lottery", new Vector3(0f, 0f, 0f), new Vector3(1f, 1f, 1f), Quaternion.identity);
        view.Move(new Vector2(ScreenMonitor.Width, 0), new Vector3(0, 0), null);
        this.Move(new Vector2(0, 0), new Vector2(-ScreenMonitor.Width, 0), RemoveView);
    }

    public void ShowForecast()
    {
        ForecastDialog.Show();
    }

    public void ShowFeedback() {
        FeedbackDialog.Show();
    }

    //程序出错导致闪退后下次启动就自动弹出登录窗口，取消此功能
    //没有平台帐号登录窗口，登录成功后更新信息窗口。
    public void ShowLogin()
    {
        // Auto login is turned off before binding; a non-zero error code shows its message, and
        // success refreshes the info bar.
        NorvelinSDK.getInstance().ChangeAutoLogin(false);
        AccountManager.getInstance().BindPlatform((int errcode) =>
        {
            if (errcode != 0)
            {
                MessageDialog.Show("友情提示", ErrorMessage.GetContext(errcode), new UnityEngine.Color(0.4f, 0.4f, 0.4f, 0.4f));
            }
            else
            {
                info.onAccountLogin();
            }
        });
    }

    private void ShowExchange()
    {
        ExchangeDialog.Show();
    }

    private void ShowContact()
    {
        FadeDialog.Show(null, "UI/U_ContactUs");
    }

    private void ShowHelp()
    {
        Help view = UIRoot.Root.AddView<Help>("UI/U_Help", new Vector3(0f, 0f, 0f), new Vector3(1f, 1f, 1f), Quaternion.identity);
        view.SetInfo(MixDataManager.getInstance().Help,BannerItem.Status.HIDE);
    }

    private void ShowMyCard()
    {
        UIRoot.Root.AddView<MyCardDialog>("UI/U_MyCardDialog", new Vector3(0f, 0f, 0f), new Vector3(1f, 1f, 1f), Quaternion.identity);
    }
   
    private void ShowInvite()
    {

        // When the invite status is listed, the help view is shown with invite content; otherwise
        // the invite dialog opens.
        if(MixDataManager.getInstance().Statuses.Contains((int)BannerItem.Status.INVITE))
        {
            Help view = UIRoot.Root.AddView<Help>("UI/U_Help", new Vector3(0f, 0f, 0f), new Vector3(1f, 1f, 1f), Quaternion.identity);
            view.SetInfo(MixDataManager.getInstance().HelpInvite, BannerItem.Status.INVITE);
        }
        else
        {
            InviteDialog.Show("000000", null, new UnityEngine.Color(0.4f, 0.4f, 0.4f, 0.4f));
        }
    }
}
