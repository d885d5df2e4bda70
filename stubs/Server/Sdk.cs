// Stand-in for the account SDK server (a sign-in and billing-signing service, ElnoNor.cs): POST
// forms of gameid and data = Base64(AES-128-ECB PKCS7 of UTF-8 JSON, key = first 16 chars of the
// shared key); replies {result, errcode, data} with data encrypted the same way. The two signing
// paths take plain form fields. It signs orders but never marks one paid.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace ServerStandIn
{
    public partial class GameServer
    {
        readonly Dictionary<long, KeyValuePair<string, DateTime>> codes = new Dictionary<long, KeyValuePair<string, DateTime>>();

        async Task OnSdk(HttpContext c)
        {
            Dictionary<string, string> p = await Params(c);
            JsonObject reply;
            lock (gate)
            {
                try
                {
                    reply = Sdk(c.Request.Path.Value, p);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(c.Request.Path.Value + ": " + e);
                    reply = SdkReply(108, null);
                }
            }
            if (reply == null) c.Response.StatusCode = 404;
            else await Write(c, reply);
        }

        byte[] Key()
        {
            return Encoding.UTF8.GetBytes(settings.sharedKey.Substring(0, 16));
        }

        public string Encrypt(string json)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key();
                return Convert.ToBase64String(aes.EncryptEcb(Encoding.UTF8.GetBytes(json), PaddingMode.PKCS7));
            }
        }

        public string Decrypt(string data)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key();
                return Encoding.UTF8.GetString(aes.DecryptEcb(Convert.FromBase64String(data), PaddingMode.PKCS7));
            }
        }

        JsonObject SdkReply(int errcode, JsonObject data)
        {
            return new JsonObject { ["result"] = errcode == 0 ? "SUCCESS" : "FAIL", ["errcode"] = errcode, ["data"] = data == null ? string.Empty : Encrypt(data.ToJsonString()) };
        }

        /// <summary>0 when the phone's last code matches and is under 5 minutes old, else 112 or 113.</summary>
        int CheckCode(long phone, string code)
        {
            KeyValuePair<string, DateTime> sent;
            if (!codes.TryGetValue(phone, out sent) || sent.Key != code) return 112;
            if ((DateTime.Now - sent.Value).TotalMinutes > 5) return 113;
            codes.Remove(phone);
            return 0;
        }

        JsonObject Sdk(string path, Dictionary<string, string> p)
        {
            if (path == "/game/getalisign" || path == "/game/wxUnifiedOrder") return SignOrder(path, p);
            JsonObject d;
            try
            {
                d = JsonNode.Parse(Decrypt(p["data"])).AsObject();
            }
            catch (Exception)
            {
                return SdkReply(104, null);
            }
            long phone = L(d["mobilephone"]);
            SdkUser u = phone != 0 ? sdkUsers.FirstOrDefault(x => x.mobilephone == phone) : SdkByToken((string)d["token"]);
            switch (path)
            {
                case "/game/login":
                    if (u == null) return SdkReply(107, null);
                    if (u.password != (string)d["userpwd"]) return SdkReply(105, null);
                    u.token = Guid.NewGuid().ToString("N");
                    return SdkReply(0, new JsonObject { ["userid"] = u.userid.ToString(), ["token"] = u.token });
                case "/game/register":
                    if (u != null) return SdkReply(102, null);
                    if (phone.ToString().Length != 11 || string.IsNullOrEmpty((string)d["userpwd"])) return SdkReply(106, null);
                    int check = CheckCode(phone, (string)d["verifycode"]);
                    if (check != 0) return SdkReply(check, null);
                    u = new SdkUser { userid = sdkUsers.Count + 1, mobilephone = phone, password = (string)d["userpwd"], token = Guid.NewGuid().ToString("N") };
                    sdkUsers.Add(u);
                    return SdkReply(0, new JsonObject { ["userid"] = u.userid, ["token"] = u.token });
                case "/game/sendVerifyCode":
                    KeyValuePair<string, DateTime> last;
                    string state = phone.ToString().Length != 11 || !phone.ToString().StartsWith("1") ? "isv.MOBILE_NUMBER_ILLEGAL"
                        : codes.TryGetValue(phone, out last) && (DateTime.Now - last.Value).TotalSeconds < settings.codeIntervalSeconds ? "isv.BUSINESS_LIMIT_CONTROL"
                        : "isv.BUSINESS_OK";
                    if (state == "isv.BUSINESS_OK")
                    {
                        LastVerifyCode = random.Next(100000, 1000000).ToString();
                        codes[phone] = new KeyValuePair<string, DateTime>(LastVerifyCode, DateTime.Now);
                        Console.WriteLine("verification code for " + phone + ": " + LastVerifyCode);
                    }
                    return new JsonObject { ["result"] = state == "isv.BUSINESS_OK" ? "SUCCESS" : "FAIL", ["errcode"] = state, ["data"] = string.Empty };
                case "/game/modifypwd":
                    if (u == null) return SdkReply(107, null);
                    int ok = CheckCode(phone, (string)d["verifycode"]);
                    if (ok != 0) return SdkReply(ok, null);
                    u.password = (string)d["userpwd"];
                    return SdkReply(0, new JsonObject());
                case "/game/validate":
                    return u == null ? SdkReply(106, null) : SdkReply(0, new JsonObject { ["userid"] = u.userid.ToString(), ["token"] = u.token });
                case "/game/user":
                    if (u == null) return SdkReply(106, null);
                    Account a = Find(u.guestno);
                    return SdkReply(0, new JsonObject { ["money"] = a == null ? 0 : a.money, ["mobilephone"] = u.mobilephone, ["email"] = string.Empty });
            }
            return null;
        }

        /// <summary>Signs the sorted form fields with HMAC-SHA256 of the shared key; both paths need an order number.</summary>
        JsonObject SignOrder(string path, Dictionary<string, string> p)
        {
            string trade;
            p.TryGetValue("out_trade_no", out trade);
            string text = string.Join("&", p.OrderBy(x => x.Key, StringComparer.Ordinal).Select(x => x.Key + "=\"" + x.Value + "\""));
            string sign;
            using (HMACSHA256 h = new HMACSHA256(Encoding.UTF8.GetBytes(settings.sharedKey)))
            {
                sign = Convert.ToBase64String(h.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
            bool ok = !string.IsNullOrEmpty(trade);
            JsonObject reply = new JsonObject { ["result"] = ok ? "SUCCESS" : "FAIL", ["errcode"] = ok ? 0 : 106, ["data"] = string.Empty, ["sign"] = ok ? sign : string.Empty };
            if (path == "/game/wxUnifiedOrder")
            {
                string appid;
                p.TryGetValue("appid", out appid);
                reply["retcode"] = ok ? "0" : "-1";
                reply["retmsg"] = ok ? string.Empty : "out_trade_no missing";
                reply["appid"] = appid ?? string.Empty;
                reply["partnerid"] = "1900000109";
                // The prepay id is made up locally from Next() rather than obtained from a payment
                // provider, so it is only good for exercising the client's flow and no real
                // payment can be made with it.
                reply["prepayid"] = "wx" + Next();
                reply["noncestr"] = Guid.NewGuid().ToString("N");
                reply["timestamp"] = DateTimeOffset.Now.ToUnixTimeSeconds();
                reply["package"] = "Sign=WXPay";
            }
            return reply;
        }
    }
}
