// Stand-in for the game's server, which is not rebuilt: a small HTTP listener on this machine that
// answers each resource that the server SDK (stubs/ServerSDK with src/ServerSDK) sends, in the form
// that the SDK's replies read, from what it keeps (users, sessions, scores, redeemed codes, verified
// purchases) and from the data files beside it (configurations/, messages.json, purchases.json,
// promocodes.json, bundles/). Every answer carries a Date header: the internet time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
    /// <summary>
    /// One server, listening at Address from construction until Dispose. Unknown resources answer 404,
    /// a body that is not JSON 753, a request without a valid sign-in 401, one with an old session
    /// 409, as the SDK's Errors reads them.
    /// </summary>
    public sealed class Server : IDisposable
    {
        /// <summary>The folder of the data files (copied beside the program).</summary>
        public static string DataFolder = Path.Combine(AppContext.BaseDirectory, "GameServer");

        class User
        {
            public string id, token, island;
            public List<string> friends = new List<string>();
            /// <summary>The best score sent for each island and game.</summary>
            public Dictionary<string, Dictionary<string, int>> scores = new Dictionary<string, Dictionary<string, int>>();
            public HashSet<string> redeemedCodes = new HashSet<string>();
        }

        readonly HttpListener listener = new HttpListener();
        readonly object sync = new object();
        readonly Dictionary<string, User> users = new Dictionary<string, User>();
        readonly HashSet<string> verifiedTransactions = new HashSet<string>();

        /// <summary>The base address, e.g. "http://127.0.0.1:47080/".</summary>
        public string Address { get; private set; }

        /// <summary>Listens on that loopback port, or on a free one when port is 0.</summary>
        public Server(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Address = string.Format("http://127.0.0.1:{0}/", port);
            listener.Prefixes.Add(Address);
            listener.Start();
            Task.Run(Listen);
        }

        /// <summary>Stops listening: later requests find nothing at the address.</summary>
        public void Dispose()
        {
            listener.Close();
        }

        async Task Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync().ConfigureAwait(false); }
                catch (Exception) { return; }
                _ = Task.Run(() => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                int status = 200;
                byte[] body = new byte[0];
                string path = request.Url.AbsolutePath;
                if (path.StartsWith("/bundles/", StringComparison.Ordinal))
                    body = Bundle(Uri.UnescapeDataString(path.Substring("/bundles/".Length)), out status);
                else
                {
                    JsonObject data = ReadJson(request);
                    JsonNode reply = null;
                    if (data == null) status = 753;
                    else lock (sync) reply = Route(path, request.HttpMethod, data, context, ref status);
                    if (reply != null) body = Encoding.UTF8.GetBytes(reply.ToJsonString());
                    response.ContentType = "application/json";
                }
                response.StatusCode = status;
                response.Headers["Date"] = DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture);
                response.ContentLength64 = body.Length;
                if (request.HttpMethod != "HEAD") response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }
            catch (Exception e)
            {
                // The connection breaks off, as a failing server's would.
                Console.Error.WriteLine("game server: {0}", e.Message);
                response.Abort();
            }
        }

        /// <summary>The request's JSON object: empty without a body, null when the body is not one.</summary>
        static JsonObject ReadJson(HttpListenerRequest request)
        {
            string text;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) text = reader.ReadToEnd();
            if (text.Trim().Length == 0) return new JsonObject();
            try { return JsonNode.Parse(text) as JsonObject; }
            catch (System.Text.Json.JsonException) { return null; }
        }

        JsonNode Route(string path, string method, JsonObject data, HttpListenerContext context, ref int status)
        {
            switch (path)
            {
                case "/":
                case "/ping": return new JsonObject();
                case "/configurations": return Configurations(data, ref status);
                case "/messages": return DataFile("messages.json");
                case "/purchases/system": return new JsonObject { ["purchases"] = DataFile("purchases.json")["system"].DeepClone() };
                case "/purchases/application": return new JsonObject { ["purchases"] = DataFile("purchases.json")["application"].DeepClone() };
                case "/purchases/verify": return Verify(data);
                case "/promocodes/redeem": return Redeem(data, context);
                case "/user/login": return Login(data, ref status);
                case "/user":
                case "/user/logout":
                case "/user/scores":
                case "/user/sync/scores":
                case "/user/king":
                    break;
                default:
                    status = 404;
                    return null;
            }

            User user;
            if (Text(data, "auth") != "basic" || !users.TryGetValue(Text(data, "fb_id") ?? "", out user))
            {
                status = 401;
                return null;
            }
            if (user.token == null || user.token != Text(data, "token"))
            {
                status = 409;
                return null;
            }
            switch (path)
            {
                case "/user/logout":
                    user.token = null;
                    return new JsonObject();
                case "/user":
                    user.island = Text(data, "island") ?? user.island;
                    if (data["friends"] is JsonArray) user.friends = ((JsonArray)data["friends"]).Select(f => f.ToString()).ToList();
                    return new JsonObject();
                case "/user/scores":
                    return method == "PUT" ? KeepScores(user, data) : FriendsScores(user, data);
                case "/user/king":
                    return Kings(Islands(data));
                default:
                    return SyncScores(user, Islands(data));
            }
        }

        static string Text(JsonObject data, string key)
        {
            JsonNode value = data[key];
            return value == null ? null : value.ToString();
        }

        static JsonNode DataFile(string name)
        {
            return JsonNode.Parse(File.ReadAllText(Path.Combine(DataFolder, name)));
        }

        /// <summary>
        /// The managers' configurations, one bundled-format file each in configurations/, changed
        /// when the newest of them was written; a request whose last_update is not older gets 304.
        /// </summary>
        static JsonNode Configurations(JsonObject data, ref int status)
        {
            string folder = Path.Combine(DataFolder, "configurations");
            string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.bytes") : new string[0];
            DateTime changed = files.Length == 0 ? DateTime.MinValue : files.Max(f => File.GetLastWriteTimeUtc(f));
            changed = changed.AddTicks(-(changed.Ticks % TimeSpan.TicksPerSecond)); // the SDK sends whole seconds
            DateTime since;
            if (DateTime.TryParse(Text(data, "last_update"), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out since) && since >= changed)
            {
                status = 304;
                return null;
            }
            var list = new JsonArray();
            foreach (string file in files)
                list.Add(new JsonObject { ["manager"] = Path.GetFileNameWithoutExtension(file), ["data"] = Convert.ToBase64String(File.ReadAllBytes(file)) });
            return new JsonObject { ["last_update"] = changed.ToString("s", CultureInfo.InvariantCulture), ["configurations"] = list };
        }

        /// <summary>
        /// Accepts (status 0) a transaction once, when the store (the billing stand-in) issued that
        /// receipt for a paid purchase of that sku, as a server asks the store; else status 1.
        /// </summary>
        JsonNode Verify(JsonObject data)
        {
            string transaction = Text(data, "transaction");
            string receipt;
            try { receipt = Encoding.UTF8.GetString(Convert.FromBase64String(Text(data, "receipt") ?? "")); }
            catch (FormatException) { receipt = null; }
            bool valid = transaction != null && UnityEngine.Purchasing.UnityPurchasing.IssuedReceipt(transaction, Text(data, "sku"), receipt)
                && verifiedTransactions.Add(transaction);
            return new JsonObject { ["status"] = valid ? 0 : 1 };
        }

        /// <summary>
        /// A code of promocodes.json gives its gold once to each player: the signed-in user that the
        /// request names, else the device that a cookie of this server marks.
        /// </summary>
        JsonNode Redeem(JsonObject data, HttpListenerContext context)
        {
            string id = Text(data, "fb_id");
            if (id == null)
            {
                Cookie device = context.Request.Cookies["device"];
                if (device == null)
                {
                    device = new Cookie("device", Guid.NewGuid().ToString("N"), "/");
                    context.Response.SetCookie(device);
                }
                id = "device:" + device.Value;
            }
            string code = Text(data, "code");
            JsonNode gold = null;
            bool valid = code != null && ((JsonObject)DataFile("promocodes.json")["codes"]).TryGetPropertyValue(code, out gold) && UserOf(id).redeemedCodes.Add(code);
            return new JsonObject { ["valid"] = valid, ["gold"] = valid ? (int)gold : 0 };
        }

        User UserOf(string id)
        {
            User user;
            if (!users.TryGetValue(id, out user)) users[id] = user = new User { id = id };
            return user;
        }

        /// <summary>A user for each social id; each login opens a new session.</summary>
        JsonNode Login(JsonObject data, ref int status)
        {
            string id = Text(data, "fb_id");
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(Text(data, "fb_token")))
            {
                status = 401;
                return null;
            }
            bool created = !users.ContainsKey(id);
            User user = UserOf(id);
            user.token = Guid.NewGuid().ToString("N");
            return new JsonObject { ["token"] = user.token, ["created"] = created };
        }

        static JsonNode KeepScores(User user, JsonObject data)
        {
            int updated = 0, inserted = 0;
            foreach (JsonObject entry in data["scores"] as JsonArray ?? new JsonArray())
            {
                string island = Text(entry, "island"), game = Text(entry, "game");
                int score = (int)entry["score"], old;
                Dictionary<string, int> games;
                if (!user.scores.TryGetValue(island, out games)) user.scores[island] = games = new Dictionary<string, int>();
                if (!games.TryGetValue(game, out old)) inserted++;
                else if (score > old) updated++;
                else continue;
                games[game] = score;
            }
            return new JsonObject { ["updated"] = updated, ["inserted"] = inserted };
        }

        /// <summary>A user's score on an island: the best of that game, or the sum of the island's
        /// games without one; null when the user has none.</summary>
        static int? ScoreOf(User user, string island, string game)
        {
            Dictionary<string, int> games;
            int score;
            if (island == null || !user.scores.TryGetValue(island, out games)) return null;
            if (game == null) return games.Values.Sum();
            return games.TryGetValue(game, out score) ? score : (int?)null;
        }

        /// <summary>The user and the friends this server knows.</summary>
        IEnumerable<User> Circle(User user)
        {
            return new[] { user }.Concat(user.friends.Where(users.ContainsKey).Select(f => users[f])).Distinct();
        }

        /// <summary>The friends' and the user's scores, best first; the user's row has the rank among
        /// every user.</summary>
        JsonNode FriendsScores(User user, JsonObject data)
        {
            string island = Text(data, "island"), game = Text(data, "game");
            int limit = data["limit"] != null ? (int)data["limit"] : 0;
            var ranked = Circle(user).Where(u => ScoreOf(u, island, game) != null).OrderByDescending(u => ScoreOf(u, island, game)).ToList();
            var rows = new JsonArray();
            foreach (User u in limit > 0 ? ranked.Take(limit) : ranked)
            {
                int score = ScoreOf(u, island, game).Value;
                var row = new JsonObject { ["user"] = u.id, ["score"] = score };
                if (u == user) row["rank"] = 1 + users.Values.Count(o => ScoreOf(o, island, game) > score);
                rows.Add(row);
            }
            return new JsonObject { ["island"] = island, ["game"] = game, ["scores"] = rows };
        }

        /// <summary>The islands that the request names, or every island with a score.</summary>
        IEnumerable<string> Islands(JsonObject data)
        {
            var named = data["islands"] as JsonArray;
            if (named != null) return named.Select(i => i.ToString()).ToList();
            return users.Values.SelectMany(u => u.scores.Keys).Distinct().ToList();
        }

        /// <summary>For each island, the users with scores there (players) and the ten best of them,
        /// the king first.</summary>
        JsonNode Kings(IEnumerable<string> islands)
        {
            var kings = new JsonObject();
            foreach (string island in islands)
            {
                var ranked = users.Values.Where(u => ScoreOf(u, island, null) != null).OrderByDescending(u => ScoreOf(u, island, null)).ToList();
                var rows = new JsonArray();
                foreach (User u in ranked.Take(10)) rows.Add(new JsonObject { ["user"] = u.id, ["score"] = ScoreOf(u, island, null) });
                kings[island] = new JsonObject { ["players"] = ranked.Count, ["scores"] = rows };
            }
            return new JsonObject { ["scores"] = kings };
        }

        /// <summary>The games' scores of the user and the friends on those islands.</summary>
        JsonNode SyncScores(User user, IEnumerable<string> islands)
        {
            var rows = new JsonArray();
            foreach (User u in Circle(user))
            {
                var scores = new JsonArray();
                foreach (string island in islands)
                    if (u.scores.ContainsKey(island))
                        foreach (var game in u.scores[island]) scores.Add(new JsonObject { ["game"] = game.Key, ["score"] = game.Value });
                rows.Add(new JsonObject { ["_id"] = u.id, ["scores"] = scores });
            }
            return new JsonObject { ["scores"] = rows };
        }

        /// <summary>A file of bundles/ (404 when it is missing).</summary>
        static byte[] Bundle(string name, out int status)
        {
            string folder = Path.GetFullPath(Path.Combine(DataFolder, "bundles")) + Path.DirectorySeparatorChar;
            string file = Path.GetFullPath(Path.Combine(folder, name));
            status = file.StartsWith(folder, StringComparison.Ordinal) && File.Exists(file) ? 200 : 404;
            return status == 200 ? File.ReadAllBytes(file) : new byte[0];
        }
    }
}
