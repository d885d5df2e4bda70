using System;
using System.IO;
using UnityEngine;
using LitJson;

public class NorvelinSDK : SingletonBehaviour<NorvelinSDK>
{
    [Serializable]
    public class VersionInfo
    {
        public bool wxSupport;
        public string versionCode = string.Empty;
        public string versionName = string.Empty;
    }
    
    public enum WxShareScene
    {
        MESSAGE,   // 聊天界面
        TIMELINE   // 朋友圈
    }
    
    public const int UNKNOWN = 0;
    public const int GUEST   = 1;     // 游客登录
    public const int NORVELIN = 2;     // 网站登录
    public const int WECHAT  = 3;     // 微信登录
    public const int QQ      = 4;     // QQ登录
    public const int WEIBO   = 5;     // 微博登录
    public const int ALI     = 6;     // 支付宝登录

    private AndroidJavaClass player;
    private AndroidJavaObject activity;
    private AndroidJavaClass plugin;

#if UNITY_ANDROID
    [SerializeField]
    private Texture2D thumbnail;
#endif

    [SerializeField]
    private string  domain = string.Empty;   // 网站地址
    [SerializeField]
    private string  key = string.Empty;      // api key
    private string  deviceid = string.Empty; // 平板识别码
    private string  versionCode = string.Empty;
    private string  versionName = string.Empty;

    private Action<ElnoNor.AuthResult> onAuthResult = null;
    private Action<ElnoNor.PayResult> onPayResult = null;

    private bool wxSupport = false;

    public string Domain
    {
        get { return domain; }
    }

    public string Key
    {
        get { return key; }
    }

    public string DeviceID
    {
        get { return deviceid; }
    }

    public string VersionCode
    {
        get { return versionCode; }
    }

    public string VersionName
    {
        get { return versionName; }
    }

    public bool WxSupport
    {
        get { return wxSupport; }
    }

    protected override void Awake()
    {
        base.Awake();

#if UNITY_ANDROID
        player   = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        activity = player.GetStatic<AndroidJavaObject>("currentActivity");
        plugin   = new AndroidJavaClass("com.norvelin.unity.UnityPlugins");
        // Create
        plugin.CallStatic("Create", activity, GameManager.getInstance().GameId.ToString(), GameManager.getInstance().WxAppId, true);
        // 调用SDK初始化函数
        string ret = plugin.CallStatic<string>("SDKInit", activity, GameManager.getInstance().WxAppId, this.gameObject.name, "onPay", "onAuthorization");
        Debug.Log(ret);
        VersionInfo info = JsonMapper.ToObject<VersionInfo>(ret);
        
        versionCode      = info.versionCode;
        versionName      = info.versionName;
        wxSupport        = info.wxSupport;
        deviceid         = plugin.CallStatic<string>("getDeviceId", activity);
#endif
    }

#if UNITY_ANDROID
    private string ToBase64String(byte[] data)
    {
        return Convert.ToBase64String(data);
    }
#endif

    public void ChangeAutoLogin(bool auto)
    {
        NorvelinAccount.ChangeConfigAutoLogin(auto);
    }

    // 授权登录/游客登录
    public void Authorize(bool useGuest, Action<ElnoNor.AuthResult> onAuthResult)
    {
        this.onAuthResult = onAuthResult;
        NorvelinAccount account = UIRoot.Root.AddView<NorvelinAccount>("UI/U_NorvelinSDK", Vector3.zero, Vector3.one, Quaternion.identity);
        account.Authorize(useGuest, onAuthorization);
    }

    // 授权回调
    private void onAuthorization(string resp)
    {
        Debug.Log("onAuthResponse");
        if (this.onAuthResult != null)
            this.onAuthResult(HttpResponsePack.FromJson<ElnoNor.AuthResult>(resp));
    }

    // 微信授权登录
    public void WxLogin()
    {
        ElnoNor.AuthResult result = new ElnoNor.AuthResult();
        result.result   = "error";
        result.msg      = "unknown device";
        result.platform = WECHAT;
#if UNITY_ANDROID
        plugin.CallStatic("WxLogin", activity, GameManager.getInstance().WxAppId);
#endif
    }

    // 支付
    public void Pay(string sOrderId, string sProductName, string sProductDescription, string sPrice, Action<ElnoNor.PayResult> onPayResult)
    {
        this.onPayResult = onPayResult;
        NorvelinAccount account = UIRoot.Root.AddView<NorvelinAccount>("UI/U_NorvelinSDK", Vector3.zero, Vector3.one, Quaternion.identity);
        account.Pay(sOrderId, sProductName, sProductDescription, sPrice, onPay);
    }

    // 支付宝支付
    public void AliPay(string order, string sign)
    {
#if UNITY_ANDROID
        plugin.CallStatic("AliPay", activity, order, sign);
#endif
    }

    // 微信支付
    public void WxPay(string appId, string partnerId, string prepayId, string nonceStr, string timeStamp, string packageValue, string sign)
    {
#if UNITY_ANDROID
        plugin.CallStatic("WxPay", activity, appId, partnerId, prepayId, nonceStr, timeStamp, packageValue, sign);
#endif
    }

    // 支付回调
    private void onPay(string resp)
    {
        if (this.onPayResult != null)
            this.onPayResult(HttpResponsePack.FromJson<ElnoNor.PayResult>(resp));
    }

