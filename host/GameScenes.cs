// The game's two scenes as the Unity editor would hold them (scenes are not written): their root
// objects, and the few serialized values that no blank object can stand for.
using System;
using System.Collections.Generic;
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
        BuildHeroes((Interface)ui);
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

    // Heroes: the hire list's card prefab, the cards that the hero windows index, the training
    // buttons (ids 1..24, six a tab) and the message windows by code.
    static void BuildHeroes(Interface ui)
    {
        GameObject prefab = new GameObject("HireCard");
        prefab.SetActive(false);
        prefab.AddComponent<Image>();
        prefab.AddComponent<HireCard>();
        ui.HireWindow.GetComponent<HireWindow>().CardPrefab = prefab;
        ui.HireResultWindow.GetComponent<HireResultWindow>().CardArray = Cards<HireHeroCard>(ui.HireResultWindow, 4).ToArray();
        ui.TeamWindow.GetComponent<TeamManager>().TeamList = Cards<CardHeroTeam>(ui.TeamWindow, 6);
        ui.ClassWindow.GetComponent<ClassWindow>().CardList = Cards<ClassCard>(ui.ClassWindow, 2);
        TrainingWindow training = ui.TrainingWindow.GetComponent<TrainingWindow>();
        GameObject[] tabs = { training.EasyTrainings = Prefab("Easy", ui.TrainingWindow), training.MediumTrainings = Prefab("Medium", ui.TrainingWindow),
            training.HardTrainings = Prefab("Hard", ui.TrainingWindow), training.UltraTrainings = Prefab("Ultra", ui.TrainingWindow) };
        for (int id = 1; id <= 24; id++)
        {
            TrainingButton button = Cards<TrainingButton>(tabs[(id - 1) / 6], 1)[0];
            button.gameObject.AddComponent<Image>();
            button.gameObject.AddComponent<Button>();
            button.TrainingID = id;
            training.ButtonList.Add(button);
        }
        ui.MessageWindows ??= new List<WarningWindow>();
        foreach ((int code, Type type) in new[] { (1, typeof(WarningWindow)), (3, typeof(PurchaseConfirm)), (4, typeof(UseConfirm)),
            (5, typeof(NeedResourceWindow)), (7, typeof(UpRarityMessage)) })
        {
            WarningWindow window = (WarningWindow)Add(type.Name, false);
            window.Code = code;
            window.gameObject.AddComponent<CanvasGroup>();
            ui.MessageWindows.Add(window);
        }
    }

    static List<T> Cards<T>(GameObject parent, int count) where T : Component
    {
        List<T> cards = new List<T>();
        for (int i = 0; i < count; i++)
            cards.Add(Prefab(typeof(T).Name + i, parent).AddComponent<T>());
        return cards;
    }
}
