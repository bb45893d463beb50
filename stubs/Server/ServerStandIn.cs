// Stand-in of the game's web server (not available here): answers every request the game's WebService sends, keeping accounts, sessions, bags and friends in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace GameServer
{
    /// <summary>
    /// Listens on 127.0.0.1 only. A request is POST /{service}/{request} (or GET with a query) with
    /// form fields; the answer is JSON {"status": "success"|"error", "code": 0|n, "message", "data"}.
    /// Passwords are kept as the hashes the game sends. Start clears everything.
    /// </summary>
    public static class ServerStandIn
    {
        private const int WrongPassword = 1001;
        private const int InvalidSession = 1002;
        private const int NoSuchUser = 1004;
        private const int UnknownRequest = 1005;
        private const int DeviceOfAnotherUser = 1061;
        private const int EmailTaken = 1135;
        private const int NameTaken = 1136;

        private static readonly object _gate = new object();
        private static readonly List<Account> _accounts = new List<Account>();
        private static readonly Dictionary<string, Account> _sessions = new Dictionary<string, Account>();
        private static HttpListener _listener;
        private static int _nextBagOrClubId;
        private static readonly List<(string Esn, byte[] Zip)> _receivedLogs = new List<(string, byte[])>();

        /// <summary>
        /// The log archives the game sent (SendLogs), with the device's serial number.
        /// </summary>
        public static IReadOnlyList<(string Esn, byte[] Zip)> ReceivedLogs
        {
            get
            {
                lock (_gate)
                {
                    return _receivedLogs.ToArray();
                }
            }
        }

        /// <summary>
        /// Starts a server with no accounts on http://127.0.0.1:port/ (stopping one started before).
        /// </summary>
        public static void Start(int port)
        {
            Stop();
            lock (_gate)
            {
                _accounts.Clear();
                _sessions.Clear();
                _receivedLogs.Clear();
                _nextBagOrClubId = 1;
            }
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            _listener = listener;
            new Thread(() => Listen(listener)) { IsBackground = true, Name = "GameServerStandIn" }.Start();
        }

        public static void Stop()
        {
            HttpListener listener = _listener;
            _listener = null;
            if (listener != null)
            {
                listener.Close();
            }
        }

        /// <summary>
        /// The user (by user name, e-mail or nickname) is asked for a new password at the next
        /// sign-in. False when there is no such user.
        /// </summary>
        public static bool ForcePasswordChange(string user)
        {
            lock (_gate)
            {
                Account account = Find(user);
                if (account != null)
                {
                    account.ForcePasswordChange = true;
                }
                return account != null;
            }
        }

        /// <summary>
        /// The user is asked to read and agree to new terms of use at the next sign-in. False when
        /// there is no such user.
        /// </summary>
        public static bool RequireTermsOfUse(string user)
        {
            lock (_gate)
            {
                Account account = Find(user);
                if (account != null)
                {
                    account.ReadTermsOfUse = true;
                }
                return account != null;
            }
        }

        /// <summary>
        /// The user's app settings switch to metric distances (the game reads them at the next
        /// sign-in). False when there is no such user.
        /// </summary>
        public static bool SetMetricUnits(string user)
        {
            lock (_gate)
            {
                Account account = Find(user);
                if (account != null)
                {
                    JsonObject settings = ParseOrNull(account.AppSettings) as JsonObject ?? new JsonObject();
                    settings["IsMetricDistancesEnabled"] = true;
                    account.AppSettings = settings.ToJsonString();
                }
                return account != null;
            }
        }

        private static void Listen(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                try
                {
                    NameValueCollection form = ReadForm(context.Request);
                    string request = context.Request.Url.Segments.Last().Trim('/');
                    JsonObject reply;
                    lock (_gate)
                    {
                        reply = Answer(request, form);
                    }
                    byte[] body = Encoding.UTF8.GetBytes(reply.ToJsonString());
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException)
                {
                    // The game went away before the answer was written.
                }
            }
        }

        private static NameValueCollection ReadForm(HttpListenerRequest request)
        {
            var form = HttpUtility.ParseQueryString(request.Url.Query);
            if (request.HasEntityBody)
            {
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    form.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
                }
            }
            return form;
        }

        private static JsonObject Answer(string request, NameValueCollection form)
        {
            switch (request)
            {
                case "CreateAccount":
                    return CreateAccount(form);
                case "CheckEmailExists":
                    return Success(new JsonObject { ["exists"] = _accounts.Any(a => SameEmail(a, form["email"])) });
                case "CheckUserExists":
                    return Success(new JsonObject { ["doesUserExist"] = _accounts.Any(a => a.UserName == form["username"] || a.NickName == form["username"]) });
                case "GetSessionGuid":
                    return GetSessionGuid(form);
                case "ResetPassword":
                    // No mail is sent.
                    return Find(form["username"]) == null ? Error(NoSuchUser, "User not found") : Success(new JsonObject());
                case "GetAppVersion":
                    // The game's own version is the latest.
                    return Success(new JsonObject { ["version"] = form["v"] });
                case "SendLogs":
                    byte[] zip = Convert.FromBase64String(form["logzip"] ?? string.Empty);
                    _receivedLogs.Add((form["esn"], zip));
                    Console.WriteLine("Received logs from " + form["esn"] + ": " + zip.Length + " bytes");
                    return Success(new JsonObject());
            }
            Account account = form["session"] != null && _sessions.TryGetValue(form["session"], out Account found) ? found : null;
            if (account == null)
            {
                return Error(InvalidSession, "Invalid session");
            }
            switch (request)
            {
                case "GetUserInfo":
                    return Success(UserInfo(account));
                case "UpdateUser":
                    return UpdateUser(account, form);
                case "UpdateNickname":
                    return UpdateNickname(account, form);
                case "AgreePrivacyPolicy":
                    account.ReadTermsOfUse = false;
                    return Success(new JsonObject());
                case "ChangePassword":
                    account.HashedPassword = form["hashPassword"];
                    account.ForcePasswordChange = false;
                    return Success(new JsonObject());
                case "GetCustomerEsns":
                    var rows = new JsonArray(account.Esns.Select(esn => (JsonNode)new JsonArray(account.CustomerId, esn)).ToArray());
                    return Success(new JsonObject { ["data"] = new JsonObject { ["DATA"] = rows } });
                case "RegisterDalvirel":
                    return RegisterDevice(account, form["esn"]);
                case "ListBags":
                    return Success(new JsonArray(account.Bag.DeepClone()));
                case "UpdateBag":
                    return UpdateBag(account, form["data"]);
                case "GetUserFriends":
                    return Success(new JsonObject { ["friends"] = new JsonArray(account.Friends.Select(Friend).ToArray()) });
                case "AddFriend":
                    if (form["friendsessionid"] == null || !_sessions.TryGetValue(form["friendsessionid"], out Account friend) || friend == account)
                    {
                        return Error(InvalidSession, "Invalid friend session");
                    }
                    account.Friends.Add(friend);
                    friend.Friends.Add(account);
                    return Success(new JsonObject());
                case "RemoveFriend":
                    Account removed = account.Friends.FirstOrDefault(f => f.DalvirelId == form["dalvirel-id"]);
                    if (removed == null)
                    {
                        return Error(NoSuchUser, "Friend not found");
                    }
                    account.Friends.Remove(removed);
                    removed.Friends.Remove(account);
                    return Success(new JsonObject());
                default:
                    return Error(UnknownRequest, "Unknown request " + request);
            }
        }

        private static JsonObject CreateAccount(NameValueCollection form)
        {
            string userName = form["username"];
            string nickName = string.IsNullOrEmpty(form["nickname"]) ? userName : form["nickname"];
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(form["hashed_pw"]) || string.IsNullOrEmpty(form["email"]))
            {
                return Error(NoSuchUser, "Username, password and email are required");
            }
            if (_accounts.Any(a => SameEmail(a, form["email"])))
            {
                return Error(EmailTaken, "Email already exists");
            }
            if (_accounts.Any(a => a.UserName == userName || a.NickName == userName || a.UserName == nickName || a.NickName == nickName))
            {
                return Error(NameTaken, "Username already exists");
            }
            int customerId = _accounts.Count + 1;
            var account = new Account
            {
                CustomerId = customerId,
                DalvirelId = "DR" + customerId.ToString("D6"),
                UserName = userName,
                NickName = nickName,
                Email = form["email"],
                HashedPassword = form["hashed_pw"],
                // The game writes spaces in names as "%20" itself.
                FirstName = Uri.UnescapeDataString(form["firstname"] ?? string.Empty),
                LastName = Uri.UnescapeDataString(form["lastname"] ?? string.Empty),
                Gender = form["gender"],
                Dexterity = form["dexterity"],
                Bag = new JsonObject { ["id"] = _nextBagOrClubId++, ["name"] = "My Bag", ["is_dalvirel_default"] = 1, ["clubs"] = new JsonArray() }
            };
            _accounts.Add(account);
            return Success(new JsonObject { ["session-guid"] = NewSession(account) });
        }

        /// <summary>
        /// Signs in by user name, e-mail or nickname. A flagged user gets a session and the flags,
        /// for the password change and the terms.
        /// </summary>
        private static JsonObject GetSessionGuid(NameValueCollection form)
        {
            Account account = Find(form["username"]);
            if (account == null || account.HashedPassword != form["hashedpw"])
            {
                return Error(WrongPassword, "Username and password do not match");
            }
            return Success(new JsonObject
            {
                ["session-guid"] = NewSession(account),
                ["force-change-password"] = account.ForcePasswordChange,
                ["read-term-of-use"] = account.ReadTermsOfUse
            });
        }

        private static JsonObject UserInfo(Account account)
        {
            var info = new JsonObject
            {
                // A string, as the game reads it.
                ["customerid"] = account.CustomerId.ToString(),
                ["partner-keys"] = new JsonObject { ["dalvirel-id"] = account.DalvirelId },
                ["username"] = account.UserName,
                ["nickname"] = account.NickName,
                ["email"] = account.Email,
                ["firstName"] = account.FirstName,
                ["lastName"] = account.LastName,
                ["gender"] = account.Gender,
                ["dexterity"] = account.Dexterity,
                ["status"] = account.Status
            };
            // JSON text in a string, as the game sent it and reads it (WebServiceResponse.Data parses the reply anew at each read).
            if (ParseOrNull(account.AppSettings) != null)
            {
                info["dalvirel_app_settings"] = account.AppSettings;
            }
            return info;
        }

        private static JsonObject Friend(Account account)
        {
            return new JsonObject
            {
                ["partner-keys"] = new JsonObject { ["dalvirel-id"] = account.DalvirelId },
                ["email"] = account.Email,
                ["username"] = account.UserName,
                ["firstName"] = account.FirstName,
                ["lastName"] = account.LastName,
                ["nickname"] = account.NickName
            };
        }

        /// <summary>
        /// Takes the profile fields (not the names) and the app settings from the user the game
        /// sends in data's "data" (JSON, or JSON text), and the status.
        /// </summary>
        private static JsonObject UpdateUser(Account account, NameValueCollection form)
        {
            JsonNode user = ParseOrNull(form["data"])?["data"];
            if (user is JsonValue text && text.TryGetValue(out string userJson))
            {
                user = ParseOrNull(userJson);
            }
            if (user is JsonObject fields)
            {
                account.FirstName = Text(fields["firstName"]) ?? account.FirstName;
                account.LastName = Text(fields["lastName"]) ?? account.LastName;
                account.Gender = Text(fields["gender"]) ?? account.Gender;
                account.Dexterity = Text(fields["dexterity"]) ?? account.Dexterity;
                JsonNode settings = fields["dalvirel_app_settings"];
                account.AppSettings = settings is JsonValue value && value.TryGetValue(out string settingsJson) ? settingsJson : settings?.ToJsonString() ?? account.AppSettings;
            }
            if (int.TryParse(form["status"], out int status))
            {
                account.Status = status;
            }
            return Success(new JsonObject(), string.Empty);
        }

        private static JsonObject UpdateNickname(Account account, NameValueCollection form)
        {
            string nickName = form["new_nickname"];
            if (account.HashedPassword != form["hashedpw"])
            {
                return Error(WrongPassword, "Wrong password");
            }
            if (string.IsNullOrEmpty(nickName) || _accounts.Any(a => a != account && (a.UserName == nickName || a.NickName == nickName)))
            {
                return Error(NameTaken, "Nickname already taken");
            }
            account.NickName = nickName;
            return Success(new JsonObject());
        }

        private static JsonObject RegisterDevice(Account account, string esn)
        {
            if (string.IsNullOrEmpty(esn))
            {
                return Error(NoSuchUser, "No device serial number");
            }
            if (_accounts.Any(a => a != account && a.Esns.Contains(esn)))
            {
                return Error(DeviceOfAnotherUser, "Device registered to another user");
            }
            if (!account.Esns.Contains(esn))
            {
                account.Esns.Add(esn);
            }
            return Success(new JsonObject { ["customerid"] = account.CustomerId });
        }

        /// <summary>
        /// Keeps the bag the game sends as the user's default bag; clubs without an id get one.
        /// </summary>
        private static JsonObject UpdateBag(Account account, string data)
        {
            if (!(ParseOrNull(data) is JsonObject bag))
            {
                return Error(UnknownRequest, "No bag in data");
            }
            var clubs = new JsonArray();
            foreach (JsonNode club in bag["clubs"] as JsonArray ?? new JsonArray())
            {
                JsonNode copy = club.DeepClone();
                if (copy["id"] == null || copy["id"].GetValueKind() != System.Text.Json.JsonValueKind.Number || copy["id"].GetValue<int>() == 0)
                {
                    copy["id"] = _nextBagOrClubId++;
                }
                clubs.Add(copy);
            }
            account.Bag["name"] = Text(bag["name"]) ?? Text(account.Bag["name"]);
            account.Bag["clubs"] = clubs;
            return Success(new JsonObject { ["data"] = account.Bag.DeepClone() });
        }

        private static Account Find(string user)
        {
            return string.IsNullOrEmpty(user) ? null : _accounts.FirstOrDefault(a => a.UserName == user || a.NickName == user || SameEmail(a, user));
        }

        private static bool SameEmail(Account account, string email)
        {
            return string.Equals(account.Email, email, StringComparison.OrdinalIgnoreCase);
        }

        private static string NewSession(Account account)
        {
            string token = Guid.NewGuid().ToString("N");
            _sessions[token] = account;
            return token;
        }

        private static JsonNode ParseOrNull(string json)
        {
            try
            {
                return string.IsNullOrEmpty(json) ? null : JsonNode.Parse(json);
            }
            catch (System.Text.Json.JsonException)
            {
                return null;
            }
        }

        private static string Text(JsonNode node)
        {
            return node is JsonValue value && value.TryGetValue(out string text) ? text : null;
        }

        private static JsonObject Success(JsonNode data, string message = "OK")
        {
            return new JsonObject { ["status"] = "success", ["code"] = 0, ["message"] = message, ["data"] = data };
        }

        /// <summary>
        /// Failures carry an empty data object too, since the game reads it on failure.
        /// </summary>
        private static JsonObject Error(int code, string message)
        {
            return new JsonObject { ["status"] = "error", ["code"] = code, ["message"] = message, ["data"] = new JsonObject() };
        }

        private sealed class Account
        {
            public int CustomerId;
            public string DalvirelId;
            public string UserName;
            public string NickName;
            public string Email;
            public string HashedPassword;
            public string FirstName;
            public string LastName;
            public string Gender;
            public string Dexterity;
            public int Status;
            // The app settings as JSON text, as the game last sent them.
            public string AppSettings;
            public bool ForcePasswordChange;
            public bool ReadTermsOfUse;
            public JsonObject Bag;
            public readonly List<string> Esns = new List<string>();
            public readonly HashSet<Account> Friends = new HashSet<Account>();
        }
    }
}
