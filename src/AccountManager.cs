/*
 * Keeps the signed-in player's identity, balances and local guide progress, and drives the login,
 * binding and payment flows. Platform authorization goes through NorvelinSDK. An HTTP login then
 * fills in the account id, token, name and balances. LoginServer sends that id and token over the
 * TCP connection, and the server-login reply starts counted data loads, an accumulate refresh and
 * an order sync. TCP replies arrive through static ResponsePack callbacks, which are attached in
 * Awake and removed in OnDestroy. The instance events are raised after the matching field changes,
 * and loadThread counts outstanding loads so login and bind callbacks can wait for them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class AccountManager : SingletonBehaviour<AccountManager> {

    /// <summary>
    /// Every event starts with an empty handler, so raising it with no subscribers never hits a
    /// null delegate.
    /// </summary>
    public event Action onMoneyUpdate = () => { };
    public event Action onTicketUpdate = () => { };
    public event Action onAccumulateUpdate = () => { };
    public event Action onNameUpdate = () => { };
    public event Action onUserIDUpdate = () => { };
    public event Action<string> onHeadIconUpdate = (string url) => { };
    /// <summary>
    /// These static events are shared across instances. onLogin hands its subscribers this
    /// manager's loadStart and loadEnd, so each data load they run is counted in loadThread.
    /// </summary>
    public static event Action onLoadStart = () => { };
    public static event Action onLoadEnd = () => { };
    public static event Action<Action, Action> onLogin = (Action loadStart, Action loadEnd) => { };

    private string nickname = string.Empty;
    private long accountId;
    /// <summary>
    /// Platform ids this account is linked to. Logins and binds add to it and Logout empties it,
    /// and isPlatformAccount is true whenever it holds any entry.
    /// </summary>
    private List<Int32> platforms = new List<Int32>();
    /// <summary>
    /// Set by the platform logins and binds shown here; guest login leaves it as it was.
    /// </summary>
    private Int32 platform;
    /// <summary>
    /// Session token from the HTTP login, sent again to the TCP server by LoginServer.
    /// </summary>
    private string token = string.Empty;
    private string headurl = string.Empty;
    /// <summary>
    /// Milliseconds since 1970-01-01. It comes from login results or is set after a successful
    /// payment.
    /// </summary>
    private Int64 chargeTime;
    [SerializeField]
    private AccountData account = new AccountData();
    [SerializeField]
    public HttpMessage.ConfigResult config = new HttpMessage.ConfigResult();
    [SerializeField]
    private GameData game = new GameData();
    /// <summary>
    /// Loads begun through loadStart and not yet ended; isLoadingData is true while this is above
    /// zero.
    /// </summary>
    private int loadThread = 0;

    //  account

    public Int64 AccountID       { get { return accountId; } }
    /// <summary>
    /// A null or empty nickname shows a fixed placeholder name instead.
    /// </summary>
    public string NickName       { get { return string.IsNullOrEmpty(nickname) ? "游客" : nickname; } }
    public string CreateTime     { get { return account.createTime; } }
    public Boolean isPlatformAccount { get { return platforms.Count > 0; } }
    /// <summary>
    /// Example: a chargeTime of 86,400,000 gives 1970-01-02 00:00, and 0 gives 1970-01-01.
    /// </summary>
    public DateTime FirstCongTime { get { return new DateTime(1970, 1, 1).AddMilliseconds(chargeTime); } }
    public Boolean TodayFirst     { get { return !account.IsTodayLogin; } }
    /// <summary>
    /// Logout resets accountId to 0, so this is false after logout and before any login succeeds.
    /// </summary>
    public Boolean isOnline      { get { return accountId > 0; } }
    public Boolean isPlatform(Int32 platform) {
        return platforms.Contains(platform);
    }

    //  guide

    public Boolean isGuide(Int32 guideID) { return account.nextGuideID == guideID; }
    public Boolean hasGuide(Int32 guideID) { return account.guides.Contains(guideID); }
    public void GuideFinish() {
        // Saving right after the step is recorded keeps finished guide progress across restarts.
        account.GuideFinish();
        account.Save(Path, "account.txt");
    }

    //  game state

    public Int32 Money           { get { return game.leftMoney; } }
    public Int32 Ticket          { get { return game.fressTimes; } }
    public Int32 Accumulate      { get { return game.accumulate; } }
    /// <summary>
    /// The logins assign the headurl field directly and raise onHeadIconUpdate themselves; only
    /// outside callers go through this setter.
    /// </summary>
    public string HeadURL {
        get { return headurl; }
        set {
            headurl = value;
            onHeadIconUpdate(headurl);
        }
    }

    //  loader

    private void loadStart() {
        // Must be paired with loadEnd. A missing end keeps isLoadingData true, so login and bind
        // callbacks never fire; an extra end lets them fire early.
        loadThread++;
        onLoadStart();
    }

    private void loadEnd() {
        loadThread--;
        onLoadEnd();
    }

    /// <summary>
    /// The TCP handlers are attached first. The account file is then loaded and written straight
    /// back, and only after that is the Start scene loaded.
    /// </summary>
    protected override void Awake() {
        ResponsePack<TcpMessage.RecvDistributeOrder>.callBack += OnDistributeOrder;
        ResponsePack<TcpMessage.RecvAccumulateUpdate>.callBack += OnAccumulateUpdate;
        ResponsePack<TcpMessage.RecvUseGameDevice>.callBack += OnUseGameDevice;
        ResponsePack<TcpMessage.RecvLogin>.callBack += this.onServerLogin;
        ResponsePack<TcpMessage.RecvSyncOrder>.callBack += this.onSyncOrder;
        base.Awake ();
        account.Load(Path, "account.txt");
        account.Save(Path, "account.txt");
        SceneManager.LoadScene("Start");
    }

    /// <summary>
    /// The ResponsePack callbacks are static, so they are removed here to stop replies reaching a
    /// destroyed manager; Logout then clears the session.
    /// </summary>
    void OnDestroy() {
        ResponsePack<TcpMessage.RecvDistributeOrder>.callBack -= OnDistributeOrder;
        ResponsePack<TcpMessage.RecvAccumulateUpdate>.callBack -= OnAccumulateUpdate;
        ResponsePack<TcpMessage.RecvUseGameDevice>.callBack -= OnUseGameDevice;
        ResponsePack<TcpMessage.RecvLogin>.callBack -= this.onServerLogin;
        ResponsePack<TcpMessage.RecvSyncOrder>.callBack -= this.onSyncOrder;
        Logout();
    }

    /// <summary>
    /// Used as the WaitWhile predicate in onAccountLogin and onAccountBind.
    /// </summary>
    private Boolean isLoadingData() {
        return loadThread > 0;
    }

    //  login

    public void Logout() {
        // Only the session fields are cleared. Nickname, head URL, balances and account data keep
        // their last values until the next login overwrites them.
        Debug.Log("User Logout");
        Umeng.GA.ProfileSignOff();
        accountId = 0;
        token = string.Empty;
        platform = 0;
        platforms.Clear();
    }

    public void BindPlatform(Action<Int32> callback) {
        // Auto login is switched off before a fresh non-guest authorization. Success goes to Bind
        // against the current AccountID, and a failed authorization reports 502.
        SingletonBehaviour<NorvelinSDK>.getInstance().ChangeAutoLogin(false);
        SingletonBehaviour<NorvelinSDK>.getInstance().Authorize(false, (auth) => {
            if(auth.result.Equals("success")) {
                SingletonBehaviour<AccountManager>.getInstance().Bind(auth.platform, auth.id, auth.token, callback);
            }
            else if(callback != null) {
                callback(502);//The user authorized failed.
            }
        });
    }

    public void LoginPlatform(Boolean bGuest, Action<Int32> callback) {
        // An account already linked to a platform reports 0 at once, without authorizing again.
        if (!isPlatformAccount) {
            SingletonBehaviour<NorvelinSDK>.getInstance().Authorize(bGuest, (auth) => {
                if(auth.result.Equals("success")) {
                    SingletonBehaviour<AccountManager>.getInstance().Login(auth.platform, auth.id, auth.token, callback);
                }
                else if(callback != null) {
                    callback(502);//The user authorized failed.
                }
            });
        }
        else if(callback != null) {
            callback(0);//Login Success!
        }
    }

    public void Login(Int32 platform, String id, String token, Action<Int32> callback) {
        // A platform value that matches no case does nothing, and the callback is never called.
        switch(platform) {
            case NorvelinSDK.GUEST:
            GuestLogin(id, callback);
            break;
            case NorvelinSDK.NORVELIN:
            NorvelinLogin(id, token, callback);
            break;
            case NorvelinSDK.WECHAT:
            WechatLogin(id, token, callback);
            break;
            case NorvelinSDK.QQ:
            QQLogin(id, token, callback);
            break;
            case NorvelinSDK.WEIBO:
            WeiboLogin(id, token, callback);
            break;
            case NorvelinSDK.ALI:
            AliLogin(id, token, callback);
            break;
        }
    }

    public void Bind(Int32 platform, String id, String token, Action<Int32> callback) {
        // GUEST has no case here, so binding with it falls to the default and reports 502, like
        // any unknown platform.
        switch (platform) {
            case NorvelinSDK.NORVELIN:
            NorvelinBind(id, token, callback);
            break;
            case NorvelinSDK.WECHAT:
            WechatBind(id, token, callback);
            break;
            case NorvelinSDK.QQ:
            QQBind(id, token, callback);
            break;
            case NorvelinSDK.WEIBO:
            WeiboBind(id, token, callback);
            break;
            case NorvelinSDK.ALI:
            AliBind(id, token, callback);
            break;
            default:
            if (callback != null) {
                callback(502);
            }
            break;
        }
    }

    private IEnumerator onAccountLogin(Int32 errcode, Action<Int32> callback) {
        // Holds the result until no counted load is running, then passes errcode through
        // unchanged; onAccountBind below works the same way.
        yield return new WaitWhile(isLoadingData);
        if (callback != null) {
            callback(errcode);
        }
    }

    private IEnumerator onAccountBind(Int32 errcode, Action<Int32> callback) {
        yield return new WaitWhile(isLoadingData);
        if (callback != null) {
            callback(errcode);
        }
    }

    //  guest

    private void GuestLogin(String deviceid, Action<Int32> callback, bool registered = false) {
        // registered is true only on the retry after GuestRegister. A second failure therefore
        // goes straight to the callback instead of registering again.
        HttpMessage.GuestLoginRequest req = new HttpMessage.GuestLoginRequest();
        req.deviceid = deviceid;
        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.GuestLoginResult>(req, (result) => {
            if (result.errcode == 0) {
                UpdateFreeTime(result.freefees);
                UpdateMoney(result.money);
                accountId = result.guestno;
                onUserIDUpdate();
                nickname = result.nickname;
                onNameUpdate();
                // Linked platforms are read from the guest record: a non-empty xyid adds NORVELIN
                // and a non-empty wxid adds WECHAT.
                if (!String.IsNullOrEmpty(result.xyid))
                    platforms.Add(NorvelinSDK.NORVELIN);
                if (!String.IsNullOrEmpty(result.wxid))
                    platforms.Add(NorvelinSDK.WECHAT);
                this.token = result.token;
                chargeTime = result.chargeTime;
                headurl = result.headurl;
                onHeadIconUpdate(headurl);
                // Only success waits for loads to settle; both failure branches below report at
                // once.
                StartCoroutine(onAccountLogin(result.errcode, callback));
            }
            else if (registered) {
                if (callback != null) {
                    callback(result.errcode);
                }
            }
            else {
                // A failed guest login is treated as an unknown device: register, then retry the
                // login once.
                GuestRegister(deviceid, (errcode) => {
                    if (errcode == 0) {
                        GuestLogin(deviceid, callback, true);
                    }
                    else if (callback != null) {
                        callback(errcode);
                    }
                });
            }
        });
    }

    private void GuestRegister(String deviceid, Action<Int32> callback) {
        HttpMessage.GuestRegisterRequest req = new HttpMessage.GuestRegisterRequest();
        req.deviceid = deviceid;
        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.GuestRegisterResult>(req, (result) => {
            if (result.errcode == 0) {
                // The id is already set here, but GuestLogin then logs in again to get the token
                // and balances.
                accountId = result.guestno;
                onUserIDUpdate();
            }
            if (callback != null) {
                callback(result.errcode);
            }
        });
    }

    //  norvelin

    private void NorvelinBind(String deviceid, String token, Action<Int32> callback) {
        HttpMessage.BindNorvelinRequest req = new HttpMessage.BindNorvelinRequest();
        req.token = token;
        req.deviceid = deviceid;
        // The platform is attached to the current guest number, so a guest login must have set
        // AccountID first.
        req.guestno = AccountID;
        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.BindNorvelinResult>(req, (bind) => {
            if (bind.errcode == 0) {
                nickname = bind.nickname;
                platform = NorvelinSDK.NORVELIN;
                platforms.Add(NorvelinSDK.NORVELIN);
                onNameUpdate();
                account.Save(Path, "account.txt");
            }
            // Failures also pass through this wait, so the callback receives bind.errcode either
            // way.
            StartCoroutine(onAccountBind(bind.errcode, callback));
        });
    }

    private void NorvelinLogin(String deviceid, String token, Action<Int32> callback) {
        HttpMessage.NorvelinLoginRequest req = new HttpMessage.NorvelinLoginRequest();
        req.token = token;
        req.deviceid = deviceid;
        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.NorvelinLoginResult>(req, (result) => {
            if (result.errcode == 0) {
                accountId = result.guestno;
                platform = NorvelinSDK.NORVELIN;
                platforms.Add(NorvelinSDK.NORVELIN);
                onUserIDUpdate();
                nickname = result.name;
                onNameUpdate();
                UpdateFreeTime(result.freeTimes);
                UpdateMoney(result.leftMoney);
                this.token = result.token;
                chargeTime = result.chargeTime;
                headurl = result.headurl;
                onHeadIconUpdate(headurl);
            }
            // Runs for both outcomes; on failure no field has changed and only errcode reaches the
            // callback.
            StartCoroutine(onAccountLogin(result.errcode, callback));
        });
    }

    //  wechat

    private void WechatLogin(String openid, String token, Action<Int32> callback) {
        HttpMessage.WechatLoginRequest req = new HttpMessage.WechatLoginRequest();
        // The platform token is sent in the CODE field; this request sends no device id.
        req.CODE = token;
        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.WechatLoginResult>(req, (result) => {
            if (result.errcode == 0) {
                accountId = result.guestno;
                platform = NorvelinSDK.WECHAT;
                platforms.Add(NorvelinSDK.WECHAT);
                onUserIDUpdate();
                nickname = result.name;
                onNameUpdate();
                UpdateFreeTime(result.freeTimes);
                UpdateMoney(result.leftMoney);
                this.token = result.token;
                chargeTime = result.chargeTime;
                headurl = result.headurl;
                onHeadIconUpdate(headurl);
            }
            StartCoroutine(onAccountLogin(result.errcode, callback));
        });
    }

    private void WechatBind(String openid, String token, Action<Int32> callback) {
        HttpMessage.WechatBindRequest req = new HttpMessage.WechatBindRequest();
        req.CODE = token;
        // As with NorvelinBind, the binding goes to the guest number currently held in AccountID.
        req.guestno = AccountID;
        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.WechatBindResult>(req, (result) => {
            if (result.errcode == 0) {
                nickname = result.nickname;
                platform = NorvelinSDK.WECHAT;
                platforms.Add(NorvelinSDK.WECHAT);
                onNameUpdate();
                account.Save(Path, "account.txt");
            }
            StartCoroutine(onAccountBind(result.errcode, callback));
        });
    }

    //  pay

    public void Pay(Int64 pid, String sOrderId, String sProductName, String sProductDescription, String sPrice, Action<ElnoNor.PayResult> callback) {
        PayItem item = SingletonBehaviour<PayItemManager>.getInstance()[pid];
        Umeng.AppTrack.BeginPay(accountId.ToString(), sOrderId, "1", sPrice);
        Debug.Log(String.Format("onPay OrderId={0}, ProductName={1}, Description={2}, Price={3}", sOrderId, sProductName, sProductDescription, sPrice));
        // pid, order id and price are captured by the lambda, because onPayResult needs them
        // together with the SDK result.
        SingletonBehaviour<NorvelinSDK>.getInstance().Pay(sOrderId, sProductName, sProductDescription, sPrice, (pay) => onPayResult(pid, sOrderId, callback, pay, sPrice));
    }

    //  server login

    public void LoginServer() {
        // Must follow a successful HTTP login, which supplies the guest number and token; the
        // reply comes back through onServerLogin.
        TcpMessage.LoginRequest login = new TcpMessage.LoginRequest();
        login.guestno = AccountID.ToString();
        login.token = token;
        login.os_version = "Android";
        login.os_type = "";
        login.major_version = SingletonBehaviour<NorvelinSDK>.getInstance().VersionCode;
        login.minor_version = "0";
        SingletonBehaviour<TcpRequest>.getInstance().Send(login);
    }

    private void onServerLogin(TcpMessage.RecvLogin result) {
        if (result.result == 0) {
            Umeng.AppTrack.Register(accountId.ToString());
            Umeng.AppTrack.Login(accountId.ToString());
            Umeng.AppTrack.CreateRole(accountId.ToString());
            // Subscribers start their loads here, which raises loadThread. Any onAccountLogin or
            // onAccountBind still waiting then holds until those loads end.
            onLogin(loadStart, loadEnd);
            account.createTime = result.createtime;
            account.Login();
            account.Save(Path, "account.txt");
            // Requests the accumulate total and then the order sync; the replies arrive in
            // OnAccumulateUpdate and onSyncOrder.
            UpdateAccumulate();
            var sync = new TcpMessage.SyncOrderRequest();
            SingletonBehaviour<TcpRequest>.getInstance().Send(sync);
        }
    }

    private void onSyncOrder(TcpMessage.RecvSyncOrder result) {
        if (result.result == 0) {
            // The server's balance replaces the local one rather than being added to it.
            UpdateMoney(result.money);
        }
    }

    private void onPayResult(Int64 pid, String orderId, Action<ElnoNor.PayResult> callback, ElnoNor.PayResult result, String sPrice) {
        if (result.result == "success") {
            PayItem item = SingletonBehaviour<PayItemManager>.getInstance()[pid];
            Umeng.AppTrack.FinishPay(accountId.ToString(), orderId, "1", sPrice);
            // Example: a price of 600 gives an amount of 6.0. A pid with no PayItem reports 0
            // amount and 0 coins.
            float amount = item != null ? item.price * 0.01f : 0f;
            // payType chooses the analytics pay source; any value other than the two named ones is
            // reported as Source30.
            if ("AliPay" == result.payType) {
                Umeng.GA.Pay(amount, Umeng.GA.PaySource.支付宝, item != null ? item.getCoin() : 0);
            }
            else if ("WxPay" == result.payType) {
                Umeng.GA.Pay(amount, Umeng.GA.PaySource.财付通, item != null ? item.getCoin() : 0);
            }
            else {
                Umeng.GA.Pay(amount, Umeng.GA.PaySource.Source30, item != null ? item.getCoin() : 0);
            }
            // Stored in the same millisecond form that FirstCongTime reads back.
            chargeTime = (Int64)(DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds;
        }
        // Order polling starts whatever the result, and the caller's callback runs straight away
        // without waiting for it.
        StartCoroutine(onPayResult(orderId));
        if (callback != null) {
            callback(result);
        }
    }

    private IEnumerator onPayResult(string orderid) {
        // The order is requested three times, at about 5, 35 and 95 seconds after the result. Each
        // successful reply sets the balance absolutely in OnDistributeOrder, so repeated replies
        // don't add money twice.
        yield return new WaitForSeconds(5.0f);
        TcpMessage.DistributeOrderRequest req1 = new TcpMessage.DistributeOrderRequest();
        req1.orderid = orderid;
        SingletonBehaviour<TcpRequest>.getInstance().Send(req1);
        yield return new WaitForSeconds(30.0f);
        TcpMessage.DistributeOrderRequest req2 = new TcpMessage.DistributeOrderRequest();
        req2.orderid = orderid;
        SingletonBehaviour<TcpRequest>.getInstance().Send(req2);
        yield return new WaitForSeconds(60.0f);
        TcpMessage.DistributeOrderRequest req3 = new TcpMessage.DistributeOrderRequest();
        req3.orderid = orderid;
        SingletonBehaviour<TcpRequest>.getInstance().Send(req3);
    }

    private void OnDistributeOrder(TcpMessage.RecvDistributeOrder result) {
        if (result.result == 0) {
            UpdateMoney(result.money);
        }
    }

    public void UpdateNickname(String nickname, Action<HttpMessage.EditNickNameResult> callback) {
        HttpMessage.EditNickNameRequest req = new HttpMessage.EditNickNameRequest();
        req.name = nickname;
        SingletonBehaviour<HttpRequest>.getInstance().Request<HttpMessage.EditNickNameResult>(req, (result) => {
            if (result.errcode == 0) {
                // The name stored is the one the server returns, not the one requested.
                this.nickname = result.nickname;
                onNameUpdate();
            }
            if (callback != null) {
                callback(result);
            }
        });
    }

    public void AddFreeTime(Int32 free) {
        // The Add methods change a value by a delta and the Update methods replace it; each pair
        // raises the same event.
        game.fressTimes += free;
        onTicketUpdate();
    }

    public void UpdateFreeTime(Int32 free) {
        game.fressTimes = free;
        onTicketUpdate();
    }

    public void AddMoney(Int32 money) {
        game.leftMoney += money;
        onMoneyUpdate();
    }

    public void UpdateMoney(Int32 money) {
        game.leftMoney = money;
        onMoneyUpdate();
    }

    public void AddAccumulate(Int32 point) {
        game.accumulate += point;
        onAccumulateUpdate();
    }
    public void UpdateAccumulate() {
        // This overload only sends a request. The new total arrives in OnAccumulateUpdate, which
        // passes it to the Int32 overload.
        TcpMessage.AccumulateUpdateRequest req = new TcpMessage.AccumulateUpdateRequest();
        SingletonBehaviour<TcpRequest>.getInstance().Send(req);
    }

    public void UpdateAccumulate(Int32 point) {
        game.accumulate = point;
        onAccumulateUpdate();
    }

    private void OnAccumulateUpdate(TcpMessage.RecvAccumulateUpdate result) {
        if (result.result == 0) {
            UpdateAccumulate(result.point);
        }
    }

    private void OnUseGameDevice(TcpMessage.RecvUseGameDevice result) {
        if (result.result == 0) {
            // A successful device use triggers a fresh accumulate request instead of a local
            // change.
            UpdateAccumulate();
        }
    }
}
