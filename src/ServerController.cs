/*
 * Connects the game client to its HTTP game server and carries every player action to it. Each
 * action method builds a Message of form fields (cmd_id, user_id, auth_key and the action's own
 * fields), marks that cmd_id busy in CommandFlags, and starts the Request coroutine, which posts
 * to ServerURL and passes the reply text to a matching callback. A callback usually clears its
 * flag and runs CheckError, then parses the JSON with SimpleJSON into OnlineBuffer, Storage,
 * BalanceController and other controllers, and raises one of the static Action events. Startup
 * runs Awake, Start, Connect ("hi"), ConnectOk (cached static data and language), then
 * game-service or simple login, then LoginOk, which rebuilds the game state in numbered stages.
 * The AuthKey returned by login and the static UserID are shared by all later requests.
 */
using UnityEngine;
using System.Collections;
using System.Security;
using System;
using System.Collections.Generic;
using SimpleJSON;
using Newtonsoft.Json;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using demo.backend;
using UnityEngine.SceneManagement;
using com.b03.stores.base_;
using com.b03.stores.google;
using com.b03.stores.debug;
using System.Net;
/// <summary>
/// Unity component reached through the static Instance. Static fields such as UserID, ServerURL,
/// AuthKey and the Action events belong to the type, so every request built here reads the same
/// values.
/// </summary>
public class ServerController : MonoBehaviour
{
    private ObscuredString currentLoginType = "game_service";

    #region Service
    private const string SIMPLE_LOGIN = "simple";
    private const string GAME_SERVICE_LOGIN = "game_service";
    public static ServerController Instance;
    #endregion

    #region Variables
    /// <summary>
    /// Stays empty until LoginOk copies the server's auth_key into it. Almost every later request
    /// sends it, and SetFractionID sends nothing while it is still empty.
    /// </summary>
    private static ObscuredString AuthKey = string.Empty;
    /// <summary>
    /// Start replaces this according to Server, and a "ServerURL" entry in PlayerPrefs replaces
    /// that choice. Request, LoadStaticFile and LoadLanguageFile all build their URLs from it.
    /// </summary>
    public static ObscuredString ServerURL = "https://203.0.113.10";
    /// <summary>
    /// Zero means no account is known yet, and Ping sends nothing in that case. It is filled from
    /// the Base64 "user_id" entry in PlayerPrefs, from a registration reply, or from the debug
    /// choices in BeginLoginSimpleID.
    /// </summary>
    public static int UserID = 0;
    private ObscuredString FakePackage;
    /// <summary>
    /// Used when FakeUserIds is Custom (read with int.Parse, so it must hold digits only) or when
    /// FakePlatform is 1 or 2, where it is sent as the platform ID.
    /// </summary>
    public ObscuredString FakeUserID = "380";
    /// <summary>
    /// Any value other than Off makes BeginLoginSimpleID skip the stored account. Because the
    /// initializer is Custom, a non-mobile login logs in with FakeUserID unless the scene sets this
    /// to Off.
    /// </summary>
    public ServerIds FakeUserIds = ServerIds.Custom;
    /// <summary>
    /// Chooses the debug login path in BeginLoginSimpleID: 0 sends a "login" by user ID, 1 sends
    /// "login_android" and 2 sends "login_windows" with FakeUserID. Any other value sends nothing.
    /// </summary>
    public static ObscuredInt FakePlatform = 0;
    /// <summary>
    /// When true, RushResearchOK parses FakePackage in place of the server's reply, once CheckError
    /// has passed on the real reply.
    /// </summary>
    private ObscuredBool UseFakePackage = false;
	string socialID = string.Empty;
    public string gameServiceID = string.Empty;
    /// <summary>
    /// Static, so it survives reconnects. Once it is true, LoadLanguageData returns true without
    /// reading PlayerPrefs, and ConnectOk moves straight on to login.
    /// </summary>
    private static bool LanguageLoaded = false;
    /// <summary>
    /// Sent as client_version in the "hi" handshake. StaticVersion and LocaleVersion below are
    /// overwritten from PlayerPrefs in every Connect (default "0"), so their initializers only
    /// matter before the first Connect.
    /// </summary>
    private ObscuredString ClientVersion = "88";
    private ObscuredString StaticVersion = "1";
    private ObscuredString LocaleVersion = "1";
    /// <summary>
    /// Sent with the hi, register and login commands. Message.Add writes it into debug_text as
    /// "***".
    /// </summary>
    private ObscuredString SecurityKey = "<SECURITY_KEY>";
    /// <summary>
    /// Holds the name most recently sent by SetUserName. SetUserNameOk copies it into
    /// Player.Instance.Name only after a reply without an error.
    /// </summary>
    private ObscuredString UserName = "Cynenex";
    public bool RegisterNew = false;
    /// <summary>
    /// Connected is set after a hi reply without an error, and Registered after a successful
    /// registration. OnApplicationPause only pings while the value is Connected.
    /// </summary>
    Enums.ServerStatus status = Enums.ServerStatus.Disconnected;
    /// <summary>
    /// Used only by StrongCrypt and StrongDecrypt, which wrap its byte output in Base64.
    /// </summary>
    Security securityClass = new Security();
    IPEndPoint remoteEP;
    /// <summary>
    /// Appended to ServerURL, followed by "?" and the current server time, so each download URL
    /// changes with the time.
    /// </summary>
    public static string StaticPath = "/bin/static.json";
    /// <summary>
    /// LoadLanguageFile replaces the "&lt;x&gt;" placeholder with LocalizationKey. For a key such
    /// as "en" the request goes to ServerURL + "/bin/locale/en.json?" + the server time.
    /// </summary>
    public static string LocalizationPath = "/bin/locale/<x>.json";
    /// <summary>
    /// Language key from Storage.GetLanguageKey. ConnectOk compares it with the key of
    /// MainController.CurrentLanguage to decide whether the saved language data can be reused, and
    /// an empty value makes LoadLanguageFile fall back to the system language.
    /// </summary>
    public static string LocalizationKey = string.Empty;
    /// <summary>
    /// Selects the base URL in Start. BeginLoginSimpleID also reads it, because two of the debug
    /// accounts have different IDs depending on whether this is AndroidServer.
    /// </summary>
    public ServerUrls Server = ServerUrls.AndroidServer;
    /// <summary>
    /// Becomes true only when ConnectOk parsed the static file and OnStaticLoaded had at least one
    /// subscriber at that moment.
    /// </summary>
    public static bool StaticLoaded = false;
    /// <summary>
    /// On mobile, TryConnectToOther asks the game service to reconnect only while this is true.
    /// Otherwise it goes straight on to ConnectPhase2.
    /// </summary>
    public static bool ConnectServices = true;

    /// <summary>
    /// Start gives AndroidServer and WindowsPhoneServer their own URLs. DevServer, like any other
    /// value, takes the default URL.
    /// </summary>
    public enum ServerUrls 
    { 
        DevServer,
        AndroidServer,
        WindowsPhoneServer
    }

    /// <summary>
    /// Off keeps the player's stored account. The named entries map to fixed user IDs in
    /// BeginLoginSimpleID, and Custom (or any unlisted value) parses FakeUserID.
    /// </summary>
    public enum ServerIds 
    {
        Off,
        Custom,
        Batman,
        JalsaZo,
        Cynenex
    }
    #endregion
    #region Actions
    /// <summary>
    /// Static notifications raised after the matching server reply has been parsed into
    /// OnlineBuffer. Every raise in this class checks for null first, so having no subscriber is
    /// allowed, except that LoginOk reports Step16 as an error when OnTaskUpdate is empty.
    /// </summary>
    public static Action OnStaticLoaded;
    public static Action OnMapUpdated;
    public static Action OnLoginFinished;
    public static Action OnEventsUpdate;
    public static Action OnScienceUpdate;
    public static Action OnLeagueUpdate;
    public static Action OnClanUpdate;
    public static Action OnClanListUpdate;
    public static Action OnClanSearchUpdate;
    public static Action OnClassUpdate;
    public static Action OnHeroUpgrade;
    public static Action OnTeamChange;
    public static Action OnLanguageChange;
    public static Action OnTaskUpdate;
    public static Action OnEventFinish;
    public static Action OnBuildingUpdate;
    public static Action OnIslandChange;

    public static Action OnClanWarUpdate;

    public static Action OnEventLoaded;
    public static Action OnPersonalRaidUpdate;
    public static Action OnClanRaidUpdate;
    #endregion
    #region Enums
    /// <summary>
    /// The order matters: progress runs ConnectStart, ConnectOk, LoginStart, LoginOk, Loaded, and
    /// PressRestart compares with greater-than to decide whether the handshake must be repeated.
    /// </summary>
    public enum LoginState { ConnectStart, ConnectOk, LoginStart, LoginOk, Loaded };
    #endregion

    /// <summary>
    /// SetFractionOk picks an entry with Random.Range(0, Length). The array must hold at least one
    /// name when that reply arrives, or the index falls outside it.
    /// </summary>
    public string[] RandomNames;

    /// <summary>
    /// DebugOut appends to this UI text in debug builds, so it must be assigned there.
    /// </summary>
    public Text DebugText;
    public GameObject ConsoleWindow;
    /// <summary>
    /// Advanced by Connect, ConnectOk, ConnectPhase2 and LoginOk. ParseLanguage reads it to decide
    /// whether a finished language download should continue the login.
    /// </summary>
    LoginState LoginStatus = LoginState.ConnectStart;
    /// <summary>
    /// Raw "rush" section kept by ParseStatic. ParseRushStatic expects a node of this shape and
    /// indexes it by the player's level.
    /// </summary>
    public SimpleJSON.JSONNode rushStaticNode;
    float SimulateDelay = 0;
    /// <summary>
    /// Collects "StepN" results during startup and login. Connect replaces it with a fresh Message,
    /// and Send forwards its text through SendLog with force, so failures reach the server even in
    /// release builds.
    /// </summary>
    public Message OnlineDebug;
    /// <summary>
    /// Reset before each group of LoginOk stages, so one failed group does not mark the later
    /// groups as failed.
    /// </summary>
    public bool HasError = false;
    /// <summary>
    /// PressUpdate opens this store page on every platform.
    /// </summary>
    public static string GooglePlayURL = "https://play.google.com/store/apps/details?id=com.example.herorush";

    public static string WindowsStoreURL = "https://www.microsoft.com/ru-ru/store/p/hero-rush-the-mad-king/9nblggh514ds";

    /// <summary>
    /// Name of the last purchase command sent. Purchase replies clear the busy flag under whatever
    /// name this holds when they arrive.
    /// </summary>
    string purshaseCommand;

    /// <summary>
    /// LoginOk clears the busy flag under this name. LoginSimple, LoginGameService and LoginAndroid
    /// each set it before sending.
    /// </summary>
    string lastLoginCommand = "login";
    /// <summary>
    /// Starts as "register". CheckAndLoadGameServiceID sets it to "register_android" before
    /// RegisterGameService sends it as the cmd_id.
    /// </summary>
    string lastRegisterCommand = "register";
    /// <summary>
    /// Shared by RatingUsersGet and RushRatingsGet, which both take their cmd_id from the caller.
    /// The reply clears the flag under the value this holds when the reply arrives.
    /// </summary>
    string lastRatingCommand;
    /// <summary>
    /// Package name of the stock purchase in progress. buyActionResponce passes it to
    /// ShopController.EndTransaction.
    /// </summary>
    CodeStage.AntiCheat.ObscuredTypes.ObscuredString LastActionPackage = "";

    [HideInInspector]
	public int LastClothID;

	[HideInInspector]
	public List<stockData> StockData = new List<stockData>();

	/// <summary>
	/// UI container from the last ItemPuton or ItemPutoff call, kept until the reply arrives.
	/// </summary>
	GameObject TempItemContainer;

