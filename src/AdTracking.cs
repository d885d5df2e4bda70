/*
 * Forwards registration, login and payment tracking to a static Java tracking class on Android.
 * Awake gets the current Unity activity through UnityPlayer and initializes the tracker with
 * appAndroid and channelID; Register, Login and Pay then call into it.
 */
using UnityEngine;

public class AdTracking : SingletonBehaviour<AdTracking> {

  /// <summary>
  /// Set only in Awake, so the tracking methods must not run before it.
  /// </summary>
  AndroidJavaClass tracker;

  [SerializeField]
  string appIOS = "YOUR_TALKINGDATA_IOS_APP_ID";

  [SerializeField]
  string appAndroid = "YOUR_TALKINGDATA_ANDROID_APP_ID";

  [SerializeField]
  string channelID = "general";

  protected override void Awake() {
    AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
    AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
    tracker = new AndroidJavaClass("com.tendcloud.appcpa.TalkingDataAppCpa");
    tracker.CallStatic("init", jo, appAndroid, channelID);
    base.Awake();
  }

  public void Register(string userid) {
    tracker.CallStatic("onRegister", userid);
  }

  public void Login(string userid) {
    tracker.CallStatic("onLogin", userid);
  }

  public void Pay(string userid, string orderid, int amount, string currencyType, string payType) {
    tracker.CallStatic("onPay", userid, orderid, amount, currencyType, payType);
  }
}
