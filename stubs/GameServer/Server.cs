// Stand-in for the game's server (a plain local substitute, not the real service): answers on
// 127.0.0.1 the POST envelope {"serviceName", "methodName", "parameters": [...]} that MyAPIManager
// sends, with in-memory accounts, FB binding, chapter records, ranks, nick names and store prices.
// Purchase verification always refuses. Nothing is kept after Stop, unless Start is given a state
// file: then accounts and runs are read from it and written back after each request. Register and
// login answer the game version it is given (Version; the caller's start sets it).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public sealed class Server : IDisposable
    {
        // Error codes the game tests, and the stand-in's own for the other failures.
        const string ErrUnknownMethod = "ERROR_0001";
        const string ErrBadRequest = "ERROR_0002";
        const string ErrAuth = "ERROR_0003";
        const string ErrLogin = "ERROR_0006";
        const string ErrNoFbAccount = "ERROR_0010";
        const string ErrFbBoundElsewhere = "ERROR_0011";
        const string ErrNickNameTaken = "ERROR_0012";
        const string ErrUnbind = "ERROR_0013";
        const string ErrPurchase = "ERROR_0142";

        const string ApiPath = "/api";
        // Names go out as plain UTF-8, not \u escapes.
        static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        class Account
        {
            public int Id;
            public string AccountName;
            public string Password;
            public string Authkey;
            public string Type;
            public string BundleId;
            public string FbUserId = "";
            public string DeviceId = "";
            public string NickName = "";
            public int LatestChapter;
        }

        class Run
        {
            public int UserId;
            public int Chapter;
            public int TotalTime;
            public int BossTime;
            public int Damage;
            public int Energy;
        }

        // product id, price, items "id,n;id,n": in-play items (energy, rage, time) and the
        // chapter unlocks 20001-20018, each product named after the item it gives.
        static readonly string[][] s_Prices = BuildPrices();

        readonly object m_Lock = new object();
        readonly List<Account> m_Accounts = new List<Account>();
        readonly List<Run> m_Runs = new List<Run>();
        readonly HttpListener m_Listener;
        readonly Thread m_Thread;
        string m_StateFile;

        class State
        {
            public List<Account> Accounts = new List<Account>();
            public List<Run> Runs = new List<Run>();
        }
        static readonly JsonSerializerOptions s_StateJson = new JsonSerializerOptions { IncludeFields = true };

        public string Url { get; private set; }

        /// <summary>The game version register and login answer; a newer one than the build's asks the player to update.</summary>
        public string Version { get; set; } = "1.0.0";

        Server(HttpListener listener, int port)
        {
            m_Listener = listener;
            Url = "http://127.0.0.1:" + port + ApiPath;
            m_Thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
            m_Thread.Start();
        }

        /// <summary>Starts with the accounts and runs kept in stateFile (created on the first request).</summary>
        public static Server Start(string stateFile)
        {
            Server server = Start();
            server.m_StateFile = stateFile;
            if (File.Exists(stateFile))
            {
                State state = JsonSerializer.Deserialize<State>(File.ReadAllText(stateFile), s_StateJson);
                server.m_Accounts.AddRange(state.Accounts);
                server.m_Runs.AddRange(state.Runs);
            }
            return server;
        }

        public static Server Start()
        {
            for (int attempt = 0; ; attempt++)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();

                HttpListener listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                try
                {
                    listener.Start();
                    return new Server(listener, port);
                }
                catch (HttpListenerException)
                {
                    listener.Close();
                    if (attempt >= 9)
                    {
                        throw;
                    }
                }
            }
        }

        public void Stop()
        {
            try
            {
                m_Listener.Stop();
                m_Listener.Close();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void Dispose()
        {
            Stop();
        }

        void Loop()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = m_Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Serve(context);
                }
                catch (Exception)
                {
                    context.Response.Abort();
                }
            }
        }

        void Serve(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath != ApiPath)
            {
                response.StatusCode = 404;
                response.Close();
                return;
            }

            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }

            JsonNode reply;
            lock (m_Lock)
            {
                reply = Answer(body);
                // The state file is rewritten after every request, including requests answered
                // with an error. The write happens inside the lock, so two requests never
                // interleave their writes or see a half-updated list.
                if (m_StateFile != null)
                {
                    State state = new State { Accounts = m_Accounts, Runs = m_Runs };
                    File.WriteAllText(m_StateFile, JsonSerializer.Serialize(state, s_StateJson));
                }
            }

            byte[] bytes = Encoding.UTF8.GetBytes(reply.ToJsonString(s_Json));
            response.StatusCode = 200;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        JsonNode Answer(string body)
        {
            string method;
            JsonArray parameters;
            try
            {
                JsonObject request = JsonNode.Parse(body).AsObject();
                method = request["methodName"].GetValue<string>();
                parameters = request["parameters"] as JsonArray ?? new JsonArray();
            }
            catch (Exception)
            {
                return Error(ErrBadRequest);
            }

            switch (method)
            {
                case "register":
                    return Register(parameters);
                case "login":
                    return Login(parameters);
                case "get_user_account_password":
                    return GetAccountByFb(parameters);
                case "get_store_price_info":
                    return StorePrices();
            }

            Account user = Authenticate(parameters);
            if (user == null)
            {
                return Error(ErrAuth);
            }

            switch (method)
            {
                case "save_fb_user_id":
                    return SaveFb(user, FbId(parameters, 2));
                case "Unbind_fb_user_id":
                    return UnbindFb(user, FbId(parameters, 2));
                case "save_device_identifier":
                    user.DeviceId = Param(parameters, 2);
                    return true;
                case "verify_google_play_shop":
                    return Error(ErrPurchase);
                case "set_user_chapter":
                    user.LatestChapter = ParseInt(Param(parameters, 2));
                    return true;
                case "get_chapter_statistics":
                    return ChapterStatistics();
                case "update_rank_data":
                    m_Runs.Add(new Run
                    {
                        UserId = user.Id,
                        Chapter = ParseInt(Param(parameters, 2)),
                        TotalTime = ParseInt(Param(parameters, 3)),
                        BossTime = ParseInt(Param(parameters, 4)),
                        Damage = ParseInt(Param(parameters, 5)),
                        Energy = ParseInt(Param(parameters, 6))
                    });
                    return true;
                case "get_min_time_rank":
                    return Rank(user, ParseInt(Param(parameters, 2)), r => r.TotalTime);
                case "get_min_time_boss_rank":
                    return Rank(user, ParseInt(Param(parameters, 2)), r => r.BossTime);
                case "get_max_hurt_rank":
                    return Rank(user, ParseInt(Param(parameters, 2)), r => r.Damage, true);
                case "get_use_energy_rank":
                    return Rank(user, ParseInt(Param(parameters, 2)), r => r.Energy);
                case "add_user_nick_name":
                case "update_rank_user_name":
                    return SetNickName(user, Param(parameters, 2));
                default:
                    return Error(ErrUnknownMethod);
            }
        }

        JsonNode Register(JsonArray parameters)
        {
            Account a = new Account();
            // Ids are list position plus one, and Authenticate and Rank both index m_Accounts by
            // id - 1. Accounts must therefore never be removed or reordered, and that includes the
            // Accounts list read from a state file.
            a.Id = m_Accounts.Count + 1;
            a.AccountName = "guest" + a.Id.ToString("000000") + NewKey().Substring(0, 6);
            a.Password = NewKey().Substring(0, 12);
            a.Authkey = NewKey();
            a.Type = Param(parameters, 0);
            a.BundleId = Param(parameters, 1);
            m_Accounts.Add(a);

            return new JsonObject
            {
                ["user_info"] = new JsonObject
                {
                    ["user_account"] = a.AccountName,
                    ["user_password"] = a.Password,
                    ["user_authkey"] = a.Authkey,
                    ["user_id"] = a.Id.ToString(),
                    ["user_os_type"] = "1"
                },
                ["game_android_version"] = Version
            };
        }

        JsonNode Login(JsonArray parameters)
        {
            string name = Param(parameters, 0);
            string password = Param(parameters, 1);
            Account a = m_Accounts.FirstOrDefault(x => x.AccountName == name && x.Password == password);
            if (a == null)
            {
                return Error(ErrLogin);
            }

            return new JsonObject
            {
                ["user_info"] = new JsonObject
                {
                    ["user_account"] = a.AccountName,
                    ["user_authkey"] = a.Authkey,
                    ["user_id"] = a.Id.ToString(),
                    ["fb_user_id"] = a.FbUserId,
                    ["user_name"] = a.NickName,
                    ["user_latest_chapter"] = a.LatestChapter.ToString()
                },
                // Purchases are never verified, so no account owns store items.
                ["user_item"] = new JsonArray(),
                ["game_android_version"] = Version
            };
        }

        JsonNode GetAccountByFb(JsonArray parameters)
        {
            string fb = FbId(parameters, 0);
            Account a = FindByFb(fb);
            if (a == null)
            {
                return Error(ErrNoFbAccount);
            }
            return new JsonArray(new JsonObject
            {
                ["user_account"] = a.AccountName,
                ["user_password"] = a.Password
            });
        }

        JsonNode SaveFb(Account user, string fb)
        {
            if (fb == "")
            {
                return Error(ErrBadRequest);
            }
            Account holder = FindByFb(fb);
            if (holder != null && holder != user)
            {
                return Error(ErrFbBoundElsewhere);
            }
            user.FbUserId = fb;
            return true;
        }

        // Frees the FB id from the account holding it and binds it to the caller (both callers
        // treat success as bound).
        JsonNode UnbindFb(Account user, string fb)
        {
            Account holder = FindByFb(fb);
            if (fb == "" || holder == null)
            {
                return Error(ErrUnbind);
            }
            holder.FbUserId = "";
            user.FbUserId = fb;
            return true;
        }

        JsonNode SetNickName(Account user, string name)
        {
            if (name == "")
            {
                return Error(ErrBadRequest);
            }
            if (m_Accounts.Any(x => x != user && x.NickName == name))
            {
                return Error(ErrNickNameTaken);
            }
            user.NickName = name;
            return true;
        }

        JsonNode StorePrices()
        {
            JsonArray list = new JsonArray();
            foreach (string[] p in s_Prices)
            {
                list.Add(new JsonObject
                {
                    ["product_id"] = p[0],
                    ["sell_price"] = p[1],
                    ["item"] = p[2]
                });
            }
            return new JsonObject { ["inapppurchase"] = list };
        }

        JsonNode ChapterStatistics()
        {
            JsonObject reply = new JsonObject();
            for (int i = 1; i <= 6; i++)
            {
                // Counts submitted runs, not players, and only for chapters 1 to 6. A user who
                // posts three runs of chapter 2 adds 3 to chapter_2_statistics, and runs of
                // chapter 7 are never counted.
                reply["chapter_" + i + "_statistics"] = m_Runs.Count(r => r.Chapter == i);
            }
            return reply;
        }

        // Best value (lowest, or highest when highest) per user in the chapter, ranked 1..n; ties
        // keep the earlier run.
        JsonNode Rank(Account user, int chapter, Func<Run, int> value, bool highest = false)
        {
            string field = "min_time_" + chapter;
            List<JsonObject> rows = new List<JsonObject>();
            if (value != null)
            {
                Func<Run, int> key = highest ? (Func<Run, int>)(r => -value(r)) : value;
                // Runs whose value is 0 or less are left out of every ranking; a field that failed
                // to parse comes through ParseInt as 0.
                var best = m_Runs
                    .Where(r => r.Chapter == chapter && value(r) > 0)
                    .GroupBy(r => r.UserId)
                    .Select(g => new { UserId = g.Key, Value = value(g.OrderBy(key).First()), First = m_Runs.IndexOf(g.OrderBy(key).First()) })
                    .OrderBy(x => highest ? -x.Value : x.Value)
                    .ThenBy(x => x.First)
                    .ToList();
                for (int i = 0; i < best.Count; i++)
                {
                    rows.Add(new JsonObject
                    {
                        ["Rank"] = (i + 1).ToString(),
                        ["user_id"] = best[i].UserId.ToString(),
                        ["user_name"] = m_Accounts[best[i].UserId - 1].NickName,
                        [field] = best[i].Value.ToString()
                    });
                }
            }

            JsonObject reply = new JsonObject
            {
                ["min_time_rank_top3"] = Rows(rows, 0, 3),
                // The rest of the top 20 below the podium: the client moves any row ranked 1-3
                // here to the podium as well, so repeating them would show a player twice.
                ["min_time_rank_top20"] = Rows(rows, 3, 17)
            };

            int own = rows.FindIndex(r => r["user_id"].GetValue<string>() == user.Id.ToString());
            if (own >= 0)
            {
                reply["user_min_time_info"] = rows[own].DeepClone();
                // Two rows either side of the user, leaving out those already in the top 20.
                int from = Math.Max(20, own - 2);
                int to = Math.Min(rows.Count, own + 3);
                reply["min_time_rank_user_range"] = Rows(rows, from, to - from);
            }
            else
            {
                reply["min_time_rank_user_range"] = new JsonArray();
            }
            return reply;
        }

        static JsonArray Rows(List<JsonObject> rows, int from, int count)
        {
            JsonArray list = new JsonArray();
            for (int i = from; i < from + count && i < rows.Count; i++)
            {
                list.Add(rows[i].DeepClone());
            }
            return list;
        }

        Account Authenticate(JsonArray parameters)
        {
            int id = ParseInt(Param(parameters, 0));
            string key = Param(parameters, 1);
            // A caller is identified only by user id and authkey, compared as plain strings. An id
            // that does not parse becomes 0 and fails the range check.
            if (id < 1 || id > m_Accounts.Count || m_Accounts[id - 1].Authkey != key)
            {
                return null;
            }
            return m_Accounts[id - 1];
        }

        Account FindByFb(string fb)
        {
            return fb == "" ? null : m_Accounts.FirstOrDefault(x => x.FbUserId == fb);
        }

        static string Param(JsonArray parameters, int index)
        {
            if (index >= parameters.Count || parameters[index] == null)
            {
                return "";
            }
            JsonNode node = parameters[index];
            return node is JsonValue ? node.ToString() : node.ToJsonString();
        }

        // The FB id comes as a plain string or as an object {"fb_user_id": ...}.
        static string FbId(JsonArray parameters, int index)
        {
            if (index < parameters.Count && parameters[index] is JsonObject o)
            {
                return o["fb_user_id"] == null ? "" : o["fb_user_id"].ToString();
            }
            return Param(parameters, index);
        }

        // Numbers arrive as the client's ToString(): "12", "83.5" or "83,5"; fractions are cut.
        static int ParseInt(string s)
        {
            double d;
            if (double.TryParse(s.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return (int)d;
            }
            return 0;
        }

        static string NewKey()
        {
            return Guid.NewGuid().ToString("N");
        }

        static JsonNode Error(string code)
        {
            return new JsonObject { ["error"] = code };
        }

        static string[][] BuildPrices()
        {
            List<string[]> list = new List<string[]>
            {
                new[] { "10001", "0.99", "10001,5" },
                new[] { "10008", "0.99", "10008,5" },
                new[] { "10012", "0.99", "10012,1" }
            };
            for (int id = 20001; id <= 20018; id++)
            {
                list.Add(new[] { id.ToString(), "2.99", id + ",1" });
            }
            return list.ToArray();
        }
    }
}
