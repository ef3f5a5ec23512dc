// Runs the game as the host joins it: the server stand-in in-process, the host's main scene, frames.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class GameRun : IDisposable
{
    static GameServer server;
    public static GameServer Server
    {
        get
        {
            if (server == null)
            {
                server = new GameServer(GameServer.FindDataDir());
                server.Start();
            }
            return server;
        }
    }

    public readonly string DataPath;

    public GameRun(string dataPath = null)
    {
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        // Each start stands for a new process: no static event or store connection is kept from the last run.
        foreach (Type type in typeof(ServerController).Assembly.GetTypes())
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if ((typeof(Delegate).IsAssignableFrom(field.FieldType) || field.FieldType.IsInterface) && !field.IsLiteral && !field.IsInitOnly)
                    field.SetValue(null, null);
        // The same dice every run, so that a test's battles go the same way.
        UnityEngine.Random.InitState(1);
        Program.Start(Server.Url, DataPath);
    }

    // A new player meets the faction choice first; tests of other parts close it, as a player past it.
    public bool LoggedIn(bool keepFlagWindow = false)
    {
        bool loaded = EngineHost.RunUntil(() => ServerController.Instance != null
            && ServerController.Instance.getLoginStatus() == ServerController.LoginState.Loaded, 30f);
        EngineHost.Step(0.05f);
        EngineHost.Step(0.05f);
        if (!keepFlagWindow && Interface.Instance.FlagWindow.activeSelf)
        {
            Interface.Instance.CloseFlagWindow();
            EngineHost.Step(0.05f);
        }
        return loaded;
    }

    public string Log { get { return ServerController.Instance.DebugText.text; } }

    // A scene change as Unity makes it: the main scene's objects are destroyed and built anew, then log in again.
    public bool Reload()
    {
        SceneManager.LoadScene("main");
        return LoggedIn();
    }

    // Whether a static event still calls a destroyed object.
    public static bool CallsDestroyed(Delegate handlers)
    {
        return handlers != null && handlers.GetInvocationList().Any(d => d.Target is UnityEngine.Object o && o == null);
    }

    // Runs frames through a battle: until its scene has opened and the main scene is back.
    public static bool FightToEnd(float timeout = 120f)
    {
        return EngineHost.RunUntil(() => MainController.InBattle, 20f) && EngineHost.RunUntil(() => !MainController.InBattle, timeout);
    }

    public void Dispose()
    {
        EngineHost.Reset(DataPath);
    }
}
