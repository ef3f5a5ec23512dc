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
        { "TaskWindow", "TaskWindow" },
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
        BuildShops((Interface)ui);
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

    static T Child<T>(Component parent, string name) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<T>();
    }

    // The shops and the task window: message windows 1 and 5, the card prefab or cards of each
    // list, the premium hero carousel and its reveal.
    static void BuildShops(Interface face)
    {
        GameObject prefabs = new GameObject("ShopPrefabs");
        prefabs.SetActive(false);
        face.MessageWindows ??= new List<WarningWindow>();
        foreach (var (code, type) in new[] { (1, "WarningWindow"), (5, "NeedResourceWindow") })
        {
            WarningWindow window = (WarningWindow)Add(type, false);
            window.gameObject.AddComponent<CanvasGroup>();
            window.Code = code;
            face.MessageWindows.Add(window);
        }

        ResourceWindow shop = face.ResorceShopWindow.GetComponent<ResourceWindow>();
        PackageShop packages = Child<PackageShop>(shop, "PackagePanel");
        packages.CardPrefab = Prefab("PackageCard", prefabs);
        packages.CardPrefab.AddComponent<PackageCard>();
        shop.PackagePanel = packages.gameObject;
        ResourceShop gold = Child<ResourceShop>(shop, "GoldPanel"), crystals = Child<ResourceShop>(shop, "CrystalPanel");
        crystals.Crystals = true;
        gold.CardPrefab = crystals.CardPrefab = Prefab("ResourceCard", prefabs);
        gold.CardPrefab.AddComponent<ResourceCard>();
        shop.GoldPanel = gold.gameObject;
        shop.CrystalPanel = crystals.gameObject;

        PrimeHeroShop prime = face.HeroShopWindow.AddComponent<PrimeHeroShop>();
        prime.heroPrize = Child<PremiumHeroPrizeController>(prime, "Carousel");
        prime.heroPrize.heroes = new RectTransform[10];
        for (int i = 0; i < 10; i++)
        {
            prime.heroPrize.heroes[i] = (RectTransform)Prefab("Hero" + i, prime.heroPrize.gameObject).transform;
            prime.heroPrize.heroes[i].localPosition = new Vector3(60 * i, 0, 0);
        }
        prime.heroPrize.heroCards = new PrimeHeroCard[2];
        for (int i = 0; i < 2; i++)
        {
            prime.heroPrize.heroCards[i] = Child<PrimeHeroCard>(prime, "PrimeHero" + (i + 1));
            prime.heroPrize.heroCards[i].index = i + 1;
            prime.heroPrize.heroCards[i].attributes = new Text[3];
            for (int j = 0; j < 3; j++)
                prime.heroPrize.heroCards[i].attributes[j] = Child<Text>(prime.heroPrize.heroCards[i], "Stat" + j);
        }
        ChestAnimController reveal = Child<ChestAnimController>(prime.heroPrize, "HeroUnlockWindow");
        reveal.cardSprites = new Sprite[10];
        prime.heroPrize.heroUnlockWindow = reveal.gameObject;
        reveal.gameObject.SetActive(false);

        QuestShop quests = face.QuestShopWindow.GetComponent<QuestShop>();
        TrainingPointShop training = face.TrainingShopWindow.GetComponent<TrainingPointShop>();
        for (int i = 0; i < 3; i++)
        {
            quests.CardList.Add(Child<QuestPointCard>(quests, "QuestPack" + i));
            training.CardList.Add(Child<TrainingPointCard>(training, "TrainingPack" + i));
        }

        // The task window is saved active: it wakes with the scene and hides itself.
        face.TaskWindow.GetComponent<TaskWindow>().CardPrefab = Prefab("TaskCard", prefabs);
        face.TaskWindow.GetComponent<TaskWindow>().CardPrefab.AddComponent<TaskCard>();
        face.TaskWindow.SetActive(true);
    }
}
