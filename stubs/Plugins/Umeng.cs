// Stand-in for the analytics plug-in (GA, AppTrack): records each call and logs it.
using System.Collections.Generic;
using UnityEngine;

namespace Umeng
{
    public static class GA
    {
        public enum PaySource { 支付宝 = 2, 财付通 = 3, Source30 = 30 }
        public enum BonusSource { 邮件 = 21, 签到 = 22 }

        public static readonly List<string> Events = new List<string>();

        /// <summary>
        /// Calls only reach Events and the log here, while the analytics plug-in sends them to its
        /// service.
        /// </summary>
        static void Record(string text)
        {
            Events.Add(text);
            Debug.Log("GA " + text);
        }

        public static void ProfileSignOff() { Record("ProfileSignOff"); }
        public static void Pay(double cash, PaySource source, double coin) { Record("Pay " + cash + " " + source + " " + coin); }
        public static void Bonus(double coin, BonusSource source) { Record("Bonus " + coin + " " + source); }
        public static void Bonus(string item, int amount, double price, BonusSource source) { Record("Bonus " + item + " x" + amount + " " + source); }
    }

    public static class AppTrack
    {
        public static void Register(string userId) { GA.Events.Add("Register " + userId); }
        public static void Login(string userId) { GA.Events.Add("Login " + userId); }
        public static void CreateRole(string userId) { GA.Events.Add("CreateRole " + userId); }
        public static void BeginPay(string userId, string orderId, string count, string price) { GA.Events.Add("BeginPay " + orderId + " " + price); }
        public static void FinishPay(string userId, string orderId, string count, string price) { GA.Events.Add("FinishPay " + orderId + " " + price); }
    }
}