    // 分享接口
    public void Share()
    {
        NorvelinAccount account = UIRoot.Root.AddView<NorvelinAccount>("UI/U_NorvelinSDK", Vector3.zero, Vector3.one, Quaternion.identity);
        account.Share();
    }

    // 微信分享文字
    public void WxShareText(string text, string description, WxShareScene type)
    {
#if UNITY_ANDROID
        switch(type)
        {   
        case WxShareScene.MESSAGE:
            plugin.CallStatic("WxTextShareMsg", activity, text, description);
            break;
        case WxShareScene.TIMELINE:
            plugin.CallStatic("WxTextShareTimeline", activity, text, description);
            break;
        }
#endif
    }

    // 微信分享图片
    public void WxShareImage(Texture2D bitmap, string description, Texture2D thumb, WxShareScene type)
    {
        if (thumb == null)
        {
#if UNITY_ANDROID
            thumb = thumbnail;
#endif
        }

        byte[] bitmapBytes = bitmap.EncodeToJPG();
        byte[] thumbBytes  = thumb.EncodeToJPG();
#if UNITY_ANDROID
        switch(type)
        {
        case WxShareScene.MESSAGE:
            plugin.CallStatic("WxImageShareMsg", activity, ToBase64String(bitmapBytes), description, ToBase64String(thumbBytes));
            break;
        case WxShareScene.TIMELINE:
            plugin.CallStatic("WxImageShareTimeline", activity, ToBase64String(bitmapBytes), description, ToBase64String(thumbBytes));
            break;
        }
#endif
    }

    // 微信分享视频
    public void WxShareVideo(string videoUrl, string title, string description, Texture2D thumb, WxShareScene type)
    {
        if (thumb == null)
        {
#if UNITY_ANDROID
            thumb = thumbnail;
#endif
        }

        byte[] thumbBytes = thumb.EncodeToJPG();
#if UNITY_ANDROID
        switch(type)
        {   
        case WxShareScene.MESSAGE:
            plugin.CallStatic("WxVideoShareMsg", activity, videoUrl, title, description, ToBase64String(thumbBytes));
            break;
        case WxShareScene.TIMELINE:
            plugin.CallStatic("WxVideoShareTimeline", activity, videoUrl, title, description, ToBase64String(thumbBytes));
            break;
        }
#endif
    }

    // 微信分享网页
    public void WxShareWebpage(string webpageUrl, string title, string description, Texture2D thumb, WxShareScene type)
    {
        if (thumb == null)
        {
#if UNITY_ANDROID
            thumb = thumbnail;
#endif
        }

        byte[] thumbBytes  = thumb.EncodeToJPG();
#if UNITY_ANDROID
        switch(type)
        {   
        case WxShareScene.MESSAGE:
            plugin.CallStatic("WxWebShareMsg", activity, webpageUrl, title, description, ToBase64String(thumbBytes));
            break;
        case WxShareScene.TIMELINE:
            plugin.CallStatic("WxWebShareTimeline", activity, webpageUrl, title, description, ToBase64String(thumbBytes));
            break;
        }
#endif
    }

    public void Upgrade(string url)
    {
        NorvelinAccount account = UIRoot.Root.AddView<NorvelinAccount>("UI/U_NorvelinSDK", Vector3.zero, Vector3.one, Quaternion.identity);
        account.Upgrade(url);
    }

    public void InstallAPK(string path)
    {
        try
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            string ACTION_VIEW = intentClass.GetStatic<string>("ACTION_VIEW");
            int FLAG_ACTIVITY_NEW_TASK = intentClass.GetStatic<int>("FLAG_ACTIVITY_NEW_TASK");
            AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", ACTION_VIEW);
            AndroidJavaObject file = new AndroidJavaObject("java.io.File", path);
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uri = uriClass.CallStatic<AndroidJavaObject>("fromFile", file);
            intent.Call<AndroidJavaObject>("setDataAndType", uri, "application/vnd.android.package-archive");
            intent.Call<AndroidJavaObject>("addFlags", FLAG_ACTIVITY_NEW_TASK);
            intent.Call<AndroidJavaObject>("setClassName", "com.android.packageinstaller", "com.android.packageinstaller.PackageInstallerActivity");
            AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", intent);
        }
        catch (Exception e)
        {
            Debug.LogWarning(e.Message);
        }
    }

    public string SaveApkFile(WWW www)
    {
        if ((www == null) || !string.IsNullOrEmpty(www.error))
            return null;

        Uri uri = new Uri(www.url);
        string[] paths = uri.AbsolutePath.Split(new char[]{'/'}, StringSplitOptions.RemoveEmptyEntries);
        string file = paths[paths.Length - 1];

        string path = this.Path;
        DirectoryInfo dirElement = new DirectoryInfo(path);
        if (!dirElement.Exists)
        {
            dirElement.Create();
        }

        for (int i = 0; i < paths.Length - 1; i++)
        {
            path = path + "/" + paths[i];
            DirectoryInfo dir = new DirectoryInfo(path);
            if (!dir.Exists)
            {
                dir.Create();
            }
        }

        BinaryWriter bw = null;
        FileInfo fileElement = new FileInfo(path + "/" + file);
        if (fileElement.Exists)
        {
            fileElement.Delete();
        }

        bw = new BinaryWriter(fileElement.Create());
        bw.Write(www.bytes);
        bw.Close();

        return fileElement.FullName;
    }
}
