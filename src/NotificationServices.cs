/*
 * Schedules local notifications and drives a native Android notification service through Unity's
 * Java bridge. The static NotificationMessage overloads turn an hour of today, or a full date,
 * into a delay in seconds and schedule by that delay. Awake finds the current activity and starts
 * the service, and Connect can then pass the service the current server's URLs. iOSNotification
 * reports a received remote notification back to the server as read.
 */
using System;
using UnityEngine;
using Android;
using LitJson;
using System.Collections;

public class NotificationServices: SingletonBehaviour<NotificationServices> {
    [SerializeField] private Int64 duration = 60000;
    [SerializeField] private Int32 number = 10;
    private AndroidJavaClass player;
    private AndroidJavaObject activity;
    private AndroidJavaClass plugin;

    /// <summary>
    /// Builds today's date at the given hour, minute zero; an hour that has already passed today
    /// makes the other overload schedule nothing.
    /// </summary>
    public static void NotificationMessage(String title, String message, int hour, bool isRepeatDay) {
        int year = DateTime.Now.Year;
        int month = DateTime.Now.Month;
        int day = DateTime.Now.Day;
        DateTime paramDate = new DateTime(year, month, day, hour, 0, 0);
        NotificationMessage(title, message, paramDate, isRepeatDay);
    }

    public static void NotificationMessage(String title, String message, DateTime newDate, bool isRepeatDay) {
        if (newDate > DateTime.Now)
        {
            // Example: at 20:30 with a 21:00 target, ts is 30 minutes, so 1800 seconds go to the
            // one-off notification with id 1.
            TimeSpan ts = newDate - DateTime.Now;

            LocalNotification.SendNotification(1, (Int64)ts.TotalSeconds, title, message,
                new Color32(0xff, 0x44, 0x44, 255), true, true, true, "");

            if (isRepeatDay) {
                // The repeating notification (id 2) starts one day after the one-off, 1800 + 86400
                // = 88200 seconds in the example, and then repeats every 86400 seconds, so the
                // first day is covered by the one-off alone.
                ts = ts.Add(new TimeSpan(24, 0, 0));
                LocalNotification.SendRepeatingNotification(2, (Int64)ts.TotalSeconds, 24 * 60 * 60,
                    title, message, new Color32(0xff, 0x44, 0x44, 255), true, true, true, "");
            }
        }
    }
    protected override void Awake()
    {
        base.Awake();
        CleanNotification();
        player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        activity = player.GetStatic<AndroidJavaObject>("currentActivity");
        plugin = new AndroidJavaClass("com.norvelin.notificationservice.NotificationUtil");

        // Connect uses activity and plugin, so it must run after this Awake.
        plugin.CallStatic("StartService", activity);
    }

    public void Connect()
    {
        ServerList.ServerInfo server = ServerList.getInstance().CurrentServer;
        Debug.Log("ChangeConfig");
        // duration and number come from the inspector, defaulting to 60000 and 10, and are passed
        // on unchanged together with the notify and read URLs.
        plugin.CallStatic("ChangeConfig", activity, server.NotifyURL, server.ReadURL, duration, number);
    }

    public void iOSNotification(String content) {
        try {
            JsonData json = JsonMapper.ToObject(content);
            // Needs a JSON object whose server.no holds a 64-bit integer; a missing key or another
            // type throws into the catch, and then no request is sent.
            Int64 no = (Int64)json["server"]["no"];
            HttpMessage.ReadRemoteNotificationRequest req = new HttpMessage.ReadRemoteNotificationRequest();
            req.no = no;
            // With a null callback the read report is sent without waiting on its result.
            HttpRequest.getInstance().Request<HttpMessage.ReadRemoteNotificationResult>(req, null);
        }
        catch (Exception e)
        {
            Debug.Log("iOS Alert" + content + "Exception: " + e.Message);
        }
    }

    private void CleanNotification()
    {
    }

    public void RegisterForRemoteNotification()
    {
        StartCoroutine(ReadDeviceToken());
    }

    IEnumerator ReadDeviceToken()
    {
        yield return new WaitForSeconds(1);
    }
}
