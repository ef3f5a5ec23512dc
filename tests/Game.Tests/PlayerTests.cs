/*
 * Tests player-level features: naming and faction choice, achievements, settings, the tutorial,
 * reminder notifications, help and quit, and the debug console. Each test starts a GameRun; the
 * tutorial and reminder tests pass the first run's data path to a second GameRun, so the second
 * start reads what the first one saved. Model reads the server's user_model for the current user,
 * and Until fails the test if frames within 10 seconds do not make its condition hold. Some checks
 * read the client log for the server's replies instead of the screen.
 */
using System.IO;
using System.Linq;
using Area730.Notifications;
using UnityEngine;
using Xunit;

// Profile, name and faction; achievements; settings; tutorial; reminders; help and quit; analytics and debug.
public class PlayerTests
{
    static Newtonsoft.Json.Linq.JToken Model() => GameRun.Server.FindUser(ServerController.UserID).State["user_model"];

    static void Until(System.Func<bool> done) => Assert.True(EngineHost.RunUntil(done, 10f));

    [Fact]
    public void NewPlayerNamesHimselfChoosesAFlagOnceAndSeesAnotherProfile()
    {
        // Holds the first run's user id, so the second run's player can open that profile.
        int other;
        using (GameRun first = new GameRun())
        {
            Assert.True(first.LoggedIn(true));
            other = ServerController.UserID;
            Interface.Instance.FlagWindow.GetComponent<FlagWindow>().Next();
            // Closing the faction window with no name picks one from the game's list of random
            // names.
            Until(() => Player.Instance.Name != "");
            Assert.Contains(Player.Instance.Name, ServerController.Instance.RandomNames);
        }
        using (GameRun run = new GameRun())
        {
            // The second GameRun uses a new data path and logs in as a new player, so the faction
            // window is open again.
            Assert.True(run.LoggedIn(true));
            Assert.True(Interface.Instance.FlagWindow.activeSelf);
            Interface.Instance.OpenMyProfile();
            ProfileWindow profile = Interface.Instance.PlayerWindow.GetComponent<ProfileWindow>();
            profile.NameInput.text = "Aragorn";
            profile.OnNameChange("Aragorn");
            Until(() => (string)Model()["name"] == "Aragorn" && Player.Instance.Name == "Aragorn");

            Interface.Instance.OpenFlagWindow();
            FlagWindow flags = Interface.Instance.FlagWindow.GetComponent<FlagWindow>();
            flags.SetFlag(3);
            flags.Next();
            // The faction is saved, but the server answers that the name is already set, and the
            // name set earlier stays.
            Until(() => (int)Model()["faction_id"] == 3 && run.Log.Contains("Username already set"));
            Assert.Equal("Aragorn", (string)Model()["name"]);
            Assert.False(Interface.Instance.FlagWindow.activeSelf);
            // Choosing the faction starts the tutorial at step 1.
            Assert.Equal(1, TutorialController.Step);

            Interface.Instance.OpenFlagWindow();
            flags.SetFlag(5);
            flags.Next();
            // A second faction choice is refused and faction 3 stays.
            Until(() => run.Log.Contains("Faction already set"));
            Assert.Equal(3, (int)Model()["faction_id"]);

            Player.Instance.OpenMemberProfile(other);
            Until(() => !Player.IsMyProfile && profile.gameObject.activeSelf);
            Assert.Equal(other.ToString(), profile.IDValue.text);
            Assert.Equal((string)GameRun.Server.FindUser(other).State["user_model"]["name"], profile.HeroNameGold.text);
            Assert.Equal("Warrior", profile.HeroesList[0].ClassLabel.text);
            // The fourth hero row of that profile shows no class.
            Assert.Equal("", profile.HeroesList[3].ClassLabel.text);
        }
    }

