// Stand-in for the local-notification plug-in: keeps the scheduled notifications in a list.
using System.Collections.Generic;
using UnityEngine;

namespace Android
{
    public static class LocalNotification
    {
        public static readonly List<string> Scheduled = new List<string>();

        /// <summary>
        /// Only adds a line to Scheduled, while the plug-in itself schedules a system notification.
        /// </summary>
        public static void SendNotification(int id, long delaySeconds, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon)
        {
            Scheduled.Add(id + " +" + delaySeconds + "s " + title + ": " + message);
        }

        public static void SendRepeatingNotification(int id, long delaySeconds, long timeoutSeconds, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon)
        {
            Scheduled.Add(id + " +" + delaySeconds + "s every " + timeoutSeconds + "s " + title + ": " + message);
        }
    }
}
