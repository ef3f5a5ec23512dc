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
        "ChatAdditionalSystem",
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
        { "ClanSearchWindow", "ClanListWindow" }, { "ClanStatsWindow", "ClanListWindow" },
        { "ClanEditWindow", "ClanEditWindow" }, { "ClanWarListWindow", "ClanWarListWindow" },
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
        BuildSocial((Interface)ui, map, prefabs);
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

    // J21-J23: the chat on the main screen, its three lists with their card prefabs; the clan top
    // list; the clan-war map's island with its tile art; the battle panel's five result marks;
    // message window 1.
    static void BuildSocial(Interface ui, MapController map, GameObject prefabs)
    {
        ui.Chat = (ChatMover)Add("ChatMover", true);
        GameObject chat = ui.Chat.ChatWindow = new GameObject("ChatWindow");
        chat.transform.SetParent(ui.Chat.transform);
        chat.SetActive(false);
        ChatWindow window = chat.AddComponent<ChatWindow>();
        window.generalList = ChatList(chat, prefabs, true, false);
        window.localList = ChatList(chat, prefabs, false, true);
        window.clanList = ChatList(chat, prefabs, false, false);

        ui.ClanStatsWindow.GetComponent<ClanListWindow>().TopList = true;
        GameObject island = new GameObject("ClanWarIsland");
        island.transform.SetParent(ui.ClanWarMapWindow.transform);
        island.AddComponent<ClanWarIsland>();
        foreach (GameObject hex in map.ClanHexes)
            hex.AddComponent<UnityEngine.UI.Image>().sprite = new Sprite();

        BattlePanel panel = ui.BattlePanel.GetComponent<BattlePanel>();
        for (int i = panel.MarkList.Count; i < 5; i++)
        {
            GameObject mark = new GameObject("Mark" + i);
            mark.transform.SetParent(panel.transform);
            mark.AddComponent<UnityEngine.UI.Image>();
            panel.MarkList.Add(mark.AddComponent<ImageSwitcher>());
        }

        WarningWindow message = (WarningWindow)Add("WarningWindow", false);
        message.gameObject.AddComponent<CanvasGroup>();
        message.Code = 1;
        (ui.MessageWindows ??= new List<WarningWindow>()).Add(message);
    }

    static ChatList ChatList(GameObject window, GameObject prefabs, bool general, bool country)
    {
        GameObject go = new GameObject(general ? "GeneralList" : country ? "CountryList" : "ClanList");
        go.transform.SetParent(window.transform);
        ChatList list = go.AddComponent<ChatList>();
        GameObject card = Prefab("ChatCard", prefabs);
        ChatCard chatCard = card.AddComponent<ChatCard>();
        card.AddComponent<ButtonState>();
        card.AddComponent<UnityEngine.UI.Image>();
        chatCard.isGeneral = list.isGeneral = general;
        chatCard.isCountryChat = list.isCountryChat = country;
        list.CardPrefab = card;
        return list;
    }
}
