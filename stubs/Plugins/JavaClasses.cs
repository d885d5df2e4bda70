// Stand-ins for the Java classes the scripts reach through AndroidJavaClass: the Unity activity,
// the native plug-in com.norvelin.unity.UnityPlugins (device id, chat-app sign-in and wallet pay:
// a sign-in and a billing service, answered through the same UnitySendMessage callbacks), the
// notification service, the clipboard and the ad tracker.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[JavaClass("com.unity3d.player.UnityPlayer")]
public class UnityPlayerJava
{
    /// <summary>
    /// Gives a fixed string here, where the Unity player class gives the running Android activity
    /// object.
    /// </summary>
    public object get_currentActivity() { return "activity"; }
}

[JavaClass("com.norvelin.unity.UnityPlugins")]
public class UnityPluginsJava
{
    public static bool WxSupport = true;
    public static int VersionCode = 7;
    public static string VersionName = "1.0";
    /// <summary>What the chat-app sign-in answers: "success", "cancel" or "fail".</summary>
    public static string WxLoginAnswer = "success";
    /// <summary>Billing answers unpaid; only a test's own call may set this.</summary>
    public static bool PayAnswersPaid;
    public static readonly List<string> Shares = new List<string>();

    string target = string.Empty;
    string payMethod = string.Empty;
    string authMethod = string.Empty;

    public void Create(object activity, string gameId, string appId, bool debug) { }

    public string SDKInit(object activity, string appId, string gameObject, string onPay, string onAuthorization)
    {
        target = gameObject;
        payMethod = onPay;
        authMethod = onAuthorization;
        return "{\"wxSupport\":" + (WxSupport ? "true" : "false") + ",\"versionCode\":\"" + VersionCode + "\",\"versionName\":\"" + VersionName + "\"}";
    }

    /// <summary>A random id made once and kept in the app's files, as a device keeps its own.</summary>
    public string getDeviceId(object activity)
    {
        string file = Path.Combine(Application.persistentDataPath, "device.id");
        if (!File.Exists(file))
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(file, Guid.NewGuid().ToString("N"));
        }
        return File.ReadAllText(file).Trim();
    }

    public void WxLogin(object activity, string appId)
    {
        string code = "wx-" + getDeviceId(activity);
        AndroidJava.UnitySendMessage(target, authMethod, "{\"result\":\"" + WxLoginAnswer + "\",\"platform\":3,\"id\":\"" + code + "\",\"token\":\"" + code + "\"}");
    }

    void PayResult(string payType)
    {
        string result = PayAnswersPaid ? "success" : "fail";
        AndroidJava.UnitySendMessage(target, payMethod, "{\"result\":\"" + result + "\",\"msg\":\"" + (PayAnswersPaid ? "paid" : "unpaid") + "\",\"payType\":\"" + payType + "\"}");
    }

    public void AliPay(object activity, string order, string sign) { PayResult("AliPay"); }
    public void WxPay(object activity, string appId, string partnerId, string prepayId, string nonceStr, string timeStamp, string package, string sign) { PayResult("WxPay"); }

    public void WxTextShareMsg(object activity, string text, string description) { Shares.Add("text msg " + text); }
    public void WxTextShareTimeline(object activity, string text, string description) { Shares.Add("text timeline " + text); }
    public void WxImageShareMsg(object activity, string image, string description, string thumb) { Shares.Add("image msg " + description); }
    public void WxImageShareTimeline(object activity, string image, string description, string thumb) { Shares.Add("image timeline " + description); }
    public void WxVideoShareMsg(object activity, string url, string title, string description, string thumb) { Shares.Add("video msg " + url); }
    public void WxVideoShareTimeline(object activity, string url, string title, string description, string thumb) { Shares.Add("video timeline " + url); }
    public void WxWebShareMsg(object activity, string url, string title, string description, string thumb) { Shares.Add("web msg " + url); }
    public void WxWebShareTimeline(object activity, string url, string title, string description, string thumb) { Shares.Add("web timeline " + url); }

    /// <summary>The camera and the album hand back a blank picture: {errcode, width, height, base64}.</summary>
    public void OpenCamera(object activity, string gameObject, string callback)
    {
        AndroidJava.UnitySendMessage(gameObject, callback, "{\"errcode\":0,\"width\":64,\"height\":64,\"base64\":\"" + Convert.ToBase64String(new Texture2D(64, 64).EncodeToPNG()) + "\"}");
    }

    public void OpenAlbum(object activity, string gameObject, string callback) { OpenCamera(activity, gameObject, callback); }
}

[JavaClass("com.norvelin.notificationservice.NotificationUtil")]
public class NotificationUtilJava
{
    public static bool Started;
    public static string NotifyUrl;
    public static string ReadUrl;

    public void StartService(object activity) { Started = true; }

    public void ChangeConfig(object activity, string notifyUrl, string readUrl, long duration, int number)
    {
        NotifyUrl = notifyUrl;
        ReadUrl = readUrl;
    }
}

[JavaClass("jp.ne.donuts.uniclipboard.Clipboard")]
public class ClipboardJava
{
    public static string Text = string.Empty;
    /// <summary>
    /// The text lives in a static field in this stub, not in the device clipboard that the
    /// clipboard plug-in uses.
    /// </summary>
    public void setText(string text) { Text = text; }
    public string getText() { return Text; }
}

[JavaClass("com.tendcloud.appcpa.TalkingDataAppCpa")]
public class TrackerJava
{
    public static readonly List<string> Events = new List<string>();
    /// <summary>
    /// Calls are only added to Events here, while the tracker library itself reports them to its
    /// service.
    /// </summary>
    public void init(object activity, string appId, string channel) { Events.Add("init " + channel); }
    public void onRegister(string user) { Events.Add("register " + user); }
    public void onLogin(string user) { Events.Add("login " + user); }
    public void onPay(string user, string order, int amount, string currency, string payType) { Events.Add("pay " + order); }
}
