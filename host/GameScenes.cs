// The game's two scenes as the Unity editor would hold them (scenes are not written): their root
// objects, and the few serialized values that no blank object can stand for.
using System;
using System.Collections.Generic;
using UnityEngine;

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
        BuildWorld(ui, map, prefabs);
    }

    static GameObject Prefab(string name, GameObject holder)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(holder.transform);
        return go;
    }

    // The world's scene values: its message windows by code, the city marker prefab with its press
    // trigger, a card for each building type in the buildings window, the map's zoom on the map's objects.
    static void BuildWorld(Component ui, MapController map, GameObject prefabs)
    {
        ((Interface)ui).MessageWindows ??= new List<WarningWindow>();
        foreach ((int code, string type) in new[] { (1, "WarningWindow"), ((int)Enums.WindowCode.NextIslandMessage, "NextIslandMessage"),
            (5, "NeedResourceWindow"), (MSGWindowType.BuildingConfirm, "BuildingConfirm"), (9, "WarningWindow") })
        {
            WarningWindow window = (WarningWindow)Add(type, false);
            window.Code = code;
            window.gameObject.AddComponent<CanvasGroup>();
            ((Interface)ui).MessageWindows.Add(window);
        }
        map.CityPrefab = Prefab("City", prefabs);
        map.CityPrefab.AddComponent<Building>();
        Prefab("Trigger", map.CityPrefab).AddComponent<MapTrigger>();
        BuildingsWindow buildings = ((Interface)ui).BuildingsWindow.GetComponent<BuildingsWindow>();
        buildings.panel = Prefab("Cards", buildings.gameObject).AddComponent<BuildingsPanel>();
        buildings.panel.cardList = new List<BuildingCard>();
        for (int id = 1; id <= 3; id++)
        {
            BuildingCard card = Prefab("Card" + id, buildings.panel.gameObject).AddComponent<BuildingCard>();
            card.TypeID = id;
            buildings.panel.cardList.Add(card);
        }
        MapScale scale = (MapScale)Add("MapScale", true);
        map.MapScroll = scale.gameObject.AddComponent<UnityEngine.UI.ScrollRect>();
        scale.ScrollObject = map.ScrollObject = Prefab("Scroll", map.gameObject);
        scale.MapObject = Prefab("Map", map.ScrollObject);
        map.MapRootObject = scale.MapObject.transform;
    }

    static void BuildBattle()
    {
        Add("BattleStorage", true);
        Add("BattleInterface", true);
        Add("FightController", true);
    }
}