    // Use this for initialization
    void Awake()
    {
        // Only the first instance to wake becomes Instance and loads the language choice. Later
        // instances still run Start and their other messages, but never replace it.
        if (Instance == null)
        {
            Instance = this;
            // PlayerPrefs returns 0 when "LocalizationCode" was never saved. Zero is treated as
            // "no choice yet", and the device language is used instead.
            MainController.CurrentLanguage = PlayerPrefs.GetInt("LocalizationCode", 0);

            if (MainController.CurrentLanguage == 0)
            {
                MainController.CurrentLanguage = DefineSystemLanguage();
            }
        }
    }
    private void Start()
    {
        // Picks the base URL from the inspector value of Server. The PlayerPrefs check after this
        // block overrides any choice made here.
        if(Server == ServerUrls.AndroidServer)
        {
            ServerURL = "https://203.0.113.11";
        }
        else if (Server == ServerUrls.WindowsPhoneServer)
        {
            ServerURL = "https://203.0.113.12";
        }
        else
        {
            ServerURL = "https://203.0.113.10";
        }
        // A saved "ServerURL" wins over the inspector choice, so a device can be pointed at
        // another server without changing the scene.
        if (PlayerPrefs.HasKey("ServerURL")) ServerURL = PlayerPrefs.GetString("ServerURL");

        // The key must be set before Connect, because ConnectOk compares it with the current
        // language to decide whether a language download is needed.
        LocalizationKey = Storage.Instance.GetLanguageKey(MainController.CurrentLanguage);
         Connect();
    }
    public LoginState getLoginStatus() { return LoginStatus; }
    /// <summary>
    /// On resume (pauseStatus false), sends a ping only while the handshake has left the status at
    /// Connected. Pausing itself sends nothing.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
        }
        else if (status == Enums.ServerStatus.Connected)
        {
            Ping();
        }
    }
    void OnApplicationQuit()
    {
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("Playtime", "" + Time.realtimeSinceStartup);
    }
    /// <summary>
    /// Sets the language key and starts a download whose reply goes to ParseLanguage. ParseLanguage
    /// saves MainController.CurrentLanguage, not this code, as "LocalizationCode", so callers
    /// should set both to the same language.
    /// </summary>
    public void ChangeLocalization(int code)
    {
        string key = Storage.Instance.GetLanguageKey(code);
        LocalizationKey = key;

        SetNewLanguage();
    }

    /// <summary>
    /// Sent as the "locale" field of country chat commands, so that chat is grouped by the current
    /// language key.
    /// </summary>
    public string CurrentLocalization { get { return LocalizationKey; } }

    /// <summary>
    /// Base64 of the UTF-8 bytes, reversed by EasyDecrypt. For example, "12" becomes "MTI=". It is
    /// used for the saved user_id and for purchase receipts and signatures.
    /// </summary>
    public string EasyCrypt(string s)
    {
        byte[] b = Encoding.UTF8.GetBytes(s);
        return Convert.ToBase64String(b);
    }
    /// <summary>
    /// Reverses EasyCrypt. Convert.FromBase64String throws FormatException when the text is not
    /// valid Base64, for example a corrupted "user_id" entry in PlayerPrefs.
    /// </summary>
    public string EasyDecrypt(string s)
    {
        byte[] b = Convert.FromBase64String(s);
        return Encoding.UTF8.GetString(b);
    }
    /// <summary>
    /// Passes the text to securityClass.Encrypt and Base64-encodes the returned bytes so the result
    /// can travel as a string. StrongDecrypt does the same steps in reverse order.
    /// </summary>
    public string StrongCrypt(string s)
    {
        byte[] b = securityClass.Encrypt(s);
        return Convert.ToBase64String(b);
    }
    public string StrongDecrypt(string s)
    {
        byte[] b = Convert.FromBase64String(s);
        return securityClass.Decrypt(b);
    }

    public void PressConsole()
    {
        if (ConsoleWindow.activeSelf)
        {
            ConsoleWindow.SetActive(false);
        }
        else
        {
            ConsoleWindow.SetActive(true);
        }
    }
    public void ShowConsole(bool value)
    {
        ConsoleWindow.SetActive(value);
    }
    /// <summary>
    /// Sends a keep-alive with the current session. The "ping" flag also shows the loading
    /// animation until PingOk clears it.
    /// </summary>
    public void Ping()
    {
        if (UserID > 0)
        {
            Message m = new Message();
            m.Add("cmd_id", "ping");
            m.Add("auth_key", AuthKey);
            m.Add("user_id", UserID);
            Action<string> _callback = new Action<string>(PingOk);
            StartCoroutine(Request(m, _callback));
            DebugOut(m);
            SetCommandFlag("ping", true);
        }
    }
    public void PingOk(string s)
    {
        SetCommandFlag("ping", false);
        DebugOut(2, s);
    }
    /// <summary>
    /// Replaces both dictionaries, so every command becomes ready again. PressRestart calls this so
    /// that flags left set by requests that never got a reply cannot block the new login.
    /// </summary>
    public void CleanCommandFlags()
    {
        CommandFlags = new Dictionary<string, bool>();
        CommandTimers = new Dictionary<string, float>();
    }
    /// <summary>
    /// Busy state per cmd_id: true while a request is waiting for its reply. A missing key counts
    /// as ready. CommandTimers keeps the time each flag was last set true.
    /// </summary>
    Dictionary<string, bool> CommandFlags = new Dictionary<string, bool>();
    Dictionary<string, float> CommandTimers = new Dictionary<string, float>();
    /// <summary>
    /// Records the flag and, when it is set true, the start time. Any call also shows or hides the
    /// single global loading animation by value alone. For example, clearing "ping" hides the
    /// animation even while "login" is still true.
    /// </summary>
    public void SetCommandFlag(string s, bool value)
    {
        float Now = Time.realtimeSinceStartup;
        if (CommandFlags.ContainsKey(s))
        {
            CommandFlags[s] = value;
            if (value)
            {
                CommandTimers[s] = Now;
            }
        }
        else
        {
            CommandFlags.Add(s, value);
            if (value)
            {
                CommandTimers.Add(s, Now);
            }
        }
        if (CommandTimers.ContainsKey(s) && !value)
        {
            float OldTimer = Now - CommandTimers[s];
        }
        else
        {
        }
        if (value)
        {
            Interface.Instance.ShowLoadingAnimation();
        }
        else
        {
            Interface.Instance.HideLoadingAnimation();
        }
    }
    /// <summary>
    /// Returns false only when cmd_id has a flag that is currently true. Action methods use it to
    /// drop repeated taps while a reply is pending. If every attempt in Request fails, no callback
    /// runs, so the flag stays true until CleanCommandFlags.
    /// </summary>
    public bool IsCommandReady(string cmd_id)
    {

        if (CommandFlags.ContainsKey(cmd_id))
        {
            if (CommandFlags[cmd_id])
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Debug builds only. Text longer than 10000 characters is dropped entirely, not shortened.
    /// Types 0 to 4 pick a prefix (plain, client-to-server, server-to-client, error, warning), and
    /// any other type still goes to Debug.Log without being added to the on-screen text.
    /// </summary>
    public void DebugOut(int message_type, string text)
    {
        if (Debug.isDebugBuild)
        {
            if (text.Length > 10000)
                return;

            if (message_type == 0)
            {
                DebugText.text += "\n" + text;
            }
            else if (message_type == 1)
            {
                DebugText.text += "\n>>>>>>>>>>>>>>>>>>>>>>>>>>>C->S: \n" + text;
            }
            else if (message_type == 2)
            {
                DebugText.text += "\n<<<<<<<<<<<<<<<<<<<<<<<<<<S<-C: \n" + text;
            }
            else if (message_type == 3)
            {
                DebugText.text += "\n!!!!!!!!!!!!!!!!!!!!!!!!!!!Error: \n" + text;
            }
            else if (message_type == 4)
            {
                DebugText.text += "\nWarning: \n" + text;
            }

            Debug.Log(text);
        }
    }
    /// <summary>
    /// Logs the field list of an outgoing message. Keys auth_key and security_key already appear as
    /// "***" in debug_text.
    /// </summary>
    public void DebugOut(Message m)
    {
        if (Debug.isDebugBuild || Application.isEditor)
        {

            DebugOut(1, "{" + m.debug_text + "}");
        }

    }
    /// <summary>
    /// Only catches the case where the device reports no network at all. A reachable network does
    /// not mean the server answers; Request handles that case.
    /// </summary>
    private bool CheckInternetConnection()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
            return false;
        return true;
    }

    /// <summary>
    /// First step of startup: sends the "hi" handshake with client, static and locale versions.
    /// Depending on the error code, the server's reply may make HandleError download static data or
    /// a language file; those downloads end by calling Connect again with the updated saved
    /// versions.
    /// </summary>
    public void Connect()
    {
        LoaderController.LoadingStep = 1;
        // Each handshake starts a new step log, so steps from an earlier attempt are not sent
        // again.
        OnlineDebug = new Message();
        if (CheckInternetConnection())
        {
            OnlineDebug.Add("Step1", "OK");
            // ConnectOk clears this flag whether or not the reply holds an error.
            SetCommandFlag("hi", true);
            LoginStatus = LoginState.ConnectStart;
            // Reads the saved versions, so after a download has stored a new version the next hi
            // reports it. A missing entry is sent as "0".
            StaticVersion = PlayerPrefs.GetString("StaticVersion", "0");
            LocaleVersion = PlayerPrefs.GetString("LocaleVersion", "0");
            Message _message = new Message();
            _message.Add("cmd_id", "hi");
            _message.Add("client_version", ClientVersion);
            _message.Add("static_version", StaticVersion);
            _message.Add("locale_version", LocaleVersion);
            _message.Add("security_key", SecurityKey);
            DebugOut(_message);
            Action<string> _callback = new Action<string>(ConnectOk);
            StartCoroutine(Request(_message, _callback));
        }
        else
        {
            OnlineDebug.Add("Step1", "Error: No Connection");
            OnlineDebug.Send();
            // With no network, nothing is sent, and the connection window is the only way forward.
            Interface.Instance.ShowConnectionWindow();

        }
    }
    /// <summary>
    /// Downloads the full static file. LoadStaticOK saves it to disk, stores its version and runs
    /// Connect again.
    /// </summary>
    public void UpdateStaticData()
    {
        Action<string> _callback = new Action<string>(LoadStaticOK);
        DebugOut(0, "need update static");
        StartCoroutine(LoadStaticFile(_callback));
    }
    /// <summary>
    /// Used when the server asks for a language download during the handshake. LoadLanguageOK
    /// parses the file and then repeats Connect.
    /// </summary>
    public void UpdateLanguageData()
    {
        Action<string> _callback = new Action<string>(LoadLanguageOK);
        StartCoroutine(LoadLanguageFile(_callback));
    }
    /// <summary>
    /// Used for a language change made by the user. ParseLanguage parses the file without repeating
    /// the handshake.
    /// </summary>
    public void SetNewLanguage()
    {
        Action<string> _callback = new Action<string>(ParseLanguage);
        StartCoroutine(LoadLanguageFile(_callback));
    }
    #region Auth
    /// <summary>
    /// Registers a new account bound to the platform user ID, sent under the key android_id. No
    /// busy flag is set here, and RegisterGameServiceOK clears none.
    /// </summary>
    public void RegisterGameService()
    {
        Message _message = new Message();
        _message.Add("cmd_id", lastRegisterCommand);
        gameServiceID = Social.localUser.id;
        _message.Add("android_id", gameServiceID);
        _message.Add("security_key", SecurityKey);
        _message.Add("user_id", UserID);
        Action<string> _callback = new Action<string>(RegisterGameServiceOK);
        StartCoroutine(Request(_message, _callback));
        DebugOut(0, "5 RegisterGameService");
        DebugOut(_message);

    }
    /// <summary>
    /// Creates an anonymous account. RegisterOk saves the returned user_id and logs in with it.
    /// </summary>
    public void RegisterSimple()
    {
        SetCommandFlag("register", true);
        Message _message = new Message();
        _message.Add("cmd_id", "register");
        _message.Add("security_key", SecurityKey);
        Action<string> _callback = new Action<string>(RegisterOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
    }

    /// <summary>
    /// Handles the hi reply. It loads static data from the cached file, loads the language from
    /// PlayerPrefs or starts its download, then moves on to login. The LoginStatus and flag updates
    /// happen before the error check, so an error reply still counts as a finished handshake.
    /// </summary>
    void ConnectOk(string result)
    {
        LoginStatus = LoginState.ConnectOk;
        SetCommandFlag("hi", false);
        LoaderController.LoadingStep = 2;
        if (!CheckError(result))
        {
            // Newtonsoft fills the private ConnectAnswer struct. Its timestamp becomes
            // OnlineBuffer.ServerTime, which later download URLs and timers use.
            ConnectAnswer ca = JsonConvert.DeserializeObject<ConnectAnswer>(result);
            OnlineBuffer.ServerTime = ca.timestamp;
            status = Enums.ServerStatus.Connected;

            string static_data = string.Empty;
            string FileName = "StaticData.json";
            // Static data is never taken from the hi reply, only from the file saved by
            // LoadStaticOK.
            if (OnlineBuffer.IsFileExist(FileName))
            {
                static_data = OnlineBuffer.OpenTextFile(FileName);
            }
            else
            {
                DebugOut(0, "Saved file was not finded: " + FileName);
                // With no cached file, the saved version is reset to "0" and the handshake is
                // repeated, so the server sees that this client has no static data. The return
                // stops this stale reply from continuing to login.
                StaticVersion = "0";
                PlayerPrefs.SetString("StaticVersion", StaticVersion);
                Connect();
                return;
            }

            if (static_data.Length > 0)
            {
                try
                {
                    // Any exception from ParseStatic, including its sections outside its own try
                    // block, lands in the catch below. That catch resets the version and
                    // reconnects in the same way as a missing file.
                    ParseStatic(static_data);
                    static_data = null;
                }
                catch (Exception e)
                {
                    SendLog(2, "Exception in static data parsing:", false);
                    UnityEngine.Debug.LogError(e);
                    StaticVersion = "0";
                    PlayerPrefs.SetString("StaticVersion", StaticVersion);
                    Connect();
                    return;
                }
                // StaticLoaded is only set when someone listens. A subscriber added later will
                // find it false even though the data is loaded.
                if (OnStaticLoaded != null)
                {
                    StaticLoaded = true;
                    OnStaticLoaded();
                }
            }
            else
            {
                // An empty cached file is reported but not reset. Login continues without static
                // data.
                SendLog(2, "Static data length is 0", false);
            }



            // The saved language data is reused only when the current language maps to the key
            // chosen in Start or a later change. Otherwise the cached phrases belong to another
            // language.
            string static_localization_key = Storage.Instance.GetLanguageKey(MainController.CurrentLanguage);
            if (static_localization_key == LocalizationKey)
            {
                if (LoadLanguageData())
                {
                    LanguageLoaded = true;
                    DebugOut(0, "Language succesfuly loaded from PlayerPrefs. No need to update");
                }
            }
            // ChangeLocalization only starts a download, so LanguageLoaded is still false on the
            // next check. The login then continues from ParseLanguage, which calls
            // TryConnectToGameService because LoginStatus is ConnectOk.
            if (!LanguageLoaded)
            {
                LanguageLoaded = false;
                DebugOut(0, "Start Change Localization to" + MainController.CurrentLanguage);
                ChangeLocalization(MainController.CurrentLanguage);
            }

            if (LanguageLoaded)
            {
                TryConnectToGameService();
            }
            else
            {
                DebugOut(0, "Language Not Loaded");
            }


            // Step5 is recorded as OK even when the language is still downloading.
            OnlineDebug.Add("Step5", "OK");
            LoaderController.LoadingStep = 6;
        }
        else
        {
            // An error reply to hi (update needed, maintenance and so on) was already handled by
            // CheckError. Only the step log is sent from here.
            OnlineDebug.Add("Step5", "Error: result_data.Length < 0.");
            OnlineDebug.Send();
        }
    }

    /// <summary>
    /// Maps the device language to this game's language code, with 2 for English and for any
    /// language not listed. For example, Ukrainian gives 1, Catalan gives 5 and Simplified Chinese
    /// gives 7.
    /// </summary>
    public int DefineSystemLanguage()
    {
        int language_code = 2; 
        SystemLanguage lang = Application.systemLanguage;
        if (lang == SystemLanguage.English)
        {
            language_code = 2;
        } 
        else if((lang == SystemLanguage.Russian) || (lang == SystemLanguage.Belarusian) || (lang == SystemLanguage.Ukrainian ))
        {
            language_code = 1;
        }
        else if ((lang == SystemLanguage.Basque) || (lang == SystemLanguage.Spanish) || (lang == SystemLanguage.Catalan))
        {
            language_code = 5;
        }
        else if (lang == SystemLanguage.German)
        {
            language_code = 3;
        }
        else if (lang == SystemLanguage.French)
        {
            language_code = 4;
        }
        else if (lang == SystemLanguage.Polish)
        {
            language_code = 12;
        }
        else if (lang == SystemLanguage.Korean)
        {
            language_code = 6;
        }
        else if (lang == SystemLanguage.Japanese)
        {
            language_code = 8;
        }
        else if ((lang == SystemLanguage.Chinese) || (lang == SystemLanguage.ChineseSimplified) || (lang == SystemLanguage.ChineseTraditional))
        {
            language_code = 7;
        }
        else
        {
            language_code = 2;
        }
        return language_code;
        
    }

    /// <summary>
    /// On mobile, hands over to GameServiceController.StartConnection. On other platforms it goes
    /// straight to ConnectPhase2 and the simple ID login.
    /// </summary>
    public void TryConnectToGameService()
    {
        OnlineDebug.Add("Step4", "OK");
        DebugOut(0, "Start Connect To Game Services");
        if (Application.isMobilePlatform)
        {
            LoaderController.LoadingStep = 5;
            DebugOut(0, "Google Play Login");
            GameServiceController._instance.StartConnection();
        }
        else
        {
            DebugOut(0, "Simple PC Login");
            ConnectPhase2();
        }
    }

    /// <summary>
    /// Unlike TryConnectToGameService, the mobile branch also needs ConnectServices to be true.
    /// Otherwise even mobile devices go straight to ConnectPhase2.
    /// </summary>
    public void TryConnectToOther()
    {
        DebugOut(0, "TryConnectToOther");
        if ((Application.isMobilePlatform)&&(ConnectServices))
        {
            GameServiceController._instance.ReconnectToGameService();
        }
        else
        {
            ConnectPhase2();

        }
    }

    /// <summary>
    /// Marks the login as started and sends the login or register request. Only exceptions thrown
    /// while building and starting the request land in the catch. Failures inside the later reply
    /// callbacks are not caught here.
    /// </summary>
    public void ConnectPhase2()
    {
        try
        {
            LoginStatus = LoginState.LoginStart;
            BeginLogin();
            LoaderController.LoadingStep = 7;
            OnlineDebug.Add("Step6", "OK");
        }
        catch (Exception) 
        {
            OnlineDebug.Add("Step6", "Error: ConnectPhase2");
            OnlineDebug.Send();
        }
    }
    /// <summary>
    /// Detects an error reply by plain substring search, so the text must contain "status":"error"
    /// exactly, with no spaces. A matching reply is parsed for its id and handled. Returns true so
    /// callers skip their normal parsing.
    /// </summary>
    public bool CheckError(string message)
    {
        if (message.Contains("\"status\":\"error\""))
        {
            DebugOut(3, message);
            // "status" is always present once the first test has passed, so this only checks for
            // "id". Error text containing no "id" anywhere is handled as code "000".
            if (message.Contains("status") && message.Contains("id"))
            {
                var N = SimpleJSON.JSON.Parse(message);

                string status = N["status"];
                string id = N["id"];
                string description = N["description"];
                HandleError(id);
            }
            else
            {
                HandleError("000");
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Reacts to the server error id. Codes 101, 102, 104 and 105 drive the update, static
    /// download, language download and maintenance flows, 201 can restart the game, and 295 shows
    /// the clan-leave countdown. The other listed codes only log, and unlisted codes are ignored.
    /// </summary>
    public void HandleError(string code)
    {
        if (code == "101")
        {
            DebugOut(0, "Need to update client");
            Interface.Instance.ShowUpdateWindow();
        }
        else if (code == "102")
        {
            DebugOut(0, "Need to download static data");
            UpdateStaticData();
        }
        else if (code == "103")
        {
            DebugOut(0, "Wrong security key");
        }
        else if (code == "104")
        {
            DebugOut(0, "Need to download language file");
            UpdateLanguageData();
        }
        else if (code == "105")
        {
            DebugOut(0, "Server temporary not avaliable");
            Interface.Instance.ShowMaintanceWindow();
        }
        else if (code == "1")
        {
            DebugOut(0, "Uknown server command");
        }
        else if (code == "201")
        {
            DebugOut(0, "Player ID not finded");
            // LoginOk sets LoadingStep to 8 before it checks the reply, so a 201 answer to the
            // login itself restarts the game. The same code from a later command, once the step
            // has moved past 8, only logs.
            if (LoaderController.LoadingStep == 8)
            {
                Interface.Instance.RestartGame();
            }
        }
        else if (code == "202")
        {
            DebugOut(0, "Username already set");
        }
        else if (code == "203")
        {
            DebugOut(0, "Faction already set");
        }
        else if (code == "204")
        {
            DebugOut(0, "Not Enought Crystals");
        }
        else if (code == "205")
        {
            DebugOut(0, "Wrong premium buy ID");
        }
        else if (code == "206")
        {
            DebugOut(0, "Can't upgrade class because of low level");
        }
        else if (code == "207")
        {
            DebugOut(0, "Can't find hero with this ID");
        }
        else if (code == "208")
        {
            DebugOut(0, "Can't find hero class");
        }
        else if (code == "209")
        {
            DebugOut(0, "Max level reached");
        }
        else if (code == "000")
        {
            DebugOut(0, "Unknown server command");
        }
        else if(code == "269" )
        {
            DebugOut(0, "Payment can't be verified");
        }
        else if(code == "270")
        {
            DebugOut(0, "Can't find package for in-app");
        }
        else if (code == "295")
        {
            // Leaving a clan blocks joining for two days (2 * 86400 = 172800 s). Time left is the
            // leave time plus 172800 minus the server time. For example, a leave at 1000 and a
            // server time of 100000 give 73800 s left.
            int restrictTime = 86400 * 2;
			int timeLeft = OnlineBuffer.Instance.CurrentUserData.clanLeaveTimestamp + restrictTime - OnlineBuffer.ServerTime;
            if(restrictTime == 0)
            {
                restrictTime = 1;
            }
            int dayCount, hourCount;
            String min, hour;
            // Hours are rounded up by adding 1 to the whole hours, and days count as 24 hours
            // each. For 73800 s (20 h 30 m) the label shows "21:30". For 90000 s (1 day 1 h 0 m)
            // it shows "26:00".
            if (3600 * 24 > timeLeft)
            {   
                TimeSpan t = TimeSpan.FromSeconds(timeLeft);
                hourCount = t.Hours + 1;
            }
            else
            {
                TimeSpan t = TimeSpan.FromSeconds(timeLeft);
                hourCount = t.Days * 24 + t.Hours + 1;
            }
               

            hour = hourCount.ToString();
            min = TimeSpan.FromSeconds(timeLeft).Minutes.ToString();
            // Pads minutes and hours to two digits, so 5 minutes and 3 hours show as "03:05".
            if (Convert.ToInt32(min) < 10)
            {
                min = "0" + min;
            }
            if (Convert.ToInt32(hour) < 10)
            {
                hour = "0" + hour;
            }
			Interface.Instance.ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage, TextController.Instance.getText("Label_ClanLimit") + " " + hour + ":" + min);
        }
    }

    public void PressUpdate()
    {
        Application.OpenURL(GooglePlayURL);
    }

    /// <summary>
    /// If the handshake had already been answered, closes all windows, clears stuck busy flags and
    /// repeats only the login. Otherwise the whole startup is repeated from Connect.
    /// </summary>
    public void PressRestart()
    {
        Interface.Instance.CloseRestartWindow();
        if (LoginStatus > LoginState.ConnectStart)
        {
            Interface.Instance.CloseAllWindows();
            CleanCommandFlags();
            BeginLogin();
        }
        else
        {
            Connect();
        }
    }

    /// <summary>
    /// Mobile devices try the platform account first, and other platforms use the saved simple ID.
    /// </summary>
    public void BeginLogin()
    {
        if (Application.isMobilePlatform)
        {
            CheckAndLoadGameServiceID(); 
        }
        else
        {
            BeginLoginSimpleID(); 
        }
    }

    /// <summary>
    /// With a platform user ID and a saved "android_id", restores UserID from the saved "user_id"
    /// and logs in with the saved android_id, not the current one. With no saved android_id,
    /// registers first. With no platform user, falls back to the simple ID login.
    /// </summary>
    private void CheckAndLoadGameServiceID()
    {
        if (Social.localUser.id != string.Empty)
        {
            gameServiceID = Social.localUser.id;
            if (PlayerPrefs.HasKey("android_id"))
            {
                string loadStr = PlayerPrefs.GetString("android_id");

                if (PlayerPrefs.HasKey("user_id"))
                {
                    string userIDStr = PlayerPrefs.GetString("user_id");
                    string decryptedID = EasyDecrypt(userIDStr);
                    // Only a positive decoded ID replaces UserID. int.Parse throws when the
                    // decoded text is not a number.
                    if (int.Parse(decryptedID) > 0)
                    {
                        UserID = int.Parse(decryptedID);
                    }
                }
                LoginGameService(loadStr, "android_id", "login_android");
            }
            else
            {
                lastRegisterCommand = "register_android";
                RegisterGameService();
            }
        }
        else
        {
            BeginLoginSimpleID();
        }
    }
    /// <summary>
    /// With FakeUserIds Off, logs in with the saved Base64 user_id or registers a new account. Any
    /// other value is a debug login chosen by FakePlatform, which can bypass the saved account
    /// entirely.
    /// </summary>
    private void BeginLoginSimpleID() 
    {
        if (FakeUserIds == ServerIds.Off)
        {
            if (PlayerPrefs.HasKey("user_id"))
            {
                string loadStr = PlayerPrefs.GetString("user_id");
                var s = EasyDecrypt(loadStr);
                UserID = int.Parse(s);

                LoginSimple(UserID);
            }
            else
            {
                RegisterSimple();
            }
        }
        else if (FakePlatform == 0)
        {
            // Named entries use fixed IDs, two of which depend on whether Server is AndroidServer.
            // Custom and any unlisted value parse FakeUserID.
            switch (FakeUserIds)
            {
                case ServerIds.Batman: UserID = (Server == ServerUrls.AndroidServer) ? 96493 : 332; break;
                case ServerIds.JalsaZo: UserID = 11; break;
                case ServerIds.Cynenex: UserID = (Server == ServerUrls.AndroidServer) ? 289 : 2; break;
                default: UserID = int.Parse(FakeUserID); break;
            }
            LoginSimple(UserID);
        }
        else if (FakePlatform == 1)
        {
            LoginGameService(FakeUserID, "android_id", "login_android");
        }
        else if (FakePlatform == 2)
        {
            LoginGameService(FakeUserID, "windows_id", "login_windows");
        }
    }
    /// <summary>
    /// On a positive user_id, saves it Base64-encoded under "user_id" and logs in at once. A zero
    /// or negative id leaves the client waiting, with the flag already cleared.
    /// </summary>
    void RegisterOk(string result)
    {
        SetCommandFlag("register", false);
        if (!CheckError(result))
        {
            DebugOut(2, result);
            RegisterAnswer ra = JsonConvert.DeserializeObject<RegisterAnswer>(result);
            OnlineBuffer.ServerTime = ra.timestamp;
            if (ra.user_id > 0)
            {
                UserID = ra.user_id;
                status = Enums.ServerStatus.Registered;
                string crypt = EasyCrypt(UserID.ToString());
                PlayerPrefs.SetString("user_id", crypt);
                LoginSimple(UserID);
            }
        }
    }

    /// <summary>
    /// Saves the new user_id and the platform ID under "android_id", so the next start takes the
    /// login_android branch of CheckAndLoadGameServiceID, and then logs in right away.
    /// </summary>
    void RegisterGameServiceOK(string result)
    {
        if (!CheckError(result))
        {
            RegisterAnswer ra = JsonConvert.DeserializeObject<RegisterAnswer>(result);
            OnlineBuffer.ServerTime = ra.timestamp;
            if (ra.user_id > 0)
            {
                DebugOut(0, "RegisterGameServiceOK: " + ra.user_id);
                UserID = ra.user_id;
                status = Enums.ServerStatus.Registered;
                string crypt = EasyCrypt(UserID.ToString());
                PlayerPrefs.SetString("user_id", crypt);
                PlayerPrefs.SetString("android_id", gameServiceID);
                LoaderController.UserServiceID = gameServiceID;
                LoginGameService(gameServiceID, "android_id", "login_android");
            }
        }
    }
    /// <summary>
    /// Builds the whole local game state from the login reply in fixed stages. Each stage has its
    /// own try/catch, so one failing stage does not stop the next, and LoadingStep and the StepN
    /// entries record progress. Calls that sit outside a try block (UpdateAllIndicators,
    /// OnTaskUpdate) end the method if they throw.
    /// </summary>
    void LoginOk(string result)
    {
        OnlineDebug.Add("Step7", "OK");
        LoaderController.LoadingStep = 8;
        LoginStatus = LoginState.LoginOk;
        // Clears the flag under the command actually sent (login, login_android or login_windows)
        // before checking for errors, so a failed login does not leave the flag stuck.
        SetCommandFlag(lastLoginCommand, false);

        if (!CheckError(result))
        {

            DebugOut(2, result);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(result);
            OnlineBuffer.ServerTime = N["timestamp"].AsInt;
            OnlineBuffer.LastUserLogin = OnlineBuffer.ServerTime;
            string _auth_key = N["auth_key"];
            // The session key for every later request. It is replaced on each successful login.
            AuthKey = _auth_key;

            SimpleJSON.JSONNode data_node = N["gamestate"];

            LoaderController.LoadingStep = 9;


            // Must run before the stages below: they read the cities, quests, events and user data
            // that this parse puts into OnlineBuffer.
            OnlineBuffer.Instance.ParseLoginData(data_node);
            LoaderController.LoadingStep = 10;

            SimpleJSON.JSONNode rushnode = data_node["rush"];
            // The rush history is parsed only when the game state carries a "rush" section.
            if(rushnode != null)
                OnlineBuffer.Instance.ParseRushStory(rushnode);

                HasError = false;
                try
                {
                    // Battles still open from an earlier session are closed before the map is
                    // built. FinishAttacks sends a lost capture for each city marked under attack,
                    // and FinishQuests sends a lost result for each unfinished quest.
                    FinishAttacks();
                }
                catch (Exception e)
                {
                    HasError = true;
                    DebugOut(0, "Exception in city atack finish");
                    OnlineDebug.Add("Exeption in LoginOK: ", "Exception in city atack finish " + e);
                    OnlineDebug.Send();
                }
                try
                {
                    FinishQuests();
                }
                catch (Exception e)
                {
                    HasError = true;
                    DebugOut(0, "Exception in quest finish");
                    OnlineDebug.Add("Exeption in LoginOK: ", "Exception in quest finish " + e);
                    OnlineDebug.Send();
                }

                try
                {
                    LoadMap();
                }
                catch (Exception e)
                {
                    HasError = true;
                    DebugOut(0, "Exception in map loading");
                    OnlineDebug.Add("Exeption in LoginOK: ", "Exception in map loading " + e);
                    OnlineDebug.Send();
                }

                try
                {
                    // Cleared before OnMapUpdated so listeners treat the freshly built map as not
                    // yet drawn.
                    MapController.MapLoaded = false;
                    if (OnMapUpdated != null)
                    {
                        OnMapUpdated();
                    }
                }
                catch (Exception e)
                {
                    HasError = true;
                    DebugOut(0, "Exception in map updating");
                    OnlineDebug.Add("Exeption in LoginOK: ", "Exception in map updating " + e);
                    OnlineDebug.Send();
                }
                if (!HasError)
                {
                    OnlineDebug.Add("Step10", "OK");
                }
                else
                {
                    OnlineDebug.Add("Step10", "Error: map, quest");
                    OnlineDebug.Send();
                }
                HasError = false;
                LoaderController.LoadingStep = 11;
                try
                {
                    if (OnEventsUpdate != null)
                    {
                        OnEventsUpdate();
                    }
                }
                catch (Exception e)
                {
                    HasError = true;
                    DebugOut(0, "Exception in event update");
                    OnlineDebug.Add("Exeption in LoginOK: ", "Exception in event update " + e);
                    OnlineDebug.Send();
                }
                if (!HasError)
                {
                    OnlineDebug.Add("Step11", "OK");
                }
                else
                {
                    OnlineDebug.Add("Step11", "Error: OnEventsUpdate");
                    OnlineDebug.Send();
                }
                HasError = false;
                LoaderController.LoadingStep = 12;
                try
                {
                    if (OnClanUpdate != null)
                    {
                        OnClanUpdate();
                    }
                }
                catch (Exception e)
                {
                    HasError = true;
                    DebugOut(0, "Exception in clan update");
                    OnlineDebug.Add("Exeption in LoginOK: ", "Exception in clan update " + e);
                    OnlineDebug.Send();
                }
                if (!HasError)
                {
                    OnlineDebug.Add("Step12", "OK");
                }
                else
                {
                    OnlineDebug.Add("Step12", "Error: clan update, event update");
                    OnlineDebug.Send();
                }
                HasError = false;
                LoaderController.LoadingStep = 13;
                try
                {
                    if (LeagueController.TournamentState > 0)
                    {
                        // Tournament data is only requested when LeagueController reports an
                        // active tournament state. The reply arrives later, through
                        // UpdateTournamentOk.
                        UpdateTournament();
                    }
                }
                catch (Exception e)
                {
                    HasError = true;
                    DebugOut(0, "Exception in league update");
                    OnlineDebug.Add("Exeption in LoginOK: ", "Exception in league update " + e);
                    OnlineDebug.Send();
                }
                if (!HasError)
                {
                    OnlineDebug.Add("Step13", "OK");
                }
                else
                {
                    OnlineDebug.Add("Step13", "Error: league update ");
                    OnlineDebug.Send();
                }
                HasError = false;
                LoaderController.LoadingStep = 14;
                // Not guarded, unlike its neighbours. An exception here ends LoginOk before
                // sciences, tasks, purchasing and OnLoginFinished are reached.
                BalanceController.Instance.UpdateAllIndicators();

                

                try
                {
					BalanceController.Instance.UpdateAllSciences();
                }
                catch (Exception e)
                {
                    HasError = true;
                    DebugOut(0, "Exception in science update");
                    OnlineDebug.Add("Exeption in LoginOK: ", "Exception in science update " + e);
                    OnlineDebug.Send();
                }
                
                try
				{
					Player.Instance.UpdateHeroParameters();
				}
                catch (Exception e)
                {
                    HasError = true;
                    DebugOut(0, "Exception in hero team update");
                    OnlineDebug.Add("Exeption in LoginOK: ", "Exception in hero team update " + e);
                    OnlineDebug.Send();
                }
				
                if (!HasError)
                {
                    OnlineDebug.Add("Step14", "OK");
                }
                else
                {
                    OnlineDebug.Add("Step14", "Error: team, sciense");
                    OnlineDebug.Send();
                }

                HasError = false;
                LoaderController.LoadingStep = 15;
                try
                {
                    BalanceController.Instance.UpdateTaskList();
                }
                catch (Exception e)
                {
                    HasError = true;
                    DebugOut(0, "Exception in tasks update");
                    OnlineDebug.Add("Exeption in LoginOK: ", "Exception in tasks update " + e);
                    OnlineDebug.Send();
                }
                try
                {
                    // Store setup waits until the login has finished, after the static in-app list
                    // has been parsed.
                    ShopController.Instance.InitializePurchasing();
                }
                catch (Exception e)
                {
                    HasError = true;
                    SendLog(2, "Exception purchase plugin init", false);
                    OnlineDebug.Add("Exeption in LoginOK: ", "Exception purchase plugin init " + e);
                    OnlineDebug.Send();
                }
                if (!HasError)
                {
                    OnlineDebug.Add("Step15", "OK");
                }
                else
                {
                    OnlineDebug.Add("Step15", "Error: plug init, tasks");
                    OnlineDebug.Send();
                }

                HasError = false;
                LoaderController.LoadingStep = 16;
                // Step16 counts as failed whenever nothing is subscribed to OnTaskUpdate, so by
                // this point listeners are expected to have subscribed.
                if (OnTaskUpdate != null)
                {
                    OnTaskUpdate();
                    OnlineDebug.Add("Step16", "OK");
                }
                else
                {
                    OnlineDebug.Add("Step16", "Error: OnTaskUpdate");
                    OnlineDebug.Send();
                }
                LoaderController.LoadingStep = 17;
                try
                {
                    if (OnTeamChange != null)
                    {
                        OnTeamChange();
                    }
                    if (OnLoginFinished != null)
                    {
                        OnLoginFinished();
                    }
                    // Reached only if the team and login-finished handlers did not throw. A throw
                    // leaves LoginStatus at LoginOk.
                    LoginStatus = LoginState.Loaded;
                    // Notifications default to "on" the first time a login finishes on this
                    // device. An existing choice is kept.
                    if (!PlayerPrefs.HasKey("OnNotific"))
                    {
                        PlayerPrefs.SetString("OnNotific", "on");
                    }

                    LoaderController.LoadingStep = 18;
                    OnlineDebug.Add("Step17", "OK");
                }
                catch (Exception e)
                {
                    OnlineDebug.Add("Step17", "Error: " + e.StackTrace);
                    OnlineDebug.Send();
                }
				try{
                     // Restores the rush cooldown when it has not run out. For a cooldown of 5000,
                     // a condition_time_search of 600 and a server time of 5400, 5600 > 5400, so
                     // openTime becomes 5000. A missing RushStatic throws and is logged as the
                     // Step18 error.
                     if((OnlineBuffer.Instance.CurrentUserData.RushCooldown + OnlineBuffer.Instance.RushStatic.condition_time_search) > OnlineBuffer.ServerTime)
                     {
                        RushController.Instance.openTime = OnlineBuffer.Instance.CurrentUserData.RushCooldown;
                     }
                    OnlineDebug.Add("Step18", "OK");
                }
                catch(Exception e){
					OnlineDebug.Add("Step18", "Error: " + e.ToString());
                    OnlineDebug.Send();
                }
                // Prints the whole step log so a debug build shows which login stages passed.
                DebugOut(0, OnlineDebug.debug_text);

        }


    }
    /// <summary>
    /// Parses the map data, clears the old hexes and map, and then builds. Building first would
    /// leave the objects of the previous island in place.
    /// </summary>
    public void LoadMap()
    {

        Storage.Instance.ParseMap();
        MapController.Instance.CleanHexes();
        MapController.Instance.CleanMap();
        MapController.Instance.BuildMap();

    }
    /// <summary>
    /// Reports every quest left unfinished as lost (result 0). The "quest_finish" flag is cleared
    /// before each call, because the previous FinishQuest set it and IsCommandReady would otherwise
    /// drop every quest after the first.
    /// </summary>
    public void FinishQuests()
    {
        if (OnlineBuffer.Instance.UnfinishedQuests.Count > 0)
        {
            foreach (Quest _quest in OnlineBuffer.Instance.UnfinishedQuests)
            {
                _quest.InProgress = false;
                SetCommandFlag("quest_finish", false);
                FinishQuest(_quest.DynamicID, 0);
            }
        }
        OnlineBuffer.Instance.UnfinishedQuests.Clear();
    }
    /// <summary>
    /// For each city on the current island that is still marked under attack while no battle runs,
    /// reports the capture as lost, using the static city's NPC stat sum. The flag reset lets each
    /// city's request through, the same way as in FinishQuests.
    /// </summary>
    public void FinishAttacks()
    {
        int island_id = WorldController.IslandID;
        Island island = Storage.Instance.GetIsland(island_id);

        foreach (KeyValuePair<int, object> pair in island.CityList)
        {
            City _city = (City)pair.Value;
            if (_city.UnderAttack && MainController.CurrentBattle == BattleType.None)
            {
                City _static_city = Storage.Instance.GetWorldCity(_city.ID);
                int right_sum = _static_city.GetNPCStatSum();
                SetCommandFlag("city_capture_finish", false);
                FinishCityCapture(_city.UserCityID, 0, right_sum);
                // Updated locally right away, so the map shows the city as free before the server
                // answers.
                _city.UnderAttack = false;
                _city.Owned = false;
            }
        }
    }
    /// <summary>
    /// Sends the same login as LoginGameService but sets no busy flag. The reply still goes to
    /// LoginOk, which clears the flag named by lastLoginCommand.
    /// </summary>
    public void LoginAndroid(string ID, string idType, string loginCommand)
	{
        lastLoginCommand = loginCommand;
        Message _message = new Message();
		_message.Add("cmd_id", loginCommand);
        _message.Add(idType, ID.ToString());
		_message.Add("security_key", SecurityKey);
		DebugOut(_message);
		Action<string> _callback = new Action<string>(LoginOk);
		StartCoroutine(Request(_message, _callback));
	}

	public void LoginSimple(int ID)
	{
        lastLoginCommand = "login";
        SetCommandFlag(lastLoginCommand, true);
        Message _message = new Message();
        _message.Add("cmd_id", "login");
        _message.Add("user_id", ID.ToString());
        _message.Add("security_key", SecurityKey);
        // Only debug builds log this message, so the editor and release builds skip it.
        if (Debug.isDebugBuild)
        {
            DebugOut(_message);
        }
        Action<string> _callback = new Action<string>(LoginOk);
        StartCoroutine(Request(_message, _callback));
    }
    /// <summary>
    /// The chosen name is stored before sending and applied to the player only after the reply
    /// comes back without an error.
    /// </summary>
    public void SetUserName(string name)
    {
        if (!IsCommandReady("user_set_name")) return;
        UserName = name;
        Message _message = new Message();
        _message.Add("cmd_id", "user_set_name");
        _message.Add("user_id", UserID.ToString());
        _message.Add("auth_key", AuthKey);
        _message.Add("name", UserName);
        DebugOut(_message);
        Action<string> _callback = new Action<string>(SetUserNameOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag("user_set_name", true);
    }
    /// <summary>
    /// Moves the player to another island. SetIslandOk rebuilds the map from the updated user
    /// model.
    /// </summary>
    public void SetIsland(int islandID)
    {
        if (!IsCommandReady("user_set_island")) return;
        UserName = name;
        Message _message = new Message();
        _message.Add("cmd_id", "user_set_island");
        _message.Add("user_id", UserID.ToString());
        _message.Add("auth_key", AuthKey);
        _message.Add("island_id", islandID);
        DebugOut(_message);
        Action<string> _callback = new Action<string>(SetIslandOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag("user_set_island", true);
    }
    /// <summary>
    /// The user model is parsed first because it holds the new island. The map is then rebuilt,
    /// MapLoaded is reset and the island ID refreshed, and only then are the map, event and island
    /// listeners told.
    /// </summary>
    public void SetIslandOk(string m)
    {
        SetCommandFlag("user_set_island", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);

            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            OnlineBuffer.Instance.InvokeUpdate();
            DebugOut(0, "Start Change Map");
            LoadMap();
            DebugOut(0, "Finish Change Map");
            MapController.MapLoaded = false;
			WorldController.Instance.UpdateIslandID ();
            if (OnMapUpdated != null)
            {
                OnMapUpdated();
            }
            if (OnEventsUpdate != null)
            {
                OnEventsUpdate();
            }
            if (OnIslandChange != null)
            {
                OnIslandChange();
            }
        }
    }

    /// <summary>
    /// Logs in with a platform account ID under the given field name ("android_id" or
    /// "windows_id"). The busy flag uses the command name so that LoginOk can clear it.
    /// </summary>
    public void LoginGameService(string ID, string idType, string loginCommand)
    {
        lastLoginCommand = loginCommand;
        SetCommandFlag(lastLoginCommand, true);
        Message _message = new Message();
        _message.Add("cmd_id", loginCommand);
        _message.Add(idType, ID);
        _message.Add("security_key", SecurityKey);
        DebugOut(_message);
        Action<string> _callback = new Action<string>(LoginOk);
        StartCoroutine(Request(_message, _callback));
    }
    /// <summary>
    /// Only sends once a login has produced an AuthKey. No busy flag is used, so repeated calls
    /// each send a request.
    /// </summary>
    public void SetFractionID(int id)
    {
        string cmd_str = "user_set_faction";
        string current_key = AuthKey;
        if (current_key.Length > 0)
        {
            Message _message = new Message();
            _message.Add("cmd_id", cmd_str);
            _message.Add("user_id", UserID.ToString());
            _message.Add("auth_key", AuthKey);
            _message.Add("faction_id", id.ToString());
            DebugOut(_message);
            Action<string> _callback = new Action<string>(SetFractionOk);
            StartCoroutine(Request(_message, _callback));
        }
    }
    /// <summary>
    /// Does not parse the reply. It reads Player.FractionID as it already stands, and when a
    /// faction is set, gives the player a random name from RandomNames through SetUserName.
    /// </summary>
    void SetFractionOk(string result)
    {
        if (!CheckError(result))
        {
            DebugOut(2, result);
            if (Player.FractionID > 0)
            {
                int i = UnityEngine.Random.Range(0, RandomNames.Length);
                string randomName = RandomNames[i];
                SetUserName(randomName);
            }
        }
    }
    void SetUserNameOk(string result)
    {
        SetCommandFlag("user_set_name", false);
        if (!CheckError(result))
        {
            Player.Instance.Name = UserName;
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }

    /// <summary>
    /// Posts the message form to ServerURL up to five times with no delay, stopping at the first
    /// reply without a transport error. That reply's text goes to the callback once. If all five
    /// attempts fail, the callback never runs. Server-side errors arrive as normal text and are
    /// left to CheckError.
    /// </summary>
    public IEnumerator Request(ServerController.Message m, Action<string> callback)
    {
        bool success = false;
        int counter = 0;
        while (!success && counter < 5)
        {
            counter++;
            WWW request = new WWW(ServerURL, m.Form);

            yield return request;
            if (!string.IsNullOrEmpty(request.error))
            {
                DebugOut(0, "Responce Not Acceptable");
                // An error whose text contains this code still counts as a failed attempt, but
                // skips the connection window. Every other error opens the window, once per failed
                // attempt.
                if (request.error.Contains("0x800c0008"))
                {
                }
                else
                {
                    Interface.Instance.ShowConnectionWindow();
                }
            }
            else
            {
                success = true;
                callback(request.text);
                break;
            }
        }
    }

    /// <summary>
    /// Plain GET of the static file. The callback receives request.text even after a transport
    /// error, and LoadStaticOK only filters error JSON through CheckError.
    /// </summary>
    public IEnumerator LoadStaticFile(System.Action<string> callback)
    {
        WWW request = new WWW(ServerURL + StaticPath + "?" + OnlineBuffer.ServerTime);
        yield return request;
        callback(request.text);
    }

    /// <summary>
    /// If no language key is set yet, detects the system language, stores its code as
    /// "LocalizationCode" and uses its key. The key then replaces the placeholder in the locale
    /// path.
    /// </summary>
    public IEnumerator LoadLanguageFile(System.Action<string> callback)
    {
        if (LocalizationKey.Length == 0)
        {
            MainController.CurrentLanguage = DefineSystemLanguage();
            string lang_key = Storage.Instance.GetLanguageKey(MainController.CurrentLanguage);
            LocalizationKey = lang_key;
            PlayerPrefs.SetInt("LocalizationCode", MainController.CurrentLanguage);
        }

        string localization_url = LocalizationPath.Replace("<x>", LocalizationKey);
        WWW request = new WWW(ServerURL + localization_url + "?" + OnlineBuffer.ServerTime);
        yield return request;
        callback(request.text);
    }
    /// <summary>
    /// Returns true at once when a language is already loaded. Otherwise it parses the
    /// "LanguageData" saved by ParseLanguage and succeeds only when its "phrases" node has at least
    /// one entry.
    /// </summary>
    public bool LoadLanguageData()
    {
        if (!LanguageLoaded)
        {
            string data = PlayerPrefs.GetString("LanguageData");
            DebugOut(0, "Try get stored language data");
            SimpleJSON.JSONNode node = SimpleJSON.JSONNode.Parse(data);
            if (node["phrases"] != null)
            {
                SimpleJSON.JSONNode phraseNode = node["phrases"];
                if (phraseNode.Count > 0)
                {
                    DebugOut(0, "Try parse language file");
                    TextController.Instance.ParseLanguageFile(phraseNode);
                }
                else
                {
                    DebugOut(0, "Localization Data is Empty");
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// LoginStatus is set back to ConnectStart so ParseLanguage raises OnLanguageChange instead of
    /// starting the login. Connect then repeats the handshake with the newly saved locale version.
    /// </summary>
    public void LoadLanguageOK(string text)
    {
        LoginStatus = LoginState.ConnectStart;
        ParseLanguage(text);
        Connect();
    }



    /// <summary>
    /// Empty text does nothing, not even continuing the login. Otherwise the language code is
    /// saved, files with more than one phrase are stored in PlayerPrefs and parsed, and the login
    /// continues when the handshake is waiting on the language (ConnectOk). Any other state raises
    /// OnLanguageChange.
    /// </summary>
    public void ParseLanguage(string text)
    {

        if (text.Length > 0)
        {
            PlayerPrefs.SetInt("LocalizationCode", MainController.CurrentLanguage);

            if (text != null)
            {
                if (text.Length > 0)
                {
                    SimpleJSON.JSONNode language_node = SimpleJSON.JSONNode.Parse(text);
                    SimpleJSON.JSONNode phraseNode = language_node["phrases"];
                    if (phraseNode.Count > 1)
                    {
                        DebugOut(0, "Language Data Updated: " + LocalizationKey);
                        PlayerPrefs.SetString("LanguageData", text);
                        UpdateLocaleVersion(text);
                        TextController.Instance.ParseLanguageFile(phraseNode);

                    }
                    else
                    {
                        DebugOut(0, "Localization file is empty:" + LocalizationKey);
                    }
                    // Set even when the file held one phrase or none, so the login goes on with
                    // whatever TextController already holds.
                    LanguageLoaded = true;
                }
                else
                {
                    DebugOut(0, "Localization loading failed");
                }
            }

            if (LoginStatus == LoginState.ConnectOk)
            {
                TryConnectToGameService();
            }
            else
            {
                if (OnLanguageChange != null)
                {
                    OnLanguageChange();
                }
            }
        }
    }
    /// <summary>
    /// Saves the downloaded static text as "StaticData.json" and stores its version, then
    /// reconnects. The next ConnectOk loads the data from that file.
    /// </summary>
    public void LoadStaticOK(string text)
    {
        if (!CheckError(text))
        {
            DebugOut(0, "Static Data Updated");
            OnlineBuffer.SaveTextFile(text, "StaticData.json");
            UpdateStaticVersion(text);
            DebugOut(0, "UpdateStaticVersion");
            DebugOut(0, "Static Data saved !!!! Bingo!");

            DebugOut(0, "Static Data saved");
            Connect();
        }
    }
    /// <summary>
    /// Reads only the version from the start of the text, without parsing the whole file. The text
    /// is cut at the first comma and closed with "}", so static_version must be the first key. For
    /// example, {"static_version":"7","islands":...} becomes {"static_version":"7"}.
    /// </summary>
    void UpdateStaticVersion(string s)
    {
        int comma_pos = s.IndexOf(",");
        string static_version_str = comma_pos < 0 ? s : s.Substring(0, comma_pos) + "}";
        SimpleJSON.JSONNode version_node = SimpleJSON.JSON.Parse(static_version_str);
        string static_version = version_node["static_version"];
        if (static_version.Length > 0)
        {
            StaticVersion = static_version;
            PlayerPrefs.SetString("StaticVersion", static_version);
            StaticVersion = static_version;
            DebugOut(0, "Static Version Updated:" + StaticVersion);
        }
    }
    /// <summary>
    /// Same shortcut as UpdateStaticVersion, so locale_version must be the first key. ParseLanguage
    /// only calls this for files whose phrases hold more than one entry, so the text always
    /// contains a comma.
    /// </summary>
    void UpdateLocaleVersion(string s)
    {
        int comma_pos = s.IndexOf(",");
        string locale_version_str = s.Substring(0, comma_pos) + "}";
        DebugOut(0, locale_version_str);
        SimpleJSON.JSONNode version_node = SimpleJSON.JSON.Parse(locale_version_str);
        string locale_version = version_node["locale_version"];
        if (locale_version.Length > 0)
        {
            LocaleVersion = locale_version;
            PlayerPrefs.SetString("LocaleVersion", locale_version);
            DebugOut(0, "Language Version Updated:" + LocaleVersion);
        }
    }
    /// <summary>
    /// Loads every static table into Storage, BalanceController, TextController and
    /// MagicController, in a fixed order. Sections in the first group are guarded and reported as
    /// Step2. Sections after it are not, so their exceptions reach ConnectOk, which resets the
    /// static version and reconnects.
    /// </summary>
    public void ParseStatic(string text)
    {
        UpdateStaticVersion(text);
        SimpleJSON.JSONNode N = SimpleJSON.JSON.Parse(text);

        try
        {
            SimpleJSON.JSONNode islands = N["islands"];
            Storage.Instance.LoadIslands(islands);

            SimpleJSON.JSONNode hero_classes = N["units"];
            Storage.Instance.LoadClassTree(hero_classes);

            SimpleJSON.JSONNode basic_stats = N["units_stats"];
            Storage.Instance.LoadBasicStats(basic_stats);

            SimpleJSON.JSONNode trainings = N["units_training"];
            Storage.Instance.LoadTrainings(trainings);

            SimpleJSON.JSONNode training_limits = N["units_training_restrictions"];
            Storage.Instance.LoadTrainingLimits(training_limits);

            SimpleJSON.JSONNode hero_use_stats = N["units_consuming"];
            Storage.Instance.LoadHeroUseStats(hero_use_stats);

            SimpleJSON.JSONNode hire_stats = N["unit_generation_search"];
            Storage.Instance.LoadHireStats(hire_stats);

            SimpleJSON.JSONNode factions_stats = N["factions"];
            Storage.Instance.LoadFactionStats(factions_stats);

            SimpleJSON.JSONNode user_exp_level = N["exp_level"];
            Storage.Instance.LoadLevelsStats(user_exp_level);

            SimpleJSON.JSONNode league_data = N["leagues"];
            Storage.Instance.LoadLeagueStats(league_data);

            SimpleJSON.JSONNode quests_groups = N["quest_groups"];
            Storage.Instance.LoadQuestsGroups(quests_groups);

            SimpleJSON.JSONNode sciences = N["science"];
            Storage.Instance.LoadGeneralScience(sciences);

            SimpleJSON.JSONNode stats_sciences = N["science_skill"];
            Storage.Instance.LoadStatsScience(stats_sciences);

            SimpleJSON.JSONNode unit_sciences = N["science_unit"];
            Storage.Instance.LoadSkillScience(unit_sciences);

            string battle_sciencesString = "science_fight";
            // Optional section: files without fight sciences skip it instead of passing an empty
            // node.
            if (N[battle_sciencesString] != null)
            {
                SimpleJSON.JSONNode battle_sciences = N[battle_sciencesString];
                Storage.Instance.ParseBattleScience(battle_sciences);
            }

            SimpleJSON.JSONNode static_events = N["events"];
            Storage.Instance.ParseStaticEvents(static_events);

            SimpleJSON.JSONNode locale_data = N["locale_languages"];
            TextController.Instance.ParseLocales(locale_data);

            OnlineDebug.Add("Step2", "OK");

            // Advertisements are loaded only when present and the root has entries.
            if ( (N["advertisements"] != null) && ( N.Count > 0 ))
            {
                Storage.Instance.LoadAdwareData(N["advertisements"]);
            }
        }
        catch (Exception e) 
        {
            OnlineDebug.Add("Step2", "Error: load data: " + e);
            OnlineDebug.Send();
        }

        LoaderController.LoadingStep = 3;
        SimpleJSON.JSONNode item_storage = N["items"];
        Storage.Instance.LoadItems(item_storage);

        SimpleJSON.JSONNode country_node = N["clan_countries"];
        Storage.Instance.ParseCountries(country_node);

        SimpleJSON.JSONNode clanlevel_node = N["clan_level"];
        Storage.Instance.ParseClanLevels(clanlevel_node);

        SimpleJSON.JSONNode constants_node = N["constants"];
        BalanceController.Instance.ParseConstants(constants_node);

        SimpleJSON.JSONNode limits_node = N["quest_points_limit"];
        BalanceController.Instance.ParseQuestPointLimits(limits_node);


        SimpleJSON.JSONNode hire_for_donate = N["unit_generation_donate"];
        Storage.Instance.LoadHeroShopBalance(hire_for_donate);

        SimpleJSON.JSONNode item_chest = N["item_chest"];
        Storage.Instance.LoadChestShopBalance(item_chest);

        SimpleJSON.JSONNode team_slots = N["team_slots"];
        Storage.Instance.LoadSlots(team_slots);

        SimpleJSON.JSONNode units_sell = N["units_sell"];
        Storage.Instance.LoadSellBonuses(units_sell);

        SimpleJSON.JSONNode tasks = N["tasks"];
        Storage.Instance.LoadTaskBalance(tasks);

		SimpleJSON.JSONNode task_types = N["task_types"];
		Storage.Instance.LoadTaskTypes(task_types);


		SimpleJSON.JSONNode buildings = N["buildings"];
        Storage.Instance.LoadBuildings(buildings);

		SimpleJSON.JSONNode clanWars = N["clan_war_zone"];
        Storage.Instance.ParseClanWars(clanWars);

		SimpleJSON.JSONNode clanTax = N["tax"];
		BalanceController.Instance.ParseTaxNode(clanTax);

		if (N["unit_groups"] != null)
		{
			SimpleJSON.JSONNode unitGroups = N["unit_groups"];
			BalanceController.Instance.ParseUnitGroups(unitGroups);
		}

		// Optional sections from here on (stock, rush, raids) are only used when present. rush is
		// stored raw for ParseRushStatic.
		if (N["stock"] != null) {
			SetSharesData (N ["stock"]);
		}

        if (N["rush"] != null)
        {
            this.rushStaticNode = N["rush"];
        }
        if (N["raids"] != null)
            BalanceController.Instance.ParseRaids(N["raids"]);

        // These two run after all raw sections have been loaded into Storage and
        // BalanceController.
        BalanceController.Instance.LoadTrainingPacks();
        BalanceController.Instance.LoadQuestPointPacks();

        SimpleJSON.JSONNode inapps = N["inapps"];
        Storage.Instance.LoadInapps(inapps);
        DebugOut(0, "inapp loaded");

        MagicController.LoadMagicSkills();

        LoaderController.LoadingStep = 4;
        OnlineDebug.Add("Step3", "OK");
    }
    /// <summary>
    /// Takes the entry at the current player level, using an integer index, so the rush array's
    /// positions must match levels. Level 3 reads the fourth entry. The result replaces
    /// OnlineBuffer.Instance.RushStatic.
    /// </summary>
    public void ParseRushStatic(SimpleJSON.JSONNode node)
    {
        print(node);
        SimpleJSON.JSONNode level_node = node[OnlineBuffer.Instance.CurrentUserData.level];
        StaticRush _rush = new StaticRush();
        _rush.id = level_node["id"].AsInt;
        _rush.user_level = level_node["user_level"].AsInt;
        _rush.condition_gold_change = level_node["condition_gold_change"].AsInt;
        _rush.condition_gold_search = level_node["condition_gold_search"].AsInt;
        _rush.condition_time_search = level_node["condition_time_search"].AsInt;
        OnlineBuffer.Instance.RushStatic = _rush;
    }

	/// <summary>
	/// Asks for another player's public profile. ReceiveProfileOk turns the reply into a
	/// ProfileInfo.
	/// </summary>
	public void RequestProfile(int id)
	{
		string cmd_str = "user_get_profile";
		if (!IsCommandReady(cmd_str))
			return;
		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID );
		_message.Add("auth_key", AuthKey);
		_message.Add("profile_user_id", id);
		DebugOut(_message);
		Action<string> _callback = new Action<string>(ReceiveProfileOk);
		StartCoroutine(Request(_message, _callback));
		SetCommandFlag(cmd_str, true);
	}

    #endregion
    #region Crafting
    /// <summary>
    /// The server's item_id is one higher than the caller's id: id 0 is sent as item_id 1.
    /// </summary>
    public void RequestItemCraft(int id)
    {
        string cmd_str = "item_upgrade";
        if (!IsCommandReady(cmd_str))
            return;
        Message _message = new Message();
        _message.Add("cmd_id", cmd_str);
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("item_id", id + 1);
        DebugOut(_message);
        Action<string> _callback = new Action<string>(ReceiveItemCraftOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag(cmd_str, true);
    }
	/// <summary>
	/// The reply's "items" node goes to OnlineBuffer, which applies the crafted item.
	/// </summary>
	public void ReceiveItemCraftOk(string text)
	{
		SetCommandFlag("item_upgrade", false);
		if (!CheckError(text))
		{
			DebugOut(2, text);
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(text);
			SimpleJSON.JSONNode items_node = N["items"];
			OnlineBuffer.Instance.ParseItemsCraft(items_node);
		}
	}

	/// <summary>
	/// Opens an item chest. The whole reply goes to ParseItemsFromChest rather than one sub-node.
	/// </summary>
	public void RequestItemChest(int id)
	{
		string cmd_str = "item_chest";
		if (!IsCommandReady(cmd_str))
			return;
		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		_message.Add("item_chest_id", id);
		DebugOut(_message);
		Action<string> _callback = new Action<string>(ReceiveItemOk);
		StartCoroutine(Request(_message, _callback));
		SetCommandFlag(cmd_str, true);
	}

	public void ReceiveItemOk(string text)
	{
		SetCommandFlag("item_chest", false);
		if (!CheckError(text))
		{
			DebugOut(2, text);
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(text);
			OnlineBuffer.Instance.ParseItemsFromChest(N);
		}
	}

    #endregion
    #region Premium honey hire

    /// <summary>
    /// Buys a hero with the premium currency. type is sent as donate_id, and the debug text is
    /// logged directly as client-to-server.
    /// </summary>
    public void StartPremiumPurchase(int type)
    {

        string cmd_str = "unit_create_donate";
        if (!IsCommandReady(cmd_str))
            return;

        Message _message = new Message();
        _message.Add("cmd_id", "unit_create_donate");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("donate_id", type);
        
        DebugOut(1, _message.debug_text);

        Action<string> _callback = new Action<string>(PremiumHeroBuyOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag("unit_create_donate", true);
    }

    /// <summary>
    /// OnTeamChange is raised only when the purchase was accepted, after OnlineBuffer has added the
    /// new hero.
    /// </summary>
    public void PremiumHeroBuyOk(string text)
    {
        SetCommandFlag("unit_create_donate", false);
        if (!CheckError(text))
        {
            DebugOut(2, text);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(text);
            OnlineBuffer.Instance.ParsePremiumBuy(N);
                if (OnTeamChange != null)
                {
                    OnTeamChange();
                }
        }

    }
    #endregion
    #region Quest Point BUY
    /// <summary>
    /// Buys the requested number of quest points. The reply's user model carries the new balance.
    /// </summary>
    public void BuyQuestPoints(int buy_points)
    {
        string cmd_str = "purchase_questpoints";
        if (!IsCommandReady(cmd_str))
            return;


        Message _message = new Message();
        _message.Add("cmd_id", "purchase_questpoints");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("required_points", buy_points);
        DebugOut(_message);

        Action<string> _callback = new Action<string>(BuyQuestPointsOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag(cmd_str, true);
    }

    public void BuyQuestPointsOk(string m)
    {
        SetCommandFlag("purchase_questpoints", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }
    #endregion

    #region HeroUpgrade
    /// <summary>
    /// Raises a hero's rarity. The reply is parsed as a hero upgrade.
    /// </summary>
    public void RarityUp(int hero_id)
    {
		string cmd_str = "unit_upgrade_rareness";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "unit_upgrade_rareness");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("user_unit_id", hero_id);
        DebugOut(_message);
        Action<string> _callback = new Action<string>(RarityOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag("unit_upgrade_rareness", true);
    }

    public void RarityOk(string m)
    {
        SetCommandFlag("unit_upgrade_rareness", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            OnlineBuffer.Instance.ParseHeroUpgrade(N);
        }
    }

    /// <summary>
    /// Trains one parameter of a hero. training_id is sent as param_id, together with the chosen
    /// intensity.
    /// </summary>
    public void TrainingUp(int hero_id, int training_id, int intensity_id)
    {
		string cmd_str = "unit_upgrade_train";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "unit_upgrade_train");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("user_unit_id", hero_id);
        _message.Add("intensity_id", intensity_id);
        _message.Add("param_id", training_id);
        DebugOut(_message);
        Action<string> _callback = new Action<string>(TrainingOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag("unit_upgrade_train", true);
    }

    /// <summary>
    /// OnHeroUpgrade is raised even after an error reply, so hero views redraw in every case.
    /// </summary>
    public void TrainingOk(string m)
    {
        SetCommandFlag("unit_upgrade_train", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            OnlineBuffer.Instance.ParseHeroUpgrade(N);
        }
        if (OnHeroUpgrade != null)
        {
            OnHeroUpgrade();
        }
    }
    /// <summary>
    /// Adds a hero to the team. isChoosen is set before the server answers, and the tutorial's step
    /// 2 is finished as soon as the request is sent.
    /// </summary>
    public void ToTeam(int hero_id)
    {
		string cmd_str = "unit_team_add";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "unit_team_add");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("user_unit_id", hero_id);
        DebugOut(_message);
        Hero _hero = Player.Instance.getHero(hero_id);
        _hero.isChoosen = true;
        Action<string> _callback = new Action<string>(ToTeamOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag("unit_team_add", true);
        if (TutorialController.InProgress && TutorialController.Step == 2)
        {
            TutorialController.Instance.FinishStep(2);
        }
    }

    /// <summary>
    /// The reply carries the user model and the team list, and either may complete tasks.
    /// OnTeamChange is raised even after an error reply.
    /// </summary>
    public void ToTeamOk(string m)
    {
        SetCommandFlag("unit_team_add", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            SimpleJSON.JSONNode heroes_node = N["user_units_team"];
            OnlineBuffer.Instance.ParseHeroesUpgrade(heroes_node);
            CheckTaskUpdate(N);
            OnlineBuffer.Instance.InvokeUpdate();
        }
        if (OnTeamChange != null)
        {
            OnTeamChange();
        }
    }

    /// <summary>
    /// Removes a hero from the team, clearing isChoosen locally before the reply arrives.
    /// </summary>
    public void FromTeam(int hero_id)
    {
		string cmd_str = "unit_team_remove";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "unit_team_remove");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("user_unit_id", hero_id);
        DebugOut(_message);
        Hero _hero = Player.Instance.getHero(hero_id);
        _hero.isChoosen = false;
        Action<string> _callback = new Action<string>(FromTeamOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag("unit_team_remove", true);
    }

    public void FromTeamOk(string m)
    {
        SetCommandFlag("unit_team_remove", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            SimpleJSON.JSONNode heroes_node = N["user_units_team"];
            OnlineBuffer.Instance.ParseHeroesUpgrade(heroes_node);
            OnlineBuffer.Instance.InvokeUpdate();
        }
        if (OnTeamChange != null)
        {
            OnTeamChange();
        }
    }

    /// <summary>
    /// Consumes input_hero_id to upgrade out_hero_id. The consumed ID is kept in
    /// OnlineBuffer.HeroToUseID because UseHeroOk removes that hero.
    /// </summary>
    public void UseHero(int input_hero_id, int out_hero_id)
    {
		string cmd_str = "unit_upgrade_consume";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "unit_upgrade_consume");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("user_cons_unit_id", input_hero_id);
        _message.Add("user_upgr_unit_id", out_hero_id);
        DebugOut(_message);
        OnlineBuffer.HeroToUseID = input_hero_id;
        Action<string> _callback = new Action<string>(UseHeroOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag("unit_upgrade_consume", true);
    }
    
    /// <summary>
    /// Sells a hero. Its ID is kept in OnlineBuffer.HeroToSellID so UnitSellOk can take its items
    /// off and remove it.
    /// </summary>
    public void SellHero(int heroID)
    {
        string cmd_str = "unit_sell";

        if (!IsCommandReady(cmd_str)) return;

        Message _message = new Message();
        _message.Add("cmd_id", "unit_sell");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("user_unit_id", heroID);
        OnlineBuffer.HeroToSellID = heroID;
        DebugOut(_message);
        Action<string> _callback = new Action<string>(UnitSellOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag("unit_sell", true);
    }

    /// <summary>
    /// Removes the consumed hero and then applies the upgrade. If that leaves the team empty while
    /// heroes remain, the first hero is put in the team so battles stay possible.
    /// </summary>
    public void UseHeroOk(string m)
    {
        SetCommandFlag("unit_upgrade_consume", false);
        if (!CheckError(m))
        {

            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            if (OnlineBuffer.HeroToUseID != 0)
            {
                Player.Instance.removeHero(OnlineBuffer.HeroToUseID);
            }
            OnlineBuffer.Instance.ParseHeroUpgrade(N);
			if (Player.Instance.getTeamCount() == 0 && Player.Instance.getHeroesCount() > 0)
			{
				Hero firstHero = Player.Instance.getHeroAtIndex(0);
				Player.Instance.AddToTeam(firstHero);
			}
            OnlineBuffer.Instance.InvokeUpdate();
            if (OnTeamChange != null)
            {
                OnTeamChange();
            }
        }
    }
    /// <summary>
    /// After a sale, every item whose hero entry points at the sold hero is unequipped and returned
    /// to the inventory: its count goes up by one when its itemID is already listed, otherwise it
    /// is listed with count 1. The keys are collected and removed after the loops, because changing
    /// the collection during its own foreach would break the enumeration.
    /// </summary>
    public void UnitSellOk(string m)
    {
        SetCommandFlag("unit_sell", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            OnlineBuffer.Instance.CurrentUserData.CleanHeroes();
            List<int> ingList = new List<int>();
            
            if (OnlineBuffer.HeroToSellID != 0)
            {
                DebugOut(0, "Sell Hero OK" + OnlineBuffer.HeroToSellID);
                foreach(KeyValuePair<int, Item> point in OnlineBuffer.Instance.ClothAtUnit)
                {
                    foreach(KeyValuePair<int, Item.ItemOnHero> item in point.Value.itemsOnHero)
                    {
                        if (item.Value.heroID == OnlineBuffer.HeroToSellID)
                        {
                            item.Value.heroID = 0;
                            item.Value.heroSlot = 0;
                            if ((Player.Instance.ItemsIDs.Contains(point.Value.itemID)))
                            {
                                point.Value.itemCount++;
                            }
                            else
                            {
                                Player.Instance.ItemsIDs.Add(point.Value.itemID);
                                point.Value.itemCount = 1;
                            }
                            ingList.Add(point.Key);
                        }
                    }
                }
                Player.Instance.removeHero(OnlineBuffer.HeroToSellID);
                foreach (int g in ingList)
                    OnlineBuffer.Instance.ClothAtUnit.Remove(g);
               
            }
			if (OnTeamChange != null)
			{
				OnTeamChange();
			}
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }

    #endregion
    #region Hero Hire
    /// <summary>
    /// Starts a scout search for new heroes. The reply's unit list fills the hire offers.
    /// </summary>
    public void HireStart(int hire_id)
    {
		string cmd_str = "unit_create_scout_search";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "unit_create_scout_search");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("scout_id", hire_id);
        DebugOut(_message);
        Action<string> _callback = new Action<string>(HireStartOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag("unit_create_scout_search", true);
    }

    public void HireStartOk(string m)
    {
        SetCommandFlag("unit_create_scout_search", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
                SimpleJSON.JSONNode heroes_node = N["user_units_list"];
            OnlineBuffer.Instance.ParseHireHeroes(heroes_node);
            OnlineBuffer.Instance.OnHireUpdate();
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }
    /// <summary>
    /// Cancels the current scout search. The reply is only logged.
    /// </summary>
    public void AbandonHire()
    {
		string cmd_str = "unit_create_scout_abandon";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "unit_create_scout_abandon");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        DebugOut(_message);
        Action<string> _callback = new Action<string>(AbandonHireOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag("unit_create_scout_abandon", true);
    }

    public void AbandonHireOk(string m)
    {
        SetCommandFlag("unit_create_scout_abandon", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
        }
    }
    /// <summary>
    /// Hires the generated hero gen_unit_id from the current search.
    /// </summary>
    public void BuyHireHero(int hero_id)
    {
		string cmd_str = "unit_create_scout_select";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "unit_create_scout_select");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("gen_unit_id", hero_id);
        DebugOut(_message);
        Action<string> _callback = new Action<string>(BuyHireOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag("unit_create_scout_select", true);
    }

    /// <summary>
    /// A hired hero joins the team only when the team has fewer members than TeamSlots.
    /// </summary>
    public void BuyHireOk(string m)
    {
        SetCommandFlag("unit_create_scout_select", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            Hero bougth_unit = OnlineBuffer.Instance.ParseHeroUpgrade(N);
            if (bougth_unit != null)
            {
				int current_team_size = Player.Instance.getTeamCount();
				if(current_team_size < Player.Instance.TeamSlots)
                	Player.Instance.AddToTeam(bougth_unit);
            }
			if (OnTeamChange != null)
			{
				OnTeamChange();
			}
        }
    }
    /// <summary>
    /// Buys training points. The reply goes to ParseUserUpgrade rather than ParseUserModel.
    /// </summary>
    public void BuyTrainingPoints(int buy_points)
    {
		string cmd_str = "purchase_trainpoints";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "purchase_trainpoints");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("required_points", buy_points);
        DebugOut(_message);
        Action<string> _callback = new Action<string>(BuyTrainingPointsOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag("purchase_trainpoints", true);
    }

    public void BuyTrainingPointsOk(string m)
    {
        SetCommandFlag("purchase_trainpoints", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            OnlineBuffer.Instance.ParseUserUpgrade(N);
        }
    }

    #endregion

    #region HeroUpgradeExpanded
    /// <summary>
    /// Levels up a hero. The tutorial's step 26 finishes as soon as the request is sent.
    /// </summary>
    public void LevelUp(int hero_id)
    {
		string cmd_str = "unit_upgrade_level";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "unit_upgrade_level");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("user_unit_id", hero_id);
        DebugOut(_message);
        Action<string> _callback = new Action<string>(LevelUpOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag("unit_upgrade_level", true);
        if (TutorialController.InProgress && TutorialController.Step == 26)
        {
            TutorialController.Instance.FinishStep(26);
        }
    }
    /// <summary>
    /// On success, shows the hero's new strength, agility and intellect. OnHeroUpgrade is raised
    /// even after an error reply.
    /// </summary>
    public void LevelUpOk(string s)
    {
        SetCommandFlag("unit_upgrade_level", false);
        Hero Upgraded = null;
        if (!CheckError(s))
        {
            DebugOut(2, s);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(s);
            Upgraded = OnlineBuffer.Instance.ParseHeroUpgrade(N);
            CheckTaskUpdate(N);
            if (Upgraded != null)
                HeroWindow.Instance.ShowLevelUpResult(Upgraded.Strength, Upgraded.Agility, Upgraded.Intellect);
        } 
        if (OnHeroUpgrade != null)
        {
            OnHeroUpgrade();
        }
    }


    /// <summary>
    /// Changes a hero's class to classID. OnClassUpdate is raised after the reply whether or not it
    /// held an error.
    /// </summary>
    public void ClassUp(int hero_id, int classID)
    {
		string cmd_str = "unit_upgrade_class";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "unit_upgrade_class");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("user_unit_id", hero_id);
        _message.Add("class_id", classID);
        DebugOut(1, _message.debug_text);
        Action<string> _callback = new Action<string>(ClassUpOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag("unit_upgrade_class", true);
    }
    public void ClassUpOk(string m)
    {
        SetCommandFlag("unit_upgrade_class", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            OnlineBuffer.Instance.ParseHeroUpgrade(N);
        }
        if (OnClassUpdate != null)
        {
            OnClassUpdate();
        }
    }

    #endregion
    #region Battles
    /// <summary>
    /// A team of at least one hero is needed. stat is sent as the player's stats_sum, and the reply
    /// starts the siege battle.
    /// </summary>
    public void StartCityCapture(int city_id, int stat)
    {
        if (Player.Instance.getTeamCount() <= 0)
        {
            Interface.Instance.ShowNotHeroesMessage();
            return;
        }
		string cmd_str = "city_capture_start";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "city_capture_start");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("city_id", city_id);
        _message.Add("stats_sum", stat);
        DebugOut(_message);
        Action<string> _callback = new Action<string>(StartCityCaptureOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag("city_capture_start", true);
    }

    /// <summary>
    /// Marks the returned city as besieged and sets the battle type and the reward from that city's
    /// fields before opening the battle.
    /// </summary>
    public void StartCityCaptureOk(string m)
    {
        SetCommandFlag("city_capture_start", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            SimpleJSON.JSONNode city_node = N["city_model"];
            City _city = OnlineBuffer.Instance.ParseCity(city_node);
            if (_city != null)
            {
                OnlineBuffer.SetCityUnderSiege(_city);
                MainController.CurrentBattle = BattleType.Siege;
				MainController.SetBattleReward(new Reward() { Gold = _city.RewardGold, Crystals = _city.RewardCrystals, Exp = _city.RewardXP });
                Interface.Instance.ToBattle();
            }
        }
    }

    /// <summary>
    /// Fetches the NPCs for a siege event. No IsCommandReady check is made, but the flag is still
    /// set, and GetSiegeEnemyOk clears it.
    /// </summary>
    public void GetSiegeEnemy(int event_id)
    {
        Message _message = new Message();
        _message.Add("cmd_id", "event_siege_npc");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("event_data_id", event_id);
        Action<string> _callback = new Action<string>(GetSiegeEnemyOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag("event_siege_npc", true);
    }
    public void GetSiegeEnemyOk(string m)
    {
        SetCommandFlag("event_siege_npc", false);
        DebugOut(2, m);
        if (!CheckError(m))
        {
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            SimpleJSON.JSONNode event_node = N["event_npc_list"];
            OnlineBuffer.Instance.ParseEventNPCs(event_node);
            if (OnEventLoaded != null)
            {
                OnEventLoaded();
            }
        }
    }
    /// <summary>
    /// Starts a riot battle entirely on the client, with no request. The reward comes from the
    /// city's income, and its RewardXP is given as Glory. Exceptions are reported through SendLog.
    /// </summary>
    public void StartRiotEvent(int city_id)
    {
        try
        {
            if (Player.Instance.getTeamCount() <= 0)
            {
                Interface.Instance.ShowNotHeroesMessage();
                return;
            }
            City _city = WorldController.Instance.GetCity(city_id);
            if (_city != null)
            {
                OnlineBuffer.SetCityUnderSiege(_city);
                MainController.CurrentBattle = BattleType.Riot;
				MainController.SetBattleReward(new Reward() { Gold = _city.GoldIncome, Crystals = _city.CrystalIncome, Glory = _city.RewardXP });
                Interface.Instance.ToBattle();
            }

        }
        catch (Exception)
        {
            SendLog(1, "Exception when starting RIOT event");
        }
    }

    /// <summary>
    /// battle_result (0 for a loss) is kept in OnlineBuffer.LastBattleResult because the reply only
    /// carries new user and city models after a win.
    /// </summary>
    public void FinishCityCapture(int city_id, int battle_result, int stat_sum)
    {
		string cmd_str = "city_capture_finish";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "city_capture_finish");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("user_city_id", city_id);
        _message.Add("is_win", battle_result);
        _message.Add("stats_sum", stat_sum);
        OnlineBuffer.LastBattleResult = battle_result;
        Action<string> _callback = new Action<string>(FinishCityCaptureOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("city_capture_finish", true);
    }

    /// <summary>
    /// Whatever the result, the map is refreshed, the enemy stat sum is reset and the siege is
    /// ended locally.
    /// </summary>
    public void FinishCityCaptureOk(string m)
    {
        SetCommandFlag("city_capture_finish", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            if (OnlineBuffer.LastBattleResult != 0)
            {
                SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
                SimpleJSON.JSONNode user_node = N["user_model"];
                OnlineBuffer.Instance.ParseUserModel(user_node, false);
                SimpleJSON.JSONNode city_node = N["user_city_model"];
                OnlineBuffer.Instance.ParseCity(city_node);
                CheckTaskUpdate(N);
            }
            else
            {
            }
            if (OnMapUpdated != null)
            {
                OnMapUpdated();
            }
            OnlineBuffer.Instance.EnemyStatSum = 0;
            OnlineBuffer.FinishSiege();
        }
    }
    #endregion
    #region Taxes
    /// <summary>
    /// Collects city taxes. The new balances arrive in the user model.
    /// </summary>
    public void CollectTaxes()
    {
		string cmd_str = "city_tax";
		if(!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "city_tax");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        Action<string> _callback = new Action<string>(CollectTaxesOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("city_tax", true);
    }

    public void CollectTaxesOk(string m)
    {
        SetCommandFlag("city_tax", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }
    #endregion
    #region Quests
    /// <summary>
    /// Needs a non-empty team. The reply sets the quest's rewards and opens its battle.
    /// </summary>
    public void StartQuest(int quest_id)
    {
        if (Player.Instance.getTeamCount() <= 0)
        {
            Interface.Instance.ShowNotHeroesMessage();
            return;
        }
		string cmd_str = "quest_start";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "quest_start");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("user_quest_id", quest_id);
        Action<string> _callback = new Action<string>(StartQuestOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("quest_start", true);
    }

    /// <summary>
    /// The returned quest sets the battle reward (gold, crystals, reputation, experience) and
    /// becomes the active quest before the battle opens.
    /// </summary>
    public void StartQuestOk(string m)
    {
        SetCommandFlag("quest_start", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            SimpleJSON.JSONNode quest_node = N["user_quest_model"];
            Quest _quest = OnlineBuffer.Instance.ParseQuest(quest_node);
            OnlineBuffer.Instance.InvokeUpdate();
			MainController.SetBattleReward(new Reward() { Gold = _quest.GoldReward, Crystals = _quest.CrystalReward, Reputation = _quest.ReputationReward, Exp = _quest.ExpReward });
            int quest_id = QuestController.Instance.SelectedQuest;
            OnlineBuffer.SetActiveQuest(_quest);
            MainController.CurrentBattle = BattleType.Quest;
            Interface.Instance.ToBattle();
        }
    }

    /// <summary>
    /// result is sent as is_win. FinishQuests sends 0 for quests left open from an earlier session.
    /// </summary>
    public void FinishQuest(int quest_id, int result)
    {
		string cmd_str = "quest_finish";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "quest_finish");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("user_quest_id", quest_id);
        _message.Add("is_win", result);
        Action<string> _callback = new Action<string>(FinishQuestOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("quest_finish", true);
    }

    /// <summary>
    /// Quest progress is reset before the new list is parsed, so quests missing from the reply do
    /// not remain. An empty "quests" node leaves the list reset.
    /// </summary>
    public void FinishQuestOk(string m)
    {
        SetCommandFlag("quest_finish", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			if (N["user_model"] != null)
			{
				SimpleJSON.JSONNode user_node = N["user_model"];
				OnlineBuffer.Instance.ParseUserModel(user_node, false);
			}
            BalanceController.Instance.ResetQuests();
            if ((N["quests"] != null) && (N["quests"].Count > 0))
            {
                SimpleJSON.JSONNode quest_node = N["quests"];
                OnlineBuffer.Instance.ParseQuests(quest_node);
            }

            if (N["quest_groups"] != null)
            {
                SimpleJSON.JSONNode quest_groups = N["quest_groups"];
                OnlineBuffer.Instance.ParseQuestGroups(quest_groups);
            }

                CheckTaskUpdate(N);
            OnlineBuffer.Instance.InvokeUpdate();
            BalanceController.Instance.UpdateAllIndicators();
        }
    }
    /// <summary>
    /// Refreshes event and city data. Each part of the reply is optional and raises its own event.
    /// </summary>
    public void UpdateEvent()
    {
		string cmd_str = "event_update";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "event_update");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        Action<string> _callback = new Action<string>(UpdateEventOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("event_update", true);
    }
    public void UpdateEventOk(string m)
    {
        SetCommandFlag("event_update", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            if (N["cities"] != null)
            {
                SimpleJSON.JSONNode cities_node = N["cities"];
                OnlineBuffer.Instance.ParseCities(cities_node);
                if (OnMapUpdated != null)
                {
                    OnMapUpdated();
                }
            }
            if (N["events"] != null)
            {
                SimpleJSON.JSONNode events_node = N["events"];
                OnlineBuffer.Instance.ParseEvents(events_node);
                if (OnEventsUpdate != null)
                {
                    OnEventsUpdate();
                }
            }
        }
    }


    /// <summary>
    /// Closes a revolt event. The reply goes to FinishEventOk, which is shared with the exchanges
    /// and sieges.
    /// </summary>
    public void FinishRevolt(int event_id)
    {
		string cmd_str = "event_revolt_finish";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "event_revolt_finish");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("user_event_id", event_id);

        Action<string> _callback = new Action<string>(FinishEventOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("event_revolt_finish", true);
    }
    /// <summary>
    /// Serves four commands and cannot tell which one it answers, so it clears all four flags. A
    /// successful reply marks MainController.CurrentEvent as performed.
    /// </summary>
    public void FinishEventOk(string m)
    {
        SetCommandFlag("event_revolt_finish", false);
        SetCommandFlag("event_exchange_goldtogems", false);
        SetCommandFlag("event_exchange_gemstogold", false);
        SetCommandFlag("event_siege_finish", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            if (N["user_model"] != null)
            {
                SimpleJSON.JSONNode user_node = N["user_model"];
                OnlineBuffer.Instance.ParseUserModel(user_node, false);
                OnlineBuffer.Instance.InvokeUpdate();
            }
            if (MainController.CurrentEvent != null)
            {
                MainController.CurrentEvent.Performed = true;
            }
            if (OnEventFinish != null)
            {
                OnEventFinish();
            }
        }

    }

    /// <summary>
    /// Exchanges gold_value gold for crystals inside the given event.
    /// </summary>
    public void ExchangeGoldToCrystals(int event_id, int gold_value)
    {
		string cmd_str = "event_exchange_goldtogems";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "event_exchange_goldtogems");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("user_event_id", event_id);
        _message.Add("amount_of_gold", gold_value);
        Action<string> _callback = new Action<string>(FinishEventOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("event_exchange_goldtogems", true);
    }
    /// <summary>
    /// Exchanges crystal_value crystals for gold inside the given event.
    /// </summary>
    public void ExchangeCrystalsToGold(int event_id, int crystal_value)
    {
		string cmd_str = "event_exchange_gemstogold";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "event_exchange_gemstogold");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("user_event_id", event_id);
        _message.Add("amount_of_gems", crystal_value);
        Action<string> _callback = new Action<string>(FinishEventOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("event_exchange_gemstogold", true);
    }
	#endregion
	#region Sciences
	/// <summary>
	/// Upgrades a branch of the general science tree.
	/// </summary>
	public void UpgradeGeneralScience(int branch_id)
    {
		string cmd_str = "science_common_upgrade";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "science_common_upgrade");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("branch_upgrade_id", branch_id);
        Action<string> _callback = new Action<string>(UpgradeGeneralScienceOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("science_common_upgrade", true);
    }

    public void UpgradeGeneralScienceOk(string m)
    {
        SetCommandFlag("science_common_upgrade", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            SimpleJSON.JSONNode sci_node = N["science_common"];
            OnlineBuffer.Instance.ParseGeneralScience(sci_node, true);
            OnlineBuffer.Instance.InvokeUpdate();
            if (OnScienceUpdate != null)
            {
                OnScienceUpdate();
            }
        }
    }
    /// <summary>
    /// Upgrades a unit science. The reply's "science_unit" node is optional.
    /// </summary>
    public void UpgradeUnitScience(int branch_id)
    {
		string cmd_str = "science_unit_upgrade";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "science_unit_upgrade");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("unit_upgrade_id", branch_id);
        Action<string> _callback = new Action<string>(UpgradeUnitScienceOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("science_unit_upgrade", true);
    }

    public void UpgradeUnitScienceOk(string m)
    {
        SetCommandFlag("science_unit_upgrade", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            if (N["science_unit"] != null)
            {
                SimpleJSON.JSONNode sci_node = N["science_unit"];
                OnlineBuffer.Instance.ParseUnitScience(sci_node, true);
            }
            OnlineBuffer.Instance.InvokeUpdate();
            if (OnScienceUpdate != null)
            {
                OnScienceUpdate();
            }
        }
    }

    /// <summary>
    /// Picks a unit science skill. Its handler reads the node "unit_sciences", a different key from
    /// the upgrade handler's "science_unit".
    /// </summary>
    public void ChoiceUnitScience(int skill_id)
    {
		string cmd_str = "science_unit_choice";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "science_unit_choice");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("user_science_unit_id", skill_id);
        Action<string> _callback = new Action<string>(ChoiceUnitScienceOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("science_unit_choice", true);
    }

    public void ChoiceUnitScienceOk(string m)
    {
        SetCommandFlag("science_unit_choice", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            string s = "unit_sciences";
            if (N[s] != null)
            {
                SimpleJSON.JSONNode sci_node = N[s];
                OnlineBuffer.Instance.ParseUnitScience(sci_node, true);
            }
            if (OnScienceUpdate != null)
            {
                OnScienceUpdate();
            }
        }
    }

    /// <summary>
    /// Ends an event siege with the battle result. The reply goes to FinishEventOk.
    /// </summary>
    public void FinishSiege(int event_id, int result)
    {
		string cmd_str = "event_siege_finish";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "event_siege_finish");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("user_event_id", event_id);
        _message.Add("is_win", result);
        Action<string> _callback = new Action<string>(FinishEventOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("event_siege_finish", true);
    }
    #endregion
    #region League
    /// <summary>
    /// Needs a non-empty team. The reply is parsed like a tournament update before JoinOk is
    /// called.
    /// </summary>
    public void JoinTournament()
    {
		if (Player.Instance.getTeamCount() <= 0) {
			Interface.Instance.ShowNotHeroesMessage ();
			return;
		}

		string cmd_str = "tournament_join";
		if (!IsCommandReady(cmd_str))
			return;

        Message _message = new Message();
        _message.Add("cmd_id", "tournament_join");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        Action<string> _callback = new Action<string>(JoinTournamentOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("tournament_join", true);
    }

    /// <summary>
    /// JoinOk runs only if the parsed reply put the player into a league, that is CurrentLeague
    /// &gt; 0.
    /// </summary>
    public void JoinTournamentOk(string m)
    {
        SetCommandFlag("tournament_join", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            UpdateTournamentOk(m);
            if (LeagueController.CurrentLeague > 0)
            {
                LeagueController.Instance.JoinOk();
            }
        }
    }

    /// <summary>
    /// The league and the player's place are saved before the request, since the reward reply may
    /// replace the current tournament data.
    /// </summary>
    public void FinishTournament()
    {
		string cmd_str = "tournament_reward";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "tournament_reward");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        DebugOut(_message);

        LeagueController.LastLeagueID = LeagueController.CurrentLeague;
        LeagueController.LastLeaguePlace = LeagueController.Instance.GetPlayerPlace(UserID);

        Action<string> _callback = new Action<string>(FinishTournamentOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag("tournament_reward", true);

        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("LeagueID", "" + LeagueController.CurrentLeague);
        args.Add("Place", "" + LeagueController.LastLeaguePlace);
    }

    /// <summary>
    /// Clan data from the reply is parsed only when the player belongs to a clan.
    /// </summary>
    public void FinishTournamentOk(string m)
    {
        SetCommandFlag("tournament_reward", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            if ((ClanController.Instance.ClanID > 0) && (N["clan_model"] != null))
            {
                SimpleJSON.JSONNode clan_node = N["clan_model"];
                OnlineBuffer.Instance.ParseMyClan(clan_node);
            }
            LeagueController.Instance.FinishTournament();
            if (OnLeagueUpdate != null)
            {
                OnLeagueUpdate();
            }
            CheckTaskUpdate(N);

            OnlineBuffer.Instance.InvokeUpdate();
        }
    }

    /// <summary>
    /// Asks for current tournament standings. The same handler also serves FinishLeagueFight.
    /// </summary>
    public void UpdateTournament()
    {
		string cmd_str = "tournament_update";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "tournament_update");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        Action<string> _callback = new Action<string>(UpdateTournamentOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("tournament_update", true);
    }

    /// <summary>
    /// Shared by tournament updates, fight results and joins, so it clears both the update and
    /// fight-finish flags. Items won in a fight are added from the optional "items" node.
    /// </summary>
    public void UpdateTournamentOk(string m)
    {
        SetCommandFlag("tournament_update", false);
        SetCommandFlag("tournament_fight_finish", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
			if (N["tournament"] != null)
			{
				SimpleJSON.JSONNode tournament_node = N["tournament"];
				if (tournament_node != null)
				{
					OnlineBuffer.Instance.ParseTournament(tournament_node);
				}
			}

            if (N["items"] != null)
            {

                OnlineBuffer.Instance.ParseItemReward(N["items"]);
            }

            if ((ClanController.Instance.ClanID > 0) && (N["clan_model"] != null))
            {
                SimpleJSON.JSONNode clan_node = N["clan_model"];
                OnlineBuffer.Instance.ParseMyClan(clan_node);
            }
            CheckTaskUpdate(N);

            if (OnLeagueUpdate != null)
            {
                OnLeagueUpdate();
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }

    private void CheckTournamentFinish()
    {
    }

    /// <summary>
    /// Needs a non-empty team. The reply's opponent becomes CurrentEnemy for a league PvP battle.
    /// </summary>
    public void SearchLeagueFight()
    {
        if (Player.Instance.getTeamCount() <= 0)
        {
            Interface.Instance.ShowNotHeroesMessage();
            return;
        }
		string cmd_str = "tournament_fight_search";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "tournament_fight_search");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        Action<string> _callback = new Action<string>(SearchLeagueFightOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("tournament_fight_search", true);
    }
    /// <summary>
    /// Opponent items are parsed before the opponent model. The reward uses the current league's
    /// win values and the fixed league PvP experience.
    /// </summary>
    public void SearchLeagueFightOk(string m)
    {
        SetCommandFlag("tournament_fight_search", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            SimpleJSON.JSONNode enemy_node = N["opponent_model"];
            OnlineBuffer.Instance.ParseEnemyItems(N["opponent_model"]["items"]);
            OnlineBuffer.Instance.ParseEnemyModel(enemy_node, false);
            if (OnlineBuffer.Instance.CurrentEnemy != null)
            {
                MainController.CurrentBattle = BattleType.PVPLeague;
                LeagueStat _league = BalanceController.Instance.GetLeague(LeagueController.CurrentLeague);
                MainController.SetBattleReward(new Reward() { Gold = _league.FightWin.Gold, Crystals = _league.FightWin.Crystal, Exp = BalanceController.LeaguePvpExp });
                Interface.Instance.CloseAllWindows();
                Interface.Instance.BattlePanel.GetComponent<BattlePanel>().windowFrom = BattlePanel.WindowFromID.LEAGUE;
                Interface.Instance.OpenPVPBattleStart();
            }
        }
    }

    /// <summary>
    /// Sets up a rush battle with a fixed reward of 100 gold, 100 crystals and 1000 experience. The
    /// battle only starts when the enemy has a team and CurrentEnemy is set. An empty enemy team
    /// shows a message instead.
    /// </summary>
    public void StartRushFight()
    {
        if (OnlineBuffer.Instance.CurrentEnemy != null)
        {
            MainController.CurrentBattle = BattleType.Rush;
            MainController.SetBattleReward(new Reward() { Gold = 100, Crystals = 100, Exp = 1000 });
            Interface.Instance.CloseAllWindows();
            Interface.Instance.BattlePanel.GetComponent<BattlePanel>().windowFrom = BattlePanel.WindowFromID.LEAGUE;
        }
        if (OnlineBuffer.Instance.EnemyTeam.Count > 0)
        {
            if (OnlineBuffer.Instance.CurrentEnemy != null)
            {
                Interface.Instance.ToBattle();
            }
        }
        else
        {
            SendLog(2, "ENEMY HAVE NO TEAM!!! CANNOT START BATTLE");
            Interface.Instance.ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage, TextController.Instance.getText("msg.league.1"));
        }
    }
    /// <summary>
    /// Starts the league battle prepared by SearchLeagueFightOk, or shows a message when the enemy
    /// team is empty.
    /// </summary>
    public void StartLeagueBattle()
    {
        if (OnlineBuffer.Instance.EnemyTeam.Count > 0)
        {
            if (OnlineBuffer.Instance.CurrentEnemy != null)
            {
                Interface.Instance.ToBattle();
            }
        }
        else
        {
            SendLog(2, "ENEMY HAVE NO TEAM!!! CANNOT START BATTLE");
            Interface.Instance.ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage, TextController.Instance.getText("msg.league.1"));
        }
    }
    /// <summary>
    /// Sends a league fight result. The reply goes to UpdateTournamentOk, which clears this
    /// command's flag.
    /// </summary>
    public void FinishLeagueFight(int enemy_id, int result)
    {
		string cmd_str = "tournament_fight_finish";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "tournament_fight_finish");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("opponent_id", enemy_id);
        _message.Add("is_win", result);
        Action<string> _callback = new Action<string>(UpdateTournamentOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("tournament_fight_finish", true);
    }
    /// <summary>
    /// Starts the clan battle prepared by SearchClanWarFightOk, on the same rules as
    /// StartLeagueBattle.
    /// </summary>
    public void StartClanBattle()
    {
        if (OnlineBuffer.Instance.EnemyTeam.Count > 0)
        {
            if (OnlineBuffer.Instance.CurrentEnemy != null)
            {
                Interface.Instance.ToBattle();
            }
        }
        else
        {
            SendLog(2, "ENEMY HAVE NO TEAM!!! CANNOT START BATTLE");
            Interface.Instance.ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage, TextController.Instance.getText("msg.league.1"));
        }
    }
    #endregion
    #region Clans
    /// <summary>
    /// Creates a clan with name, description, join type, minimum trophies and country. The reply
    /// goes to EditClanOk.
    /// </summary>
    public void CreateClan(string n, string description, int join_type, int min_glory, int country_id)
    {
		string cmd_str = "clan_create";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "clan_create");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("name", n);
        _message.Add("description", description);
        _message.Add("join_type", join_type);
        _message.Add("join_min_trophies", min_glory);
		_message.Add ("country_id", country_id);
        Action<string> _callback = new Action<string>(EditClanOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("clan_create", true);
    }

    /// <summary>
    /// Shared by create, edit, join and member changes, so it clears the create, edit and join
    /// flags. Clan war data is parsed only when the reply also holds a clan model.
    /// </summary>
    public void EditClanOk(string m)
    {
        SetCommandFlag("clan_create", false);
        SetCommandFlag("clan_edit", false);
        SetCommandFlag("clan_join", false);

        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            if (N["clan_model"] != null)
            {
                OnlineBuffer.Instance.ParseMyClan(N["clan_model"]);
                if (N["clan_war_zone"] != null)
                {
                    SimpleJSON.JSONNode cw = N["clan_war_zone"];
                    OnlineBuffer.Instance.ParseClanWar(cw);
                }
            }

            CheckTaskUpdate(N);

            if (OnClanUpdate != null)
            {
                OnClanUpdate();
            }

            OnlineBuffer.Instance.InvokeUpdate();
         }
    }

    /// <summary>
    /// Edits the player's clan with the same fields as CreateClan.
    /// </summary>
    public void EditClan(string n, string desc, int join_type, int min_glory, int country_id)
    {
		string cmd_str = "clan_edit";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "clan_edit");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("name", n);
        _message.Add("description", desc);
        _message.Add("join_type", join_type);
        _message.Add("join_min_trophies", min_glory);
		_message.Add ("country_id", country_id);
        Action<string> _callback = new Action<string>(EditClanOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("clan_edit", true);
    }

    /// <summary>
    /// Requests the general clan list shown by the OnClanListUpdate listeners.
    /// </summary>
    public void ClanList()
    {
		string cmd_str = "clan_list";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "clan_list");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        Action<string> _callback = new Action<string>(ClanListOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("clan_list", true);
    }

    public void ClanListOk(string m)
    {
        SetCommandFlag("clan_list", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            SimpleJSON.JSONNode clanlist_node = N["clans_list"];
            OnlineBuffer.Instance.ParseClanList(clanlist_node);
            if (OnClanListUpdate != null)
            {
                OnClanListUpdate();
            }

        }

    }
    /// <summary>
    /// Joins a clan. On success JoinClanOK closes the search and stats windows and opens the
    /// player's clan.
    /// </summary>
    public void ClanJoin(int clanID)
    {
		string cmd_str = "clan_join";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "clan_join");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("clan_id", clanID);
        Action<string> _callback = new Action<string>(JoinClanOK);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("clan_join", true);
    }
    /// <summary>
    /// EditClanOk runs only after this check has passed, so it parses the same reply again without
    /// error.
    /// </summary>
    public void JoinClanOK(string m)
    {
        SetCommandFlag("clan_join", false);
        if (!CheckError(m))
        {
            EditClanOk(m);
            Interface.Instance.CloseClanSearch();
            Interface.Instance.CloseClanStats();
            Interface.Instance.OpenMyClan();
        }
    }
    /// <summary>
    /// Leaves the clan. The reply's user model is applied before local clan data is cleared.
    /// </summary>
    public void ClanLeave()
    {
		string cmd_str = "clan_leave";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "clan_leave");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        Action<string> _callback = new Action<string>(ClanLeaveOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("clan_leave", true);
    }

    public void ClanLeaveOk(string m)
    {
        SetCommandFlag("clan_leave", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            OnlineBuffer.Instance.InvokeUpdate();
            OnlineBuffer.Instance.CleanClanInfo();
            if (OnClanUpdate != null)
            {
                OnClanUpdate();
            }
        }
    }

    /// <summary>
    /// Searches clans by name and by level, glory, member, join-type, trophy and country filters.
    /// The results raise OnClanSearchUpdate.
    /// </summary>
    public void ClanSearch(string clan_name, int min_level, int max_level, int min_glory, int max_glory, int min_members, int max_members, int join_type, int min_join_glory, int country_id)
    {
		string cmd_str = "clan_search";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", cmd_str);
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("name", clan_name);
        _message.Add("min_level", min_level);
        _message.Add("max_level", max_level);
        _message.Add("min_glory", min_glory);
        _message.Add("max_glory", max_glory);
        _message.Add("min_members", min_members);
        _message.Add("max_members", max_members);
        _message.Add("join_type", join_type);
        _message.Add("join_min_trophies", min_join_glory);
		_message.Add ("country_id", country_id);

        Action<string> _callback = new Action<string>(ClanSearchOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("clan_search", true);
    }

    public void ClanSearchOk(string m)
    {
        SetCommandFlag("clan_search", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            SimpleJSON.JSONNode clanlist_node = N["clans_list"];
            OnlineBuffer.Instance.ParseClanSearch(clanlist_node);
            if (OnClanSearchUpdate != null)
            {
                OnClanSearchUpdate();
            }
        }
    }

    /// <summary>
    /// Promote, demote and kick below all answer through ClanMemberChangeOk and the updated clan
    /// model.
    /// </summary>
    public void PromoteClanMember(int member_id)
    {
		string cmd_str = "clan_member_promote";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "clan_member_promote");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("clan_member_id", member_id);

        Action<string> _callback = new Action<string>(ClanMemberChangeOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("clan_member_promote", true);
    }
    public void DemoteClanMember(int member_id)
    {
		string cmd_str = "clan_member_demote";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "clan_member_demote");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("clan_member_id", member_id);

        Action<string> _callback = new Action<string>(ClanMemberChangeOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("clan_member_demote", true);
    }

    public void KickClanMember(int member_id)
    {
		string cmd_str = "clan_member_kick";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "clan_member_kick");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("clan_member_id", member_id);

        Action<string> _callback = new Action<string>(ClanMemberChangeOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("clan_member_kick", true);
    }

    /// <summary>
    /// Clears the flags of all three member commands, since it cannot tell which one it answers,
    /// then parses the reply as a clan update.
    /// </summary>
    public void ClanMemberChangeOk(string m)
    {
        SetCommandFlag("clan_member_promote", false);
        SetCommandFlag("clan_member_demote", false);
        SetCommandFlag("clan_member_kick", false);
        EditClanOk(m);
    }

    /// <summary>
    /// Loads a clan's members. The reply may describe the player's own clan or another one.
    /// </summary>
    public void GetClanMembers(int clan_id)
    {
		string cmd_str = "clan_get_members";
		if (!IsCommandReady(cmd_str))
			return;

        Message _message = new Message();
        _message.Add("cmd_id", cmd_str);
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("clan_id", clan_id);

        Action<string> _callback = new Action<string>(GetClanMembersOK);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("clan_get_members", true);
    }

    /// <summary>
    /// The reply's "clans_list" node holds one clan. Its id decides whether it updates the player's
    /// own clan or is stored as another clan.
    /// </summary>
    public void GetClanMembersOK(string m)
    {
        SetCommandFlag("clan_get_members", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            if (N["user_model"] != null)
            {
                SimpleJSON.JSONNode user_node = N["user_model"];
                OnlineBuffer.Instance.ParseUserModel(user_node, false);
            }
            if (N["clans_list"] != null)
            {
                SimpleJSON.JSONNode info_node = N["clans_list"];
                int _id = info_node["id"].AsInt;
                if (_id == ClanController.Instance.ClanID)
                {
                    OnlineBuffer.Instance.ParseMyClan(info_node);
                }
                else
                {
                    OnlineBuffer.Instance.ParseOtherClan(info_node, true);
                }
            }

            if (OnClanUpdate != null)
            {
                OnClanUpdate();
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }

    #endregion
    #region Sciences Extended
    /// <summary>
    /// Upgrades a stat science branch. The reply's "science_skill" node updates the tree.
    /// </summary>
    public void UpgradeStatScience(int branch_id)
    {
		string cmd_str = "science_skill_upgrade";
		if (!IsCommandReady(cmd_str))
			return;
        Message _message = new Message();
        _message.Add("cmd_id", "science_skill_upgrade");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("skill_branch_id", branch_id);
        Action<string> _callback = new Action<string>(UpgradeStatScienceOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("science_skill_upgrade", true);
    }

    public void UpgradeStatScienceOk(string m)
    {
        SetCommandFlag("science_skill_upgrade", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            SimpleJSON.JSONNode sci_node = N["science_skill"];
            OnlineBuffer.Instance.ParseStatScience(sci_node, true);
            if (OnScienceUpdate != null)
            {
                OnScienceUpdate();
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }
    /// <summary>
    /// Upgrades a fight science. The reply node is named "fight_sciences".
    /// </summary>
    public void UpgradeBattleScience(int science_id)
    {
		string cmd_str = "science_fight_upgrade";
		if (!IsCommandReady(cmd_str))
			return;

        Message _message = new Message();
        _message.Add("cmd_id", "science_fight_upgrade");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("fight_upgrade_id", science_id);
        Action<string> _callback = new Action<string>(UpgradeBattleScienceOK);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("science_fight_upgrade", true);
    }
    public void UpgradeBattleScienceOK(string m)
    {
        SetCommandFlag("science_fight_upgrade", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            SimpleJSON.JSONNode sci_node = N["fight_sciences"];
            OnlineBuffer.Instance.ParseBattleScience(sci_node, true);
            if (OnScienceUpdate != null)
            {
                OnScienceUpdate();
            }
            CheckTaskUpdate(N);
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }
    /// <summary>
    /// Makes a choice in a fight science. choice is sent together with the player's fight science
    /// ID.
    /// </summary>
    public void ChoiceBattleScience(int dynamic_id, int choice)
    {
		string cmd_str = "science_fight_choice";
		if (!IsCommandReady(cmd_str))
			return;

        Message _message = new Message();
        _message.Add("cmd_id", "science_fight_choice");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("user_science_fight_id", dynamic_id);
        _message.Add("choice", choice);
        Action<string> _callback = new Action<string>(ChoiceBattleScienceOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("science_fight_choice", true);
    }
    public void ChoiceBattleScienceOk(string m)
    {
        SetCommandFlag("science_fight_choice", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            SimpleJSON.JSONNode sci_node = N["fight_sciences"];
            OnlineBuffer.Instance.ParseBattleScience(sci_node, true);
            if (OnScienceUpdate != null)
            {
                OnScienceUpdate();
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }
    #endregion

    #region BUY
    /// <summary>
    /// Sends an Android store purchase for server checking. Receipt and signature are
    /// Base64-encoded with EasyCrypt. No busy flag is set, and buyRespronce clears the flag under
    /// purshaseCommand.
    /// </summary>
    public void buyItem(string signed_data, string receipt)
    {
        purshaseCommand = "inapp_android";

        if (!IsCommandReady(purshaseCommand)) return;

        Message _message = new Message();
        _message.Add("cmd_id", purshaseCommand);
        _message.Add("auth_key", AuthKey);

        _message.Add("user_id", UserID.ToString());

        _message.Add("receipt", EasyCrypt(receipt));
        _message.Add("signed_data", EasyCrypt(signed_data));

        Action<string> _callback = new Action<string>(buyRespronce);
        StartCoroutine(Request(_message, _callback));
    }

    /// <summary>
    /// Buys a stock offer on Android. The package name is kept for EndTransaction once the reply
    /// arrives.
    /// </summary>
    public void buyActionItemAndroid(int stockID, string signed_data, string receipt, string package_name)
    {
        purshaseCommand = "inapp_stock_android";

        if (!IsCommandReady(purshaseCommand)) return;
        LastActionPackage = package_name;
        Message _message = new Message();
        _message.Add("cmd_id", purshaseCommand);
        _message.Add("auth_key", AuthKey);

        _message.Add("user_id", UserID.ToString());

        _message.Add("receipt", EasyCrypt(receipt));
        _message.Add("signed_data", EasyCrypt(signed_data));
     
        _message.Add("user_stock_id", stockID);
        Action<string> _callback = new Action<string>(buyActionResponce);
        StartCoroutine(Request(_message, _callback));
    }
    /// <summary>
    /// Buys a stock offer on Windows. The transaction ID and package name are sent instead of a
    /// receipt.
    /// </summary>
    public void buyActionItemWindows(int stockID, string package_name, string transaction_id)
    {
        purshaseCommand = "inapp_stock_windows";

        if (!IsCommandReady(purshaseCommand)) return;
        LastActionPackage = package_name;
        Message _message = new Message();
        _message.Add("cmd_id", purshaseCommand);
        _message.Add("auth_key", AuthKey);

        _message.Add("user_id", UserID.ToString());

        _message.Add("user_stock_id", stockID);
        _message.Add("package_id", package_name);
        _message.Add("transaction_id", transaction_id);

        Action<string> _callback = new Action<string>(buyActionResponce);
        StartCoroutine(Request(_message, _callback));
    }
  

    /// <summary>
    /// Applies a stock purchase and ends the store transaction when the reply holds a user model.
    /// The finally block runs after errors and exceptions too: it saves the stock as bought under
    /// "stock" plus its id (for example "stock5" = 1), hides the offer and closes its windows.
    /// </summary>
    public void buyActionResponce(string result)
    {
        SetCommandFlag(purshaseCommand, false);
        try
        {
            if (!CheckError(result))
            {
                SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(result);
                if (N["user_model"] != null)
                {
                    SimpleJSON.JSONNode user_node = N["user_model"];
                    OnlineBuffer.Instance.ParseUserModel(user_node, false);
					if (N["heroes_list"] != null)
					{
						SimpleJSON.JSONNode heroes_node = N["heroes_list"];
						OnlineBuffer.Instance.ParseActionHero(heroes_node);
					}
					OnlineBuffer.Instance.InvokeUpdate();
					if (OnTeamChange != null)
					{
						OnTeamChange();
					}
					ShopController.Instance.EndTransaction(LastActionPackage);
                }
            }
        }
        finally
        {
            PlayerPrefs.SetInt("stock" + OnlineBuffer.Instance.LastStock.stockId, 1);
            OnlineBuffer.StockAvaliable = false;
            Interface.Instance.CloseSharesWindow();
            Stock.Instance.CloseButton();
        }

    }

    /// <summary>
    /// Applies an in-app purchase and ends the store transaction with the reply's product_id.
    /// </summary>
    public void buyRespronce(string result)
    {
        SetCommandFlag(purshaseCommand, false);
        DebugOut(2, " InAppAnswer all" + result);
        if (!CheckError(result))
        {
            DebugOut(2, result);

            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(result);
            if (N["user_model"] != null)
            {
                SimpleJSON.JSONNode user_node = N["user_model"];
                OnlineBuffer.Instance.ParseUserModel(user_node, false);
                OnlineBuffer.Instance.InvokeUpdate();
				ShopController.Instance.EndTransaction (N ["product_id"].Value);
            }
        }
    }
    #endregion

    #region CLAN
    /// <summary>
    /// Fetches the clan invites sent to the player. ClanChatOK calls this after each clan chat
    /// reply.
    /// </summary>
    public void GetClanInvites()
    {
		string cmd_str = "clan_invite_get";
		if (!IsCommandReady(cmd_str))
			return;

        Message _message = new Message();
        _message.Add("cmd_id", "clan_invite_get");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        Action<string> _callback = new Action<string>(GetClanInvitesOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("clan_invite_get", true);
    }
    public void GetClanInvitesOk(string m)
    {
        SetCommandFlag("clan_invite_get", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            if (N["user_model"] != null)
            {
                SimpleJSON.JSONNode user_node = N["user_model"];
                OnlineBuffer.Instance.ParseUserModel(user_node, false);
            }
            SimpleJSON.JSONNode info_node = N["clan_invites"];
            if (info_node != null)
            {
                OnlineBuffer.Instance.ParseClanInvites(info_node);
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }

    /// <summary>
    /// Fetches the join requests for the player's clan. ClanChatOK calls this too.
    /// </summary>
    public void GetClanRequests()
    {
		string cmd_str = "clan_request_get";
		if (!IsCommandReady(cmd_str))
			return;

        Message _message = new Message();
        _message.Add("cmd_id", "clan_request_get");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        Action<string> _callback = new Action<string>(GetClanRequestsOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("clan_request_get", true);
    }
    public void GetClanRequestsOk(string m)
    {
        SetCommandFlag("clan_request_get", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            if (N["user_model"] != null)
            {
                SimpleJSON.JSONNode user_node = N["user_model"];
                OnlineBuffer.Instance.ParseUserModel(user_node, false);
            }
            SimpleJSON.JSONNode info_node = N["clan_requests"];
            if (info_node != null)
            {
                OnlineBuffer.Instance.ParseClanRequests(info_node);
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }

    void Update()
    {
    }
    #endregion

    /// <summary>
    /// Invites user_id to the player's clan with a message.
    /// </summary>
    public void SendClanInvite(int user_id, string message)
    {
		string cmd_str = "clan_invite_send";
		if (!IsCommandReady(cmd_str))
			return;

        Message _message = new Message();
        _message.Add("cmd_id", "clan_invite_send");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("target_user_id", user_id);
        _message.Add("message", message);
        Action<string> _callback = new Action<string>(ClanInviteSendOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("clan_invite_send", true);
    }
    public void ClanInviteSendOk(string m)
    {
        SetCommandFlag("clan_invite_send", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            if (N["user_model"] != null)
            {
                SimpleJSON.JSONNode user_node = N["user_model"];
                OnlineBuffer.Instance.ParseUserModel(user_node, false);
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }


    /// <summary>
    /// Declines an invite. The reply carries the remaining invites.
    /// </summary>
    public void ClanInviteDecline(int invite_id)
    {
		string cmd_str = "clan_invite_decline";
		if (!IsCommandReady(cmd_str))
			return;

        Message _message = new Message();
        _message.Add("cmd_id", "clan_invite_decline");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("clan_invite_id", invite_id);
        Action<string> _callback = new Action<string>(ClanInviteDeclineOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("clan_invite_decline", true);
    }
    public void ClanInviteDeclineOk(string m)
    {
        SetCommandFlag("clan_invite_decline", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            if (N["user_model"] != null)
            {
                SimpleJSON.JSONNode user_node = N["user_model"];
                OnlineBuffer.Instance.ParseUserModel(user_node, false);
            }
            SimpleJSON.JSONNode info_node = N["clan_invites"];
            if (info_node != null)
            {
                OnlineBuffer.Instance.ParseClanInvites(info_node);
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }

    /// <summary>
    /// Accepts an invite. The reply may carry the new clan, the remaining invites and task
    /// progress.
    /// </summary>
    public void ClanInviteAccept(int invite_id)
    {
		string cmd_str = "clan_invite_accept";
		if (!IsCommandReady(cmd_str))
			return;

        Message _message = new Message();
        _message.Add("cmd_id", "clan_invite_accept");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("clan_invite_id", invite_id);
        Action<string> _callback = new Action<string>(ClanInviteAcceptOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("clan_invite_accept", true);
    }
    public void ClanInviteAcceptOk(string m)
    {
        SetCommandFlag("clan_invite_accept", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            if (N["user_model"] != null)
            {
                SimpleJSON.JSONNode user_node = N["user_model"];
                OnlineBuffer.Instance.ParseUserModel(user_node, false);
            }
            if (N["clan_model"] != null)
            {
                OnlineBuffer.Instance.ParseMyClan(N["clan_model"]);
            }
            SimpleJSON.JSONNode info_node = N["clan_invites"];
            if (info_node != null)
            {
                OnlineBuffer.Instance.ParseClanInvites(info_node);
            }
            CheckTaskUpdate(N);

            if (OnClanUpdate != null)
            {
                OnClanUpdate();
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }

    /// <summary>
    /// Asks to join clan_id with a fixed message text.
    /// </summary>
    public void ClanSendRequest(int clan_id)
    {
		string cmd_str = "clan_request_send";
		if (!IsCommandReady(cmd_str))
			return;

        Message _message = new Message();
        _message.Add("cmd_id", "clan_request_send");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("target_clan_id", clan_id);
        _message.Add("message", "Please take me to the clan ");
        Action<string> _callback = new Action<string>(ClanSendRequestOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("clan_request_send", true);
    }

    public void ClanSendRequestOk(string m)
    {
        SetCommandFlag("clan_request_send", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            if (N["user_model"] != null)
            {
                SimpleJSON.JSONNode user_node = N["user_model"];
                OnlineBuffer.Instance.ParseUserModel(user_node, false);
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }

    /// <summary>
    /// Accepts a join request. The reply updates the clan and the remaining requests.
    /// </summary>
    public void ClanAcceptRequest(int request_id)
    {
		string cmd_str = "clan_request_accept";
		if (!IsCommandReady(cmd_str))
			return;

        Message _message = new Message();
        _message.Add("cmd_id", "clan_request_accept");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("clan_request_id", request_id);
        Action<string> _callback = new Action<string>(ClanAcceptRequestOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("clan_request_accept", true);
    }
    public void ClanAcceptRequestOk(string m)
    {
        SetCommandFlag("clan_request_accept", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            if (N["user_model"] != null)
            {
                SimpleJSON.JSONNode user_node = N["user_model"];
                OnlineBuffer.Instance.ParseUserModel(user_node, false);
            }
            if (N["clan_model"] != null)
            {
                OnlineBuffer.Instance.ParseMyClan(N["clan_model"]);
            }
            SimpleJSON.JSONNode info_node = N["clan_requests"];
            if (info_node != null)
            {
                OnlineBuffer.Instance.ParseClanRequests(info_node);
            }
            if (OnClanUpdate != null)
            {
                OnClanUpdate();
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }

    /// <summary>
    /// Declines a join request. The reply updates the remaining requests.
    /// </summary>
    public void ClanDeclineRequest(int request_id)
    {
		string cmd_str = "clan_request_decline";
		if (!IsCommandReady(cmd_str))
			return;

        Message _message = new Message();
        _message.Add("cmd_id", "clan_request_decline");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("clan_request_id", request_id);
        Action<string> _callback = new Action<string>(ClanDeclineRequestOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("clan_request_decline", true);
    }
    public void ClanDeclineRequestOk(string m)
    {
        SetCommandFlag("clan_request_decline", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            if (N["user_model"] != null)
            {
                SimpleJSON.JSONNode user_node = N["user_model"];
                OnlineBuffer.Instance.ParseUserModel(user_node, false);
            }
            SimpleJSON.JSONNode info_node = N["clan_requests"];
            if (info_node != null)
            {
                OnlineBuffer.Instance.ParseClanRequests(info_node);
            }
            if (OnClanUpdate != null)
            {
                OnClanUpdate();
            }
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }

    /// <summary>
    /// Buys one more team slot. While the tutorial runs, its step 27 finishes on success.
    /// </summary>
    public void BuyTeamSlot()
    {
		string cmd_str = "purchase_teamlimit";
		if (!IsCommandReady(cmd_str))
			return;

        Message _message = new Message();
        _message.Add("cmd_id", "purchase_teamlimit");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        Action<string> _callback = new Action<string>(BuyTeamSlotOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag("purchase_teamlimit", true);
    }
    public void BuyTeamSlotOk(string m)
    {
        SetCommandFlag("purchase_teamlimit", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            if (N["user_model"] != null)
            {
                SimpleJSON.JSONNode user_node = N["user_model"];
                OnlineBuffer.Instance.ParseUserModel(user_node, false);
            }
            OnlineBuffer.Instance.InvokeUpdate();
            if (TutorialController.InProgress)
            {
                TutorialController.Instance.FinishStep(27);
            }
        }
    }

	#region Chat messages
	/// <summary>
	/// Polls all three chat channels. Each has its own flag, so a channel still waiting is skipped
	/// without blocking the others.
	/// </summary>
	public void UpdateChat()
	{
		GlobalChatGet ();
		ClanChatGet ();
		CountryChatGet ();
	}

	/// <summary>
	/// Sends a global chat message. The reply is handled like a fetch, so the channel refreshes at
	/// once.
	/// </summary>
	public void GlobalChatSend(string message)
	{
		string cmd_str = "chat_global_send";
		if (!IsCommandReady(cmd_str))
			return;

		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		_message.Add("message", message );
		Action<string> _callback = new Action<string>(GlobalChatSendOK);
		StartCoroutine(Request(_message, _callback));

		SetCommandFlag(cmd_str, true);
	}


	void GlobalChatSendOK(string m)
	{
		SetCommandFlag("chat_global_send", false);
		GlobalChatOK (m);
	}

	public void GlobalChatGet()
	{
		string cmd_str = "chat_global_get";
		if (!IsCommandReady(cmd_str))
			return;

		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		Action<string> _callback = new Action<string>(GlobalChatGetOK);
		StartCoroutine(Request(_message, _callback));

		SetCommandFlag(cmd_str, true);
	}

	void GlobalChatGetOK(string m)
	{
		SetCommandFlag("chat_global_get", false);
		GlobalChatOK (m);
	}

	/// <summary>
	/// Shared by the global send and fetch replies, and notifies chat listeners after parsing
	/// messages.
	/// </summary>
	void GlobalChatOK(string m)
	{
		if (!CheckError(m))
		{
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			if (N["messages"] != null){
				ChatController.Instance.UpdateGlobalMessage(N["messages"]);
			}
			OnlineBuffer.Instance.InvokeUpdateChat();
		}
	}

	/// <summary>
	/// Sends a clan chat message.
	/// </summary>
	public void ClanChatSend(string message)
	{
		string cmd_str = "chat_clan_send";
		if (!IsCommandReady(cmd_str))
			return;

		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		_message.Add("message", message);
		Action<string> _callback = new Action<string>(ClanChatSendOK);
		StartCoroutine(Request(_message, _callback));
		DebugOut(_message);
		SetCommandFlag(cmd_str, true);
	}

	void ClanChatSendOK(string m)
	{
		SetCommandFlag("chat_clan_send", false);
		ClanChatOK (m);
	}

	public void ClanChatGet()
	{
		string cmd_str = "chat_clan_get";
		if (!IsCommandReady(cmd_str))
			return;

		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		Action<string> _callback = new Action<string>(ClanChatGetOK);
		StartCoroutine(Request(_message, _callback));

		SetCommandFlag(cmd_str, true);
	}

	void ClanChatGetOK(string m)
	{
		SetCommandFlag("chat_clan_get", false);
		ClanChatOK (m);
	}

	/// <summary>
	/// Shared by the clan send and fetch replies. Invites and requests are requested after every
	/// reply, including error replies.
	/// </summary>
	void ClanChatOK(string m)
	{
		if (!CheckError(m))
		{
            DebugOut(2, "ClanChatOK");
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			if (N["messages"] != null){
				ChatController.Instance.UpdateClanMessage(N["messages"]);
			}
			OnlineBuffer.Instance.InvokeUpdateChat();
		}
        GetClanInvites();
        GetClanRequests();
	}

	/// <summary>
	/// Sends a message to the chat of the current language, selected by the locale key.
	/// </summary>
	public void CountryChatSend(string message)
	{
		string cmd_str = "chat_locale_send";
		if (!IsCommandReady(cmd_str))
			return;

		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
        _message.Add("locale", CurrentLocalization);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		_message.Add("message", message);
		Action<string> _callback = new Action<string>(CountryChatSendOK);
		StartCoroutine(Request(_message, _callback));
		DebugOut(_message);
		SetCommandFlag(cmd_str, true);
	}

	void CountryChatSendOK(string m)
	{
		SetCommandFlag("chat_locale_send", false);
		CountryChatOK (m);
	}

	public void CountryChatGet()
	{
		string cmd_str = "chat_locale_get";
		if (!IsCommandReady(cmd_str))
			return;

		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("locale", CurrentLocalization);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		Action<string> _callback = new Action<string>(CountryChatGetOK);
		StartCoroutine(Request(_message, _callback));

		SetCommandFlag(cmd_str, true);
	}

	void CountryChatGetOK(string m)
	{
		SetCommandFlag("chat_locale_get", false);
		CountryChatOK (m);
	}

	/// <summary>
	/// Shared by the country send and fetch replies.
	/// </summary>
	void CountryChatOK(string m)
	{
		if (!CheckError(m))
		{
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			if (N["messages"] != null){
				ChatController.Instance.UpdateCountryMessage(N["messages"]);
			}
			OnlineBuffer.Instance.InvokeUpdateChat();
		}
	}
	#endregion

	/// <summary>
	/// The caller supplies the rating cmd_id. It is remembered so the reply clears the right flag.
	/// </summary>
	public void RatingUsersGet(string get)
	{
		lastRatingCommand = get;
		string cmd_str = lastRatingCommand;
		if (!IsCommandReady(cmd_str))
			return;

		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		Action<string> _callback = new Action<string>(RatingUsersGetOK);
		StartCoroutine(Request(_message, _callback));

		SetCommandFlag(cmd_str, true);
	}

	void RatingUsersGetOK(string m)
	{
		SetCommandFlag(lastRatingCommand, false);
		RatingUsersOK (m);
	}

	void RatingUsersOK(string m)
	{
		if (!CheckError(m))
		{
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			if (N["users_list"] != null){
				RatingWindow.Instance.getUsers(N["users_list"]);
			}
		}
	}
	/// <summary>
	/// Searches for a rush opponent.
	/// </summary>
	public void RushSearch()
	{
		string cmd_str = "rush_search";
		if (!IsCommandReady(cmd_str))
			return;
		
		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		Action<string> _callback = new Action<string>(RushSearchGetOK);
		StartCoroutine(Request(_message, _callback));
		DebugOut(_message);
		SetCommandFlag(cmd_str, true);
	}
	
	void RushSearchGetOK(string m)
	{
		SetCommandFlag("rush_search", false);
		RushSearchOK (m);
	}
	
	/// <summary>
	/// A "no opponent" reply is recognised by its text before CheckError, so it opens its own
	/// window. Other errors close the shield window. Success sets openTime to the server time and
	/// shows the result.
	/// </summary>
	void RushSearchOK(string m)
	{
		if (m.Contains("Can't find opponent for rush"))
		{
			Interface.Instance.ShowRushNotVictimFound();
		}
		else if(!CheckError(m))
		{
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			if (N != null){
				OnlineBuffer.Instance.ParseUserModel(N["user_model"], false);
				OnlineBuffer.Instance.InvokeUpdate();
				RushController.Instance.openTime = OnlineBuffer.ServerTime;
				Interface.Instance.OpenRushWindow();
				RushController.Instance.ViewSearchResult(N);
			}
		}else
		{
			Interface.Instance.CloseShildWindow();
		}
	}

	/// <summary>
	/// Searches again for a rush opponent. The reply replaces the cards currently shown.
	/// </summary>
	public void RushResearch()
	{
		string cmd_str = "rush_research";
		if (!IsCommandReady(cmd_str))
			return;
		
		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		Action<string> _callback = new Action<string>(RushResearchGetOK);
		StartCoroutine(Request(_message, _callback));
		SetCommandFlag(cmd_str, true);
	}
	
	/// <summary>
	/// openTime is set before parsing and before the flag is cleared.
	/// </summary>
	void RushResearchGetOK(string m)
	{
		RushController.Instance.openTime = OnlineBuffer.ServerTime;
		SetCommandFlag("rush_research", false);
		RushResearchOK (m);
	}

	
	/// <summary>
	/// Old opponent cards are destroyed and the list cleared before the new result is shown. Only
	/// when CheckError has caught an error does a not-enough-gold reply open message window 11.
	/// </summary>
	void RushResearchOK(string m)
	{

		DebugOut(0, m);
		if (!CheckError(m))
		{
			if(UseFakePackage)
				m = FakePackage;
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			OnlineBuffer.Instance.ParseUserModel(N["user_model"], false);
			if ((N["opponent_model"]) != null)
			{
                OnlineBuffer.Instance.InvokeUpdate();
				for (int x = 0; x < RushController.Instance.Cards.Count; x++)
				{
					Destroy(RushController.Instance.Cards[x]);
				}
				RushController.Instance.Cards.Clear();
				RushController.Instance.ViewSearchResult(N);
			}
		}else if(m.Contains("You have not enough gold"))
		{
			Interface.Instance.ShowMessageWindow(Interface.Instance.GetMessageWindow(11));
		}
	}
	
	/// <summary>
	/// Fetches rush ratings with a cmd_id from the caller, sharing lastRatingCommand with
	/// RatingUsersGet.
	/// </summary>
	public void RushRatingsGet(string get)
	{
		lastRatingCommand = get;
		string cmd_str = lastRatingCommand;
		if (!IsCommandReady(cmd_str))
			return;
		
		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		Action<string> _callback = new Action<string>(RushRatingGetOK);
		StartCoroutine(Request(_message, _callback));
		
		SetCommandFlag(cmd_str, true);
	}
	
	void RushRatingGetOK(string m)
	{
		SetCommandFlag(lastRatingCommand, false);
		RushRatingOK (m);
	}
	
	void RushRatingOK(string m)
	{
		if (!CheckError(m))
		{
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			if (N["users_list"] != null){
				RushRatingWindow.Instance.getRushUsers(N["users_list"]);
			}
		}
	}
	
	/// <summary>
	/// Asks for a revenge fight against OponentId.
	/// </summary>
	public void RushRevengeOponent(int OponentId)
	{
		string cmd_str = "rush_fight_revenge";
		if (!IsCommandReady(cmd_str))
			return;
		
		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		_message.Add ("opponent_id", OponentId);
		Action<string> _callback = new Action<string>(RushRevengeOponentGetOK);
		StartCoroutine(Request(_message, _callback));

		SetCommandFlag(cmd_str, true);
	}
	
	void RushRevengeOponentGetOK(string m)
	{
		SetCommandFlag("rush_fight_revenge", false);
		RushRevengeOponentOK (m);
	}
	
	/// <summary>
	/// An "already revenged" reply is recognised by its text and shows a message. Otherwise the
	/// opponent's items and model are parsed and the rush fight starts.
	/// </summary>
	void RushRevengeOponentOK(string m)
	{
		if (!m.Contains("You've already revenged player"))
		{
			if (!CheckError(m))
			{
				SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
				DebugOut(0, m);
				if (N != null){
					OnlineBuffer.Instance.ParseEnemyItems(N["opponent_model"]["items"]);
					OnlineBuffer.Instance.ParseEnemyModel(N["opponent_model"], true);
					OnlineBuffer.Instance.InvokeUpdate();
					StartRushFight ();
				}
			}
		}else
		{
			string alertMessage = TextController.Instance.getText("Label_IsRevenged");
			Interface.Instance.ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage, alertMessage);
		}
	}
	#region ItemPuton
	/// <summary>
	/// Equips an item on a hero slot. The item and container are kept for the reply, and profile
	/// switching is blocked until ItemPutonOK releases it.
	/// </summary>
	public void ItemPuton(int ClothID, int UnitID, int SlotID, GameObject Container)
	{
		string cmd_str = "item_puton";
		if (!IsCommandReady(cmd_str))
			return;
		LastClothID = ClothID;
		TempItemContainer = Container;
		UIDRAGGER.Instance.CanSwithProfile = false;

		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("user_item_id", ClothID);
		_message.Add("user_unit_id", UnitID);
		_message.Add ("user_unit_slot", SlotID);
		_message.Add("auth_key", AuthKey);
		
		Action<string> _callback = new Action<string>(ItemPutonGetOK);
		StartCoroutine(Request(_message, _callback));
		DebugOut(_message);
		SetCommandFlag(cmd_str, true);
	}
	
	void ItemPutonGetOK(string m)
	{
		SetCommandFlag("item_puton", false);
		ItemPutonOK (m);
		print("puton");
	}
	
	/// <summary>
	/// On success, the item is placed in the kept container before the user model is parsed. Any
	/// error reply shows the same fixed message and lets profile switching resume.
	/// </summary>
	void ItemPutonOK(string m)
	{
		if (!CheckError(m))
		{
			if(m.Contains("error") == false)
			{
				SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
				UIDRAGGER.Instance.AddItem(TempItemContainer, LastClothID); 
				UIDRAGGER.Instance.CanSwithProfile = true;
				if (N != null){
					SimpleJSON.JSONNode user_node = N["user_model"];
					OnlineBuffer.Instance.ParseUserModel(user_node, false);
					OnlineBuffer.Instance.InvokeUpdate();
				}
			}
		}else
		{
			Interface.Instance.ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage, "Эта вещь уже надета на одного из ваших героев.");
			UIDRAGGER.Instance.CanSwithProfile = true;
		}
	}
	#endregion
	#region ItemPutoff
	/// <summary>
	/// Removes an item from a hero. The container is kept, and the item is removed in the UI once
	/// the reply succeeds.
	/// </summary>
	public void ItemPutoff(int ClothID,  GameObject Container)
	{
		string cmd_str = "item_putoff";
		if (!IsCommandReady(cmd_str))
			return;

		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("user_item_id", ClothID);
		_message.Add("auth_key", AuthKey);
		TempItemContainer = Container;
		
		Action<string> _callback = new Action<string>(ItemPutoffGetOK);
		StartCoroutine(Request(_message, _callback));
		DebugOut(_message);
		SetCommandFlag(cmd_str, true);
	}
	
	void ItemPutoffGetOK(string m)
	{
		SetCommandFlag("item_putoff", false);
		ItemPutoffOK (m);
	}
	
	void ItemPutoffOK(string m)
	{
		if (!CheckError(m))
		{
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			
			if (N != null){
				SimpleJSON.JSONNode user_node = N["user_model"];
				OnlineBuffer.Instance.ParseUserModel(user_node, false);
				OnlineBuffer.Instance.InvokeUpdate();
			}
			UIDRAGGER.Instance.RemoveCloth();
		}
	}
	#endregion

	/// <summary>
	/// Asks for a city's capture power. The reply is only logged.
	/// </summary>
	public void GetCityCapturePower(int city_id)
    {
		string cmd_str = "city_capture_power";
		if (!IsCommandReady(cmd_str))
			return;

        Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
        _message.Add("city_id", city_id);

		Action<string> _callback = new Action<string>(GetCityCapturePowerGetOK);
		StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
        SetCommandFlag(cmd_str, true);
    }
    void GetCityCapturePowerGetOK(string m)
    {
        SetCommandFlag("city_capture_power", false);
        GetCityCapturePowerOK(m);
    }

    void GetCityCapturePowerOK(string m)
    {
        if (!CheckError(m))
        {
            DebugOut(0, "Result - " + m);
        }

    } 

	



    /// <summary>
    /// Refreshes the quest list.
    /// </summary>
    public void UpdateQuests(){

		string cmd_str = "quest_update";
		if(!IsCommandReady(cmd_str))
			return;

		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		Action<string> _callback = new Action<string>(UpdateQuestOk);
		StartCoroutine(Request(_message, _callback));
		SetCommandFlag (cmd_str, true);
	}

	/// <summary>
	/// Follows the same steps as FinishQuestOk, except that task progress in the reply is not
	/// checked.
	/// </summary>
	public void UpdateQuestOk(string m){
		SetCommandFlag ("quest_update", false);
		if (!CheckError(m))
		{
			DebugOut(2, m);

			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			if (N["user_model"] != null)
			{
				SimpleJSON.JSONNode user_node = N["user_model"];
				OnlineBuffer.Instance.ParseUserModel(user_node, false);
			}
			BalanceController.Instance.ResetQuests();
			if ((N["quests"] != null) && (N["quests"].Count > 0))
			{
				SimpleJSON.JSONNode quest_node = N["quests"];
				OnlineBuffer.Instance.ParseQuests(quest_node);
			}

			if (N["quest_groups"] != null)
			{
				SimpleJSON.JSONNode quest_groups = N["quest_groups"];
				OnlineBuffer.Instance.ParseQuestGroups(quest_groups);
			}

			OnlineBuffer.Instance.InvokeUpdate();
			BalanceController.Instance.UpdateAllIndicators();
		}

	}


	#region TASK
	/// <summary>
	/// Collects the reward of a finished task.
	/// </summary>
	public void CollectTaskReward(int user_task_id)
	{
		string cmd_str = "task_reward";
		if (!IsCommandReady(cmd_str))
			return;
		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		_message.Add("user_task_id", user_task_id);
		
		Action<string> _callback = new Action<string>(CollectTaskRewardOk);
		StartCoroutine(Request(_message, _callback));
		SetCommandFlag(cmd_str, true);
		DebugOut(_message);
	}
	
	public void CollectTaskRewardOk(string m)
	{
		SetCommandFlag("task_reward", false);
		if (!CheckError(m))
		{
			DebugOut(2, m);
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			SimpleJSON.JSONNode user_node = N["user_model"];
			OnlineBuffer.Instance.ParseUserModel(user_node, false);
			CheckTaskUpdate(N);
			OnlineBuffer.Instance.InvokeUpdate();
		}
	}
	
	/// <summary>
	/// Many replies may carry "user_tasks". When they do, tasks are parsed, the task list is
	/// rebuilt and OnTaskUpdate is raised.
	/// </summary>
	public void CheckTaskUpdate(SimpleJSON.JSONNode root_node)
	{
		if (root_node["user_tasks"] != null)
		{
			SimpleJSON.JSONNode task_node = root_node["user_tasks"];
			OnlineBuffer.Instance.ParseUserTasks(task_node);
			BalanceController.Instance.UpdateTaskList();
			if (OnTaskUpdate != null)
			{
				OnTaskUpdate();
			}
		}
	}
	#endregion
	#region Buildings

	/// <summary>
	/// Builds building_type_id in the player's city city_dynamic_id.
	/// </summary>
	public void CreateBuilding(int city_dynamic_id, int building_type_id)
	{
		string cmd_str = "building_create";
		if (!IsCommandReady(cmd_str))
			return;
		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		_message.Add("user_city_id", city_dynamic_id);
		_message.Add("building_id", building_type_id);
		
		Action<string> _callback = new Action<string>(CreateBuildingOk);
		StartCoroutine(Request(_message, _callback));
		SetCommandFlag(cmd_str, true);
		DebugOut(_message);
	}
	
	public void CreateBuildingOk(string m)
	{
		SetCommandFlag("building_create", false);
		if (!CheckError(m))
		{
			DebugOut(2, m);
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			SimpleJSON.JSONNode user_node = N["user_model"];
			if(user_node != null){
				OnlineBuffer.Instance.ParseUserModel(user_node, false);
			}
            
            SimpleJSON.JSONNode user_buildings = N["user_buildings"];
            if(user_buildings != null){
                OnlineBuffer.Instance.ParseBuildings(user_buildings);
            }
			
			CheckTaskUpdate(N);
			OnlineBuffer.Instance.InvokeUpdate();
            if(OnBuildingUpdate != null)
            {
                OnBuildingUpdate();
            }
		}
	}
	#endregion
	#region Clan War

	/// <summary>
	/// Refreshes the clan war state.
	/// </summary>
	public void UpdateClanWar()
	{
		string cmd_str = "clan_war_update";
		if (!IsCommandReady(cmd_str))
			return;
		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		
		Action<string> _callback = new Action<string>(UpdateClanWarOk);
		StartCoroutine(Request(_message, _callback));
		SetCommandFlag(cmd_str, true);
		DebugOut(_message);
	}
	
	public void UpdateClanWarOk(string m)
	{
		SetCommandFlag("clan_war_update", false);
		if (!CheckError(m))
		{
			DebugOut(2, m);
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			SimpleJSON.JSONNode user_node = N["user_model"];
			if(user_node != null){
				OnlineBuffer.Instance.ParseUserModel(user_node, false);
			}
			
			if(N["clan_war"] != null)
			{
				SimpleJSON.JSONNode clanWarNode = N["clan_war"];
				OnlineBuffer.Instance.ParseMyClanWar(clanWarNode);
			}

			OnlineBuffer.Instance.InvokeUpdate();
			if(OnClanWarUpdate != null)
			{
				OnClanWarUpdate();
			}
		}
	}
	
	/// <summary>
	/// Joins a clan war. The reply is handled like a clan war update.
	/// </summary>
	public void SearchClanWar()
	{
		string cmd_str = "clan_war_join";
		if (!IsCommandReady(cmd_str))
			return;
		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		
		Action<string> _callback = new Action<string>(SearchClanWarOk);
		StartCoroutine(Request(_message, _callback));
		SetCommandFlag(cmd_str, true);
		DebugOut(_message);
	}
	public void SearchClanWarOk(string m)
	{
		SetCommandFlag("clan_war_join", false);
		if (!CheckError(m))
		{
			DebugOut(2, m);
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			SimpleJSON.JSONNode user_node = N["user_model"];
			if(user_node != null){
				OnlineBuffer.Instance.ParseUserModel(user_node, false);
			}
			
			if(N["clan_war"] != null)
			{
				SimpleJSON.JSONNode clanWarNode = N["clan_war"];
				OnlineBuffer.Instance.ParseMyClanWar(clanWarNode);
			}
			
			OnlineBuffer.Instance.InvokeUpdate();
			if(OnClanWarUpdate != null)
			{
				OnClanWarUpdate();
			}
		}
	}
	
	/// <summary>
	/// Searches for a clan war opponent.
	/// </summary>
	public void SearchClanWarFight()
	{
		string cmd_str = "clan_war_fight_search";
		if (!IsCommandReady(cmd_str))
			return;
		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		
		Action<string> _callback = new Action<string>(SearchClanWarFightOk);
		StartCoroutine(Request(_message, _callback));
		SetCommandFlag(cmd_str, true);
		DebugOut(_message);
	}
	/// <summary>
	/// Reads enemy items from the root "items" node only when a user model is present. The battle
	/// uses the league's win gold and crystals with the clan war experience.
	/// </summary>
	public void SearchClanWarFightOk(string m)
	{
		SetCommandFlag("clan_war_fight_search", false);
		if (!CheckError(m))
		{
			DebugOut(2, m);
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			SimpleJSON.JSONNode user_node = N["user_model"];
			if(user_node != null){
				OnlineBuffer.Instance.ParseEnemyItems(N["items"]);
				OnlineBuffer.Instance.ParseUserModel(user_node, false);
			}
			
			SimpleJSON.JSONNode enemy_node = N["opponent_model"];	
			if(enemy_node != null)
			{
				OnlineBuffer.Instance.ParseEnemyModel(enemy_node, false);
				if (OnlineBuffer.Instance.CurrentEnemy != null)
				{
					MainController.CurrentBattle = BattleType.PVPClan;
					LeagueStat _league = BalanceController.Instance.GetLeague(LeagueController.CurrentLeague);
					MainController.SetBattleReward(new Reward() { Gold = _league.FightWin.Gold, Crystals = _league.FightWin.Crystal, Exp = BalanceController.ClanWarWinPlayerExp });
					Interface.Instance.CloseAllWindows();
					Interface.Instance.BattlePanel.GetComponent<BattlePanel>().windowFrom = BattlePanel.WindowFromID.CLAN_WARS;
					Interface.Instance.OpenPVPBattleStart();
				}
			}
			
			OnlineBuffer.Instance.InvokeUpdate();
			if(OnClanWarUpdate != null)
			{
				OnClanWarUpdate();
			}
		}
	}
	
	/// <summary>
	/// Sends a clan war fight result. The reply may carry clan war, clan, item and task changes.
	/// </summary>
	public void FinishClanFight(int enemy_id, int result)
	{
		string cmd_str = "clan_war_fight_finish";
		if (!IsCommandReady(cmd_str))
			return;
		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		_message.Add("opponent_user_id", enemy_id);
		_message.Add("is_win", result);
		Action<string> _callback = new Action<string>(FinishClanFightOk);
		StartCoroutine(Request(_message, _callback));
		DebugOut(_message);
		SetCommandFlag (cmd_str, true);
	}
	
	public void FinishClanFightOk(string m)
	{
		SetCommandFlag("clan_war_fight_finish", false);
		if (!CheckError(m))
		{
			DebugOut(2, m);
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			SimpleJSON.JSONNode user_node = N["user_model"];
			if(user_node != null){
				OnlineBuffer.Instance.ParseUserModel(user_node, false);
			}
			
			if(N["clan_war"] != null)
			{
				SimpleJSON.JSONNode clanWarNode = N["clan_war"];
				OnlineBuffer.Instance.ParseMyClanWar(clanWarNode);
			}
			
			if(N["clan_model"] != null)
			{
				SimpleJSON.JSONNode clanWarNode = N["clan_model"];
				OnlineBuffer.Instance.ParseMyClan(clanWarNode);
			}
			
			if(N["items"] != null){
				OnlineBuffer.Instance.ParseItemReward(N["items"]);
			}
			
			CheckTaskUpdate(N);
			OnlineBuffer.Instance.InvokeUpdate();
			if(OnClanWarUpdate != null)
			{
				OnClanWarUpdate();
			}
		}
	}
	
	/// <summary>
	/// Collects the clan war tax.
	/// </summary>
	public void CollectClanTax()
	{
		string cmd_str = "clan_war_tax";
		if (!IsCommandReady(cmd_str))
			return;
		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);

		Action<string> _callback = new Action<string>(CollectClanTaxOk);
		StartCoroutine(Request(_message, _callback));
		DebugOut(_message);
		SetCommandFlag (cmd_str, true);
	}
	
	public void CollectClanTaxOk(string m)
	{
		SetCommandFlag("clan_war_tax", false);
		if (!CheckError(m))
		{
			DebugOut(2, m);
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			
			SimpleJSON.JSONNode user_node = N["user_model"];
			if(user_node != null){
				OnlineBuffer.Instance.ParseUserModel(user_node, false);
			}

			OnlineBuffer.Instance.InvokeUpdate();
			if(OnClanWarUpdate != null)
			{
				OnClanWarUpdate();
			}

		}
	}
	#endregion
	/// <summary>
	/// Sends a log line to the server only in debug builds or when force is true. Text over 512
	/// characters is cut to 512. OnlineDebug.Send uses this with code 404 and force.
	/// </summary>
	public void SendLog(int code, string message, bool force = false)
	{
		if (Debug.isDebugBuild || force)
		{
			Message _message = new Message();
			if(message.Length > 512)
				message = message.Substring(0, 512);
			_message.Add("cmd_id", "user_log_console");
			_message.Add("user_id", UserID);
			_message.Add("auth_key", AuthKey);
			_message.Add("type", code);
			_message.Add("message", message);
			Action<string> _callback = new Action<string>(SendLogOk);
			StartCoroutine(Request(_message, _callback));
			DebugOut(_message);
		}
	}
	/// <summary>
	/// The reply is only checked, but an error id still goes through HandleError and can start its
	/// flows.
	/// </summary>
	public void SendLogOk(string m)
	{
		CheckError(m);
	}

	private void CompressStatic()
	{
	}

    public void SetResources(int level, int gold, int crystals, int magic_dust, int quest_points, int training_points)
    {
    }

    /// <summary>
    /// Asks the server to reset quest timers. The reply reuses FinishQuestOk to reload quests, and
    /// no busy flag is set.
    /// </summary>
    public void ResetQuestTimers()
    {
        Message _message = new Message();
        _message.Add("cmd_id", "user_set_cheatquestreset");
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        Action<string> _callback = new Action<string>(FinishQuestOk);
        StartCoroutine(Request(_message, _callback));
        DebugOut(_message);
    }

	#region Shares
	/// <summary>
	/// Rebuilds StockData from the "stock" array, one stockData per entry. Each field is read with
	/// AsInt or as a string, so keys missing from an entry leave that field at its default value.
	/// </summary>
	public void SetSharesData(SimpleJSON.JSONNode node)
	{
        stockData st;
        StockData.Clear();
		for (int i = 0; i < node.Count; i++) 
		{
            st = new stockData();
			st.id = node[i]["id"].AsInt;
			st.name = node[i]["name"];
			st.startTime = node[i]["start_time"].AsInt;
			st.timeLenght = node[i]["time_length"].AsInt;
			st.price = node[i]["price"].AsInt;
			st.gems = node[i]["gems"].AsInt;
			st.gold = node[i]["gold"].AsInt;
			st.goldTaxHour = node[i]["gold_tax_hour"].AsInt;
			st.magicDust = node[i]["magic_dust"].AsInt;
			st.heroCount = node[i]["hero_count"].AsInt;
			st.heroPrimaryStatMin = node[i]["hero_primary_stat_min"].AsInt;
			st.heroPrimaryStatMax = node[i]["hero_primary_stat_max"].AsInt;
			st.heroSecondaryStatMax = node[i]["hero_secondary_stat_max"].AsInt;
			st.heroSecondaryStatMin = node[i]["hero_secondary_stat_min"].AsInt;
			st.heroUnitRarenessId = node[i]["hero_unit_rareness_id"].AsInt;
			st.heroLevel = node[i]["hero_level"].AsInt;
			
			StockData.Add(st);
		}
	}
	#endregion

    #region VideoBonus

    /// <summary>
    /// Claims the video ad reward with a fixed package ID.
    /// </summary>
    public void GetVideoReward()
    {
        string cmd_str = "advertisement_reward";
        if (!IsCommandReady(cmd_str))
            return;
        Message _message = new Message();
        _message.Add("cmd_id", cmd_str);
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
		_message.Add ("package_id", "video.ads.1");     

        Action<string> _callback = new Action<string>(GetVideoRewardOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag(cmd_str, true);

    }

	/// <summary>
	/// Records the last watched time as the last known server time, since the reply does not supply
	/// one.
	/// </summary>
	public void GetVideoRewardOk(string m)
	{
		SetCommandFlag("advertisement_reward", false);
        if (!CheckError(m))
		{
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            
            if (user_node != null)
            {
                OnlineBuffer.Instance.ParseUserModel(user_node, false);
            }

            OnlineBuffer.Instance.InvokeUpdate();
            OnlineBuffer.Instance.CurrentUserData.lastWatchVideoTime = OnlineBuffer.ServerTime;
        }

	}

    public void VideoSkipped()
    {
    
    }

    public void VideoFailed()
    {

    }
    #endregion


    #region RushList
    /// <summary>
    /// Fetches the rush history and adds its cards.
    /// </summary>
    public void GetRushList()
    {
        string cmd_str = "rush_list";
        if (!IsCommandReady(cmd_str)) return;

        Message m = new Message();
        m.Add("cmd_id", cmd_str);
        m.Add("user_id", UserID);
        m.Add("auth_key", AuthKey);

        Action<string> _callback = new Action<string>(GetRushListOk);
        StartCoroutine(Request(m, _callback));
        SetCommandFlag(cmd_str, true);
    }
    public void GetRushListOk(string m)
    {
        DebugOut(2, m);
        SetCommandFlag("rush_list", false);

        if (!CheckError(m))
        {
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];

            if (user_node != null)
            {
                OnlineBuffer.Instance.ParseUserModel(user_node, false);
            }

            SimpleJSON.JSONNode rush_list = N["rush_list"];
            if (rush_list != null)
            {
                OnlineBuffer.Instance.ParseRushStory(rush_list);
            }
            RushController.Instance.addHistoryCard();
            

            OnlineBuffer.Instance.InvokeUpdate();
            
        }

    }
    #endregion

    #region UNDER PROGRESS

    #region SetParameters
    public void SetParametersOk(string m)
    {
        SetCommandFlag("user_set_cheat", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
            OnlineBuffer.Instance.ParseUserModel(user_node, false);
            OnlineBuffer.Instance.InvokeUpdate();
        }
    }
    #endregion
    #region Profile
    /// <summary>
    /// Builds a ProfileInfo from the reply: level, league and experience, public stats, the team's
    /// heroes, and the clan role when the player is in a clan. The result goes to
    /// OnlineBuffer.SetOnlineProfile.
    /// </summary>
    public void ReceiveProfileOk(string m)
    {
        SetCommandFlag("user_get_profile", false);
        if (!CheckError(m))
        {
            DebugOut(2, m);
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			SimpleJSON.JSONNode user_node = N["user_model"];
			ProfileInfo _info = new ProfileInfo();
			_info.level = user_node["level"].AsInt;
			_info.league_id = user_node["league_id"].AsInt;
			_info.exp = user_node["exp"].AsInt;
			Player.PublicData _dat = new Player.PublicData();
			_dat.Name = user_node["name"];
			_dat.Rating = user_node["trophies"].AsInt;
			_dat.ID = user_node["id"].AsInt;
			_dat.Exp = user_node["exp"].AsInt;
			_dat.IconID = user_node["faction_id"].AsInt;
			_dat.Sieges = user_node["sieges_won"].AsInt;
			_dat.Wins = user_node["battles_won"].AsInt;
			_dat.RushWeek = user_node["rush_gold_grabbed_week"].AsInt;

			_dat.HeroesUsed = user_node["heroes_consumed"].AsInt;
			_dat.TeamPower = user_node["team_stats"].AsInt;
			_dat.TeamLevel = user_node["team_level"].AsInt;
			_info.data = _dat;

			if (N["units_team"] != null)
			{
				SimpleJSON.JSONArray heroes_list = N["units_team"].AsArray;
				int real_count = heroes_list.Count;
				List<Hero> team_heroes = new List<Hero>();
				for (int i = 0; i < real_count; i++)
				{
					SimpleJSON.JSONNode hero_node = heroes_list[i];
					Hero _hero = OnlineBuffer.Instance.ParseHero(hero_node, false);
					team_heroes.Add(_hero);
				}
				_info.HeroesList = team_heroes;
			}
			if (N["clan_model"] != null)
			{
				SimpleJSON.JSONNode clan_node = N["clan_model"];
				SimpleJSON.JSONNode member_node = N["clan_member_model"];
				_info.rank = member_node["role"].AsInt;
				OnlineBuffer.Instance.ParseOtherClan(clan_node, true);
                
			}
            
			OnlineBuffer.Instance.SetOnlineProfile(_info);
        }
    }
    #endregion
    #region RushFinish
    /// <summary>
    /// A win needs at least 3 stars. The fraction is sent as a whole percentage, rounded down:
    /// 0.756 becomes 75.
    /// </summary>
    public void FinishRushFight(int opponent_id, int stars_count, float percents_count)
    {
		string cmd_str = "rush_fight_finish";
		if (!IsCommandReady(cmd_str)) return;

		int win;
		if(stars_count > 2){
			win = 1;
		}else{
			win = 0;
		}

		int percents = (int)(percents_count * 100);

        Message _message = new Message();
        _message.Add("cmd_id", cmd_str);
        _message.Add("user_id", UserID);
        _message.Add("auth_key", AuthKey);
        _message.Add("opponent_id", opponent_id);
		_message.Add ("is_win", win);
        _message.Add("stars_count", stars_count);
        _message.Add("percents_count", percents);
        Action<string> _callback = new Action<string>(FinishRushFightOk);
        StartCoroutine(Request(_message, _callback));
        SetCommandFlag(cmd_str, true);
    }

    /// <summary>
    /// Resets the rush state on the server.
    /// </summary>
    public void ResetRush()
    {
		string cmd_str = "rush_reset";
		if (!IsCommandReady(cmd_str)) return;

		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		Action<string> _callback = new Action<string>(RushResetOK);
		StartCoroutine(Request(_message, _callback));
		SetCommandFlag(cmd_str, true);
    }

    public void RushResetOK(string m)
    {
        SetCommandFlag("rush_reset", false);
        if (!CheckError(m))
        {
        	SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
        	SimpleJSON.JSONNode user_node = N["user_model"];
			if(user_node != null)
        		OnlineBuffer.Instance.ParseUserModel(user_node, false);
        	OnlineBuffer.Instance.InvokeUpdate();
        }
    }

    /// <summary>
    /// On success, shows the rewards of the finished rush battle.
    /// </summary>
    public void FinishRushFightOk(string m)
    {
        SetCommandFlag("rush_fight_finish", false);
        if (!CheckError(m))
        {
            SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
            SimpleJSON.JSONNode user_node = N["user_model"];
			if(user_node != null)
            	OnlineBuffer.Instance.ParseUserModel(user_node, false);
            OnlineBuffer.Instance.InvokeUpdate();
			MainController.Instance.ShowBattleReward();
        }
    }
    #endregion
	#region Raids
	/// <summary>
	/// Fetches the personal raid list. No busy flag is used.
	/// </summary>
	public void GetRaidPersonalList()
	{
		string cmd_str = "raid_personal_list";
		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		Action<string> _callback = new Action<string>(GetRaidPersonalListOK);
		StartCoroutine(Request(_message, _callback));
	}
	
	public void GetRaidPersonalListOK(string m)
	{
		if (!CheckError(m))
		{
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			SimpleJSON.JSONNode user_node = N["user_model"];
			OnlineBuffer.Instance.ParseUserModel(user_node, false);
			OnlineBuffer.Instance.InvokeUpdate();
			
			OnlineBuffer.Instance.ParseRaidsList(N["members_list"], false);
			
			if(OnPersonalRaidUpdate != null)
			{
				OnPersonalRaidUpdate();
			}
		}
	}
	
	public void GetRaidClanList()
	{
		string cmd_str = "raid_clan_list";

		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		
		Action<string> _callback = new Action<string>(GetRaidClanListOK);
		StartCoroutine(Request(_message, _callback));
	}
	/// <summary>
	/// Does not call CheckError. Only a reply that is exactly the text "null" is skipped before
	/// parsing.
	/// </summary>
	public void GetRaidClanListOK(string m)
	{
		if(m.CompareTo("null") == 0){
			print("Null");
		}else{
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			SimpleJSON.JSONNode user_node = N["user_model"];
			OnlineBuffer.Instance.ParseUserModel(user_node, false);
			OnlineBuffer.Instance.InvokeUpdate();
			
			OnlineBuffer.Instance.ParseRaidsList(N["members_list"], true);
			
			if(OnClanRaidUpdate != null)
			{
				OnClanRaidUpdate();
			}
		}
	}
	
	/// <summary>
	/// Registers for a personal raid at the given difficulty.
	/// </summary>
	public void RaidPersonalRegister(int Difficulty)
	{
		string cmd_str = "raid_personal_register";
		if(!IsCommandReady(cmd_str))
			return;
		
		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		_message.Add ("difficulty", Difficulty);
		
		Action<string> _callback = new Action<string>(RaidPersonalRegisterOK);
		StartCoroutine(Request(_message, _callback));
		SetCommandFlag(cmd_str, true);
	}
	
	public void RaidPersonalRegisterOK(string m)
	{
		SetCommandFlag("raid_personal_register", false);
		if (!CheckError(m)) 
		{
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			SimpleJSON.JSONNode user_node = N["user_model"];
			
			OnlineBuffer.Instance.ParseUserModel(user_node, false);
			OnlineBuffer.Instance.InvokeUpdate();
			
			SimpleJSON.JSONNode raid_node = N["raid_model"];
			OnlineBuffer.Instance.ParseRaid(raid_node, true);
			if(OnPersonalRaidUpdate != null)
			{
				OnPersonalRaidUpdate();
			}
		}
	}
	
	public void RaidPersonalFight()
	{
		string cmd_str = "raid_personal_start";
		if(!IsCommandReady(cmd_str))
			return;
		
		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		
		Action<string> _callback = new Action<string>(RaidPersonalFightOK);
		StartCoroutine(Request(_message, _callback));
		SetCommandFlag(cmd_str, true);
	}
	
	/// <summary>
	/// Parses the raid NPCs and sets an empty battle reward.
	/// </summary>
	public void RaidPersonalFightOK(string m)
	{
		SetCommandFlag("raid_personal_start", false);
		if (!CheckError(m)) 
		{
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			SimpleJSON.JSONNode user_node = N["user_model"];
			OnlineBuffer.Instance.ParseUserModel(user_node, false);
			OnlineBuffer.Instance.InvokeUpdate();
			
			SimpleJSON.JSONNode npc_list = N["npc_list"];
			OnlineBuffer.Instance.ParseRaidNPC(npc_list);
			
			MainController.SetBattleReward(new Reward() {});
		}
	}
	
	/// <summary>
	/// Reports the boss health left after a personal raid fight.
	/// </summary>
	public void RaidPersonalFinish(int Health)
	{
		string cmd_str = "raid_personal_finish";
		if(!IsCommandReady(cmd_str))
			return;
		
		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		_message.Add("hp", Health);
		
		Action<string> _callback = new Action<string>(RaidPersonalFinishOK);
		StartCoroutine(Request(_message, _callback));
		SetCommandFlag(cmd_str, true);
	}
	
	public void RaidPersonalFinishOK(string m)
	{
		SetCommandFlag("raid_personal_finish", false);
		if (!CheckError(m)) 
		{
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			SimpleJSON.JSONNode user_node = N["user_model"];
			OnlineBuffer.Instance.ParseUserModel(user_node, false);
			OnlineBuffer.Instance.InvokeUpdate();
			
			// Clears the raid ID locally, so the personal raid counts as finished.
			OnlineBuffer.Instance.CurrentPersonalRaid.RaidID = 0;
		}
	}
	
	/// <summary>
	/// Registers the clan for a raid at the given difficulty.
	/// </summary>
	public void RaidClanRegister(int Difficulty)
	{
		string cmd_str = "raid_clan_register";
		if(!IsCommandReady(cmd_str))
			return;
		
		
		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		_message.Add ("difficulty", Difficulty);
		
		Action<string> _callback = new Action<string>(RaidClanRegisterOK);
		StartCoroutine(Request(_message, _callback));
		SetCommandFlag(cmd_str, true);
	}
	
	public void RaidClanRegisterOK(string m)
	{
		SetCommandFlag("raid_clan_register", false);
		if (!CheckError(m)) 
		{
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			SimpleJSON.JSONNode user_node = N["user_model"];
			
			OnlineBuffer.Instance.ParseUserModel(user_node, false);
			OnlineBuffer.Instance.InvokeUpdate();
			
			SimpleJSON.JSONNode raid_node = N["raid_model"];
			OnlineBuffer.Instance.ParseRaid(raid_node, false);
			if(OnClanRaidUpdate != null)
			{
				OnClanRaidUpdate();
			}
		}
	}
	
	/// <summary>
	/// Starts a clan raid fight. The reply supplies the NPCs.
	/// </summary>
	public void RaidClanFight()
	{
		string cmd_str = "raid_clan_start";
		if(!IsCommandReady(cmd_str))
			return;
		
		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		
		Action<string> _callback = new Action<string>(RaidClanFightOK);
		StartCoroutine(Request(_message, _callback));
		SetCommandFlag(cmd_str, true);
	}
	
	public void RaidClanFightOK(string m)
	{
		SetCommandFlag("raid_clan_start", false);
		if (!CheckError(m)) 
		{
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			SimpleJSON.JSONNode user_node = N["user_model"];
			OnlineBuffer.Instance.ParseUserModel(user_node, false);
			OnlineBuffer.Instance.InvokeUpdate();
			
			SimpleJSON.JSONNode npc_list = N["npc_list"];
			OnlineBuffer.Instance.ParseRaidNPC(npc_list);
		}
	}
	
	/// <summary>
	/// Reports the boss health left after a clan raid fight. The reply clears the clan raid ID.
	/// </summary>
	public void RaidClanFinish(int Health)
	{
		string cmd_str = "raid_clan_finish";
		if(!IsCommandReady(cmd_str))
			return;
		
		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		_message.Add("hp", Health);
		
		Action<string> _callback = new Action<string>(RaidClanFinishOK);
		StartCoroutine(Request(_message, _callback));
		SetCommandFlag(cmd_str, true);
	}
	
	public void RaidClanFinishOK(string m)
	{
		SetCommandFlag("raid_clan_finish", false);
		if (!CheckError(m)) 
		{
			SimpleJSON.JSONNode N = SimpleJSON.JSONNode.Parse(m);
			SimpleJSON.JSONNode user_node = N["user_model"];
			OnlineBuffer.Instance.ParseUserModel(user_node, false);
			OnlineBuffer.Instance.InvokeUpdate();
			
			OnlineBuffer.Instance.CurrentClanRaid.RaidID = 0;
		}
	}
	#endregion
    /// <summary>
    /// Asks for the server's tax data. The reply is only logged.
    /// </summary>
    public void GetServerTax()
	{
		string cmd_str = "city_tax_get";
		
		Message _message = new Message();
		_message.Add("cmd_id", cmd_str);
		_message.Add("user_id", UserID);
		_message.Add("auth_key", AuthKey);
		
		Action<string> _callback = new Action<string>(GetServerTaxOk);
		StartCoroutine(Request(_message, _callback));
	}
	public void GetServerTaxOk(string m)
	{
		DebugOut(0, m);
	}
    #endregion
    #region Classes
    /// <summary>
    /// One request: Form holds the POST fields, debug_text lists them as "key:value;" for logs, and
    /// DataForm keeps each key and value pair once.
    /// </summary>
    public class Message
    {
        public System.String debug_text = string.Empty;
        public WWWForm Form;
        public List<string> DataForm = new List<string>();
        public Message()
        {
            Form = new WWWForm();
        }

        /// <summary>
        /// Goes through the string overload, which already records the pair in DataForm, so the
        /// check here finds it and adds nothing.
        /// </summary>
        public void Add(string key, int value)
        {
            Add(key, value.ToString());
            if (!DataForm.Contains(key + ":" + value.ToString()))
            {
                DataForm.Add(key + ":" + value.ToString());
            }
        }

        public void Add(string key, string value)
        {
            Form.AddField(key, value);
            // Masks session and security keys in logs. For example, auth_key is written as
            // "auth_key:***;". The form itself still carries the real value.
            string shownValue = (key == "auth_key" || key == "security_key") ? "***" : value;
            debug_text += key + ":" + shownValue + ";";
            if (!DataForm.Contains(key + ":" + value.ToString()))
            {
                DataForm.Add(key + ":" + value.ToString());
            }
        }

        /// <summary>
        /// Forces the log to the server through SendLog with code 404, even in release builds.
        /// </summary>
        public void Send()
        {
            ServerController.Instance.SendLog(404, debug_text, true);
        }
    }
    #endregion
    #region Structs
    private struct TimeStamp
    {
        public int timestamp;
    }

    /// <summary>
    /// Deserialization target for the hi reply. Its public field names match the reply's keys.
    /// </summary>
    private struct ConnectAnswer
    {
        public int timestamp;
        public string status;
    }

    /// <summary>
    /// Deserialization target for both registration replies. A user_id of zero or less leaves the
    /// client unregistered.
    /// </summary>
    private struct RegisterAnswer
    {
        public int timestamp;
        public int user_id;
    }

    private struct InAppAnswer
    {
        public string product_id;
        public string user_model;
    }
    #endregion
}
