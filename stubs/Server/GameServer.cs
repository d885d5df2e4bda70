// Stand-in for the game's servers: the game HTTP server (the /x.php paths of HttpMessage and the
// files its replies link to), the game TCP server (TcpMessage frames; it also plays the claw
// machines) and the account SDK server (HTTPS, AES payloads of ElnoNor.cs). State lives in memory,
// seeded from seed.json; every answer is computed from the requests and that state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;

namespace ServerStandIn
{
    public class ServerSettings
    {
        public int httpPort = 18080;
        public int tcpPort = 18081;
        public int sdkPort = 18443;
        public string seed = "seed.json";
        public string sharedKey = "clawgame-sdk-key-2026";
        public int gameSeconds = 40;
        public int resultDelayMs = 800;
        public int reserveSeconds = 10;
        public int winEvery = 3;
        public int restockSeconds = 15;
        public int codeIntervalSeconds = 60;

        /// <summary>
        /// settings.json beside the program (or the file after --settings), then "--field value"
        /// pairs override its fields. A relative seed path is taken from the settings file's folder.
        /// </summary>
        public static ServerSettings Load(string[] args)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "settings.json");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--settings") file = args[i + 1];
            }
            ServerSettings s = JsonSerializer.Deserialize<ServerSettings>(File.ReadAllText(file), new JsonSerializerOptions { IncludeFields = true });
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                FieldInfo f = typeof(ServerSettings).GetField(args[i].TrimStart('-'));
                if (f != null) f.SetValue(s, Convert.ChangeType(args[i + 1], f.FieldType));
            }
            s.seed = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(file)), s.seed);
            return s;
        }
    }

    public class Account
    {
        public long guestno;
        public string nickname = string.Empty;
        public string deviceid = string.Empty;
        public string xyid = string.Empty;
        public string wxid = string.Empty;
        public string appstoreid = string.Empty;
        public string phone = string.Empty;
        public string token = string.Empty;
        public string headurl = string.Empty;
        public int money;
        public int free;
        public int points;
        public DateTime created = DateTime.Now;
        public long chargeTime;
        public List<JsonObject> cart = new List<JsonObject>();
        public List<JsonObject> parcels = new List<JsonObject>();
        public List<JsonObject> addresses = new List<JsonObject>();
        public List<JsonObject> cards = new List<JsonObject>();
        public List<JsonObject> lotteryLog = new List<JsonObject>();
        public List<DateTime> checkins = new List<DateTime>();
        public List<KeyValuePair<DateTime, int>> spends = new List<KeyValuePair<DateTime, int>>();
        public HashSet<long> readMails = new HashSet<long>();
        public HashSet<long> drawnMails = new HashSet<long>();
        public HashSet<long> fans = new HashSet<long>();
        public HashSet<string> usedCodes = new HashSet<string>();
    }

    public class SdkUser
    {
        public int userid;
        public long mobilephone;
        public string password = string.Empty;
        public string token = string.Empty;
        public long guestno;
    }

    public partial class GameServer
    {
        public enum Catch { Rule, Win, Lose }

        /// <summary>
        /// The result codes the server answers with, as src/HttpCode.cs numbers them, except that
        /// IN_PLAY is -14, the code Watching.cs and Playing.cs treat as "machine busy".
        /// </summary>
        public static readonly Dictionary<string, int> Codes = new Dictionary<string, int>
        {
            { "SUCCESS", 0 }, { "LOGINFAILED", -1 }, { "DEVICE_INDEX_INVALID", -2 }, { "WAWAJI_INDEX_INVALID", -3 },
            { "VERIFY_FAIL", -4 }, { "BALANCECRORR", -5 }, { "SELECTFAILED", -6 }, { "ERR_UPDATE_DATABASE", -7 },
            { "ALREADY_CHECKIN", -8 }, { "CHECKIN_DAY_INVALID", -9 }, { "IN_PLAY", -14 }, { "IN_MAINTENANCE", -16 },
            { "VERSION_EXCEED", -17 }, { "ERR_CHARGE_FEE", -11 }, { "ERR_BUY_FEE", -12 },
            { "SERVER_MAINTAINING", -13 }, { "OUTOFSTOCK", -10 }, { "IN_PROGRESS", -15 }, { "NET_FAILED", -18 },
            { "ERR_DEVICE_LENGTH", -19 }, { "ERR_DB_CONNECT", -20 }, { "ERR_DB_FIND_DEVICE", -21 },
            { "ERR_DB_EXECUTE", -22 }, { "ERR_UPLOAD_IMAGE", -23 }, { "ERR_IMAGE_CREATEFAILED", -24 },
            { "ERR_USER_NOT_LOGIN", -25 }, { "ERR_DELIVERY_STATUS", -26 }, { "ERR_DB_FIND_ITEM", -27 },
            { "ERR_MAX_ADDRESS", -28 }, { "ERR_APPLE_GATEWAY", -29 }, { "ERR_POST_REQUEST", -30 },
            { "ERR_DB_FIND_GUEST", -31 }, { "ERR_DB_FIND_DOLL", -32 }, { "ERR_DB_FIND_ADDRESS", -33 },
            { "ERR_DB_FIND_FEE", -34 }, { "ERR_FEE_MINUS", -35 }, { "ERR_NICKNAME", -36 }, { "ERR_NOT_MATCH", -37 },
            { "ERR_INVALID_REWARDTYPE", -38 }, { "ERR_MAX_EXCHANFEETIME", -39 }, { "ERR_ACTIVITY_TIMEOUT", -40 },
            { "ERR_ACTIVITY_OFFLINE", -41 }, { "ERR_MINI_NOT_CATCH", -42 }, { "ERR_SYSTEM", -43 }
        };

        static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAEAAAABACAYAAACqaXHeAAAAYElEQVR42u3QAQ0AAAwCIPuX1hzfIQLpcxEgQIAAAQIECBAgQIAAAQIECBAgQIAAAQIECBAgQIAAAQIECBAgQIAAAQIECBAgQIAAAQIECBAgQIAAAQIECBAgQIAAAQLuG0bQw7Ko2TvAAAAAAElFTkSuQmCC");
        static readonly JsonSerializerOptions JsonOut = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly ServerSettings settings;
        readonly object gate = new object();
        readonly Random random = new Random();
        JsonObject seed;
        WebApplication http;
        WebApplication sdk;
        long seq = 1000;

        readonly Dictionary<long, Account> accounts = new Dictionary<long, Account>();
        readonly Dictionary<string, long> sessions = new Dictionary<string, long>();
        readonly List<SdkUser> sdkUsers = new List<SdkUser>();
        readonly Dictionary<string, JsonObject> orders = new Dictionary<string, JsonObject>();
        readonly List<JsonObject> catches = new List<JsonObject>();
        readonly List<JsonObject> pushes = new List<JsonObject>();
        readonly Dictionary<string, byte[]> uploads = new Dictionary<string, byte[]>();
        public readonly List<string> Feedback = new List<string>();

        public int HttpPort { get; private set; }
        public int TcpPort { get; private set; }
        public int SdkPort { get; private set; }
        public X509Certificate2 SdkCertificate { get; private set; }

        /// <summary>TCP 1000 result for every login: 0, -16 (maintenance) or -17 (version too old).</summary>
        public int LoginResult;
        /// <summary>HTTP paths and TCP command ids ("/cartinfo.php", "1022") answered with ERR_SYSTEM.</summary>
        public readonly HashSet<string> Failing = new HashSet<string>();
        /// <summary>Delay before the TCP 1028 ping reply.</summary>
        public int PingDelayMs;
        /// <summary>Result of the next catch; back to Rule once used.</summary>
        public Catch NextCatch = Catch.Rule;
        /// <summary>Lottery item id the next draw gives (0 = a miss); -1 draws by the seed rates.</summary>
        public long NextLottery = -1;
        /// <summary>The last verification code sent by /game/sendVerifyCode.</summary>
        public string LastVerifyCode { get; private set; }

        public GameServer(ServerSettings settings)
        {
            this.settings = settings;
        }

        public void Start()
        {
            paths = Paths();
            SdkCertificate = Cert.Value;
            http = Host(settings.httpPort, null, OnHttp);
            HttpPort = new Uri(http.Urls.First()).Port;
            sdk = Host(settings.sdkPort, SdkCertificate, OnSdk);
            SdkPort = new Uri(sdk.Urls.First()).Port;
            string file = Path.IsPathRooted(settings.seed) ? settings.seed : Path.Combine(AppContext.BaseDirectory, settings.seed);
            seed = JsonNode.Parse(File.ReadAllText(file).Replace("\"/files/", "\"" + FileUrl(string.Empty))).AsObject();
            lock (gate) LoadSeed();
            StartTcp(settings.tcpPort);
        }

        public void Stop()
        {
            lock (gate)
            {
                listener.Stop();
                foreach (Conn c in conns.ToList()) c.client.Close();
            }
            // Disposing also lets go of the hosts' configuration file watchers (inotify instances).
            http.StopAsync().Wait();
            http.DisposeAsync().AsTask().Wait();
            sdk.StopAsync().Wait();
            sdk.DisposeAsync().AsTask().Wait();
        }

        static WebApplication Host(int port, X509Certificate2 cert, RequestDelegate handler)
        {
            WebApplicationBuilder b = WebApplication.CreateSlimBuilder();
            b.Logging.ClearProviders();
            // Kestrel binds only the loopback address here, so these hosts answer clients on the
            // same machine only, unlike the game's real servers, which clients reach over the
            // network.
            b.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port, l =>
            {
                if (cert != null) l.UseHttps(cert);
            }));
            WebApplication app = b.Build();
            ((IApplicationBuilder)app).Run(handler);
            app.StartAsync().Wait();
            return app;
        }

        static async Task<Dictionary<string, string>> Params(HttpContext c)
        {
            Dictionary<string, string> p = new Dictionary<string, string>();
            foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> q in c.Request.Query) p[q.Key] = q.Value.ToString();
            string body = await new StreamReader(c.Request.Body).ReadToEndAsync();
            foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> q in QueryHelpers.ParseQuery(body)) p[q.Key] = q.Value.ToString();
            return p;
        }

        static async Task Write(HttpContext c, JsonNode reply)
        {
            c.Response.ContentType = "application/json; charset=utf-8";
            await c.Response.WriteAsync(reply.ToJsonString(JsonOut));
        }

        void LoadSeed()
        {
            foreach (JsonNode m in seed["machines"].AsArray()) machines.Add(L(m["index"]), new Machine { no = L(m["index"]), model = L(m["modelid"]), fee = (int)L(m["fee"]), flag = (int)L(m["flag"]) });
            List<Tuple<Account, Machine, DateTime>> seeded = new List<Tuple<Account, Machine, DateTime>>();
            foreach (JsonNode n in seed["accounts"].AsArray())
            {
                Account a = NewAccount(L(n["guestno"]), (string)n["nickname"]);
                a.money = (int)L(n["money"]);
                a.free = (int)L(n["free"]);
                a.points = (int)L(n["points"]);
                a.created = Ago(n["days"]);
                foreach (JsonNode x in List(n["parcels"])) Ship(a, new List<JsonObject> { AddDoll(a, L(x["ID"]), Ago(x["days"])) }, x.AsObject(), (string)x["companyno"], (int)L(x["flag"]), Ago(x["sent"]));
                foreach (JsonNode x in List(n["addresses"])) AddAddress(a, x["name"], x["phone"], x["address"], x["zipcode"]);
                foreach (JsonNode x in List(n["cards"])) AddCard(a, (int)L(x["cardid"]), Ago(x["days"]));
                foreach (JsonNode x in List(n["spends"])) a.spends.Add(new KeyValuePair<DateTime, int>(Ago(x["days"]), (int)L(x["coins"])));
                foreach (JsonNode x in List(n["catches"])) seeded.Add(Tuple.Create(a, machines[L(x["machine"])], Ago(x["days"])));
                if (n["mobilephone"] != null)
                {
                    SdkUser u = new SdkUser { userid = sdkUsers.Count + 1, mobilephone = L(n["mobilephone"]), password = (string)n["password"], guestno = a.guestno };
                    sdkUsers.Add(u);
                    a.xyid = u.userid.ToString();
                    a.phone = u.mobilephone.ToString();
                }
            }
            // Numbered oldest first, so that a later catch has the higher no, as new wins do.
            foreach (Tuple<Account, Machine, DateTime> x in seeded.OrderBy(k => k.Item3)) AddCatch(x.Item1, x.Item2, x.Item3);
        }

        // ---- helpers shared by the three servers ----

        /// <summary>A number sent as a number or as text; 0 when absent.</summary>
        public static long L(JsonNode n)
        {
            double v;
            if (n == null) return 0;
            string text = n.GetValueKind() == JsonValueKind.String ? (string)n : n.ToJsonString();
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? (long)v : 0;
        }

        static IEnumerable<JsonNode> List(JsonNode n)
        {
            return n == null ? new JsonNode[0] : n.AsArray().ToArray();
        }

        static JsonArray Arr(IEnumerable<JsonNode> xs)
        {
            JsonArray a = new JsonArray();
            foreach (JsonNode x in xs) a.Add(x == null ? null : x.DeepClone());
            return a;
        }

        static DateTime Ago(JsonNode days)
        {
            return DateTime.Now.AddDays(days == null ? 0 : -days.GetValue<double>());
        }

        static string Date(DateTime t)
        {
            return t.ToString("yyyy-MM-dd HH:mm:ss");
        }

        static JsonObject Err(string code)
        {
            return new JsonObject { ["errcode"] = Codes[code] };
        }

        string FileUrl(string name)
        {
            return "http://127.0.0.1:" + HttpPort + "/files/" + name;
        }

        long Next()
        {
            return ++seq;
        }

        Account Find(long guestno)
        {
            Account a;
            accounts.TryGetValue(guestno, out a);
            return a;
        }

        Account NewAccount(long guestno, string nickname)
        {
            if (guestno == 0) guestno = Math.Max(10000, accounts.Keys.DefaultIfEmpty(0).Max()) + 1;
            JsonNode fresh = seed["newAccount"];
            Account a = new Account { guestno = guestno, nickname = nickname ?? "玩家" + guestno, money = (int)L(fresh["money"]), free = (int)L(fresh["free"]), points = (int)L(fresh["points"]) };
            accounts[guestno] = a;
            return a;
        }

        JsonNode Item(long id)
        {
            return seed["items"].AsArray().FirstOrDefault(i => L(i["id"]) == id);
        }

        JsonObject AddDoll(Account a, long item, DateTime when)
        {
            JsonObject d = new JsonObject { ["NO"] = Next(), ["ID"] = item, ["TIME"] = Date(when) };
            a.cart.Add(d);
            return d;
        }

        /// <summary>
        /// Adds count of an item id to the account: 1 coins, 2 tickets, 3 points; any other id is a
        /// doll, count of them go to the cart. Returns the last doll made, or null.
        /// </summary>
        JsonObject Grant(Account a, long item, int count)
        {
            JsonObject doll = null;
            if (item == 1) a.money += count;
            else if (item == 2) a.free += count;
            else if (item == 3) a.points += count;
            else for (int i = 0; i < count; i++) doll = AddDoll(a, item, DateTime.Now);
            return doll;
        }

        JsonObject AddCard(Account a, int cardid, DateTime bought)
        {
            JsonObject u = new JsonObject { ["id"] = Next(), ["cardid"] = cardid, ["buy_time"] = Date(bought), ["last_get"] = string.Empty };
            a.cards.Add(u);
            return u;
        }

        void AddCatch(Account a, Machine m, DateTime when)
        {
            JsonObject doll = AddDoll(a, m.model, when);
            catches.Add(new JsonObject
            {
                ["no"] = L(doll["NO"]), ["file"] = FileUrl("replay/" + doll["NO"] + ".mp4"), ["date"] = Date(when), ["dolls"] = m.model,
                ["nickname"] = a.nickname, ["headurl"] = a.headurl, ["guestno"] = a.guestno, ["deviceno"] = m.no
            });
        }

        JsonObject AddAddress(Account a, JsonNode name, JsonNode phone, JsonNode address, JsonNode zipcode)
        {
            JsonObject x = new JsonObject { ["no"] = Next(), ["name"] = (string)name, ["phone"] = (string)phone, ["address"] = (string)address, ["zipcode"] = (string)zipcode };
            a.addresses.Add(x);
            return x;
        }

        /// <summary>Moves dolls from the cart into a new parcel addressed as addr.</summary>
        long Ship(Account a, List<JsonObject> dolls, JsonObject addr, string waybill, int flag, DateTime sent)
        {
            long parcel = Next();
            foreach (JsonObject d in dolls)
            {
                a.cart.Remove(d);
                a.parcels.Add(new JsonObject
                {
                    ["NO"] = L(d["NO"]), ["ID"] = L(d["ID"]), ["TIME"] = (string)d["TIME"], ["PARCEL"] = parcel, ["SENDTIME"] = Date(sent),
                    ["name"] = (string)addr["name"], ["phone"] = (string)addr["phone"], ["address"] = (string)addr["address"],
                    ["zipcode"] = (string)addr["zipcode"], ["companyno"] = waybill ?? string.Empty, ["flag"] = flag
                });
            }
            return parcel;
        }

        // ---- knobs for tests ----

        /// <summary>The settings, for a test to change before Start.</summary>
        public ServerSettings Settings { get { return settings; } }

        public Account GetAccount(long guestno)
        {
            lock (gate) return Find(guestno);
        }

        /// <summary>Lets TCP 1015 deliver this game order (the billing stand-in's "paid").</summary>
        public bool MarkOrderPaid(string orderid)
        {
            lock (gate)
            {
                JsonObject o;
                if (!orders.TryGetValue(orderid, out o)) return false;
                o["paid"] = true;
                return true;
            }
        }

        /// <summary>Queues a message for the notify path; returns its number.</summary>
        public long PushNotification(string title, string body)
        {
            lock (gate)
            {
                long no = Next();
                pushes.Add(new JsonObject { ["no"] = no, ["title"] = title, ["body"] = body, ["sent"] = false, ["read"] = false });
                return no;
            }
        }

        public bool IsNotificationRead(long no)
        {
            lock (gate) return pushes.Any(p => L(p["no"]) == no && (bool)p["read"]);
        }

        static readonly Lazy<X509Certificate2> Cert = new Lazy<X509Certificate2>(() =>
        {
            using (System.Security.Cryptography.RSA rsa = System.Security.Cryptography.RSA.Create(2048))
            {
                CertificateRequest req = new CertificateRequest("CN=account.service.example", rsa, System.Security.Cryptography.HashAlgorithmName.SHA256, System.Security.Cryptography.RSASignaturePadding.Pkcs1);
                SubjectAlternativeNameBuilder san = new SubjectAlternativeNameBuilder();
                san.AddDnsName("account.service.example");
                san.AddIpAddress(IPAddress.Loopback);
                req.CertificateExtensions.Add(san.Build());
                using (X509Certificate2 c = req.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1)))
                {
                    return X509CertificateLoader.LoadPkcs12(c.Export(X509ContentType.Pkcs12), null);
                }
            }
        });
    }
}
