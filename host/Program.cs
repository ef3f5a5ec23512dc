// Stand-in for the Unity player: registers the scenes, loads the main scene and runs the frame loop
// in real time, printing the log, until stopped. Without a server address it starts the server stand-in.
// Lines read from standard input are the player's presses (Presses), run between frames.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        string url = args.Length > 0 ? args[0] : null;
        string dataPath = Path.GetFullPath(args.Length > 1 ? args[1] : "player-data");
        GameServer server = null;
        if (url == null)
        {
            server = new GameServer(GameServer.FindDataDir());
            server.Start();
            url = server.Url;
        }
        bool running = true;
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; running = false; };
        var typed = new BlockingCollection<string>();
        new Thread(() => { for (string line; (line = Console.ReadLine()) != null;) typed.Add(line); }) { IsBackground = true }.Start();
        Start(url, dataPath);
        while (running && !EngineHost.HasQuit)
        {
            while (typed.TryTake(out string line))
            {
                string shown = Presses.Run(line);
                if (shown != null) Console.WriteLine(shown);
            }
            EngineHost.Step(0.02f);
            Thread.Sleep(20);
        }
        EngineHost.Quit();
        server?.Dispose();
    }

    public static void Start(string serverUrl, string dataPath)
    {
        EngineHost.Reset(dataPath);
        PlayerPrefs.SetString("ServerURL", serverUrl);
        GameScenes.Register();
        SceneManager.LoadScene("main");
    }
}
