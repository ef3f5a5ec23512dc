/*
 * Checks the client's start-up against the test server. The first start downloads static data and
 * the language and registers a user; later starts on the same data path reuse what was stored. A
 * GameRun given a path starts on that earlier run's data, and its Log is searched for the lines
 * that mark each download.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Start-up, static data and language, sign-in, player state and map.
public class StartTests
{
    [Fact]
    public void FirstStartDownloadsDataRegistersAndShowsThePlayer()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            // This log line marks the static data download; a later start on the same data must
            // not write it.
            Assert.Contains("need update static", run.Log);
            Assert.True(File.Exists(Path.Combine(run.DataPath, "StaticData.json")));
            Assert.NotEqual("0", PlayerPrefs.GetString("LocaleVersion", "0"));
            Assert.True(LoaderController.LoadingStep >= 17);
            // The stored user_id is kept encrypted, and EasyDecrypt turns it back into the id the
            // client uses.
            int id = int.Parse(ServerController.Instance.EasyDecrypt(PlayerPrefs.GetString("user_id")));
            Assert.Equal(id, (int)ServerController.UserID);
            var model = GameRun.Server.FindUser(id).State["user_model"];
            Assert.Equal((string)model["name"], MainStatusPanel.Instance.NameLabel.text);
            Assert.Equal((string)model["gold"], MainStatusPanel.Instance.GoldLabel.text);
            Assert.Equal((string)model["crystals"], MainStatusPanel.Instance.CrystalsLabel.text);
            // A destroyed Unity object compares equal to null only through Unity's == overload, so
            // == is used here rather than Assert.Null.
            Assert.True(Interface.Instance.OnlineLoadingScreen == null);
            Island island = Storage.Instance.GetIsland(WorldController.IslandID);
            int cities = 0, hexes = 0;
            // Direct children of the map root are counted by name prefix: City for cities, Hex_
            // for hex tiles.
            foreach (Transform child in MapController.Instance.MapRootObject)
            {
                if (child.name.StartsWith("City")) cities++;
                if (child.name.StartsWith("Hex_")) hexes++;
            }
            Assert.Equal(island.GetCityCount(), cities);
            Assert.Equal(6 * 4, hexes);
        }
    }

    [Fact]
    public void SecondStartReusesStoredDataAndUser()
    {
        string path;
        int id;
        using (GameRun first = new GameRun())
        {
            Assert.True(first.LoggedIn());
            path = first.DataPath;
            id = ServerController.UserID;
        }
        using (GameRun second = new GameRun(path))
        {
            Assert.True(second.LoggedIn());
            Assert.DoesNotContain("need update static", second.Log);
            Assert.Equal(id, (int)ServerController.UserID);
        }
    }

    [Fact]
    public void StaleLanguageDownloadsOnlyTheLanguage()
    {
        string path;
        using (GameRun first = new GameRun())
        {
            Assert.True(first.LoggedIn());
            path = first.DataPath;
            // Saving LocaleVersion as 0 makes the stored language look out of date at the next
            // start.
            PlayerPrefs.SetString("LocaleVersion", "0");
            PlayerPrefs.Save();
        }
        using (GameRun second = new GameRun(path))
        {
            Assert.True(second.LoggedIn());
            Assert.Contains("Need to download language file", second.Log);
            Assert.DoesNotContain("need update static", second.Log);
            Assert.NotEqual("0", PlayerPrefs.GetString("LocaleVersion"));
        }
    }

    [Fact]
    public void FakeUserIdLogsInWithoutRegistering()
    {
        using (GameRun run = new GameRun())
        {
            // Set before LoggedIn, so the login uses the custom fake id.
            ServerController.Instance.FakeUserIds = ServerController.ServerIds.Custom;
            Assert.True(run.LoggedIn());
            Assert.Equal(int.Parse(ServerController.Instance.FakeUserID), (int)ServerController.UserID);
            // No user_id key is stored, since no registration took place.
            Assert.False(PlayerPrefs.HasKey("user_id"));
        }
    }
}
