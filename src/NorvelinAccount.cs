/*
 * Runs the account and payment panels of a login SDK view, keeping the user's login choice in a
 * small JSON cache file under the persistent data path. onCreate loads that cache, wires each
 * child panel's events to handler methods here and hides every panel; the public entry points
 * Authorize, Pay, Share and Upgrade then show the panel needed or finish at once. Handlers send
 * login, register, password-change and order-signing requests through HttpRequest, update and save
 * the shared static cache, and report the outcome as a JSON string through onResponse. Most
 * finished flows close the whole view with RemoveView.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class NorvelinAccount : UIView
{
    [SerializeField]
    Norvelin_Entry entry;
    [SerializeField]
    Norvelin_Login login;
    [SerializeField]
    Norvelin_Regist regist;
    [SerializeField]
    Norvelin_ChangePwd changePwd;
    [SerializeField]
    Norvelin_ChangeAccount changeAccount;
    [SerializeField]
    Norvelin_Pay pay;
    [SerializeField]
    Norvelin_Share share;
    [SerializeField]
    Norvelin_Upgrade upgrade;

    [SerializeField]
    GameObject errBoard;
    [SerializeField]
    Text errMsg;

    [SerializeField]
    RectTransform background;

    static Action<string> nn;
    static Dictionary<string, int> np;

    /// <summary>
    /// Starts with an empty handler, so invoking it is safe before any callback is added. Authorize
    /// and Pay add their callbacks with +=, so callbacks from earlier calls on the same view stay
    /// subscribed and receive every later response too.
    /// </summary>
    event Action<string> onResponse = (string resp) => { };

    /// <summary>
    /// Static, so the cached login state is shared by every instance and survives RemoveView.
    /// Handlers change it and call Save to write it to "sdk.cache".
    /// </summary>
    public static Account data = new Account();
    protected static string Path { get { return Application.persistentDataPath; } }

    /// <summary>
    /// Holds the persisted login state, with public fields that LitJson writes and reads by name.
    /// </summary>
    public class Account
    {
        public long mobilePhone = 0;
        public int platform = 0;
        public bool autoLogin = true;

        public string passwd = string.Empty;

        public Account()
        {

        }

        //以文本格式读取存储数据
        public void Load(string path, string filename)
        {
            // If the file is missing, the fields keep their current values, which are the defaults
            // on a fresh Account.
            var file = new FileInfo(path + "//" + filename);
            if (file.Exists)
            {
                Debug.Log("Read File: " + file.FullName);
                StreamReader sr = file.OpenText();
                string info = sr.ReadToEnd();
                Debug.Log("Load sdk data");
                // A malformed file is only logged as a warning, and the fields are left unchanged.
                // The reader is still closed afterwards.
                try
                {
                    Account obj = JsonMapper.ToObject<Account>(info);
                    if (obj != null)
                    {
                        this.mobilePhone = obj.mobilePhone;
                        this.passwd = obj.passwd;
                        this.autoLogin = obj.autoLogin;
                        this.platform = obj.platform;
                    }
                }
                catch (Exception exc)
                {
                    Debug.LogWarning(exc.Message);
                }
                sr.Close();
                sr.Dispose();
            }
        }
        //以文本格式存储数据
        public void Save(string path, string filename)
        {
            // Creates the directory if needed, then overwrites the whole file with one JSON line
            // holding all four fields.
            var dir = new DirectoryInfo(path);
            if (!dir.Exists)
            {
                dir.Create();
            }

            var file = new FileInfo(path + "//" + filename);
            StreamWriter sw = file.CreateText();
            sw.WriteLine(JsonMapper.ToJson(this));
            sw.Close();
            sw.Dispose();
        }
    }

    /// <summary>
    /// Writes the change to disk at once, so the next Authorize call uses the new auto-login
    /// setting.
    /// </summary>
    public static void ChangeConfigAutoLogin(bool auto)
    {
        data.autoLogin = auto;
        data.Save(Path, "sdk.cache");
    }

    protected override void onCreate()
    {
        base.onCreate();

        // Loads the cache before any panel is shown, because Authorize and onNorveLinEntry decide
        // what to show from these saved values.
        data.Load(Path, "sdk.cache");

        entry.onNorveLinEntry += onNorveLinEntry;
        entry.onWechatEntry += onWechatEntry;
        entry.onGuestEntry += onGuestEntry;
        entry.onLoginCancel += onLoginCancel;
        entry.Hide();

        login.onLogin += onLoginNorvelin;
        login.onLoginCancel += onLoginCancel;
        login.Hide();

        regist.onVerification += onVerification;
        regist.onRegistAccount += onRegistAccont;
        regist.Hide();

        changePwd.onVerification += onVerification;
        changePwd.onChangePassword += onChangePassword;
        changePwd.Hide();

        changeAccount.onChangeAccount += onChangeAccount;
        changeAccount.Hide();

        pay.onAliPay += onAliPay;
        pay.onWxPay += onWxPay;
        pay.onPayCancel += onPayCancel;
        pay.Hide();

        share.onShareCancel += onShareCancel;
        share.onWxShareMsg += onWxShareMsg;
        share.onWxShareTimeline += onWxShareTimeline;
        share.Hide();

        // The upgrade panel's cancel reuses the share-cancel handler, which only closes the view.
        upgrade.onUpgradeCancel += onShareCancel;
        upgrade.Hide();

        errBoard.gameObject.SetActive(false);
    }

    /// <summary>
    /// Codes 101 to 113 each show a fixed message on the error board; any other code hides the
    /// board. In every case the board is hidden again after 30 seconds. The wait runs inside the
    /// coroutine, so StopAllCoroutines in onChangeAccount also cancels a pending hide.
    /// </summary>
    IEnumerator ShowErrorMsg(int code)
    {
        Debug.Log("ShowErrorMsg : " + code);
        switch (code)
        {
            case 101:
                errBoard.gameObject.SetActive(true);
                errMsg.text = "用户已存在";
                break;
            case 102:
                errBoard.gameObject.SetActive(true);
                errMsg.text = "手机号码已存在";
                break;
            case 103:
                errBoard.gameObject.SetActive(true);
                errMsg.text = "邮箱已存在";
                break;
            case 104:
                errBoard.gameObject.SetActive(true);
                errMsg.text = "解密失败";
                break;
            case 105:
                errBoard.gameObject.SetActive(true);
                errMsg.text = "用户名或密码不正确";
                break;
            case 106:
                errBoard.gameObject.SetActive(true);
                errMsg.text = "校验失败";
                break;
            case 107:
                errBoard.gameObject.SetActive(true);
                errMsg.text = "用户不存在";
                break;
            case 108:
                errBoard.gameObject.SetActive(true);
                errMsg.text = "服务器异常";
                break;
            case 109:
                errBoard.gameObject.SetActive(true);
                errMsg.text = "设备id不正确";
                break;
            case 110:
                errBoard.gameObject.SetActive(true);
                errMsg.text = "数据库异常";
                break;
            case 111:
                errBoard.gameObject.SetActive(true);
                errMsg.text = "JSON解析错误";
                break;
            case 112:
                errBoard.gameObject.SetActive(true);
                errMsg.text = "手机验证码错误";
                break;
            case 113:
                errBoard.gameObject.SetActive(true);
                errMsg.text = "手机验证码过期";
                break;
            default:
                errBoard.gameObject.SetActive(false);
                break;
        }

        yield return new WaitForSeconds(30f);

        errBoard.gameObject.SetActive(false);
    }

    /// <summary>
    /// Matches a few SMS-service status strings in the same way as the numeric overload, including
    /// a non-error status that tells the user a voice call with the code is on its way.
    /// </summary>
    IEnumerator ShowErrorMsg(string msg)
    {
        Debug.Log("ShowErrorMsg2 : " + msg);
        switch (msg) {
            case "isv.MOBILE_NUMBER_ILLEGAL":
                errBoard.gameObject.SetActive(true);
                errMsg.text = "手机号码不存在";
                break;
            case "isv.BUSINESS_LIMIT_CONTROL":
                errBoard.gameObject.SetActive(true);
                errMsg.text = "请求验证码太频繁，请稍后再试";
                break;
            case "isv.BUSINESS_OK":
                errBoard.gameObject.SetActive(true);
                errMsg.text = "电话已呼出，会告知验证码，请注意接听";
                break;
            default:
                errBoard.gameObject.SetActive(false);
                break;
        }

        yield return new WaitForSeconds(30f);

        errBoard.gameObject.SetActive(false);
    }

    public void Authorize(bool useGuest, Action<string> callback)
    {
        onResponse += callback;

        // With auto-login on, the saved platform picks the route. For example, a cached GUEST
        // platform with useGuest true logs in as guest at once and shows no panel. With useGuest
        // false it shows the entry panel instead.
        if (data.autoLogin)
        {
            switch (data.platform)
            {
                case NorvelinSDK.GUEST:
                    if (useGuest)
                      onGuestEntry();
                    else
                      entry.Show(useGuest);
                    break;
                case NorvelinSDK.NORVELIN:
                    onNorveLinEntry();
                    break;
                case NorvelinSDK.QQ:
                    onQQEntry();
                    break;
                case NorvelinSDK.WECHAT:
                    onWechatEntry();
                    break;
                case NorvelinSDK.WEIBO:
                    onWeiboEntry();
                    break;
                case NorvelinSDK.ALI:
                    onAliEntry();
                    break;
                default:
                    entry.Show(useGuest);
                    break;
            }
        }
        else
        {
            entry.Show(useGuest);
        }
    }

    void onLoginNorvelin(long mobilePhone, string passwd, bool autoLogin)
    {
        // Returns without any response when the phone is 0 or the password is empty, so the panels
        // stay as they are.
        if (mobilePhone == 0 || string.IsNullOrEmpty(passwd)) return;

        login.Hide();
        // Shows the change-account panel for the 5-second window that waitForChangeAccount waits
        // out.
        changeAccount.Show(mobilePhone);

        var req = new ElnoNor.NorvelinLogonRequest();
        req.data.mobilephone = mobilePhone;
        req.data.userpwd = passwd;
        req.data.deviceid = NorvelinSDK.getInstance().DeviceID;

        //cache mobilePhone & passwd when request account logon
        data.mobilePhone = mobilePhone;
        // The credentials are saved before the request is sent, so a failed login in
        // waitForChangeAccount must clear them again.
        data.passwd = passwd;
        data.autoLogin = autoLogin;
        data.platform = NorvelinSDK.NORVELIN;
        data.Save(Path, "sdk.cache");
        // The result goes to a coroutine instead of being handled here, so that onChangeAccount
        // can still stop it during the wait.
        HttpRequest.getInstance().Request<ElnoNor.LogonResult>(req, result =>
        {
            StartCoroutine(waitForChangeAccount(result));
        });
    }

    IEnumerator waitForChangeAccount(ElnoNor.LogonResult result)
    {
        // This delay is the window in which the user can press change account. onChangeAccount
        // then calls StopAllCoroutines, and this result is dropped.
        yield return new WaitForSeconds(5f);

        // The response id is the device id, not the phone number, and the token comes from the
        // logon response.
        if (result.result == "SUCCESS")
        {
            ElnoNor.AuthResult resp = new ElnoNor.AuthResult();
            resp.result = "success";
            resp.id = NorvelinSDK.getInstance().DeviceID;
            resp.token = result.response.token;
            resp.platform = NorvelinSDK.NORVELIN;
            onResponse(LitJson.JsonMapper.ToJson(resp));
            RemoveView();
        }
        else
        {
            //reset cache mobilePhone & passwd to default.
            data.mobilePhone = 0L;
            // Clearing the credentials stops onNorveLinEntry from retrying them automatically next
            // time, while autoLogin and platform keep their values.
            data.passwd = string.Empty;
            data.Save(Path, "sdk.cache");
            changeAccount.Hide();
            login.Show(data.autoLogin);
            StartCoroutine(ShowErrorMsg(result.errcode));
        }
    }

    void onLoginCancel()
    {
        // Unlike the success paths, this closes the view before sending the cancel response.
        RemoveView();
        ElnoNor.AuthResult resp = new ElnoNor.AuthResult();
        resp.result = "cancel";
        resp.msg = "User Cancelled";
        onResponse(LitJson.JsonMapper.ToJson(resp));
    }

    void onNorveLinEntry()
    {
        entry.Hide();
        // Logs in silently only when auto-login is on and both a phone and a password are cached.
        // Otherwise it shows the login form, passing the current auto-login flag to it.
        if (data.autoLogin && data.mobilePhone != 0L && !string.IsNullOrEmpty(data.passwd))
        {
            onLoginNorvelin(data.mobilePhone, data.passwd, data.autoLogin);
        }
        else
        {
            login.Show(data.autoLogin);
        }
    }

    void onWechatEntry()
    {
        // This hands off to the native WeChat login and closes the view; no response is sent from
        // this class on this path.
        NorvelinSDK.getInstance().WxLogin();
        RemoveView();
    }

    void onQQEntry()
    {
        ElnoNor.AuthResult resp = new ElnoNor.AuthResult();
        resp.result = "fail";
        resp.msg = "Not Implemented";
        onResponse(LitJson.JsonMapper.ToJson(resp));
        RemoveView();
    }

    void onWeiboEntry()
    {
        ElnoNor.AuthResult resp = new ElnoNor.AuthResult();
        resp.result = "fail";
        resp.msg = "Not Implemented";
        onResponse(LitJson.JsonMapper.ToJson(resp));
        RemoveView();
    }

    void onAliEntry()
    {
        //支付宝
        ElnoNor.AuthResult resp = new ElnoNor.AuthResult();
        resp.result = "fail";
        resp.msg = "Not Implemented";
        onResponse(LitJson.JsonMapper.ToJson(resp));
        RemoveView();
    }

    void onGuestEntry()
    {
        // Saving GUEST with auto-login on means a later Authorize(true, ...) goes straight back to
        // this method. The response carries the device id and no token.
        data.autoLogin = true;
        data.platform = NorvelinSDK.GUEST;
        data.Save(Path, "sdk.cache");
        ElnoNor.AuthResult resp = new ElnoNor.AuthResult();
        resp.result = "success";
        resp.id = NorvelinSDK.getInstance().DeviceID;
        resp.platform = NorvelinSDK.GUEST;
        onResponse(LitJson.JsonMapper.ToJson(resp));
        RemoveView();
    }

    void onVerification(long mobilePhone)
    {
        var req = new ElnoNor.VerificationRequest();
        req.data.mobilephone = mobilePhone;
        
        // Whatever code the verification request returns goes to the error board, which hides it
        // for codes outside 101 to 113.
        HttpRequest.getInstance().Request<ElnoNor.VerificationResult>(req, result =>
        {
            StartCoroutine(ShowErrorMsg(result.errcode));
        });
    }

    void onRegistAccont(long mobilePhone, string passwd, string code)
    {
        var req = new ElnoNor.RegisterRequest();
        req.data.deviceid = NorvelinSDK.getInstance().DeviceID;
        req.data.mobilephone = mobilePhone;
        req.data.userpwd = passwd;
        req.data.verifycode = code;

        HttpRequest.getInstance().Request<ElnoNor.RegisterResult>(req, result =>
        {
            // Only the phone and password are cached here; platform and autoLogin keep their
            // earlier values.
            if (result.result == "SUCCESS")
            {
                //cache mobilePhone & passwd when request register logon
                data.mobilePhone = mobilePhone;
                data.passwd = passwd;
                data.Save(Path, "sdk.cache");
                ElnoNor.AuthResult resp = new ElnoNor.AuthResult();
                resp.result = "success";
                resp.id = NorvelinSDK.getInstance().DeviceID;
                resp.token = result.response.token;
                resp.platform = NorvelinSDK.NORVELIN;
                onResponse(LitJson.JsonMapper.ToJson(resp));
                RemoveView();
            }
            else
            {
                StartCoroutine(ShowErrorMsg(result.errcode));
            }
        });
    }

    void onChangePassword(long mobilePhone, string passwd, string code)
    {
        var chpwd = new ElnoNor.ChangePasswordRequest();
        chpwd.data.mobilephone = mobilePhone;
        chpwd.data.userpwd = passwd;
        chpwd.data.verifycode = code;

        // The two requests run in a chain: the password change first, then a logon with the new
        // password, which runs only if the change succeeded.
        HttpRequest.getInstance().Request<ElnoNor.ChangePasswordResult>(chpwd, (change) =>
        {
            if (change.result == "SUCCESS")
            {
                // Cached before the second request, so the logon failure branch below resets them
                // just as waitForChangeAccount does.
                data.mobilePhone = mobilePhone;
                data.passwd = passwd;
                data.Save(Path, "sdk.cache");
                var logon = new ElnoNor.NorvelinLogonRequest();
                logon.data.deviceid = NorvelinSDK.getInstance().DeviceID;
                logon.data.mobilephone = mobilePhone;
                logon.data.userpwd = passwd;
                // This logon result is handled at once, with no 5-second change-account window.
                HttpRequest.getInstance().Request<ElnoNor.LogonResult>(logon, (result) =>
                {
                    changePwd.Hide();
                    if (result.result == "SUCCESS")
                    {
                        ElnoNor.AuthResult resp = new ElnoNor.AuthResult();
                        resp.result = "success";
                        resp.id = NorvelinSDK.getInstance().DeviceID;
                        resp.token = result.response.token;
                        resp.platform = NorvelinSDK.NORVELIN;
                        onResponse(LitJson.JsonMapper.ToJson(resp));
                        RemoveView();
                    }
                    else
                    {
                        //reset cache mobilePhone & passwd to default.
                        data.mobilePhone = 0L;
                        data.passwd = string.Empty;
                        data.Save(Path, "sdk.cache");
                        login.Show(data.autoLogin);
                        StartCoroutine(ShowErrorMsg(result.errcode));
                    }
                });
            }
            else
            {
                StartCoroutine(ShowErrorMsg(change.errcode));
            }
        });
    }

    void onChangeAccount()
    {
        // Stops the pending waitForChangeAccount, so a login result that arrives during its wait
        // never reaches onResponse. It also ends any running error-message timers.
        StopAllCoroutines();
        changeAccount.Hide();
        login.Show(data.autoLogin);
    }

    public void Pay(string sOrderId, string sProductName, string sProductDescription, string sPrice, Action<string> callback)
    {
        // Shares the onResponse event with Authorize, so a login callback added earlier on the
        // same view also receives pay results.
        onResponse += callback;
        pay.Show(sOrderId, sProductName, sProductDescription, sPrice);
    }

    void onPayCancel()
    {
        Dictionary<string, object> _data = new Dictionary<string, object>();
        _data.Add("result", "cancel");
        _data.Add("msg", "User Cancel");
        onResponse(JsonMapper.ToJson(_data));
        RemoveView();
    }

    void onAliPay(string sOrderId, string sProductName, string sProductDescription, string sPrice)
    {
        var req = new ElnoNor.SignAliOrderRequest();

        // Packs the game id, account id, product name and order id into the trade number. For
        // example, game 7, account 42, product "gem" and order "A1" give "7-042-gem-A1".
        req.data.out_trade_no = GameManager.getInstance().GameId + "-0"
            + AccountManager.getInstance().AccountID + '-' + sProductName + "-" + sOrderId;
        req.data.subject = sProductName;
        req.data.body = sProductDescription;
        req.data.total_fee = sPrice;

        HttpRequest.getInstance().Request<ElnoNor.SignAliOrderResult>(req, (aliOrderResult) =>
        {
            // An empty signature is reported as a failed signing. A signed order goes to the
            // native Alipay call, and this class sends no further response for it.
            if (string.IsNullOrEmpty(aliOrderResult.sign))
            {
                Dictionary<string, object> _data = new Dictionary<string, object>();
                _data.Add("result", "fail");
                _data.Add("msg", "Sign Error");
                onResponse(JsonMapper.ToJson(_data));
                RemoveView();
            }
            else
            {
                // The order string passed to the native call is built from this local request, and
                // only the signature comes from the server.
                var order = req.urlEncode();
                AliPayTask(order, aliOrderResult.sign);
            }
        });
    }

    void AliPayTask(string order, string sign)
    {
        NorvelinSDK.getInstance().AliPay(order, sign);
        RemoveView();
    }

    void onWxPay(string sOrderId, string sProductName, string sProductDescription, string sPrice)
    {
        var req = new ElnoNor.SignWxOrderRequest();

        req.data.out_trade_no = sOrderId;
        req.data.body = sProductName;
        req.data.detail = sProductDescription;
        req.data.total_fee = sPrice;

        HttpRequest.getInstance().Request<ElnoNor.SignWxOrderResult>(req, (wxOrderResult) =>
        {
            // For WeChat, any non-empty retmsg counts as a signing failure, whatever its content.
            if (!string.IsNullOrEmpty(wxOrderResult.retmsg))
            {
                Dictionary<string, object> _data = new Dictionary<string, object>();
                _data.Add("result", "fail");
                _data.Add("msg", "Sign Error");
                onResponse(JsonMapper.ToJson(_data));
                RemoveView();
            }
            else
            {
                // The numeric timestamp is turned into a string because the native pay call takes
                // every argument as a string.
                WxPayTask(wxOrderResult.appid, wxOrderResult.partnerid, wxOrderResult.prepayid,
                                wxOrderResult.noncestr, wxOrderResult.timestamp.ToString(), wxOrderResult.package, wxOrderResult.sign);
            }
        });
    }

    void WxPayTask(string appId, string partnerId, string prepayId, string nonceStr, string timeStamp, string packageValue, string sign)
    {
        NorvelinSDK.getInstance().WxPay(appId, partnerId, prepayId, nonceStr, timeStamp, packageValue, sign);
        RemoveView();
    }

    public void Share()
    {
        share.Show();
    }

    void onShareCancel()
    {
        RemoveView();
    }

    void onWxShareMsg()
    {
        // Sends a fixed title and description to a chat message; onWxShareTimeline does the same
        // for the timeline. Both close the view without sending a response.
        NorvelinSDK.getInstance().WxShareText("Wechat Share Test", "Wechat Share Test", NorvelinSDK.WxShareScene.MESSAGE);
        RemoveView();
    }

    void onWxShareTimeline()
    {
        NorvelinSDK.getInstance().WxShareText("Wechat Share Test", "Wechat Share Test", NorvelinSDK.WxShareScene.TIMELINE);
        RemoveView();
    }

    public void Upgrade(string url)
    {
        // The panel's cancel is wired in onCreate to onShareCancel, which closes this view.
        upgrade.Show(url);
    }
}
