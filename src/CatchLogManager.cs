using System;
using System.Collections.Generic;
using UnityEngine;

public class CatchLogManager : SingletonBehaviour<CatchLogManager> {
    Dictionary<long, List<CatchData>> userLog = new Dictionary<long, List<CatchData>>();
    Dictionary<long, List<CatchData>> deviceLog = new Dictionary<long, List<CatchData>>();

    public event Action loadStart = () => { };
    public event Action loadEnd = () => { };

    public static Comparison<CatchData> ASCEND = (CatchData v1, CatchData v2) => {
        if (v1 == null) {
            if (v2 == null) return 0;
            return -1;
        }

        if (v2 == null) return 1;
        if (v1.no > v2.no) return 1;
        if (v1.no == v2.no) return 0;
        return -1;
    };

    public static Comparison<CatchData> DESCEND = (CatchData v1, CatchData v2) => {
        if (v1 == null) {
            if (v2 == null) return 0;
            return 1;
        }

        if (v2 == null) return -1;
        if (v1.no > v2.no) return -1;
        if (v1.no == v2.no) return 0;
        return 1;
    };

    public static Predicate<CatchData> PREDICATE = (CatchData v) => {
        return false;
    };

    public static void OpenCamera(string gameObject, string callback) {
#if UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject curActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass plugins = new AndroidJavaClass("com.norvelin.unity.UnityPlugins");
        plugins.CallStatic("OpenCamera", curActivity, gameObject, callback);
#endif
    }

    public static void OpenAlbum(string gameObject, string callback) {
#if UNITY_ANDROID && !UNITY_EDITOR
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject curActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass plugins = new AndroidJavaClass("com.norvelin.unity.UnityPlugins");
        plugins.CallStatic("OpenAlbum", curActivity, gameObject, callback);
#endif
    }

    public List<CatchData> getDeviceLog(long deviceno, Comparison<CatchData> comparison) {
        List<CatchData> log = new List<CatchData>();
        if (deviceLog.ContainsKey(deviceno)) {
            log.AddRange(deviceLog[deviceno]);
            log.Sort(comparison);
        }
        return log;
    }

    public CatchData getDeviceLog(long deviceno, long id) {
        if (deviceLog.ContainsKey(deviceno)) {
            foreach (CatchData log in deviceLog[deviceno]) {
                if (log.no == id) return log;
            }
        }
        return null;
    }

    public List<CatchData> getUserLog(long guestno, Comparison<CatchData> comparison) {
        List<CatchData> log = new List<CatchData>();
        if (userLog.ContainsKey(guestno)) {
            log.AddRange(userLog[guestno]);
            log.Sort(comparison);
        }
        return log;
    }

    public CatchData getUserLog(long guestno, long id) {
        if (userLog.ContainsKey(guestno)) {
            foreach (CatchData log in userLog[guestno]) {
                if (log.no == id) return log;
            }
        }
        return null;
    }

    public void LoadDeviceLog(long deviceno, Action<HttpMessage.DeviceCatchListResult> callback) {
        HttpMessage.DeviceCatchListRequest req = new HttpMessage.DeviceCatchListRequest();
        req.deviceno = deviceno;
        HttpRequest.getInstance().Request<HttpMessage.DeviceCatchListResult>(req, (result) => {
            if (result.errcode == 0 && result.result != null) {
                if (deviceLog.ContainsKey(deviceno)) {
                    deviceLog[deviceno].Clear();
                }
                else {
                    deviceLog.Add(deviceno, new List<CatchData>());
                }

                foreach (CatchData log in result.result) {
                    deviceLog[deviceno].Add(log);
                }
            }
            if (callback != null) callback(result);
        });
    }

    public void LoadUserLog(long guestno, Action<HttpMessage.UserCatchListResult> callback) {
        HttpMessage.UserCatchListRequest req = new HttpMessage.UserCatchListRequest();
        req.guestno = guestno;
        HttpRequest.getInstance().Request<HttpMessage.UserCatchListResult>(req, (result) => {
            if (result.errcode == 0 && result.result != null) {
                if (userLog.ContainsKey(guestno)) {
                    userLog[guestno].Clear();
                } else {
                    userLog.Add(guestno, new List<CatchData>());
                }

                foreach (CatchData log in result.result) {
                    userLog[guestno].Add(log);
                }
            }
            if (callback != null) callback(result);
        });
    }
}
