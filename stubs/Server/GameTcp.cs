// Stand-in for the game's TCP server and the claw machines it drives: frames of a 2-byte
// little-endian length (of cmd + body), a 2-byte little-endian cmd and a UTF-8 JSON body; replies
// reuse the cmd and carry "result" (see GameServer.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace ServerStandIn
{
    public partial class GameServer
    {
        class Conn
        {
            public TcpClient client;
            public NetworkStream stream;
            public long guest;
            public long room;
        }

        class Round
        {
            public long guest;
            public int moves;
            public bool caught;
        }

        class Machine
        {
            public long no;
            public long model;
            public int fee;
            public int flag;
            public long holder;
            public object hold;
            public Round round;
            public int plays;
            /// <summary>Plays in a row by its holder, as Playing counts them; a release ends the row.</summary>
            public int streak;
            public int busySent;
            public List<long> queue = new List<long>();
            public HashSet<Conn> watchers = new HashSet<Conn>();
        }

        static readonly string[] Directions = { "Up", "Down", "Left", "Right" };
        readonly List<string> claw = new List<string>();

        TcpListener listener;
        bool refuseTcp;
        readonly List<Conn> conns = new List<Conn>();
        readonly Dictionary<long, Machine> machines = new Dictionary<long, Machine>();

        /// <summary>While set, the TCP port is closed, so connecting fails.</summary>
        public bool RefuseTcp
        {
            get { return refuseTcp; }
            set
            {
                lock (gate)
                {
                    if (value == refuseTcp) return;
                    refuseTcp = value;
                    if (value) listener.Stop();
                    else StartTcp(TcpPort);
                }
            }
        }

        void StartTcp(int port)
        {
            // Like the HTTP hosts, this TCP listener binds only loopback, where the game's real
            // TCP server is reached over the network.
            TcpListener l = listener = new TcpListener(IPAddress.Loopback, port);
            l.Start();
            TcpPort = ((IPEndPoint)l.LocalEndpoint).Port;
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = await l.AcceptTcpClientAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    Conn c = new Conn { client = client, stream = client.GetStream() };
                    lock (gate) conns.Add(c);
                    Task t = Task.Run(() => Read(c));
                }
            });
        }

        async Task Read(Conn c)
        {
            byte[] head = new byte[2];
            try
            {
                while (true)
                {
                    await c.stream.ReadExactlyAsync(head, 0, 2);
                    byte[] body = new byte[head[0] | (head[1] << 8)];
                    await c.stream.ReadExactlyAsync(body, 0, body.Length);
                    if (body.Length < 2) continue;
                    JsonObject req = body.Length > 2 ? JsonNode.Parse(Encoding.UTF8.GetString(body, 2, body.Length - 2)) as JsonObject : null;
                    lock (gate)
                    {
                        try
                        {
                            OnTcp(c, (short)(body[0] | (body[1] << 8)), req ?? new JsonObject());
                        }
                        catch (Exception e)
                        {
                            Console.Error.WriteLine("tcp: " + e);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            lock (gate) Drop(c);
        }

        void Send(Conn c, int cmd, JsonObject body)
        {
            if (c == null) return;
            if (body["result"] == null) body["result"] = 0;
            byte[] json = Encoding.UTF8.GetBytes(body.ToJsonString(JsonOut));
            byte[] frame = new byte[json.Length + 4];
            frame[0] = (byte)(json.Length + 2);
            frame[1] = (byte)((json.Length + 2) >> 8);
            frame[2] = (byte)cmd;
            frame[3] = (byte)(cmd >> 8);
            Buffer.BlockCopy(json, 0, frame, 4, json.Length);
            try
            {
                c.stream.Write(frame, 0, frame.Length);
            }
            catch (Exception)
            {
            }
        }

        void ToAll(int cmd, JsonObject body)
        {
            foreach (Conn c in conns.Where(x => x.guest != 0)) Send(c, cmd, body);
        }

        Conn ConnOf(long guest)
        {
            return conns.LastOrDefault(c => c.guest == guest && guest != 0);
        }

        void Later(int ms, Action action)
        {
            Task.Delay(ms).ContinueWith(t =>
            {
                lock (gate) action();
            });
        }

        static JsonObject Result(string code)
        {
            return new JsonObject { ["result"] = Codes[code] };
        }

        void OnTcp(Conn c, int cmd, JsonObject req)
        {
            if (cmd == 1000)
            {
                Login(c, req);
                return;
            }
            if (cmd == 1028)
            {
                JsonObject pong = new JsonObject { ["timestamp"] = (string)req["timestamp"] ?? string.Empty };
                if (PingDelayMs > 0) Later(PingDelayMs, () => Send(c, 1028, pong));
                else Send(c, 1028, pong);
                return;
            }
            Account a = Find(c.guest);
            if (a == null) return;
            if (Failing.Contains(cmd.ToString()))
            {
                Send(c, cmd, Result("ERR_SYSTEM"));
                return;
            }
            Machine m;
            machines.TryGetValue(L(req["no"]), out m);
            if (cmd >= 1005 && cmd <= 1007) claw.Add((cmd + " " + req["no"] + " " + req["cmd"]).Trim());
            switch (cmd)
            {
                case 1001:
                    if (m == null) Send(c, 1001, Result("WAWAJI_INDEX_INVALID"));
                    else Send(c, 1001, new JsonObject
                    {
                        ["no"] = m.no, ["camera1"] = "127.0.0.1", ["camera1_port"] = HttpPort, ["camera2"] = "127.0.0.1", ["camera2_port"] = HttpPort,
                        ["localip1"] = "127.0.0.1", ["localip2"] = "127.0.0.1", ["rtmp1"] = "rtmp://127.0.0.1/live/" + m.no + "_1", ["rtmp2"] = "rtmp://127.0.0.1/live/" + m.no + "_2"
                    });
                    break;
                case 1002:
                    if (m == null) Send(c, 1002, Result("WAWAJI_INDEX_INVALID"));
                    else if (m.flag != 0) Send(c, 1002, Result(m.flag == 1 ? "SERVER_MAINTAINING" : "OUTOFSTOCK"));
                    else
                    {
                        if (m.holder != a.guestno && !m.queue.Contains(a.guestno)) m.queue.Add(a.guestno);
                        Send(c, 1002, new JsonObject());
                        Advance(m);
                    }
                    break;
                case 1003:
                case 1019:
                    if (m == null) break;
                    m.queue.Remove(a.guestno);
                    if (m.holder == a.guestno) Release(m);
                    else Changed(m);
                    break;
                case 1004:
                    Use(c, a, m);
                    break;
                case 1005:
                    if (m != null && m.round != null && m.round.guest == a.guestno && Directions.Contains((string)req["cmd"])) m.round.moves++;
                    break;
                case 1007:
                    CatchDoll(m, a);
                    break;
                case 1011:
                    if (m == null) break;
                    c.room = m.no;
                    m.watchers.Add(c);
                    Changed(m);
                    break;
                case 1012:
                    if (m == null) break;
                    c.room = 0;
                    m.watchers.Remove(c);
                    Changed(m);
                    break;
                case 1014:
                    BuyDoll(c, a, m);
                    break;
                case 1015:
                    Deliver(c, a, (string)req["orderid"] ?? string.Empty);
                    break;
                case 1016:
                    Send(c, 1016, Result("ERR_APPLE_GATEWAY"));
                    break;
                case 1020:
                    Exchange(c, a, L(req["id"]));
                    break;
                case 1021:
                    Send(c, 1021, new JsonObject { ["point"] = a.points });
                    break;
                case 1022:
                    Send(c, 1022, new JsonObject { ["list"] = seed["accumulate"].DeepClone() });
                    break;
                case 1023:
                    DrawAttach(c, a, L(req["no"]));
                    break;
                case 1024:
                    Checkin(c, a);
                    break;
                case 1025:
                    JsonObject status = new JsonObject { ["sigdate"] = a.checkins.Count == 0 ? "19700101" : a.checkins.Last().ToString("yyyyMMdd") };
                    for (int i = 0; i < 7; i++) status["s" + i] = i < a.checkins.Count ? 1 : 0;
                    Send(c, 1025, status);
                    break;
                case 1026:
                    Send(c, 1026, new JsonObject { ["list"] = seed["checkin"].DeepClone() });
                    break;
                case 1030:
                    GiftCode(c, a, (string)req["giftcode"] ?? string.Empty);
                    break;
                case 1032:
                    Send(c, 1032, new JsonObject { ["money"] = a.money, ["card"] = Arr(a.cards) });
                    break;
                case 1013:
                    Send(c, 1013, new JsonObject { ["list"] = Stocks() });
                    break;
                case 1027:
                    Send(c, 1027, new JsonObject { ["device"] = Devices() });
                    break;
                case 1036:
                    Send(c, 1036, new JsonObject { ["devices"] = Devices(), ["stocks"] = Stocks() });
                    break;
                case 1040:
                    Chat(c, a, L(req["roomid"]), (string)req["chat_context"] ?? string.Empty);
                    break;
            }
        }

        JsonArray Devices()
        {
            JsonArray devices = new JsonArray();
            foreach (Machine x in machines.Values)
            {
                devices.Add(new JsonObject { ["index"] = x.no, ["busy"] = x.holder != 0 ? 1 : 0, ["flag"] = x.flag, ["waits"] = x.queue.Count, ["monitor"] = x.watchers.Count });
            }
            return devices;
        }

        /// <summary>Per machine's item: fee (point), price to buy outright (buy) and dolls won so far (drop).</summary>
        JsonArray Stocks()
        {
            JsonArray stocks = new JsonArray();
            foreach (Machine x in machines.Values)
            {
                stocks.Add(new JsonObject { ["id"] = x.model, ["point"] = x.fee, ["buy"] = L(Item(x.model)?["pricegold"]), ["drop"] = catches.Count(k => L(k["dolls"]) == x.model) });
            }
            return stocks;
        }

        /// <summary>TCP 1000: the account and token of the HTTP login; another connection of the account is kicked off (1029).</summary>
        void Login(Conn c, JsonObject req)
        {
            if (LoginResult != 0)
            {
                Send(c, 1000, new JsonObject { ["result"] = LoginResult, ["url"] = FileUrl("clawgame.apk") });
                return;
            }
            Account a = Find(L(req["guestno"]));
            if (a == null || a.token != (string)req["token"])
            {
                Send(c, 1000, Result("LOGINFAILED"));
                return;
            }
            foreach (Conn o in conns.Where(x => x != c && x.guest == a.guestno).ToList())
            {
                Send(o, 1029, new JsonObject());
                Unbind(o);
            }
            c.guest = a.guestno;
            JsonArray devices = new JsonArray();
            foreach (Machine m in machines.Values) devices.Add(new JsonObject { ["index"] = m.no, ["modelid"] = m.model, ["fee"] = m.fee, ["flag"] = m.flag });
            Send(c, 1000, new JsonObject
            {
                ["date"] = Date(DateTime.Now), ["createtime"] = Date(a.created), ["url"] = FileUrl("clawgame.apk"), ["freefees"] = a.free,
                ["money"] = a.money, ["foreshow"] = seed["foreshow"].DeepClone(), ["device"] = devices
            });
        }

        /// <summary>TCP 1004: takes a free machine (or the one booked for this player) and charges a ticket or the fee.</summary>
        void Use(Conn c, Account a, Machine m)
        {
            if (m == null)
            {
                Send(c, 1004, Result("WAWAJI_INDEX_INVALID"));
                return;
            }
            int fee = Fee(m.fee, m.streak);
            string error = m.flag == 1 ? "SERVER_MAINTAINING" : m.flag == 2 ? "OUTOFSTOCK"
                : (m.holder != 0 && m.holder != a.guestno) || (m.holder == 0 && m.queue.Count > 0 && m.queue[0] != a.guestno) ? "IN_PLAY"
                : m.round != null ? "IN_PROGRESS"
                : a.free <= 0 && a.money < fee ? "BALANCECRORR" : null;
            if (error != null)
            {
                Send(c, 1004, Result(error));
                return;
            }
            m.streak++;
            if (a.free > 0) a.free--;
            else
            {
                a.money -= fee;
                a.points += fee;
                a.spends.Add(new KeyValuePair<DateTime, int>(DateTime.Now, fee));
            }
            m.queue.Remove(a.guestno);
            m.holder = a.guestno;
            m.hold = null;
            m.plays++;
            Round round = m.round = new Round { guest = a.guestno };
            Later(settings.gameSeconds * 1000, () =>
            {
                if (m.round == round && !round.caught) EndRound(m, false);
            });
            Send(c, 1004, new JsonObject { ["free"] = a.free, ["money"] = a.money, ["jifen"] = a.points });
            Changed(m);
        }

        /// <summary>
        /// The fee after row plays in a row, by the drawBonus rows as the lose panel announces them
        /// (DrawBonusManager.NextSale): the first row numbered row or more, past the last the last;
        /// its rate once row has reached its number, else the full fee.
        /// </summary>
        int Fee(int fee, int row)
        {
            List<JsonNode> rates = List(seed["drawBonus"]).OrderBy(r => L(r["no"])).ToList();
            JsonNode rate = rates.FirstOrDefault(r => L(r["no"]) >= row) ?? rates.LastOrDefault();
            return rate != null && row >= L(rate["no"]) ? (int)Math.Round(fee * (double)rate["rate"]) : fee;
        }

        /// <summary>
        /// TCP 1007: the result follows after resultDelayMs. NextCatch decides it once; otherwise the
        /// rule: a catch wins when the claw was moved (1005 with a direction) and the play is the machine's
        /// winEvery-th.
        /// </summary>
        void CatchDoll(Machine m, Account a)
        {
            if (m == null || m.round == null || m.round.guest != a.guestno || m.round.caught) return;
            Round round = m.round;
            round.caught = true;
            Catch mode = NextCatch;
            NextCatch = Catch.Rule;
            // This code decides the win with no physical claw or prize, where a real claw
            // machine's result comes from the grab itself. NextCatch Win always wins and Lose
            // always loses. Under Rule, a catch wins only if the claw was moved and the play count
            // is a multiple of winEvery. For example, with winEvery 3, plays 3, 6 and 9 win after
            // a move, and plays 1, 2, 4 and 5 lose.
            bool win = mode == Catch.Win || (mode == Catch.Rule && round.moves > 0 && m.plays % Math.Max(1, settings.winEvery) == 0);
            Later(settings.resultDelayMs, () =>
            {
                if (m.round == round) EndRound(m, win);
            });
        }

        /// <summary>
        /// A win sends 1017 to the player and 1018 to everyone and puts the machine under repair until
        /// restockSeconds later (1038); a loss or time-out sends 1009. The next booked player gets the
        /// machine, else the player keeps it for reserveSeconds.
        /// </summary>
        void EndRound(Machine m, bool win)
        {
            Account a = Find(m.round.guest);
            m.round = null;
            if (win)
            {
                AddCatch(a, m, DateTime.Now);
                JsonObject doll = a.cart.Last();
                Send(ConnOf(a.guestno), 1017, new JsonObject { ["id"] = L(doll["NO"]), ["model"] = m.model, ["date"] = (string)doll["TIME"] });
                ToAll(1018, new JsonObject { ["model"] = m.model, ["no"] = m.no, ["nickname"] = a.nickname });
                m.flag = 1;
                Later(settings.restockSeconds * 1000, () => SetMaintain(m.no, false));
            }
            else Send(ConnOf(a.guestno), 1009, new JsonObject());
            if (m.queue.Count > 0) Release(m);
            else Hold(m);
        }

        /// <summary>Keeps the machine for its holder for reserveSeconds, then frees it unless a play (1004) began.</summary>
        void Hold(Machine m)
        {
            object hold = m.hold = new object();
            Later(settings.reserveSeconds * 1000, () =>
            {
                if (m.hold == hold) Release(m);
            });
        }

        void Release(Machine m)
        {
            m.holder = 0;
            m.streak = 0;
            m.round = null;
            m.hold = null;
            Advance(m);
        }

        /// <summary>Gives a free machine to the first booked player still connected (1010), held for reserveSeconds.</summary>
        void Advance(Machine m)
        {
            while (m.holder == 0 && m.queue.Count > 0)
            {
                long g = m.queue[0];
                m.queue.RemoveAt(0);
                Conn c = ConnOf(g);
                if (c == null) continue;
                m.holder = g;
                Hold(m);
                Send(c, 1010, new JsonObject());
            }
            Changed(m);
        }

        /// <summary>Broadcasts the machine's busy flag (1035) when it changed and its counters (1031).</summary>
        void Changed(Machine m)
        {
            int busy = m.holder != 0 ? 1 : 0;
            if (busy != m.busySent) ToAll(1035, new JsonObject { ["no"] = m.no, ["is_play"] = busy });
            m.busySent = busy;
            ToAll(1031, new JsonObject { ["no"] = m.no, ["monitor_num"] = m.watchers.Count, ["wait_num"] = m.queue.Count });
        }

        void Unbind(Conn c)
        {
            long g = c.guest;
            c.guest = 0;
            foreach (Machine m in machines.Values)
            {
                bool changed = m.watchers.Remove(c);
                if (ConnOf(g) == null)
                {
                    changed |= m.queue.Remove(g);
                    if (m.holder == g)
                    {
                        Release(m);
                        continue;
                    }
                }
                if (changed) Changed(m);
            }
        }

        void Drop(Conn c)
        {
            if (!conns.Remove(c)) return;
            Unbind(c);
            c.client.Close();
        }

        void BuyDoll(Conn c, Account a, Machine m)
        {
            if (m == null)
            {
                Send(c, 1014, Result("WAWAJI_INDEX_INVALID"));
                return;
            }
            int price = (int)L(Item(m.model)["pricegold"]);
            if (a.money < price)
            {
                Send(c, 1014, Result("BALANCECRORR"));
                return;
            }
            a.money -= price;
            a.spends.Add(new KeyValuePair<DateTime, int>(DateTime.Now, price));
            JsonObject doll = AddDoll(a, m.model, DateTime.Now);
            Send(c, 1014, new JsonObject { ["money"] = a.money, ["id"] = L(doll["NO"]), ["model"] = m.model, ["date"] = (string)doll["TIME"] });
        }

        /// <summary>
        /// TCP 1015: credits a game order once it is marked paid (MarkOrderPaid): the pay item's coins
        /// plus its first-charge bonus on the account's first delivery, else its sale bonus (youhui),
        /// and its card (flag).
        /// </summary>
        void Deliver(Conn c, Account a, string orderid)
        {
            JsonObject o;
            if (!orders.TryGetValue(orderid, out o) || L(o["guestno"]) != a.guestno)
            {
                Send(c, 1015, Result("ERR_DB_FIND_FEE"));
                return;
            }
            if (!(bool)o["paid"])
            {
                Send(c, 1015, Result("ERR_CHARGE_FEE"));
                return;
            }
            JsonObject reply = new JsonObject { ["pid"] = L(o["pid"]).ToString(), ["fee"] = L(o["fee"]).ToString(), ["orderid"] = orderid };
            if (!(bool)o["delivered"])
            {
                o["delivered"] = true;
                JsonNode item = seed["payItems"].AsArray().First(i => L(i["pid"]) == L(o["pid"]));
                int num = (int)L(o["num"]);
                a.money += (int)L(item["coin"]) * num + (a.chargeTime == 0 && L(item["fistCong"]) > 0 ? (int)L(item["fistCong"]) : (int)L(item["youhui"]) * num);
                a.chargeTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
                JsonArray cards = new JsonArray();
                for (int i = 0; i < num && L(item["flag"]) > 0; i++) cards.Add(AddCard(a, (int)L(item["flag"]), DateTime.Now).DeepClone());
                reply["card"] = cards;
            }
            reply["money"] = a.money;
            Send(c, 1015, reply);
        }

        /// <summary>TCP 1020: points for a coin, ticket or doll item of the points shop.</summary>
        void Exchange(Conn c, Account a, long id)
        {
            JsonNode item = seed["accumulate"].AsArray().FirstOrDefault(i => L(i["id"]) == id);
            string error = item == null ? "ERR_DB_FIND_ITEM" : L(item["flag"]) != 0 ? "OUTOFSTOCK" : a.points < L(item["cost_points"]) ? "BALANCECRORR" : null;
            if (error != null)
            {
                Send(c, 1020, Result(error));
                return;
            }
            a.points -= (int)L(item["cost_points"]);
            JsonObject doll = Grant(a, L(item["item_id"]), (int)L(item["count"]));
            Send(c, 1020, new JsonObject
            {
                ["money"] = a.money, ["free"] = a.free, ["item_id"] = L(item["item_id"]), ["dollid"] = doll == null ? 0 : L(doll["NO"]), ["date"] = Date(DateTime.Now)
            });
        }

        /// <summary>TCP 1023: the attachments of a mail, once.</summary>
        void DrawAttach(Conn c, Account a, long no)
        {
            JsonNode mail = Mail(no);
            if (mail == null || !HasAttach(mail) || a.drawnMails.Contains(no))
            {
                Send(c, 1023, Result(mail == null ? "ERR_DB_FIND_ITEM" : "ERR_INVALID_REWARDTYPE"));
                return;
            }
            a.drawnMails.Add(no);
            a.readMails.Add(no);
            JsonArray items = new JsonArray();
            JsonArray dolls = new JsonArray();
            for (int i = 1; i <= 3; i++)
            {
                long item = L(mail["attach" + i + "_itemid"]);
                int count = (int)L(mail["attach" + i + "_count"]);
                if (item <= 0 || count <= 0) continue;
                if (item <= 3) Grant(a, item, count);
                else for (int k = 0; k < count; k++)
                {
                    items.Add(item);
                    dolls.Add(L(Grant(a, item, 1)["NO"]));
                }
            }
            Send(c, 1023, new JsonObject
            {
                ["no"] = no.ToString(), ["money"] = a.money, ["free"] = a.free, ["date"] = Date(DateTime.Now), ["itemid"] = items, ["dollid"] = dolls
            });
        }

        /// <summary>TCP 1024: day n of the seven gives the seed's bonus n, once a day.</summary>
        void Checkin(Conn c, Account a)
        {
            JsonNode bonus = seed["checkin"].AsArray().FirstOrDefault(b => L(b["id"]) == a.checkins.Count + 1);
            if (a.checkins.Count > 0 && a.checkins.Last().Date == DateTime.Today)
            {
                Send(c, 1024, Result("ALREADY_CHECKIN"));
                return;
            }
            if (bonus == null)
            {
                Send(c, 1024, Result("CHECKIN_DAY_INVALID"));
                return;
            }
            a.checkins.Add(DateTime.Now);
            long item = L(bonus["item_id"]);
            int count = (int)L(bonus["count"]);
            JsonObject doll = Grant(a, item, count);
            Send(c, 1024, new JsonObject
            {
                ["money"] = a.money, ["free"] = a.free, ["point"] = a.points, ["itemid"] = doll == null ? -1 : item,
                ["count"] = count, ["no"] = doll == null ? -1 : L(doll["NO"])
            });
        }

        /// <summary>TCP 1030: a seed gift code, once per account.</summary>
        void GiftCode(Conn c, Account a, string code)
        {
            JsonNode gift = seed["giftcodes"].AsArray().FirstOrDefault(g => (string)g["code"] == code.Trim());
            if (gift == null || a.usedCodes.Contains((string)gift["code"]))
            {
                Send(c, 1030, Result("VERIFY_FAIL"));
                return;
            }
            a.usedCodes.Add((string)gift["code"]);
            a.money += (int)L(gift["money"]);
            a.free += (int)L(gift["free"]);
            JsonObject doll = L(gift["itemid"]) > 3 ? Grant(a, L(gift["itemid"]), 1) : null;
            Send(c, 1030, new JsonObject
            {
                // A total the code does not change is left out (0), as the client reads it.
                ["money"] = L(gift["money"]) > 0 ? a.money : 0, ["free"] = L(gift["free"]) > 0 ? a.free : 0,
                ["itemid"] = doll == null ? 0 : L(gift["itemid"]), ["dollid"] = doll == null ? 0 : L(doll["NO"])
            });
        }

        /// <summary>TCP 1040: to the room's watchers, its player and the sender; a banned word is refused.</summary>
        void Chat(Conn c, Account a, long room, string text)
        {
            JsonObject msg = new JsonObject { ["roomid"] = room, ["chat_context"] = text, ["nickname"] = a.nickname };
            if (text.Trim() == string.Empty || seed["words"].AsArray().Any(w => (string)w != string.Empty && text.Contains((string)w)))
            {
                msg["result"] = Codes["VERIFY_FAIL"];
                Send(c, 1040, msg);
                return;
            }
            HashSet<Conn> to = new HashSet<Conn> { c };
            Machine m;
            if (machines.TryGetValue(room, out m))
            {
                to.UnionWith(m.watchers);
                if (ConnOf(m.holder) != null) to.Add(ConnOf(m.holder));
            }
            foreach (Conn x in to) Send(x, 1040, msg);
        }

        // ---- knobs for tests ----

        /// <summary>Sends 1029 to the account's connection and unbinds it.</summary>
        public void KickOff(long guestno)
        {
            lock (gate)
            {
                Conn c = ConnOf(guestno);
                if (c == null) return;
                Send(c, 1029, new JsonObject());
                Unbind(c);
            }
        }

        /// <summary>Closes every TCP connection.</summary>
        public void DropAll()
        {
            lock (gate)
            {
                foreach (Conn c in conns.ToList()) Drop(c);
            }
        }

        /// <summary>Sets a machine's maintenance flag and broadcasts it (1038).</summary>
        public void SetMaintain(long no, bool on)
        {
            lock (gate)
            {
                machines[no].flag = on ? 1 : 0;
                ToAll(1038, new JsonObject { ["is_maintaining"] = on ? 1 : 0, ["no"] = no });
            }
        }

        /// <summary>Broadcasts the server's maintenance (1034).</summary>
        public void PushMaintain()
        {
            lock (gate) ToAll(1034, new JsonObject());
        }

        /// <summary>A chat line from someone else to a room's watchers and player (1040).</summary>
        public void PushChat(long room, string nickname, string text)
        {
            lock (gate)
            {
                Machine m = machines[room];
                JsonObject msg = new JsonObject { ["roomid"] = room, ["chat_context"] = text, ["nickname"] = nickname };
                foreach (Conn c in m.watchers.Union(conns.Where(x => x.guest == m.holder && m.holder != 0)).ToList()) Send(c, 1040, msg);
            }
        }

        /// <summary>The claw commands received so far: "1005 NO MOVE", "1006 NO MOVE", "1007 NO".</summary>
        public string[] ClawCommands()
        {
            lock (gate) return claw.ToArray();
        }

        /// <summary>Another player takes the machine (busy, 1035), or leaves it to the first booked player (1010).</summary>
        public void Occupy(long no, long guestno, bool on)
        {
            lock (gate)
            {
                Machine m = machines[no];
                if (!on) Release(m);
                else
                {
                    m.holder = guestno;
                    Changed(m);
                }
            }
        }

        /// <summary>Any message to every logged-in connection, e.g. 1018 or 1035 from another player.</summary>
        public void Broadcast(int cmd, string json)
        {
            lock (gate) ToAll(cmd, JsonNode.Parse(json).AsObject());
        }
    }
}
