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
        BuildScienceAndRaids((Interface)ui, prefabs);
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

    // The science and raid windows' cards, one for each thing the code tells apart, and the skill card prefab.
    static void BuildScienceAndRaids(Interface ui, GameObject prefabs)
    {
        foreach (ScienceType type in Enum.GetValues(typeof(ScienceType)))
            Child<ScienceTypeCard>(ui.ScienceSelectWindow, "Science" + type).Science = type;
        for (int b = 1; b <= 3; b++)
        {
            ScienceBranch branch = Child<ScienceBranch>(ui.ScienceGeneralWindow, "Branch" + b);
            branch.BranchID = b;
            for (int i = 0; i < 2; i++)
                branch.CardList.Add(Child<UpgradeCard>(branch.gameObject, "Upgrade" + i));
            ui.ScienceGeneralWindow.GetComponent<ScienceGeneral>().Branches.Add(branch);
        }
        StatScienceWindow stats = ui.StatScienceWindow.GetComponent<StatScienceWindow>();
        (stats.StrSkill = Child<StatCard>(ui.StatScienceWindow, "Strength")).StatID = 1;
        (stats.AgilSkill = Child<StatCard>(ui.StatScienceWindow, "Agility")).StatID = 2;
        (stats.WisdomSkill = Child<StatCard>(ui.StatScienceWindow, "Intellect")).StatID = 3;

        ScienceSkillListNew skills = ui.ScienceSkillWindow.GetComponent<ScienceSkillListNew>();
        // No card is selected in the scene: a destroyed card reads as null, and the scene's filling leaves it.
        UnityEngine.Object.Destroy(skills.CurrentSkills = Child<SkillCard>(ui.ScienceSkillWindow, "None"));
        skills.SkillBut1 = Child<SkillButton>(ui.ScienceSkillWindow, "SkillBut1", typeof(Image));
        skills.SkillBut2 = Child<SkillButton>(ui.ScienceSkillWindow, "SkillBut2", typeof(Image));
        skills.CheckBox1 = Child<Checkbox>(ui.ScienceSkillWindow, "CheckBox1", typeof(Image));
        skills.CheckBox2 = Child<Checkbox>(ui.ScienceSkillWindow, "CheckBox2", typeof(Image));
        foreach (ScienceSkillListNew.UpgradeTypeNew type in Enum.GetValues(typeof(ScienceSkillListNew.UpgradeTypeNew)))
        {
            SkillTab tab = Child<SkillTab>(ui.ScienceSkillWindow, "Tab" + type, typeof(Image));
            tab.ClassType = type;
            skills.TabList.Add(tab);
        }
        SkillCard card = Child<SkillCard>(prefabs, "SkillCard", typeof(ButtonState));
        card.ButtonUP = Child<SkillButton>(card.gameObject, "Up", typeof(Image));
        card.ButtonDown = Child<SkillButton>(card.gameObject, "Down", typeof(Image));
        skills.cardPrefab = card.gameObject;

        BattleScienceWindow spells = ui.SpellScienceWindow.GetComponent<BattleScienceWindow>();
        spells.ScienceList = new List<BattleSciencePanel>();
        for (int i = 1; i <= 4; i++)
        {
            spells.ScienceList.Add(Child<BattleSciencePanel>(ui.SpellScienceWindow, "Spell" + i));
            spells.ScienceList[i - 1].SpellID = i;
            spells.ScienceList[i - 1].StateControl = Child<ArrowState>(spells.ScienceList[i - 1].gameObject, "Choice", typeof(Image));
        }

        RaidController raids = ui.RaidsWindow.GetComponent<RaidController>();
        raids.personalRaid = Child<RaidPanelController>(ui.RaidsWindow, "PersonalRaid");
        raids.clanRaid = Child<RaidPanelController>(ui.RaidsWindow, "ClanRaid");
        raids.clanRaid.IsClan = true;
    }

    static T Child<T>(GameObject parent, string name, params Type[] more) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        foreach (Type type in more)
            go.AddComponent(type);
        return go.AddComponent<T>();
    }
}
