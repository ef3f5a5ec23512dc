// Stand-in for the game's server: serves static/locale data and answers the client's POSTed commands on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public sealed class GameServer : IDisposable
{
    public sealed class User
    {
        public int Id;
        public string AuthKey = "";
        public JObject State;
    }

    // A handler throws this to answer {"status":"error","id":Id}.
    public sealed class GameError : Exception { public readonly string Id; public GameError(string id) : base("error " + id) { Id = id; } }

    public const string DefaultLanguage = "en";
    readonly string dataDir;
    readonly object sync = new object();
    readonly Dictionary<int, User> users = new Dictionary<int, User>();
    readonly Dictionary<string, int> serviceIds = new Dictionary<string, int>();
    readonly Dictionary<string, Func<Dictionary<string, string>, JToken>> open;
    readonly Dictionary<string, Func<User, Dictionary<string, string>, JToken>> commands;
    HttpListener listener;
    int nextId = 1;

    public string Url { get; private set; }
    public TextWriter Log { get; set; } = Console.Out;
    public Func<long> Clock { get; set; } = () => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    public int Now => (int)Clock();

    public GameServer(string dataDir)
    {
        this.dataDir = Path.GetFullPath(dataDir);
        // Commands that need no logged-in user.
        open = new Dictionary<string, Func<Dictionary<string, string>, JToken>>
        {
            ["hi"] = Hi,
            ["register"] = f => Registered(NewUser(0)),
            ["register_android"] = f => Registered(ServiceUser("android_id", f)),
            ["login"] = f => Login(Int(f, "user_id") is int id && id > 0 ? FindUser(id) ?? NewUser(id) : throw new GameError("201")),
            ["login_android"] = f => Login(ServiceUser("android_id", f)),
            ["login_windows"] = f => Login(ServiceUser("windows_id", f)),
            ["user_log_console"] = f =>
            {
                Log?.WriteLine($"client log {Str(f, "type")} (user {Str(f, "user_id")}): {Str(f, "message")}");
                return Ok();
            },
        };
        // Commands of a known user (user_id); the state changes here, the answer is read from it.
        commands = new Dictionary<string, Func<User, Dictionary<string, string>, JToken>>
        {
            ["ping"] = (u, f) => Ok(new JProperty("timestamp", Now)),
        };
    }

    public static string FindDataDir()
    {
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "data", "static.json")))
                return Path.Combine(d.FullName, "data");
        throw new DirectoryNotFoundException("no data/static.json above " + AppContext.BaseDirectory);
    }

    public int Start(int port = 0)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }
        Url = "http://127.0.0.1:" + port;
        listener = new HttpListener();
        listener.Prefixes.Add(Url + "/");
        listener.Start();
        Task.Run(Loop);
        return port;
    }

    public void Dispose()
    {
        try { listener?.Close(); } catch (ObjectDisposedException) { }
        listener = null;
    }

    public User FindUser(int id) { lock (sync) return users.TryGetValue(id, out var u) ? u : null; }

    async Task Loop()
    {
        var l = listener;
        while (l != null && l.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await l.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Serve(ctx));
        }
    }

    void Serve(HttpListenerContext ctx)
    {
        var rq = ctx.Request;
        var rs = ctx.Response;
        try
        {
            int code = 200;
            byte[] body;
            string path = rq.Url.AbsolutePath;
            if (rq.HttpMethod == "POST")
            {
                string text;
                using (var r = new StreamReader(rq.InputStream, Encoding.UTF8)) text = r.ReadToEnd();
                body = Encoding.UTF8.GetBytes(Answer(ParseForm(text)));
            }
            else if (rq.HttpMethod == "GET" && path == "/bin/static.json")
                body = ReadData("static.json");
            else if (rq.HttpMethod == "GET" && path.StartsWith("/bin/locale/") && path.EndsWith(".json"))
                body = ReadData(Path.Combine("locale", LocaleFile(path.Substring(12, path.Length - 17))));
            else
                body = null;
            if (body == null) { code = 404; body = Array.Empty<byte>(); }
            rs.StatusCode = code;
            rs.ContentType = "application/json; charset=utf-8";
            rs.ContentLength64 = body.Length;
            rs.OutputStream.Write(body, 0, body.Length);
        }
        catch (Exception e) { Log?.WriteLine("server: " + e.Message); }
        finally { try { rs.Close(); } catch (Exception) { } }
    }

    // Answers one POSTed form with compact JSON.
    public string Answer(Dictionary<string, string> form)
    {
        string cmd = Str(form, "cmd_id");
        JToken answer;
        try
        {
            lock (sync)
            {
                if (open.TryGetValue(cmd, out var h)) answer = h(form);
                else if (commands.TryGetValue(cmd, out var c)) answer = c(FindUser(Int(form, "user_id")) ?? throw new GameError("201"), form);
                else throw new GameError("1");
            }
        }
        catch (GameError e) { answer = Error(e.Id); }
        catch (Exception e) { Log?.WriteLine($"server: {cmd}: {e}"); answer = Error("000"); }
        return answer.ToString(Formatting.None);
    }

    JToken Hi(Dictionary<string, string> f)
    {
        string sv = Header(ReadText("static.json"), "static_version");
        string lv = Header(ReadText(Path.Combine("locale", LocaleFile(DefaultLanguage))), "locale_version");
        if (sv == null || lv == null) return Error("105");
        if (Str(f, "static_version") != sv) return Error("102");
        if (Str(f, "locale_version") != lv) return Error("104");
        return Ok(new JProperty("timestamp", Now));
    }

    JToken Registered(User u) => new JObject { ["timestamp"] = Now, ["user_id"] = u.Id };

    JToken Login(User u)
    {
        u.AuthKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        return new JObject { ["timestamp"] = Now, ["auth_key"] = u.AuthKey, ["gamestate"] = u.State };
    }

    User NewUser(int id)
    {
        if (id == 0) id = nextId;
        nextId = Math.Max(nextId, id + 1);
        string text = ReadText("new_player.json");
        var u = new User { Id = id, State = text == null ? new JObject() : JObject.Parse(text) };
        u.State.Remove("_doc");
        if (u.State["user_model"] is JObject um)
        {
            if (um.ContainsKey("id")) um["id"] = id;
            foreach (string key in new[] { "tax_time", "quest_point_time" })
                if (um.ContainsKey(key)) um[key] = Now;
        }
        users[id] = u;
        return u;
    }

    // A game-service id (android_id / windows_id) names one user; an unknown one gets a new user.
    User ServiceUser(string key, Dictionary<string, string> f)
    {
        string sid = key + ":" + Str(f, key);
        if (!serviceIds.TryGetValue(sid, out int id) || !users.ContainsKey(id)) serviceIds[sid] = id = NewUser(0).Id;
        return users[id];
    }

    string LocaleFile(string key)
    {
        bool plain = key.Length > 0 && key.All(ch => char.IsLetterOrDigit(ch) || ch == '_' || ch == '-');
        if (plain && File.Exists(Path.Combine(dataDir, "locale", key + ".json"))) return key + ".json";
        if (File.Exists(Path.Combine(dataDir, "locale", DefaultLanguage + ".json"))) return DefaultLanguage + ".json";
        var d = new DirectoryInfo(Path.Combine(dataDir, "locale"));
        return d.Exists ? d.GetFiles("*.json").Select(x => x.Name).OrderBy(x => x, StringComparer.Ordinal).FirstOrDefault() ?? "none" : "none";
    }

    byte[] ReadData(string rel) { string p = Path.Combine(dataDir, rel); return File.Exists(p) ? File.ReadAllBytes(p) : null; }
    string ReadText(string rel) { string p = Path.Combine(dataDir, rel); return File.Exists(p) ? File.ReadAllText(p) : null; }

    // The client reads a version as the first key of a file: text up to the first comma, closed with '}'.
    static string Header(string text, string key)
    {
        int i = text == null ? -1 : text.IndexOf(',');
        if (i < 0) return null;
        try { return (string)JObject.Parse(text.Substring(0, i) + "}")[key]; } catch (Exception) { return null; }
    }

    public static Dictionary<string, string> ParseForm(string text)
    {
        var form = new Dictionary<string, string>();
        foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int i = pair.IndexOf('=');
            string k = WebUtility.UrlDecode(i < 0 ? pair : pair.Substring(0, i));
            form[k] = WebUtility.UrlDecode(i < 0 ? "" : pair.Substring(i + 1));
        }
        return form;
    }

    public static string Str(Dictionary<string, string> f, string key) => f.TryGetValue(key, out var v) ? v : "";
    public static int Int(Dictionary<string, string> f, string key) => int.TryParse(Str(f, key), out int v) ? v : 0;
    public static JObject Ok(params JProperty[] more) { var o = new JObject { ["status"] = "ok" }; foreach (var p in more) o.Add(p); return o; }
    public static JObject Error(string id) => new JObject { ["status"] = "error", ["id"] = id };

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 0;
        using var server = new GameServer(FindDataDir());
        server.Start(port);
        Console.WriteLine("listening on " + server.Url);
        var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
        AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
        stop.Wait();
    }
}
