// Stand-in for the game's server: serves static/locale data and answers the client's POSTed commands on 127.0.0.1.
// The commands of each part of the game live in a file of their own (partial class), marked [Command("cmd_id")].
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public sealed partial class GameServer : IDisposable
{
    public sealed class User
    {
        public int Id;
        public JObject State;
    }

    // A handler throws this to answer {"status":"error","id":Id}.
    public sealed class GameError : Exception { public readonly string Id; public GameError(string id) : base("error " + id) { Id = id; } }

    // Marks a method (User, NameValueCollection) -> JToken as the answer to these commands of a known user.
    [AttributeUsage(AttributeTargets.Method)]
    sealed class Command : Attribute { public readonly string[] Ids; public Command(params string[] ids) { Ids = ids; } }

    const string DefaultLanguage = "en";
    readonly string dataDir;
    readonly object sync = new object();
    readonly Dictionary<int, User> users = new Dictionary<int, User>();
    readonly Dictionary<string, int> serviceIds = new Dictionary<string, int>();
    readonly Dictionary<string, Func<NameValueCollection, JToken>> open;
    readonly Dictionary<string, Func<User, NameValueCollection, JToken>> commands;
    HttpListener listener;
    int nextId = 1;

    public string Url { get; private set; }
    int Now => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    public GameServer(string dataDir)
    {
        this.dataDir = Path.GetFullPath(dataDir);
        // Commands that need no logged-in user.
        open = new Dictionary<string, Func<NameValueCollection, JToken>>
        {
            ["hi"] = Hi,
            ["register"] = f => Registered(NewUser(0)),
            ["register_android"] = f => Registered(ServiceUser("android_id", f)),
            ["login"] = f => Login(Int(f, "user_id") is int id && id > 0 ? FindUser(id) ?? NewUser(id) : throw new GameError("201")),
            ["login_android"] = f => Login(ServiceUser("android_id", f)),
            ["login_windows"] = f => Login(ServiceUser("windows_id", f)),
            ["user_log_console"] = f =>
            {
                Console.WriteLine($"client log {Str(f, "type")} (user {Str(f, "user_id")}): {Str(f, "message")}");
                return Ok();
            },
        };
        // Commands of a known user (user_id); the state changes here, the answer is read from it.
        commands = new Dictionary<string, Func<User, NameValueCollection, JToken>>
        {
            ["ping"] = (u, f) => Ok(new JProperty("timestamp", Now)),
        };
        foreach (MethodInfo m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            foreach (string id in m.GetCustomAttribute<Command>()?.Ids ?? [])
                commands[id] = m.CreateDelegate<Func<User, NameValueCollection, JToken>>(this);
        LoadPlayers();
    }

    // The static data (data/static.json) that the client holds too.
    JObject staticData;
    JObject Static => staticData ??= JObject.Parse(ReadText("static.json"));
    // The row of a static table with this id.
    JObject Row(string table, int id) => Static[table].Children<JObject>().FirstOrDefault(r => (int)r["id"] == id);

    static JObject Model(User u) => (JObject)u.State["user_model"];
    // The id a new row of a user's list gets.
    static int NextId(JArray list) => list.Children<JObject>().Select(o => (int)o["id"]).DefaultIfEmpty(0).Max() + 1;
    // Takes an amount of a user_model resource (gold, crystals, magic_dust, quest_points, train_points...), or refuses with the error given.
    static void Spend(User u, string resource, int amount, string error)
    {
        if (amount > (int)Model(u)[resource]) throw new GameError(error);
        Model(u)[resource] = (int)Model(u)[resource] - amount;
    }
    static void Give(User u, string resource, int amount) => Model(u)[resource] = (int)Model(u)[resource] + amount;
    // Experience, and the levels of the exp_level table that it reaches.
    void AddExp(User u, int exp)
    {
        Give(u, "exp", exp);
        foreach (JObject row in Static["exp_level"].Children<JObject>())
            if ((int)Model(u)["exp"] >= (int)row["exp"] && (int)row["level"] > (int)Model(u)["level"]) Model(u)["level"] = (int)row["level"];
    }
    // An answer holding the user's model and the given parts.
    static JObject WithModel(User u, params JProperty[] more) { var o = Ok(more); o["user_model"] = Model(u); return o; }

    public static string FindDataDir()
    {
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (File.Exists(Path.Combine(d.FullName, "data", "static.json")))
                return Path.Combine(d.FullName, "data");
        throw new DirectoryNotFoundException("no data/static.json above " + AppContext.BaseDirectory);
    }

    public void Start(int port = 0)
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
    }

    public void Dispose() => listener?.Close();

    public User FindUser(int id) { lock (sync) return users.TryGetValue(id, out var u) ? u : null; }

    async Task Loop()
    {
        while (listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await listener.GetContextAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => Serve(ctx));
        }
    }

    void Serve(HttpListenerContext ctx)
    {
        var rs = ctx.Response;
        try
        {
            string path = ctx.Request.Url.AbsolutePath;
            byte[] body = ctx.Request.HttpMethod == "POST" ? Encoding.UTF8.GetBytes(Answer(HttpUtility.ParseQueryString(new StreamReader(ctx.Request.InputStream).ReadToEnd())))
                : path == "/bin/static.json" ? ReadData("static.json")
                : path.StartsWith("/bin/locale/") && path.EndsWith(".json") ? ReadData(Path.Combine("locale", LocaleFile(path[12..^5])))
                : null;
            rs.StatusCode = body == null ? 404 : 200;
            body ??= [];
            rs.ContentType = "application/json; charset=utf-8";
            rs.ContentLength64 = body.Length;
            rs.OutputStream.Write(body, 0, body.Length);
        }
        catch (Exception e) { Console.WriteLine("server: " + e.Message); }
        finally { rs.Close(); }
    }

    // Answers one POSTed form with compact JSON.
    string Answer(NameValueCollection form)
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
        catch (Exception e) { Console.WriteLine($"server: {cmd}: {e}"); answer = Error("000"); }
        return answer.ToString(Formatting.None);
    }

    JToken Hi(NameValueCollection f)
    {
        string sv = Header(ReadText("static.json"), "static_version");
        string lv = Header(ReadText(Path.Combine("locale", LocaleFile(DefaultLanguage))), "locale_version");
        if (Str(f, "static_version") != sv) return Error("102");
        if (Str(f, "locale_version") != lv) return Error("104");
        return Ok(new JProperty("timestamp", Now));
    }

    JToken Registered(User u) => new JObject { ["timestamp"] = Now, ["user_id"] = u.Id };

    JToken Login(User u)
    {
        string authKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        return new JObject { ["timestamp"] = Now, ["auth_key"] = authKey, ["gamestate"] = u.State };
    }

    User NewUser(int id)
    {
        if (id == 0) id = nextId;
        nextId = Math.Max(nextId, id + 1);
        var u = new User { Id = id, State = JObject.Parse(ReadText("new_player.json")) };
        u.State.Remove("_doc");
        var um = u.State["user_model"];
        um["id"] = id;
        um["tax_time"] = um["quest_point_time"] = Now;
        users[id] = u;
        return u;
    }

    // A game-service id (android_id / windows_id) names one user; an unknown one gets a new user.
    User ServiceUser(string key, NameValueCollection f)
    {
        string sid = key + ":" + Str(f, key);
        if (!serviceIds.TryGetValue(sid, out int id) || !users.ContainsKey(id)) serviceIds[sid] = id = NewUser(0).Id;
        return users[id];
    }

    // A key without a file (none is set before the static data names the languages) gets the default language.
    string LocaleFile(string key) => File.Exists(Path.Combine(dataDir, "locale", key + ".json")) ? key + ".json" : DefaultLanguage + ".json";

    byte[] ReadData(string rel) => File.ReadAllBytes(Path.Combine(dataDir, rel));
    string ReadText(string rel) => File.ReadAllText(Path.Combine(dataDir, rel));

    // The client reads a version as the first key of a file: text up to the first comma, closed with '}'.
    static string Header(string text, string key) => (string)JObject.Parse(text[..text.IndexOf(',')] + "}")[key];

    static string Str(NameValueCollection f, string key) => f[key] ?? "";
    static int Int(NameValueCollection f, string key) => int.TryParse(f[key], out int v) ? v : 0;
    static JObject Ok(params JProperty[] more) { var o = new JObject { ["status"] = "ok" }; foreach (var p in more) o.Add(p); return o; }
    static JObject Error(string id) => new JObject { ["status"] = "error", ["id"] = id };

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
