// Plain stand-in of the game's web API server (loopback): the routes and the stored state (users,
// access tokens, uploaded levels with their likes, plays, completions and best times), kept in a
// file when one is given. It answers only from what was posted. The caller holds a lock around Handle.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiServer
{
    /// <summary>A status code and a JSON body.</summary>
    internal readonly struct ApiReply
    {
        public readonly int Status;
        public readonly JToken Body;

        public ApiReply(int status, JToken body)
        {
            Status = status;
            Body = body;
        }

        public static ApiReply Error(int status, string message) =>
            new ApiReply(status, new JObject { ["message"] = message });
    }

    [JsonObject(MemberSerialization.Fields)]
    internal sealed class ApiStore
    {
        /// <summary>
        /// Rows per page of levels and of high scores: the client's lists ask for more only past 9
        /// rows, and GameUIController counts ranks in pages of 10.
        /// </summary>
        public const int PageSize = 10;

        /// <summary>GET /levels sort values (the client passes an int; anything else is Newest).</summary>
        public const int SortNewest = 0, SortMostLiked = 1, SortMostPlayed = 2;

        private sealed class User
        {
            public string Name;
            public string Password;
            public int Gems;
        }

        private sealed class Score
        {
            public string UserId;
            public double Time;
            public long Order;
        }

        private sealed class Level
        {
            public int Id;
            public JObject Data;
            public string Name;
            public string Creator;
            public DateTime Uploaded;
            public int Plays, Completions, Likes;
            public readonly HashSet<string> LikedBy = new HashSet<string>(StringComparer.Ordinal);
            public readonly Dictionary<string, Score> Best = new Dictionary<string, Score>(StringComparer.Ordinal);
        }

        private readonly Dictionary<string, User> users = new Dictionary<string, User>(StringComparer.Ordinal);
        /// <summary>Access token → user name ("" for a client-credentials token).</summary>
        private readonly Dictionary<string, string> tokens = new Dictionary<string, string>(StringComparer.Ordinal);
        private readonly List<Level> levels = new List<Level>();
        private int nextLevelId = 1;
        private long nextScoreOrder;

        public ApiReply Handle(string method, string[] path, NameValueCollection query, string body, string token)
        {
            if (path.Length == 1 && path[0] == "auth")
                return method == "POST" ? Auth(ParseForm(body)) : NotAllowed();
            if (path.Length == 1 && path[0] == "users")
                return method == "POST" ? Register(ParseForm(body)) : NotAllowed();
            if (path.Length == 0 || path[0] != "levels")
                return ApiReply.Error(404, "No such route");

            // A token that was sent must be one this server gave out.
            if (!string.IsNullOrEmpty(token) && !tokens.ContainsKey(token))
                return ApiReply.Error(401, "Invalid or expired access token");
            string tokenUser = UserOf(token);

            if (path.Length == 1)
            {
                if (method == "GET") return ListLevels(query);
                if (method == "POST") return Upload(body, tokenUser);
                return NotAllowed();
            }
            if (path.Length == 2 && path[1] != "update")
                return method == "GET" ? GetLevel(path[1]) : NotAllowed();
            if (path.Length == 3 && path[2] == "highscores")
                return method == "GET" ? Highscores(path[1], query) : NotAllowed();
            if (path.Length == 3 && path[1] == "update")
                return method == "POST" ? Update(path[2], ParseForm(body), tokenUser) : NotAllowed();
            return ApiReply.Error(404, "No such route");
        }

        #region Users

        /// <summary>
        /// POST /auth: username + password (grant "password") log a user in; neither gives a
        /// client-credentials token. The token is answered both at top level ("access_token",
        /// read by AuthenticateUser) and in data ("accessToken", read by Login with "gems").
        /// </summary>
        private ApiReply Auth(NameValueCollection form)
        {
            string name = form["username"];
            string password = form["password"];
            string token = Guid.NewGuid().ToString("N");
            var reply = new JObject { ["access_token"] = token, ["token_type"] = "Bearer" };

            if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(password))
            {
                tokens[token] = string.Empty;
                reply["data"] = new JObject { ["accessToken"] = token };
                return new ApiReply(200, reply);
            }

            if (name == null || password == null || !users.TryGetValue(name, out User user) || user.Password != password)
                return ApiReply.Error(400, "Incorrect credentials");

            tokens[token] = user.Name;
            reply["data"] = new JObject
            {
                ["username"] = user.Name,
                ["gems"] = user.Gems,
                ["accessToken"] = token
            };
            return new ApiReply(200, reply);
        }

        /// <summary>POST /users: username + password register a new user.</summary>
        private ApiReply Register(NameValueCollection form)
        {
            string name = form["username"];
            string password = form["password"];
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password))
                return ApiReply.Error(400, "username and password are required");
            if (users.ContainsKey(name))
                return ApiReply.Error(409, "This user already exists");

            var user = new User { Name = name, Password = password, Gems = 0 };
            users.Add(name, user);
            return new ApiReply(201, new JObject
            {
                ["data"] = new JObject { ["username"] = user.Name, ["gems"] = user.Gems }
            });
        }

        private string UserOf(string token)
        {
            if (string.IsNullOrEmpty(token) || !tokens.TryGetValue(token, out string name) || name.Length == 0)
                return null;
            return name;
        }

        #endregion

        #region Levels

        /// <summary>GET /levels?page&amp;search&amp;sort: a page of level headers.</summary>
        private ApiReply ListLevels(NameValueCollection query)
        {
            int page = PageOf(query);
            string[] terms = (query["search"] ?? string.Empty)
                .Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            int sort = int.TryParse(query["sort"], NumberStyles.Integer, CultureInfo.InvariantCulture, out int s) ? s : SortNewest;

            IEnumerable<Level> found = levels.Where(l =>
                terms.All(t => l.Name.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0));
            IOrderedEnumerable<Level> ordered;
            switch (sort)
            {
                case SortMostLiked: ordered = found.OrderByDescending(l => l.Likes); break;
                case SortMostPlayed: ordered = found.OrderByDescending(l => l.Plays); break;
                default: ordered = found.OrderByDescending(l => l.Uploaded); break;
            }
            List<Level> all = ordered.ThenByDescending(l => l.Id).ToList();

            var data = new JArray();
            foreach (Level level in all.Skip((page - 1) * PageSize).Take(PageSize))
                data.Add(Header(level));
            return new ApiReply(200, new JObject
            {
                ["data"] = data,
                ["page"] = page,
                ["pageSize"] = PageSize,
                ["total"] = all.Count
            });
        }

        /// <summary>GET /levels/{id}: the level as uploaded, with the server's id.</summary>
        private ApiReply GetLevel(string id)
        {
            Level level = Find(id);
            if (level == null) return ApiReply.Error(404, "Level not found");
            var data = (JObject)level.Data.DeepClone();
            data["id"] = level.Id;
            data["name"] = level.Name;
            data["creator"] = level.Creator;
            return new ApiReply(200, data);
        }

        /// <summary>POST /levels: a raw JSON level (LevelData.ToJSON) is stored as a new level; a signed-in uploader is its creator.</summary>
        private ApiReply Upload(string body, string tokenUser)
        {
            JObject data;
            try
            {
                data = JsonConvert.DeserializeObject<JToken>(body ?? string.Empty) as JObject;
            }
            catch (JsonException)
            {
                data = null;
            }
            if (data == null) return ApiReply.Error(400, "The body must be a JSON level object");

            var level = new Level
            {
                Id = nextLevelId++,
                Data = data,
                Name = TextOf(data["name"]),
                Creator = tokenUser ?? TextOf(data["creator"]),
                Uploaded = DateTime.UtcNow
            };
            levels.Add(level);
            return new ApiReply(201, new JObject { ["data"] = Header(level) });
        }

        /// <summary>
        /// POST /levels/update/{id}: isLiked (True/False: the caller's like on or off),
        /// hasCompleted (every post is a play; True also a completion), completionTime + userId
        /// (a finish time in ms; each user keeps the best).
        /// </summary>
        private ApiReply Update(string id, NameValueCollection form, string tokenUser)
        {
            Level level = Find(id);
            if (level == null) return ApiReply.Error(404, "Level not found");

            string liked = form["isLiked"], completed = form["hasCompleted"], time = form["completionTime"];
            if (liked == null && completed == null && time == null)
                return ApiReply.Error(400, "Expected isLiked, hasCompleted or completionTime");

            // Everything is checked before anything changes.
            bool isLiked = false, hasCompleted = false;
            double completionTime = 0;
            string userId = null;
            if (liked != null && !TryBool(liked, out isLiked))
                return ApiReply.Error(400, "isLiked must be True or False");
            if (completed != null && !TryBool(completed, out hasCompleted))
                return ApiReply.Error(400, "hasCompleted must be True or False");
            if (time != null)
            {
                if (!TryTime(time, out completionTime))
                    return ApiReply.Error(400, "completionTime must be a non-negative number");
                userId = string.IsNullOrEmpty(form["userId"]) ? tokenUser : form["userId"];
                if (string.IsNullOrEmpty(userId))
                    return ApiReply.Error(400, "userId is required with completionTime");
            }

            if (liked != null)
            {
                if (tokenUser == null)
                    level.Likes = Math.Max(0, level.Likes + (isLiked ? 1 : -1));
                else if (isLiked ? level.LikedBy.Add(tokenUser) : level.LikedBy.Remove(tokenUser))
                    level.Likes += isLiked ? 1 : -1;
            }
            if (completed != null)
            {
                level.Plays++;
                if (hasCompleted) level.Completions++;
            }
            if (time != null)
            {
                if (!level.Best.TryGetValue(userId, out Score best) || completionTime < best.Time)
                    level.Best[userId] = new Score { UserId = userId, Time = completionTime, Order = nextScoreOrder++ };
            }
            return new ApiReply(200, new JObject { ["data"] = Header(level) });
        }

        /// <summary>GET /levels/{id}/highscores?page: best times, fastest first.</summary>
        private ApiReply Highscores(string id, NameValueCollection query)
        {
            Level level = Find(id);
            if (level == null) return ApiReply.Error(404, "Level not found");
            int page = PageOf(query);
            int skip = (page - 1) * PageSize;

            var data = new JArray();
            int rank = skip;
            foreach (Score score in level.Best.Values.OrderBy(x => x.Time).ThenBy(x => x.Order).Skip(skip).Take(PageSize))
            {
                data.Add(new JObject
                {
                    ["rank"] = ++rank,
                    ["userId"] = score.UserId,
                    ["username"] = score.UserId,
                    ["completionTime"] = NumberOf(score.Time)
                });
            }
            return new ApiReply(200, new JObject { ["data"] = data, ["page"] = page, ["pageSize"] = PageSize });
        }

        /// <summary>The header that LevelInfoData.FromJSON reads, plus the upload date.</summary>
        private static JObject Header(Level level) => new JObject
        {
            ["id"] = level.Id,
            ["name"] = level.Name,
            ["creator"] = level.Creator,
            ["playCount"] = level.Plays,
            ["likes"] = level.Likes,
            ["completionCount"] = level.Completions,
            ["uploadDate"] = level.Uploaded.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture)
        };

        private Level Find(string id)
        {
            if (!int.TryParse(id, NumberStyles.Integer, CultureInfo.InvariantCulture, out int n)) return null;
            return levels.FirstOrDefault(l => l.Id == n);
        }

        #endregion

        #region File

        /// <summary>The store kept in that file; an empty one when there is no file.</summary>
        public static ApiStore Load(string file) =>
            file != null && File.Exists(file) ? JsonConvert.DeserializeObject<ApiStore>(File.ReadAllText(file)) : new ApiStore();

        /// <summary>Writes the whole store to the file while its folder is there (a data folder deleted since keeps nothing).</summary>
        public void Save(string file)
        {
            if (Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(file))))
                File.WriteAllText(file, JsonConvert.SerializeObject(this));
        }

        #endregion

        #region Parsing

        /// <summary>
        /// The client posts WWWForm bodies (url-encoded) whatever content type it names; a body
        /// that is a JSON object is read as fields too.
        /// </summary>
        private static NameValueCollection ParseForm(string body)
        {
            body = body ?? string.Empty;
            if (body.TrimStart().StartsWith("{", StringComparison.Ordinal))
            {
                var fields = new NameValueCollection();
                try
                {
                    if (JsonConvert.DeserializeObject<JToken>(body) is JObject json)
                        foreach (JProperty property in json.Properties())
                            fields[property.Name] = TextOf(property.Value);
                }
                catch (JsonException) { }
                return fields;
            }
            return HttpUtility.ParseQueryString(body);
        }

        private static string TextOf(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined) return string.Empty;
            if (token.Type == JTokenType.Boolean) return (bool)token ? "True" : "False";
            if (token is JValue value) return Convert.ToString(value.Value, CultureInfo.InvariantCulture);
            return token.ToString(Formatting.None);
        }

        private static ApiReply NotAllowed() => ApiReply.Error(405, "Method not allowed");

        private static int PageOf(NameValueCollection query) =>
            int.TryParse(query["page"], NumberStyles.Integer, CultureInfo.InvariantCulture, out int page) && page > 1 ? page : 1;

        private static bool TryBool(string text, out bool value)
        {
            switch (text.Trim().ToLowerInvariant())
            {
                case "true": case "1": value = true; return true;
                case "false": case "0": value = false; return true;
                default: value = false; return false;
            }
        }

        private static bool TryTime(string text, out double value) =>
            double.TryParse(text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value)
            && value >= 0 && !double.IsInfinity(value);

        /// <summary>A whole number is written as an integer (LitJson reads it as int).</summary>
        private static JToken NumberOf(double value) =>
            value == Math.Floor(value) && value <= int.MaxValue ? new JValue((long)value) : new JValue(value);

        #endregion
    }
}
