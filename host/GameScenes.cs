// The game's two scenes as the Unity editor would hold them (scenes are not written): their root
// objects, and the few serialized values that no blank object can stand for.
using System;
using System.Collections.Generic;
using System.Linq;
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
        "Interface", "ServerController", "MainController", "LoaderController",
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
        BuildItems(roots);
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

    // J26-J28: inventory (item and hero card prefabs, a card group for each of the two item levels,
    // four hero slots, help and info panels, a filter for each item stat of the data), craft window
    // (three slots for each level, four craft slots, the craftable list's card), chest shop (a row of
    // five chest cards showing the two chests, three drop labels each, the reward window), and the
    // message windows 1 (warning) and 5 (too little of a resource).
    static void BuildItems(Dictionary<string, Component> roots)
    {
        Interface ui = (Interface)roots["Interface"];
        Transform prefabs = new GameObject("ItemPrefabs").transform;
        prefabs.gameObject.SetActive(false);

        Inventory inv = ui.InventoryWindow.GetComponent<Inventory>();
        InventoryItems items = Part<InventoryItems>(inv.transform);
        items.CardPrefab = Slot(prefabs, typeof(ListMember), typeof(Image)).gameObject;
        Array.Fill(items.CountData, "");
        items.HelpPanel = Part<ItemsHelpWindow>(inv.transform, false).gameObject;
        inv.ClothInfoPanel = Part<InfoWindow>(inv.transform, false).gameObject;
        Part<ProfileItems>(inv.transform).CardPrefab = Part<MiniProfile>(prefabs, true, typeof(ListMember)).gameObject;
        Transform groups = Part<Transform>(inv.transform);
        inv.ItemLevels = new ItemsCreatePlace[2];
        for (int i = 0; i < inv.ItemLevels.Length; i++)
            (inv.ItemLevels[i] = Part<ItemsCreatePlace>(groups, true, typeof(LayoutElement))).FixedSize.AddRange(new[] { 160, 320, 480 });
        for (int i = 0; i < 4; i++)
            inv.ClothContainers.Add(Part<ClothContainer>(inv.transform));
        ((UIDRAGGER)roots["UIDRAGGER"]).Slots = inv.ClothContainers.Select(c => c.Icon = Part<Image>(c.transform)).ToArray();
        foreach (int stat in new[] { 1, 2, 8 })
        {
            SkillFilter filter = Part<SkillFilter>(inv.transform);
            filter.SkillID = stat;
            items.SkillFilterButtons.Add(filter.gameObject);
        }

        ItemObjectsController craft = ui.ItemsWindow.GetComponent<ItemObjectsController>();
        groups = Part<Transform>(craft.transform);
        craft.itemLevels = new ItemLevelController[2];
        for (int i = 0; i < craft.itemLevels.Length; i++)
        {
            ItemLevelController level = craft.itemLevels[i] = Part<ItemLevelController>(groups);
            level.items = Enumerable.Range(0, 3).Select(n => Slot(level.transform)).ToArray();
            typeof(ItemLevelController).GetField("sizeConst", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(level, new[] { 160 });
        }
        craft.itemCraft = Part<ItemCraft>(craft.transform);
        craft.itemCraft.slots = Enumerable.Range(0, 4).Select(n => Slot(craft.itemCraft.transform)).ToArray();
        (craft.rightScroll = Part<RightScroll>(craft.transform)).prefab = Part<RightPanelItem>(prefabs).gameObject;
        craft.craftedWindow = Part<Transform>(craft.transform, false).gameObject;

        ResourceWindow shop = ui.ResorceShopWindow.GetComponent<ResourceWindow>();
        ChestShop chests = Part<ChestShop>(shop.transform);
        shop.ChestPanel = chests.gameObject;
        ChestRewardController reward = Part<ChestRewardController>(chests.transform, false);
        chests.itemRewardWindow = reward.gameObject;
        reward.itemPrefab = Part<ChestRewardItem>(prefabs).gameObject;
        reward.rewardPanel = Part<Transform>(reward.transform, false).gameObject;
        chests.chestsTransforms = new RectTransform[5];
        for (int i = 0; i < chests.chestsTransforms.Length; i++)
        {
            ChestCard card = Part<ChestCard>(chests.transform);
            card.id = i % 2;
            card.transform.localPosition = new Vector3(200 * (i + 1), 0, 0);
            chests.chestsTransforms[i] = (RectTransform)card.transform;
            card.itemsFromChest = Enumerable.Range(0, 3).Select(n => Part<ItemsFromChest>(card.transform, false)).ToArray();
            foreach (ItemsFromChest drop in card.itemsFromChest)
                drop.ItemLevels = new[] { Part<Text>(drop.transform), Part<Text>(drop.transform) };
        }

        ui.MessageWindows ??= new List<WarningWindow>();
        foreach (string window in new[] { "WarningWindow", "NeedResourceWindow" })
        {
            WarningWindow message = (WarningWindow)Add(window, false);
            message.gameObject.AddComponent<CanvasGroup>();
            message.Code = window == "WarningWindow" ? 1 : 5;
            ui.MessageWindows.Add(message);
        }
    }

    // A new object under parent holding the given components, then T.
    static T Part<T>(Transform parent, bool active = true, params Type[] with) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        foreach (Type type in with)
            go.AddComponent(type);
        return go.AddComponent<T>();
    }

    // An item slot whose count label sits on a badge of its own, as the code hides the badge.
    static ItemSlot Slot(Transform parent, params Type[] with)
    {
        ItemSlot slot = Part<ItemSlot>(parent, true, with);
        slot.Count = Part<Text>(Part<Transform>(slot.transform));
        return slot;
    }
}
