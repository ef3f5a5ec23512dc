// The game's two scenes as the Unity editor would hold them (scenes are not written): their root
// objects, and the few serialized values that no blank object can stand for.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class GameScenes
{
    // Objects of the main scene that the game reaches through a static Instance, active from the start.
    static readonly string[] MainRoots =
    {
        "OnlineBuffer", "Player", "Storage", "BalanceController", "TextController", "SoundController",
        "StaticContent", "MapController", "LeagueController", "ChatController", "RushController",
        "ScienceController", "TrainingController", "TutorialController", "UIDRAGGER", "ManagePanel",
        "ClothContainer", "Interface", "ServerController", "MainController", "LoaderController",
        "GameServiceController", "ShopController", "AdsController", "FlurryController", "WorldController",
        "ClanController", "ClanWarController", "QuestController", "GatePanel", "HeroPanel", "BattleController",
    };

    // Window objects that Interface opens through its GameObject fields: field name, script it holds.
    static readonly string[,] InterfaceWindows =
    {
        { "StartQuestWindow", "QuestStartWindow" }, { "TrainingWindow", "TrainingWindow" },
        { "QuestWindow", "QuestWindow" }, { "HireWindow", "HireWindow" },
        { "HireResultWindow", "HireResultWindow" }, { "ClassWindow", "ClassWindow" },
        { "HeroShopWindow", "HeroShop" }, { "FlagWindow", "FlagWindow" }, { "BattlePanel", "BattlePanel" },
        { "LeagueAllWindow", "AllLeaguesWindow" }, { "ClanWindow", "ClanWindow" },
        { "RatingWindow", "RatingWindow" }, { "ScienceSkillWindow", "ScienceSkillListNew" },
        { "ScienceSelectWindow", "ScienceSelect" }, { "ScienceGeneralWindow", "ScienceGeneral" },
        { "TaxesWindow", "TaxesWindow" }, { "BuildingsWindow", "BuildingsWindow" },
        { "CityCaptureWindow", "CityBattleWindow" }, { "StatScienceWindow", "StatScienceWindow" },
        { "SpellScienceWindow", "BattleScienceWindow" }, { "RaidsWindow", "RaidController" },
        { "PlayerWindow", "ProfileWindow" }, { "ResorceShopWindow", "ResourceWindow" },
        { "HeroWindow", "HeroWindow" }, { "TeamWindow", "TeamManager" },
        { "CityResultWindow", "CityResultWindow" }, { "SettingWindow", "SettingWindow" },
        { "SlotWindow", "SlotWindow" }, { "TrainingShopWindow", "TrainingPointShop" },
        { "QuestShopWindow", "QuestShop" }, { "ReportWindow", "ReportWindow" },
        { "TradingWindow", "TradingWindow" }, { "ClanWarMapWindow", "ClanWarMap" },
        { "EventWindow", "EventWindow" }, { "SharesWindow", "Stock" },
        { "RushSelecterWindow", "RushSelectWndow" }, { "RushRatingWindow", "RushRatingWindow" },
        { "InventoryWindow", "Inventory" }, { "ItemsWindow", "ItemObjectsController" },
        { "StatusPanelMain", "MainStatusPanel" }, { "StatusPanel", "StatusPanel" },
    };

    // Panels that the main screen shows from the start.
    static readonly string[] ActivePanels = { "StatusPanelMain", "StatusPanel" };

    public static void Register()
    {
        EngineHost.RegisterScene("main", BuildMain);
        EngineHost.RegisterScene("battle", BuildBattle);
    }

    static Component Add(string type, bool active)
    {
        GameObject go = new GameObject(type);
        go.SetActive(active);
        return go.AddComponent(typeof(ServerController).Assembly.GetType(type, true));
    }

    static void BuildMain()
    {
        Dictionary<string, Component> roots = new Dictionary<string, Component>();
        foreach (string name in MainRoots)
            roots[name] = Add(name, true);
        Component ui = roots["Interface"];
        for (int i = 0; i < InterfaceWindows.GetLength(0); i++)
        {
            bool active = Array.IndexOf(ActivePanels, InterfaceWindows[i, 0]) >= 0;
            Component window = Add(InterfaceWindows[i, 1], active);
            window.gameObject.AddComponent<CanvasGroup>();
            typeof(Interface).GetField(InterfaceWindows[i, 0]).SetValue(ui, window.gameObject);
        }
        ((ServerController)roots["ServerController"]).FakeUserIds = ServerController.ServerIds.Off;

        // The map's tile prefabs, one for each hex type of the static data (0..7).
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        MapController map = (MapController)roots["MapController"];
        for (int i = 0; i < 8; i++)
        {
            map.MapHexes.Add(Prefab("Hex" + i, prefabs));
            map.ClanHexes.Add(Prefab("ClanHex" + i, prefabs));
        }
        BuildPlayer(roots, prefabs);
    }

    static GameObject Prefab(string name, GameObject holder)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(holder.transform);
        return go;
    }

    static void BuildBattle()
    {
        Add("BattleStorage", true);
        Add("BattleInterface", true);
        Add("FightController", true);
    }

    // The profile's achievement card and its six team cards, the ten flags, the random names of a new player, the
    // tutorial's step windows, the console with its command line, the help pages, the message window 1.
    static void BuildPlayer(Dictionary<string, Component> roots, GameObject prefabs)
    {
        Interface ui = (Interface)roots["Interface"];
        ProfileWindow profile = ui.PlayerWindow.GetComponent<ProfileWindow>();
        profile.CardPrefab = Prefab("AchievementCard", prefabs);
        profile.CardPrefab.AddComponent<AchievementCard>();
        for (int i = 0; i < 6; i++)
            profile.HeroesList.Add(Prefab("HeroProfileCard" + i, profile.gameObject).AddComponent<HeroProfileCard>());
        FlagWindow flags = ui.FlagWindow.GetComponent<FlagWindow>();
        for (int i = 1; i <= 10; i++)
            flags.ButtonList.Add(Prefab("Flag" + i, flags.gameObject).AddComponent<Button>());
        ServerController server = (ServerController)roots["ServerController"];
        server.RandomNames = new[] { "Aldric", "Brenna", "Cedric", "Darya" };
        server.ConsoleWindow = new GameObject("ConsoleWindow");
        server.ConsoleWindow.SetActive(false);
        server.ConsoleWindow.AddComponent<DebugScript>();
        for (int i = 1; i <= ((TutorialController)roots["TutorialController"]).LastStep; i++)
        {
            GameObject step = Prefab("Tutorial" + i, roots["TutorialController"].gameObject);
            step.SetActive(false);
            step.AddComponent<TutorialWindow>().Code = i;
        }
        ui.MessageWindows ??= new List<WarningWindow>();
        if (ui.GetMessageWindow(1) == null)
        {
            WarningWindow message = (WarningWindow)Add("WarningWindow", false);
            message.Code = 1;
            message.gameObject.AddComponent<CanvasGroup>();
            ui.MessageWindows.Add(message);
        }
        HelpWindow help = (HelpWindow)Add("HelpWindow", true);
        help.gameObject.AddComponent<Image>();
        var pages = (List<HelpWindow.translateData>)typeof(HelpWindow).GetField("dataForTranslate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(help);
        foreach (string key in new[] { "Help_Resources", "Help_Heroes" })
        {
            GameObject page = Prefab(key, help.gameObject);
            page.SetActive(false);
            pages.Add(new HelpWindow.translateData { Name = key, key = key, wordCount = 2, infoWindows = page.AddComponent<Text>() });
        }
    }
}
