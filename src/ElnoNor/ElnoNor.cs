/*
 * Defines the request and response messages exchanged with an account and payment service over
 * HTTP. Most request types turn their nested Data object into JSON in Pack, and
 * SDKRequestPack.Parameters encrypts that with the SDK key and sends it with the game id. The
 * order-signing and access-token requests override Parameters and send plain key/value pairs
 * instead. Response types are filled from JSON by SDKResponsePack.FromJson, which then calls
 * Unpack. Several Unpack methods decrypt the data field with the same SDK key and parse it into a
 * nested Response object.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace ElnoNor
{
    /// <summary>
    /// Derives from HttpResponsePack, not SDKResponsePack, so errcode starts at 502 and no Unpack
    /// step follows the JSON mapping.
    /// </summary>
    public class AuthResult : HttpResponsePack
    {
        public int platform;
        public string result = string.Empty;
        public string msg = string.Empty;
        public string id = string.Empty;
        public string token = string.Empty;

        public AuthResult() { }
    }

    public class PayResult : HttpResponsePack
    {
        public string result = string.Empty;
        public string msg = string.Empty;
        public string payType = string.Empty;

        public PayResult() { }
    }

    public class VerificationRequest : SDKRequestPack
    {
        public VerificationRequest.Data data = new VerificationRequest.Data();

        public VerificationRequest() { }

        public override HttpRequest.RequestType METHOD { get { return HttpRequest.RequestType.POST; } }

        public override string REQUEST { get { return "https://account.service.example:4000/game/sendVerifyCode"; } }

        protected override string Pack()
        {
            // LitJson writes the public fields of data under their own names, so mobilephone 12345
            // becomes {"mobilephone":12345}. The base Parameters then encrypts this string.
            return JsonMapper.ToJson(data);
        }

        public class Data
        {
            /// <summary>
            /// A long is used because a value above 2,147,483,647 would not fit an int.
            /// </summary>
            public System.Int64 mobilephone;

            public Data() { }
        }
    }

    public class VerificationResult : SDKResponsePack
    {
        /// <summary>
        /// Unlike the other results, errcode here is a string. It keeps this default when the JSON
        /// has no errcode.
        /// </summary>
        public string errcode = "isv.BUSINESS_OK";

        public VerificationResult() { }

        /// <summary>
        /// Empty, so data stays the encrypted string from the JSON and nothing is decrypted.
        /// </summary>
        protected override void Unpack()
        {
        }
    }

    public class RegisterRequest : SDKRequestPack
    {
        public RegisterRequest.Data data = new RegisterRequest.Data();

        public RegisterRequest() { }

        public override HttpRequest.RequestType METHOD { get { return HttpRequest.RequestType.POST; } }

        public override string REQUEST { get { return "https://account.service.example:4000/game/register"; } }

        protected override string Pack()
        {
            return JsonMapper.ToJson(data);
        }

        public class Data
        {
            public System.Int64 mobilephone;
            public string userpwd = string.Empty;
            public string deviceid = string.Empty;
            public string verifycode = string.Empty;

            public Data() { }
        }
    }

    public class RegisterResult : SDKResponsePack
    {
        public int errcode;
        public RegisterResult.Response response;
        public RegisterResult() { }

        /// <summary>
        /// Runs after FromJson has mapped errcode and data. Only errcode 0 leads to decryption. Any
        /// other code leaves response null, so callers must check errcode before reading response.
        /// </summary>
        protected override void Unpack()
        {
            if (errcode == 0)
            {
                string data = AESCoder.AESDecrypt(this.data, SingletonBehaviour<NorvelinSDK>.getInstance().Key);
                Debug.Log("Unpack json type of " + GetType());
                response = JsonMapper.ToObject<RegisterResult.Response>(data);
            }
        }

        public class Response
        {
            /// <summary>
            /// userid is an int here, while LogonResult.Response and ValidateResult.Response
            /// declare it as a string.
            /// </summary>
            public int userid;
            public string token = string.Empty;

            public Response() { }
        }
    }

    public class NorvelinLogonRequest : SDKRequestPack
    {
        public NorvelinLogonRequest.Data data = new NorvelinLogonRequest.Data();

        public NorvelinLogonRequest() { }

        public override HttpRequest.RequestType METHOD { get { return HttpRequest.RequestType.POST; } }

        public override string REQUEST { get { return "https://account.service.example:4000/game/login"; } }

        protected override string Pack()
        {
            return JsonMapper.ToJson(data);
        }

        public class Data
        {
            public System.Int64 mobilephone;
            public string userpwd = string.Empty;
            public string deviceid = string.Empty;

            public Data() { }
        }
    }

    public class LogonResult : SDKResponsePack
    {
        public int errcode;
        public LogonResult.Response response;
        public LogonResult() { }

        /// <summary>
        /// Same pattern as RegisterResult: decrypt with the SDK key and parse only when errcode is
        /// 0, otherwise response stays null.
        /// </summary>
        protected override void Unpack()
        {
            if (errcode == 0)
            {
                string data = AESCoder.AESDecrypt(this.data, SingletonBehaviour<NorvelinSDK>.getInstance().Key);
                Debug.Log("Unpack json type of " + GetType());
                response = JsonMapper.ToObject<LogonResult.Response>(data);
            }
        }

        public class Response
        {
            public string userid = string.Empty;
            public string token = string.Empty;

            public Response() { }
        }
    }

    public class ValidateRequest : SDKRequestPack
    {
        public ValidateRequest.Data data = new ValidateRequest.Data();

        public ValidateRequest() { }

        public override HttpRequest.RequestType METHOD { get { return HttpRequest.RequestType.POST; } }

        public override string REQUEST { get { return "https://account.service.example:4000/game/validate"; } }

        protected override string Pack()
        {
            return JsonMapper.ToJson(data);
        }

        public class Data
        {
            public string token = string.Empty;
            public string deviceid = string.Empty;

            public Data() { }
        }
    }

    public class ValidateResult : SDKResponsePack
    {
        public int errcode;
        public ValidateResult.Response response;
        public ValidateResult() { }

        protected override void Unpack()
        {
            if (errcode == 0)
            {
                // Uses the key held by the NorvelinSDK singleton, the same key
                // SDKRequestPack.Parameters encrypts with.
                string data = AESCoder.AESDecrypt(this.data, SingletonBehaviour<NorvelinSDK>.getInstance().Key);
                Debug.Log("Unpack json type of " + GetType());
                response = JsonMapper.ToObject<ValidateResult.Response>(data);
            }
        }

        public class Response
        {
            public string userid = string.Empty;
            public string token = string.Empty;

            public Response() { }
        }
    }

    public class ChangePasswordRequest : SDKRequestPack
    {
        public ChangePasswordRequest.Data data = new ChangePasswordRequest.Data();

        public ChangePasswordRequest() { }

        public override HttpRequest.RequestType METHOD { get { return HttpRequest.RequestType.POST; } }

        public override string REQUEST { get { return "https://account.service.example:4000/game/modifypwd"; } }

        protected override string Pack()
        {
            return JsonMapper.ToJson(data);
        }

        public class Data
        {
            public System.Int64 mobilephone;
            public string userpwd = string.Empty;
            public string verifycode = string.Empty;

            public Data() { }
        }
    }

    public class ChangePasswordResult : SDKResponsePack
    {
        public int errcode;
        public ChangePasswordResult() { }

        /// <summary>
        /// Decrypts data whatever errcode holds. A data string that is not Base64 throws here, and
        /// an empty one makes AESDecrypt return null. The plaintext is not stored on the result.
        /// </summary>
        protected override void Unpack()
        {
            string data = AESCoder.AESDecrypt(this.data, SingletonBehaviour<NorvelinSDK>.getInstance().Key);
            Debug.Log("Unpack json type of " + GetType());
        }
    }

    public class UserInfoRequest : SDKRequestPack
    {
        public UserInfoRequest.Data data = new UserInfoRequest.Data();

        public UserInfoRequest() { }

        public override HttpRequest.RequestType METHOD { get { return HttpRequest.RequestType.POST; } }

        public override string REQUEST { get { return "https://account.service.example:4000/game/user"; } }

        protected override string Pack()
        {
            return JsonMapper.ToJson(data);
        }

        public class Data
        {
            public string token = string.Empty;

            public Data() { }
        }
    }

    public class UserInfoResult : SDKResponsePack
    {
        public int errcode;
        public UserInfoResult.Response response;
        public UserInfoResult() { }

        /// <summary>
        /// Fills money, mobilephone and email from the decrypted data only on errcode 0.
        /// </summary>
        protected override void Unpack()
        {
            if (errcode == 0)
            {
                string data = AESCoder.AESDecrypt(this.data, SingletonBehaviour<NorvelinSDK>.getInstance().Key);
                Debug.Log("Unpack json type of " + GetType());
                response = JsonMapper.ToObject<UserInfoResult.Response>(data);
            }
        }

        public class Response
        {
            public int money;
            public System.Int64 mobilephone;
            public string email = string.Empty;

            public Response() { }
        }
    }

    public class SignAliOrderRequest : SDKRequestPack
    {
        public SignAliOrderRequest.Data data = new SignAliOrderRequest.Data();

        public SignAliOrderRequest() { }

        /// <summary>
        /// Orders pairs by key with string.CompareTo, which compares by culture rules rather than
        /// ordinal code points.
        /// </summary>
        public static Comparison<KeyValuePair<string, object>> ASCEND
                    = new Comparison<KeyValuePair<string, object>>((v1, v2) => v1.Key.CompareTo(v2.Key));

        public override HttpRequest.RequestType METHOD { get { return HttpRequest.RequestType.POST; } }

        public override string REQUEST { get { return "https://account.service.example:4000/game/getalisign"; } }

        /// <summary>
        /// Replaces the encrypted gameid/data body of the base class with the sorted order fields
        /// as plain pairs. The dictionary is filled in sorted order, but Dictionary does not
        /// promise that order when enumerated.
        /// </summary>
        public override Dictionary<string, object> Parameters
        {
            get
            {
                List<KeyValuePair<string, object>> sorted = Sort();
                Dictionary<string, object> ret = new Dictionary<string, object>();
                for (int i = 0; i < sorted.Count; ++i)
                {
                    ret.Add(sorted[i].Key, sorted[i].Value);
                }
                return ret;
            }
        }

        /// <summary>
        /// Builds the 11 pairs again on each call, taking out_trade_no, subject, body and total_fee
        /// from data and the rest as fixed values, then sorts them by key. Parameters and urlEncode
        /// both use it, so they carry the same fields.
        /// </summary>
        private List<KeyValuePair<string, object>> Sort()
        {
            List<KeyValuePair<string, object>> ret = new List<KeyValuePair<string, object>>();
            ret.Add(new KeyValuePair<string, object>("partner", "YOUR_ALIPAY_PARTNER_ID"));
            ret.Add(new KeyValuePair<string, object>("seller_id", "YOUR_ALIPAY_PARTNER_ID"));
            ret.Add(new KeyValuePair<string, object>("out_trade_no", data.out_trade_no));
            ret.Add(new KeyValuePair<string, object>("subject", data.subject));
            ret.Add(new KeyValuePair<string, object>("body", data.body));
            ret.Add(new KeyValuePair<string, object>("total_fee", data.total_fee));
            ret.Add(new KeyValuePair<string, object>("notify_url", "http://account.service.example:8000/game/aliOrderNotify"));
            ret.Add(new KeyValuePair<string, object>("service", "mobile.securitypay.pay"));
            ret.Add(new KeyValuePair<string, object>("payment_type", "1"));
            ret.Add(new KeyValuePair<string, object>("_input_charset", "utf-8"));
            ret.Add(new KeyValuePair<string, object>("it_b_pay", "30m"));
            ret.Sort(ASCEND);
            return ret;
        }

        /// <summary>
        /// Not reached through Parameters, which this class overrides. A direct call ends in an
        /// exception.
        /// </summary>
        protected override string Pack()
        {
            Debug.DebugBreak();
            throw new MulticastNotSupportedException();
        }

        /// <summary>
        /// Joins the sorted pairs as key="value" separated by &amp;, with no &amp; after the last
        /// pair. Values are inserted without escaping. Pairs (a,1),(b,2) give a="1"&amp;b="2".
        /// </summary>
        public string urlEncode()
        {
            string ret = string.Empty;
            List<KeyValuePair<string, object>> sorted = Sort();
            for (int i = 0; i < sorted.Count; ++i)
            {
                ret = ret + sorted[i].Key + "=\"" + sorted[i].Value + ((i < sorted.Count - 1) ? "\"&" : "\"");
            }
            return ret;
        }

        public class Data
        {
            public string out_trade_no = string.Empty;
            public string subject = string.Empty;
            public string body = string.Empty;
            public string total_fee = string.Empty;

            public Data() { }
        }
    }

    public class SignAliOrderResult : SDKResponsePack
    {
        public int errcode;
        public string sign = string.Empty;
        public SignAliOrderResult() { }

        /// <summary>
        /// Nothing to decrypt: errcode and sign come straight from the mapped JSON.
        /// </summary>
        protected override void Unpack()
        {

        }
    }

    public class SignWxOrderRequest : SDKRequestPack
    {
        public SignWxOrderRequest.Data data = new SignWxOrderRequest.Data();

        public SignWxOrderRequest() { }

        public override HttpRequest.RequestType METHOD { get { return HttpRequest.RequestType.POST; } }

        public override string REQUEST { get { return "https://account.service.example:4000/game/wxUnifiedOrder"; } }

        /// <summary>
        /// Sends the order fields in plain form, adding the app id from GameManager, instead of the
        /// encrypted payload of the base class.
        /// </summary>
        public override Dictionary<string, object> Parameters
        {
            get
            {
                Dictionary<string, object> dist = new Dictionary<string, object>();
                //nonce_str ，spbill_create_ip  在微信服务器端生成，不传过去
                dist.Add("appid", SingletonBehaviour<GameManager>.getInstance().WxAppId);
                dist.Add("out_trade_no", data.out_trade_no);
                dist.Add("body", data.body);
                dist.Add("detail", data.detail);
                dist.Add("total_fee", data.total_fee);
                // A literal 0 comes right before AccountID. GameId 3, AccountID 42 and body "p1"
                // give "gameid:3|userid:042|pid:p1". The pid part repeats body.
                dist.Add("attach", "gameid:" + SingletonBehaviour<GameManager>.getInstance().GameId + "|userid:0" + SingletonBehaviour<AccountManager>.getInstance().AccountID + "|pid:" + data.body);
                return dist;
            }
        }

        /// <summary>
        /// Not reached through the overridden Parameters. A direct call ends in an exception.
        /// </summary>
        protected override string Pack()
        {
            Debug.DebugBreak();
            throw new MulticastNotSupportedException();
        }

        public class Data
        {
            public string out_trade_no = string.Empty;
            public string body = string.Empty;
            public string detail = string.Empty;
            public string total_fee = string.Empty;

            public Data() { }
        }
    }

    public class SignWxOrderResult : SDKResponsePack
    {
        public int errcode;
        public long timestamp;
        public string retcode = string.Empty;
        public string retmsg = string.Empty;
        public string appid = string.Empty;
        public string noncestr = string.Empty;
        public string package = string.Empty;
        public string partnerid = string.Empty;
        public string prepayid = string.Empty;
        public string sign = string.Empty;

        public SignWxOrderResult() { }

        /// <summary>
        /// Empty: every field, from timestamp to sign, is taken as mapped from the JSON.
        /// </summary>
        protected override void Unpack()
        {

        }
    }

    /// <summary>
    /// The only GET request here, aimed at an external OAuth token endpoint. Parameters carries the
    /// app id and secret from GameManager, the caller's code, and grant_type authorization_code.
    /// </summary>
    public class WxAccessTokenRequest : SDKRequestPack
    {
        /// <summary>
        /// The authorization code, which the caller must set before Parameters is read.
        /// </summary>
        public string code = string.Empty;
        public WxAccessTokenRequest() { }

        public override HttpRequest.RequestType METHOD { get { return HttpRequest.RequestType.GET; } }

        public override string REQUEST { get { return "https://api.weixin.qq.com/sns/oauth2/access_token"; } }

        public override Dictionary<string, object> Parameters
        {
            get
            {
                Dictionary<string, object> dist = new Dictionary<string, object>();
                dist.Add("appid", SingletonBehaviour<GameManager>.getInstance().WxAppId);
                dist.Add("secret", SingletonBehaviour<GameManager>.getInstance().WxAppSecret);
                dist.Add("code", code);
                dist.Add("grant_type", "authorization_code");
                return dist;
            }
        }

        /// <summary>
        /// Not reached through the overridden Parameters. A direct call ends in an exception.
        /// </summary>
        protected override string Pack()
        {
            Debug.DebugBreak();
            throw new MulticastNotSupportedException();
        }
    }

    public class WxAccessTokenResponse : SDKResponsePack
    {
        /// <summary>
        /// Stays 0 when the JSON has no errcode, because int fields default to zero.
        /// </summary>
        public int errcode;
        public int expires_in;
        public string errmsg = string.Empty;
        public string access_token = string.Empty;
        public string refresh_token = string.Empty;
        public string openid = string.Empty;
        public string scope = string.Empty;
        public string unionid = string.Empty;

        public WxAccessTokenResponse() { }

        protected override void Unpack()
        {
        }
    }
}
