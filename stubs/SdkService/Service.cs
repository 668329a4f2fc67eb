// Stands in for the SDK's server: the web ops of ServerHosts.Local, answered from what it holds in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SdkService
{
    /// <summary>
    /// HTTP side of the stand-in. Each POST to /api/web/C2S carries one OpModel (Action, ApplicationId,
    /// OrganizationId, UserId, Token, Data); the answer is 200 with a body, or a status code the client reads.
    /// </summary>
    public static class Service
    {
        #region Constants

        public const string WebPrefix = "http://127.0.0.1:80/";
        public const string WebPath = "/api/web/C2S";

        /// <summary>
        /// Answered for Application_Get_Version when no version is given and Settings/Core.json cannot be read:
        /// 0 is never above a client's ApplicationVersion, so no update is asked for.
        /// </summary>
        public const int DefaultVersion = 0;

        // AuthenticationMethods values the service tells apart (Norvelia.Core.Shared.Models).
        const int MethodDevice = 1;
        const int MethodEmail = 3;

        #endregion

        #region State

        class Account
        {
            public string Id;
            public Dictionary<int, string> Bindings = new Dictionary<int, string>(); // method -> identity key
        }

        class Identity
        {
            public Account Account;
            public string Password;
        }

        class Container
        {
            public int Version;
            public string Data;
        }

        internal static readonly object Sync = new object();

        public static int ApplicationVersion;

        static Dictionary<string, Account> accounts;
        static Dictionary<string, Identity> identities;   // "method:id"
        static Dictionary<string, string> sessions;       // token -> user id
        static Dictionary<string, Container> containers;  // "user/name"; metadata under user "0"
        static List<string> reports;
        static int lastUserId;

        static HttpListener listener;
        static Thread webThread;

        /// <summary>
        /// The Data of every Report_Submit received since Start, oldest first.
        /// </summary>
        public static string[] Reports
        {
            get { lock (Sync) { return reports == null ? new string[0] : reports.ToArray(); } }
        }

        #endregion

        #region Start and Stop

        /// <summary>
        /// Starts both sides with empty accounts and sessions and the metadata containers of src/Resources/Data.
        /// version: answered for Application_Get_Version; null reads ApplicationVersion from Settings/Core.json.
        /// </summary>
        public static void Start(int? version = null)
        {
            Stop();

            lock (Sync)
            {
                accounts = new Dictionary<string, Account>();
                identities = new Dictionary<string, Identity>();
                sessions = new Dictionary<string, string>();
                containers = new Dictionary<string, Container>();
                reports = new List<string>();
                lastUserId = 0;

                string resources = FindResources();
                ApplicationVersion = version ?? ReadCoreVersion(resources) ?? DefaultVersion;
                LoadMetadata(resources);
            }

            listener = new HttpListener();
            listener.Prefixes.Add(WebPrefix);
            listener.Start();
            webThread = new Thread(WebLoop) { IsBackground = true, Name = "SdkService.Web" };
            webThread.Start(listener);

            SocketServer.Start();

            Log("started: web {0}, socket {1}:{2}, version {3}, metadata [{4}]", WebPrefix.TrimEnd('/') + WebPath, "127.0.0.1", SocketServer.Port, ApplicationVersion,
                string.Join(", ", containers.Keys.Where(k => k.StartsWith("0/")).Select(k => k.Substring(2))));
        }

        public static void Stop()
        {
            SocketServer.Stop();

            if (listener != null)
            {
                try { listener.Close(); } catch { }
                listener = null;
            }

            if (webThread != null)
            {
                webThread.Join(2000);
                webThread = null;
            }
        }

        internal static void Log(string format, params object[] args)
        {
            Console.WriteLine("[SdkService] " + string.Format(format, args));
        }

        /// <summary>
        /// One line of at most 200 characters.
        /// </summary>
        internal static string Short(string text)
        {
            if (text == null) return "null";
            text = text.Replace("\r", " ").Replace("\n", " ");
            return text.Length > 200 ? text.Substring(0, 200) + "..." : text;
        }

        static string FindResources()
        {
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppDomain.CurrentDomain.BaseDirectory })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    // Beside the build (copied with the game) or in the source tree.
                    foreach (var path in new[] { Path.Combine(dir.FullName, "Resources"), Path.Combine(dir.FullName, "src", "Resources") })
                    {
                        if (File.Exists(Path.Combine(path, "Settings", "Core.json"))) return path;
                    }
                }
            }
            return null;
        }

        static int? ReadCoreVersion(string resources)
        {
            try
            {
                var core = JObject.Parse(File.ReadAllText(Path.Combine(resources, "Settings", "Core.json")));
                return (int?)core["ApplicationVersion"];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Each file of src/Resources/Data becomes the metadata container of its name, version 1.
        /// </summary>
        static void LoadMetadata(string resources)
        {
            var dir = resources == null ? null : Path.Combine(resources, "Data");
            if (dir == null || !Directory.Exists(dir)) return;

            foreach (var file in Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")))
            {
                containers["0/" + Path.GetFileNameWithoutExtension(file)] = new Container { Version = 1, Data = File.ReadAllText(file) };
            }
        }

        #endregion

        #region Web

        static void WebLoop(object state)
        {
            var current = (HttpListener)state;
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = current.GetContext();
                }
                catch
                {
                    return;
                }

                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Log("web error: {0}", Short(e.Message));
                }
            }
        }

        static void Answer(HttpListenerContext context)
        {
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd().Trim();
            }

            int code;
            string answer;
            if (context.Request.HttpMethod != "POST" || context.Request.Url.AbsolutePath.TrimEnd('/') != WebPath)
            {
                code = 404;
                answer = string.Empty;
                Log("{0} {1} -> 404", context.Request.HttpMethod, context.Request.Url.AbsolutePath);
            }
            else
            {
                // UnityWebRequest.Post form-encodes the string it is given; plain JSON is taken as it is.
                if (!body.StartsWith("{")) body = WebUtility.UrlDecode(body);

                JObject op = null;
                try { op = JObject.Parse(body); } catch { }

                if (op == null)
                {
                    code = 400;
                    answer = string.Empty;
                    Log("bad op {0} -> 400", Short(body));
                }
                else
                {
                    try
                    {
                        lock (Sync)
                        {
                            code = Run(op, out answer);
                        }
                    }
                    catch (Exception e)
                    {
                        code = 500;
                        answer = string.Empty;
                        Log("op failed: {0}", Short(e.Message));
                    }
                    Log("{0} user={1} data={2} -> {3} {4}", (string)op["Action"], (string)op["UserId"] ?? "-", Short(op["Data"]?.ToString()), code, Short(answer));
                }
            }

            var bytes = Encoding.UTF8.GetBytes(answer ?? string.Empty);
            context.Response.StatusCode = code;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        #endregion

        #region Ops

        /// <summary>
        /// Answers one op: returns the status code and sets the body. 403 tells the client its session is gone,
        /// 417 that an identity is unknown or already taken, 401 a wrong password.
        /// </summary>
        static int Run(JObject op, out string answer)
        {
            answer = string.Empty;
            var action = (string)op["Action"];
            var data = (string)op["Data"];

            switch (action)
            {
                case "Application_Get_Version":
                    answer = ApplicationVersion.ToString();
                    return 200;

                case "Pulse":
                    return 200;

                case "User_Create":
                    return CreateUser(Parse(data)?["AuthenticationInfo"] as JObject, out answer);

                case "User_Login":
                    return Login(Parse(data) as JObject, out answer);
            }

            var account = Authorize(op);
            if (account == null)
            {
                return 403;
            }

            switch (action)
            {
                case "User_Bind":
                    return Bind(account, Parse(data) as JObject);

                case "User_Unbind":
                    return Unbind(account, Parse(data) as JObject);

                case "User_Logout":
                    sessions.Remove((string)op["Token"]);
                    return 200;

                case "Container_Get_Version":
                {
                    var model = Parse(data) as JObject;
                    if (model == null) return 400;
                    var container = Find((string)model["UserId"] ?? account.Id, (string)model["Name"]);
                    answer = (container == null ? -1 : container.Version).ToString();
                    return 200;
                }

                case "Container_Get_Versions":
                {
                    var models = Parse(data) as JArray;
                    if (models == null) return 400;
                    foreach (var model in models.OfType<JObject>())
                    {
                        var container = Find((string)model["UserId"] ?? account.Id, (string)model["Name"]);
                        model["Version"] = container == null ? -1 : container.Version;
                    }
                    answer = models.ToString(Formatting.None);
                    return 200;
                }

                case "Container_Load":
                {
                    var model = Parse(data) as JObject;
                    if (model == null) return 400;
                    var container = Find((string)model["UserId"] ?? account.Id, (string)model["Name"]);
                    if (container == null) return 404;
                    answer = container.Data;
                    return 200;
                }

                case "Container_Save":
                {
                    // Saves always go to the session's own user; the model carries Name and Data only.
                    var model = Parse(data) as JObject;
                    var name = model == null ? null : (string)model["Name"];
                    if (string.IsNullOrEmpty(name)) return 400;
                    var container = Find(account.Id, name);
                    if (container == null)
                    {
                        container = containers[account.Id + "/" + name] = new Container();
                    }
                    container.Version++;
                    container.Data = (string)model["Data"];
                    answer = container.Version.ToString();
                    return 200;
                }

                case "Container_Delete":
                    // Data is the bare container name.
                    return containers.Remove(account.Id + "/" + data) ? 200 : 404;

                case "Localization_Get_App_Languages":
                    answer = JsonConvert.SerializeObject(Languages.List);
                    return 200;

                case "Localization_Get_App_Strings":
                {
                    var request = Parse(data) as JObject;
                    var strings = request == null ? null : Languages.Strings((int?)request["LanguageId"] ?? 0);
                    if (strings == null) return 404;
                    answer = JsonConvert.SerializeObject(strings);
                    return 200;
                }

                case "Report_Submit":
                    reports.Add(data);
                    Log("report from user {0}: {1}", account.Id, data);
                    return 200;

                case "Transaction_Validate":
                    // The store stand-in has taken no payment: every purchase is answered as not paid.
                    Log("transaction not paid: {0}", Short(data));
                    return 402;
            }

            return 400;
        }

        static JToken Parse(string data)
        {
            try { return data == null ? null : JToken.Parse(data); } catch { return null; }
        }

        static Account Authorize(JObject op)
        {
            var token = (string)op["Token"];
            string userId;
            if (token == null || !sessions.TryGetValue(token, out userId) || userId != (string)op["UserId"])
            {
                return null;
            }
            return accounts[userId];
        }

        static Container Find(string userId, string name)
        {
            Container container;
            return containers.TryGetValue(userId + "/" + name, out container) ? container : null;
        }

        static string Key(JObject info)
        {
            return string.Format("{0}:{1}", (int?)info["Method"] ?? 0, (string)info["Id"]);
        }

        static int CreateUser(JObject info, out string answer)
        {
            answer = string.Empty;
            if (info == null) return 400;
            if (string.IsNullOrEmpty((string)info["Id"]) || identities.ContainsKey(Key(info))) return 417;
            int refused = CheckEmail(info);
            if (refused != 200) return refused;

            answer = NewSession(NewAccount(info), (int?)info["Method"] ?? 0, true);
            return 200;
        }

        /// <summary>
        /// A device id that no account holds yet gets a new account, as the client's DeviceAccount says.
        /// </summary>
        static int Login(JObject info, out string answer)
        {
            answer = string.Empty;
            if (info == null) return 400;

            int method = (int?)info["Method"] ?? 0;
            Identity identity;
            if (!identities.TryGetValue(Key(info), out identity))
            {
                if (method != MethodDevice || string.IsNullOrEmpty((string)info["Id"])) return 417;

                answer = NewSession(NewAccount(info), method, true);
                return 200;
            }

            if (!string.IsNullOrEmpty(identity.Password) && identity.Password != (string)info["Token"]) return 401;

            answer = NewSession(identity.Account, method, false);
            return 200;
        }

        static int Bind(Account account, JObject info)
        {
            if (info == null || string.IsNullOrEmpty((string)info["Id"])) return 400;

            int method = (int?)info["Method"] ?? 0;
            if (identities.ContainsKey(Key(info)) || account.Bindings.ContainsKey(method)) return 417;
            int refused = CheckEmail(info);
            if (refused != 200) return refused;

            AddIdentity(account, info);
            return 200;
        }

        static int Unbind(Account account, JObject info)
        {
            string key;
            int method = info == null ? 0 : (int?)info["Method"] ?? 0;
            if (!account.Bindings.TryGetValue(method, out key)) return 404;

            account.Bindings.Remove(method);
            identities.Remove(key);
            return 200;
        }

        static Account NewAccount(JObject info)
        {
            var account = new Account { Id = (++lastUserId).ToString() };
            accounts[account.Id] = account;
            AddIdentity(account, info);
            return account;
        }

        /// <summary>
        /// An email identity needs an address (else 417) and a password in Token (else 401).
        /// </summary>
        static int CheckEmail(JObject info)
        {
            if ((int?)info["Method"] != MethodEmail) return 200;
            if (!((string)info["Id"]).Contains("@")) return 417;
            return string.IsNullOrEmpty((string)info["Token"]) ? 401 : 200;
        }

        /// <summary>
        /// Only an email identity keeps a password; other methods' Token is not checked.
        /// </summary>
        static void AddIdentity(Account account, JObject info)
        {
            var key = Key(info);
            int method = (int?)info["Method"] ?? 0;
            identities[key] = new Identity { Account = account, Password = method == MethodEmail ? (string)info["Token"] : null };
            account.Bindings[method] = key;
        }

        /// <summary>
        /// The SessionModel the client keeps: Id, SessionToken, Bindings (methods), AuthenticationMethod, IsNewAccount.
        /// </summary>
        static string NewSession(Account account, int method, bool isNew)
        {
            var token = Guid.NewGuid().ToString("N");
            sessions[token] = account.Id;

            return new JObject
            {
                ["Id"] = account.Id,
                ["SessionToken"] = token,
                ["Bindings"] = new JArray(account.Bindings.Keys.OrderBy(m => m)),
                ["AuthenticationMethod"] = method,
                ["IsNewAccount"] = isNew,
            }.ToString(Formatting.None);
        }

        /// <summary>
        /// Whether token is a live session of userId, for the socket side.
        /// </summary>
        internal static bool IsSession(string userId, string token)
        {
            string owner;
            return token != null && sessions != null && sessions.TryGetValue(token, out owner) && owner == userId;
        }

        #endregion
    }
}