    [Fact]
    public void TooLongANameIsRefusedWithAMessageAndNeverSent()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Interface.Instance.OpenMyProfile();
            ProfileWindow profile = Interface.Instance.PlayerWindow.GetComponent<ProfileWindow>();
            // A 26-letter name is refused with a message; after that, neither it nor the next name
            // is sent as user_set_name.
            profile.NameInput.text = "Abcdefghijklmnopqrstuvwxyz";
            profile.OnNameChange("");
            WarningWindow message = Interface.Instance.GetMessageWindow((int)Enums.WindowCode.UserInfoMessage);
            Assert.True(message.gameObject.activeSelf);
            Assert.Equal("The name is too long.", message.userInfoLabel.text);
            profile.NameInput.text = "Ivn";
            profile.OnNameChange("");
            EngineHost.Step(0.5f);
            Assert.DoesNotContain("user_set_name", run.Log);
        }
    }

    [Fact]
    public void DeedsAreCountedSavedAndListedInTheProfile()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            // Nine science updates do not yet complete SAGE; the tenth does, and the count of 10
            // is stored in a file named SAGE in the data path.
            for (int i = 0; i < 9; i++)
                ServerController.OnScienceUpdate();
            Assert.DoesNotContain("UpdateAchievement SAGE", run.Log);
            ServerController.OnScienceUpdate();
            Assert.Contains("UpdateAchievement SAGE", run.Log);
            Assert.Equal(new[] { "SAGE:10" },
                Player.Instance.AchievementList.Select(a => a.achName + ":" + a.count));
            Assert.True(File.Exists(Path.Combine(run.DataPath, "SAGE")));
            // A level-up and a siege win are counted too, so the profile lists four achievement
            // cards in the order shown.
            MainController.OnLevelUP();
            GameServiceController._instance.manager.CountVictory(BattleType.Siege);

            Interface.Instance.OpenMyProfile();
            EngineHost.Step(0.05f);
            AchievementCard[] cards = EngineHost.ActiveObjects(typeof(AchievementCard)).Cast<AchievementCard>().ToArray();
            Assert.Equal(new[] { "Destroyer", "Liberator", "Sage", "Greatest" }, cards.Select(c => c.NameLabel.text));
            Assert.Equal("10/10", cards[2].ProgressLabel.text);
            // Two rows of cards: a drag moves the list and is not snapped back.
            ProfileWindow profile = Interface.Instance.PlayerWindow.GetComponent<ProfileWindow>();
            // The list is moved by hand, and a scroll event must leave it where it was moved.
            Vector3 dragged = profile.SlideObject.transform.localPosition + new Vector3(0, 50, 0);
            profile.SlideObject.transform.localPosition = dragged;
            profile.OnScroll(new Vector2(0, 1));
            Assert.Equal(dragged, profile.SlideObject.transform.localPosition);
        }
    }

    [Fact]
    public void SettingsKeepVolumesLanguageAndReminders()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Interface.Instance.OpenSettingWindow();
            SettingWindow settings = SettingWindow.Instance;
            Assert.Equal(MainController.ClientVersion, settings.VersionLabel.text);
            Until(() => SoundController.Instance.MusicPlaying);
            // Music volume is 0.8 until SwitchMusic mutes it to 0, while the 0.4 sound volume is
            // saved in PlayerPrefs.
            settings.SetMusic(0.8f);
            settings.SetVolume(0.4f);
            Assert.Equal(0.8f, SoundController.Instance.MusicSource.volume);
            settings.SwitchMusic();
            Assert.Equal(0f, SoundController.Instance.MusicSource.volume);
            Assert.Equal(0.4f, PlayerPrefs.GetFloat("SoundVolume", 0));

            settings.PressLanguage();
            // Language 3 is German: after Apply the title and language labels change and the code
            // 3 is saved.
            settings.SelectLanguage(3);
            settings.Apply();
            Until(() => settings.TitleTxt.text == "Einstellungen");
            Assert.Equal("Deutsch", settings.LanguageLabel.text);
            Assert.Equal(3, PlayerPrefs.GetInt("LocalizationCode", 0));

            // Turning reminders on saves "on" under OnNotific.
            settings.notific.isOn = true;
            settings.setNotifications();
            Assert.Equal("on", PlayerPrefs.GetString("OnNotific"));
        }
    }

    [Fact]
    public void TutorialStepsAdvanceInOrderAndEndAtTheLast()
    {
        string path;
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn(true));
            // Closing the faction window starts the tutorial, which shows its first message.
            Interface.Instance.FlagWindow.GetComponent<FlagWindow>().Next();
            TutorialWindow shown() => (TutorialWindow)EngineHost.ActiveObjects(typeof(TutorialWindow)).Single();
            Assert.Equal("Welcome, Ruler! Your realm needs heroes.", shown().MessageText.text);
            TutorialController.Instance.Next();
            Assert.Equal(2, shown().Code);
            Interface.Instance.OpenCityWindow();
            // Opening the city window at step 2 does not advance it; after ToTeam(4) and Next it
            // shows the attack step.
            Assert.Equal(2, TutorialController.Step);
            ServerController.Instance.ToTeam(4);
            TutorialController.Instance.Next();
            Interface.Instance.OpenCityWindow();
            Assert.Equal("Attack the city.", shown().MessageText.text);
            path = run.DataPath;
        }
        using (GameRun again = new GameRun(path))
        {
            Assert.True(again.LoggedIn());
            // The second start, on the same data path, resumes the tutorial at step 4.
            Assert.Equal(4, TutorialController.Step);
            TutorialController.Instance.BeginStep(33);
            // Collecting during step 33 ends the tutorial, closes its windows and saves 34 as the
            // progress.
            Interface.Instance.BuildingsWindow.GetComponent<BuildingsWindow>().Collect();
            Assert.False(TutorialController.InProgress);
            Assert.Empty(EngineHost.ActiveObjects(typeof(TutorialWindow)));
            Assert.Equal(34, PlayerPrefs.GetInt("TutorialProgress", 0));
        }
    }

    [Fact]
    public void RemindersAreScheduledOnPauseOnlyWhenTurnedOnAtStart()
    {
        string path;
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            AndroidNotifications.cancelAll();
            // Turning reminders on in the middle of a session schedules nothing when the game
            // pauses.
            PlayerPrefs.SetString("OnNotific", "on");
            EngineHost.Pause(true);
            Assert.Empty(AndroidNotifications.Scheduled);
            path = run.DataPath;
        }
        using (GameRun again = new GameRun(path))
        {
            Assert.True(again.LoggedIn());
            EngineHost.Pause(true);
            // In the next start, with the setting on from the beginning, a pause schedules
            // reminders 1 and 2; the first waits 600 * 9 = 5400 seconds plus the quest timer.
            Assert.Equal(new[] { 1, 2 }, AndroidNotifications.Scheduled.Select(n => n.Id));
            Assert.Equal(600 * 9 + QuestController.Instance.GetQuestTimer(), (int)AndroidNotifications.Scheduled[0].Delay.TotalSeconds);
            Player.Instance.QuestPoints = Player.MaxQuestPoints;
            // Full quest points and a running tournament make quitting schedule reminders 3 and 4;
            // the tournament state is set back to 0 at once because GameRun clears only delegate
            // and interface statics.
            LeagueController.TournamentState = 1;
            EngineHost.Quit();
            LeagueController.TournamentState = 0;
            Assert.Equal(new[] { 3, 4 }, AndroidNotifications.Scheduled.Select(n => n.Id));
        }
    }

    [Fact]
    public void HelpPagesOpenAndCloseAndEscapeQuits()
    {
        using (GameRun run = new GameRun())
        {
            // Escape before login does not quit.
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Step(0.05f);
            Assert.False(EngineHost.HasQuit);
            Assert.True(run.LoggedIn());
            Transform page = HelpWindow.Instance.transform.GetChild(1);
            HelpWindow.Instance.openWindow(1);
            Assert.True(page.gameObject.activeSelf);
            // Help page 1 is the second child of the help window and begins with the team text.
            Assert.StartsWith("<b>- Team</b>. Up to five", page.GetComponent<UnityEngine.UI.Text>().text);
            HelpWindow.Instance.closeWindows();
            Assert.False(page.gameObject.activeSelf);
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.Step(0.05f);
            Assert.True(EngineHost.HasQuit);
        }
    }

    [Fact]
    public void ConsoleShowsTheLogAndDebugCommandsAreAnswered()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Interface.Instance.PressConsole();
            Assert.True(ServerController.Instance.ConsoleWindow.activeSelf);
            DebugScript console = ServerController.Instance.ConsoleWindow.GetComponent<DebugScript>();
            // The "tax" command answers with the gold per hour and periods, and the city capture
            // power 82 appears in the log.
            console.EnterLine("tax");
            console.Apply();
            ServerController.Instance.GetCityCapturePower(1);
            // Resetting quest timers fills the quest points to the maximum.
            ServerController.Instance.ResetQuestTimers();
            ServerController.Instance.SendLog(7, "hello");
            Until(() => Player.Instance.QuestPoints == Player.MaxQuestPoints && run.Log.Contains("\"power\":82"));
            Assert.Contains("{\"status\":\"ok\",\"gold_per_hour\":120,\"periods\":0,\"gold\":0}", run.Log);
            // The log line is sent as user_log_console with the current user's id.
            Assert.Contains("cmd_id:user_log_console;user_id:" + ServerController.UserID, run.Log);
            Interface.Instance.PressConsole();
            Assert.False(ServerController.Instance.ConsoleWindow.activeSelf);
        }
    }
}
