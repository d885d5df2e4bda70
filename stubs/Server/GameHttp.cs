// Stand-in for the game's HTTP server: every /x.php path of src/HttpMessage, the files its replies
// link to (/files/...), and the notify and read paths of the server list (see GameServer.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace ServerStandIn
{
    public partial class GameServer
    {
        const int PageSize = 20;

        class Req
        {
            public Dictionary<string, string> p;
            public Account me;
            public string session;

            public string this[string key]
            {
                get
                {
                    string v;
                    return p.TryGetValue(key, out v) ? v : string.Empty;
                }
            }

            public long N(string key)
            {
                long v;
                long.TryParse(this[key], out v);
                return v;
            }
        }

        /// <summary>Paths answered without a session cookie.</summary>
        static readonly HashSet<string> Open = new HashSet<string>
        {
            "/config.php", "/logindevice.php", "/registerdevice.php", "/loginnorvelin.php", "/loginweixin.php", "/redirect.php",
            "/registerappstore.php", "/loginappstore.php", "/binddevice.php", "/bindweixin.php", "/notify.php", "/readpush.php"
        };

        Dictionary<string, Func<Req, JsonObject>> paths;

        async Task OnHttp(HttpContext c)
        {
            string path = c.Request.Path.Value;
            if (path.StartsWith("/files/"))
            {
                await ServeFile(c, path.Substring(7));
                return;
            }
            Func<Req, JsonObject> handler;
            if (!paths.TryGetValue(path, out handler))
            {
                c.Response.StatusCode = 404;
                return;
            }
            Req r = new Req { p = await Params(c) };
            JsonObject reply;
            lock (gate)
            {
                long g;
                string sid = c.Request.Cookies["sid"];
                if (sid != null && sessions.TryGetValue(sid, out g)) r.me = Find(g);
                try
                {
                    reply = r.me == null && !Open.Contains(path) ? Err("ERR_USER_NOT_LOGIN") : Failing.Contains(path) ? Err("ERR_SYSTEM") : handler(r);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(path + ": " + e);
                    reply = Err("ERR_SYSTEM");
                }
            }
            if (reply["errcode"] == null) reply["errcode"] = 0;
            if (r.session != null) c.Response.Cookies.Append("sid", r.session);
            await Write(c, reply);
        }

        async Task ServeFile(HttpContext c, string name)
        {
            byte[] data;
            lock (gate) uploads.TryGetValue(name, out data);
            // Any .png name that was never uploaded gets a blank picture, and .mp4 or .apk names
            // get 64 zero bytes, not a playable video or installable package.
            if (data == null && name.EndsWith(".png")) data = BlankPng;
            if (data == null && name == "words.txt") data = Encoding.UTF8.GetBytes(string.Join(",", seed["words"].AsArray().Select(w => (string)w)));
            if (data == null && (name.EndsWith(".mp4") || name.EndsWith(".apk"))) data = new byte[64];
            if (data == null)
            {
                c.Response.StatusCode = 404;
                return;
            }
            await c.Response.Body.WriteAsync(data, 0, data.Length);
        }

        void Session(Account a, Req r)
        {
            a.token = Guid.NewGuid().ToString("N");
            sessions[a.token] = a.guestno;
            r.session = a.token;
        }

        JsonObject GuestLogin(Account a, Req r)
        {
            Session(a, r);
            return new JsonObject
            {
                ["guestno"] = a.guestno, ["nickname"] = a.nickname, ["xyid"] = a.xyid, ["wxid"] = a.wxid, ["token"] = a.token,
                ["headurl"] = a.headurl, ["freefees"] = a.free, ["money"] = a.money, ["chargeTime"] = a.chargeTime
            };
        }

        JsonObject PlatformLogin(Account a, Req r)
        {
            Session(a, r);
            return new JsonObject
            {
                ["guestno"] = a.guestno, ["name"] = a.nickname, ["token"] = a.token, ["headurl"] = a.headurl,
                ["freeTimes"] = a.free, ["leftMoney"] = a.money, ["chargeTime"] = a.chargeTime
            };
        }

        SdkUser SdkByToken(string token)
        {
            return sdkUsers.FirstOrDefault(u => u.token != string.Empty && u.token == token);
        }

        Dictionary<string, Func<Req, JsonObject>> Paths()
        {
            return new Dictionary<string, Func<Req, JsonObject>>
            {
                { "/config.php", r => seed["config"].DeepClone().AsObject() },
                { "/redirect.php", r => new JsonObject { ["txt"] = seed["redirect"].DeepClone() } },
                { "/logindevice.php", r =>
                    {
                        Account a = accounts.Values.FirstOrDefault(x => x.deviceid != string.Empty && x.deviceid == r["deviceid"]);
                        return a == null ? Err("ERR_DB_FIND_GUEST") : GuestLogin(a, r);
                    } },
                { "/registerdevice.php", r =>
                    {
                        if (r["deviceid"] == string.Empty) return Err("ERR_DEVICE_LENGTH");
                        Account a = accounts.Values.FirstOrDefault(x => x.deviceid == r["deviceid"]) ?? NewAccount(0, null);
                        a.deviceid = r["deviceid"];
                        return new JsonObject { ["guestno"] = a.guestno };
                    } },
                { "/loginnorvelin.php", r =>
                    {
                        SdkUser u = SdkByToken(r["token"]);
                        if (u == null) return Err("LOGINFAILED");
                        Account a = Find(u.guestno);
                        if (a == null)
                        {
                            a = NewAccount(0, "用户" + (u.mobilephone % 10000).ToString("D4"));
                            a.xyid = u.userid.ToString();
                            a.phone = u.mobilephone.ToString();
                            u.guestno = a.guestno;
                        }
                        return PlatformLogin(a, r);
                    } },
                { "/loginweixin.php", r =>
                    {
                        if (r["CODE"] == string.Empty) return Err("LOGINFAILED");
                        Account a = accounts.Values.FirstOrDefault(x => x.wxid == r["CODE"]);
                        if (a == null)
                        {
                            a = NewAccount(0, null);
                            a.wxid = r["CODE"];
                        }
                        return PlatformLogin(a, r);
                    } },
                { "/binddevice.php", r =>
                    {
                        SdkUser u = SdkByToken(r["token"]);
                        if (u == null) return Err("LOGINFAILED");
                        Account a = Find(r.N("guestno") != 0 ? r.N("guestno") : r.N("uid")) ?? r.me;
                        if (a == null) return Err("ERR_DB_FIND_GUEST");
                        if ((u.guestno != 0 && u.guestno != a.guestno) || (a.xyid != string.Empty && a.xyid != u.userid.ToString())) return Err("ERR_NOT_MATCH");
                        u.guestno = a.guestno;
                        a.xyid = u.userid.ToString();
                        a.phone = u.mobilephone.ToString();
                        return new JsonObject { ["xyid"] = a.xyid, ["token"] = a.token, ["nickname"] = a.nickname };
                    } },
                { "/bindweixin.php", r =>
                    {
                        Account a = Find(r.N("guestno")) ?? r.me;
                        if (a == null) return Err("ERR_DB_FIND_GUEST");
                        if (r["CODE"] == string.Empty || accounts.Values.Any(x => x != a && x.wxid == r["CODE"]) || (a.wxid != string.Empty && a.wxid != r["CODE"])) return Err("ERR_NOT_MATCH");
                        a.wxid = r["CODE"];
                        return new JsonObject { ["wxid"] = a.wxid, ["token"] = a.token, ["nickname"] = a.nickname };
                    } },
                { "/registerappstore.php", r =>
                    {
                        Account a = accounts.Values.FirstOrDefault(x => x.appstoreid != string.Empty && x.appstoreid == r["appstoreid"]) ?? NewAccount(0, null);
                        a.appstoreid = r["appstoreid"];
                        return new JsonObject { ["guestno"] = a.guestno };
                    } },
                { "/loginappstore.php", r =>
                    {
                        Account a = accounts.Values.FirstOrDefault(x => x.appstoreid != string.Empty && x.appstoreid == r["appstoreid"]);
                        return a == null ? Err("ERR_DB_FIND_GUEST") : GuestLogin(a, r);
                    } },
                { "/registeriphonetoken.php", r => new JsonObject() },
                { "/rename.php", r =>
                    {
                        string name = r["name_"].Trim();
                        if (name == string.Empty || accounts.Values.Any(x => x != r.me && x.nickname == name)) return Err("ERR_NICKNAME");
                        r.me.nickname = name;
                        return new JsonObject { ["nickname"] = name };
                    } },
                { "/bindphone.php", r =>
                    {
                        r.me.phone = r["phone"];
                        return new JsonObject { ["phone"] = r.me.phone };
                    } },
                { "/newmachine.php", r => new JsonObject { ["msg"] = seed["hot"].DeepClone() } },
                { "/bannerlist.php", r =>
                    {
                        JsonObject b = seed["banners"].DeepClone().AsObject();
                        b["word_url"] = FileUrl("words.txt");
                        return b;
                    } },
                { "/listdoll.php", r =>
                    {
                        JsonArray items = seed["items"].AsArray();
                        int page = (int)r.N("pageNo");
                        return new JsonObject
                        {
                            ["rownums"] = items.Count, ["pageno"] = page, ["serverver"] = seed["itemVersion"].DeepClone(),
                            ["list"] = Arr(items.Skip(page * PageSize).Take(PageSize))
                        };
                    } },
                { "/listshopitem.php", r => new JsonObject { ["list"] = seed["payItems"].DeepClone() } },
                { "/requestorder.php", r =>
                    {
                        JsonNode item = seed["payItems"].AsArray().FirstOrDefault(i => L(i["pid"]) == r.N("pid"));
                        if (item == null) return Err("ERR_DB_FIND_FEE");
                        if (r.N("num") < 1) return Err("ERR_FEE_MINUS");
                        JsonObject o = new JsonObject
                        {
                            ["orderid"] = "CG" + Next(), ["pid"] = r.N("pid"), ["num"] = r.N("num"), ["fee"] = L(item["price"]) * r.N("num"),
                            ["guestno"] = r.me.guestno, ["paid"] = false, ["delivered"] = false
                        };
                        orders[(string)o["orderid"]] = o;
                        return new JsonObject { ["orderid"] = o["orderid"].DeepClone(), ["pid"] = r.N("pid"), ["num"] = r.N("num"), ["fee"] = o["fee"].DeepClone() };
                    } },
                { "/rankconsume.php", r => Rank(r, false, false) },
                { "/rankclaw.php", r => Rank(r, true, false) },
                { "/rankconsumeweek.php", r => Rank(r, false, true) },
                { "/rankclawweek.php", r => Rank(r, true, true) },
                { "/listmsg.php", r =>
                    {
                        JsonArray list = new JsonArray();
                        foreach (JsonNode m in seed["mails"].AsArray())
                        {
                            long no = L(m["no"]);
                            list.Add(new JsonObject
                            {
                                ["no"] = no, ["title"] = (string)m["title"], ["isnew"] = r.me.readMails.Contains(no) ? 0 : 1,
                                ["attach"] = HasAttach(m) && !r.me.drawnMails.Contains(no) ? 1 : 0
                            });
                        }
                        return new JsonObject { ["list"] = list };
                    } },
                { "/readmsg.php", r =>
                    {
                        JsonNode m = Mail(r.N("no"));
                        if (m == null) return Err("ERR_DB_FIND_ITEM");
                        r.me.readMails.Add(r.N("no"));
                        return new JsonObject { ["msg"] = m.DeepClone() };
                    } },
                { "/insertadvice.php", r =>
                    {
                        if (r["advice"].Trim() == string.Empty) return Err("ERR_POST_REQUEST");
                        Feedback.Add(r.me.guestno + ": " + r["advice"]);
                        return new JsonObject();
                    } },
                { "/updatepushmsg.php", r => ReadPush(r.N("no")) },
                { "/readpush.php", r => ReadPush(r.N("no")) },
                { "/notify.php", r =>
                    {
                        JsonObject p = pushes.FirstOrDefault(x => !(bool)x["sent"]);
                        if (p == null) return new JsonObject();
                        p["sent"] = true;
                        return new JsonObject { ["server"] = new JsonObject { ["no"] = L(p["no"]), ["title"] = (string)p["title"], ["body"] = (string)p["body"] } };
                    } },
                { "/lottery.php", Lottery },
                { "/infolottery.php", r => new JsonObject { ["list"] = seed["lottery"]["items"].DeepClone() } },
                { "/lotteryinfo.php", r => new JsonObject
                    {
                        ["list"] = Arr(r.me.lotteryLog.Where(x => DateTime.Parse((string)x["date"]).Date == DateTime.Today)),
                        ["limit"] = seed["lottery"]["limit"].DeepClone(), ["cooldown"] = seed["lottery"]["cooldown"].DeepClone()
                    } },
                { "/listcatch.php", r =>
                    {
                        Account a = r.N("guestno") == 0 ? r.me : Find(r.N("guestno"));
                        if (a == null) return Err("ERR_DB_FIND_GUEST");
                        List<JsonObject> mine = catches.Where(x => L(x["guestno"]) == a.guestno).OrderByDescending(x => (string)x["date"]).ToList();
                        return new JsonObject
                        {
                            ["money"] = a.money, ["freefees"] = a.free, ["score"] = a.points, ["times"] = mine.Count, ["favourite"] = a.fans.Count,
                            ["nickname"] = a.nickname, ["headurl"] = a.headurl, ["result"] = Arr(mine)
                        };
                    } },
                { "/listcatchdevice.php", r =>
                    {
                        JsonArray list = new JsonArray();
                        foreach (JsonObject x in catches.Where(x => L(x["deviceno"]) == r.N("deviceno")).OrderByDescending(x => (string)x["date"]).Take(20))
                        {
                            JsonObject row = x.DeepClone().AsObject();
                            Account a = Find(L(x["guestno"]));
                            row["nickname"] = a.nickname;
                            row["headurl"] = a.headurl;
                            list.Add(row);
                        }
                        return new JsonObject { ["result"] = list };
                    } },
                { "/addfavourite.php", r =>
                    {
                        Account a = Find(r.N("guestno"));
                        if (a == null) return Err("ERR_DB_FIND_GUEST");
                        if (a == r.me) return Err("ERR_NOT_MATCH");
                        a.fans.Add(r.me.guestno);
                        return new JsonObject { ["favourite"] = a.fans.Count };
                    } },
                { "/uploadimage.php", r =>
                    {
                        string code = r["png"];
                        if (code.Contains("%")) code = Uri.UnescapeDataString(code);
                        byte[] png;
                        try
                        {
                            png = Convert.FromBase64String(code.Replace(' ', '+'));
                        }
                        catch (FormatException)
                        {
                            return Err("ERR_UPLOAD_IMAGE");
                        }
                        if (png.Length == 0) return Err("ERR_IMAGE_CREATEFAILED");
                        string name = "head/" + r.me.guestno + "_" + Next() + ".png";
                        uploads[name] = png;
                        r.me.headurl = FileUrl(name);
                        return new JsonObject { ["file"] = r.me.headurl };
                    } },
                { "/drawbonuslist.php", r => new JsonObject { ["result"] = seed["drawBonus"].DeepClone() } },
                { "/listcard.php", r => new JsonObject { ["list"] = seed["cards"].DeepClone() } },
                { "/listusercard.php", r => new JsonObject { ["result"] = Arr(r.me.cards) } },
                { "/rewardcard.php", RewardCard },
                { "/queryaddress.php", r => new JsonObject { ["result"] = Arr(r.me.addresses), ["limit"] = seed["addressLimit"].DeepClone() } },
                { "/insertaddress.php", r =>
                    {
                        if (r.me.addresses.Count >= L(seed["addressLimit"])) return Err("ERR_MAX_ADDRESS");
                        return AddAddress(r.me, r["name_"], r["phone"], r["address"], r["zipcode"]).DeepClone().AsObject();
                    } },
                { "/removeaddress.php", r =>
                    {
                        JsonObject x = r.me.addresses.FirstOrDefault(a => L(a["no"]) == r.N("no"));
                        if (x == null) return Err("ERR_DB_FIND_ADDRESS");
                        r.me.addresses.Remove(x);
                        return new JsonObject { ["no"] = r.N("no") };
                    } },
                { "/cartinfo.php", r => new JsonObject { ["dollsinfo"] = Arr(r.me.cart) } },
                { "/cartinfo2.php", r => new JsonObject { ["dollsinfo"] = Arr(r.me.parcels) } },
                { "/distribution.php", Distribution }
            };
        }

        JsonObject ReadPush(long no)
        {
            foreach (JsonObject p in pushes.Where(x => L(x["no"]) == no)) p["read"] = true;
            return new JsonObject();
        }

        JsonNode Mail(long no)
        {
            return seed["mails"].AsArray().FirstOrDefault(m => L(m["no"]) == no);
        }

        static bool HasAttach(JsonNode m)
        {
            return L(m["attach1_itemid"]) > 0 || L(m["attach2_itemid"]) > 0 || L(m["attach3_itemid"]) > 0;
        }

        /// <summary>Spending boards count coins paid for plays and dolls, catch boards count wins; week boards the last 7 days.</summary>
        JsonObject Rank(Req r, bool claw, bool week)
        {
            DateTime from = week ? DateTime.Now.AddDays(-7) : DateTime.MinValue;
            Func<Account, int> value = a => claw
                ? catches.Count(c => L(c["guestno"]) == a.guestno && DateTime.Parse((string)c["date"]) >= from)
                : a.spends.Where(s => s.Key >= from).Sum(s => s.Value);
            JsonArray list = new JsonArray();
            foreach (Account a in accounts.Values.Where(a => value(a) > 0).OrderByDescending(value).ThenBy(a => a.guestno).Take(20))
            {
                list.Add(new JsonObject { ["guestno"] = a.guestno, ["name"] = a.nickname, ["point"] = value(a), ["count"] = value(a) });
            }
            return new JsonObject { ["point"] = value(r.me), ["list"] = list };
        }

        /// <summary>
        /// One draw a call, at most the seed's limit a day and one per cooldown; the item is drawn by
        /// the seed rates (with "miss" the weight of no prize) unless NextLottery names it.
        /// </summary>
        JsonObject Lottery(Req r)
        {
            JsonNode l = seed["lottery"];
            List<JsonObject> today = r.me.lotteryLog.Where(x => DateTime.Parse((string)x["date"]).Date == DateTime.Today).ToList();
            if (L(l["limit"]) > 0 && today.Count >= L(l["limit"])) return Err("ERR_MAX_EXCHANFEETIME");
            if (today.Count > 0 && (DateTime.Now - DateTime.Parse((string)today.Last()["date"])).TotalSeconds < L(l["cooldown"])) return Err("IN_PROGRESS");
            JsonArray items = l["items"].AsArray();
            JsonNode won = null;
            if (NextLottery >= 0)
            {
                won = items.FirstOrDefault(i => L(i["id"]) == NextLottery);
                NextLottery = -1;
            }
            else
            {
                long pick = random.Next((int)(L(l["miss"]) + items.Sum(i => L(i["rate"]))));
                foreach (JsonNode i in items)
                {
                    pick -= L(i["rate"]);
                    if (pick < 0 && won == null) won = i;
                }
            }
            long bonus = won == null ? 0 : L(won["bonus"]);
            int count = won == null ? 0 : (int)L(won["count"]);
            JsonObject doll = Grant(r.me, bonus, count);
            r.me.lotteryLog.Add(new JsonObject { ["id"] = Next(), ["bonus"] = bonus, ["count"] = count, ["date"] = Date(DateTime.Now) });
            return new JsonObject { ["itemid"] = doll == null ? 0 : L(doll["NO"]), ["bonus"] = bonus, ["count"] = count };
        }

        /// <summary>
        /// Claims today's reward of every listed card the player owns, within its term (days from
        /// the buy day) and not yet claimed today: day n of the term gives the card's bonus entry n
        /// (the last entry when there are fewer).
        /// </summary>
        JsonObject RewardCard(Req r)
        {
            JsonArray ids;
            try
            {
                ids = JsonNode.Parse(r["cardid"]).AsArray();
            }
            catch (Exception)
            {
                return Err("ERR_POST_REQUEST");
            }
            JsonArray got = new JsonArray();
            foreach (JsonNode id in ids)
            {
                JsonObject u = r.me.cards.FirstOrDefault(c => L(c["id"]) == L(id));
                if (u == null) continue;
                JsonNode card = seed["cards"].AsArray().First(c => L(c["id"]) == L(u["cardid"]));
                int day = (DateTime.Today - DateTime.Parse((string)u["buy_time"]).Date).Days;
                if (day >= L(card["term"]) || ((string)u["last_get"] != string.Empty && DateTime.Parse((string)u["last_get"]).Date == DateTime.Today)) continue;
                JsonArray bonus = JsonNode.Parse((string)card["bonus"]).AsArray();
                JsonNode today = bonus.FirstOrDefault(b => L(b["id"]) == day + 1) ?? bonus.Last();
                Grant(r.me, L(today["item_id"]), (int)L(today["count"]));
                u["last_get"] = Date(DateTime.Now);
                got.Add(L(id));
            }
            if (got.Count == 0) return Err("ERR_INVALID_REWARDTYPE");
            return new JsonObject { ["money"] = r.me.money, ["id"] = got };
        }

        JsonObject Distribution(Req r)
        {
            JsonObject addr = r.me.addresses.FirstOrDefault(a => L(a["no"]) == r.N("no"));
            if (addr == null) return Err("ERR_DB_FIND_ADDRESS");
            JsonArray ids;
            try
            {
                ids = JsonNode.Parse(r["dollsinfo"]).AsArray();
            }
            catch (Exception)
            {
                return Err("ERR_POST_REQUEST");
            }
            if (ids.Count == 0) return Err("ERR_MINI_NOT_CATCH");
            List<JsonObject> dolls = ids.Select(i => r.me.cart.FirstOrDefault(d => L(d["NO"]) == L(i))).ToList();
            if (dolls.Contains(null)) return Err("ERR_DB_FIND_DOLL");
            long parcel = Ship(r.me, dolls.Distinct().ToList(), addr, string.Empty, 0, DateTime.Now);
            JsonArray sent = new JsonArray();
            foreach (JsonObject d in dolls.Distinct()) sent.Add(new JsonObject { ["no"] = L(d["NO"]), ["modelid"] = L(d["ID"]) });
            return new JsonObject
            {
                ["distrino"] = parcel, ["dolls"] = sent, ["sendtime"] = Date(DateTime.Now), ["name"] = (string)addr["name"],
                ["phone"] = (string)addr["phone"], ["address"] = (string)addr["address"], ["zipcode"] = (string)addr["zipcode"]
            };
        }
    }
}
