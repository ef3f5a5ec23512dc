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
        { "ResultWindow", "VictoryWindow" },
        { "TaskWindow", "TaskWindow" },
        { "LeagueStartWindow", "LeagueStartWindow" }, { "LeagueListWindow", "LeagueListWindow" },
        { "LeagueRewardWindow", "LeagueRewardWindow" },
        { "ClanSearchWindow", "ClanListWindow" }, { "ClanStatsWindow", "ClanListWindow" },
        { "ClanEditWindow", "ClanEditWindow" }, { "ClanWarListWindow", "ClanWarListWindow" },
    };

    // The message windows that Interface shows by their codes (Interface.MessageWindows): code, script.
    static readonly (int, Type)[] MessageWindows =
    {
        (0, typeof(WarningWindow)), (1, typeof(WarningWindow)), (3, typeof(PurchaseConfirm)), (4, typeof(UseConfirm)), (5, typeof(NeedResourceWindow)),
        (7, typeof(UpRarityMessage)), (10, typeof(WarningWindow)), (11, typeof(WarningWindow)),
        ((int)Enums.WindowCode.NextIslandMessage, typeof(NextIslandMessage)), (MSGWindowType.BuildingConfirm, typeof(BuildingConfirm)), (9, typeof(WarningWindow)),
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
        ((Interface)ui).MessageWindows = new List<WarningWindow>();
        foreach ((int code, Type type) in MessageWindows)
        {
            WarningWindow message = (WarningWindow)Add(type.Name, false);
            message.Code = code;
            message.gameObject.AddComponent<CanvasGroup>();
            ((Interface)ui).MessageWindows.Add(message);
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

        // The gate's animator: the closing clip ends by calling startBattle, the opening one resetAlpha.
        // It runs in unscaled time, since the battle opens with the time stopped.
        GatePanel gate = (GatePanel)roots["GatePanel"];
        Animator gateAnimator = gate.gameObject.AddComponent<Animator>();
        gateAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
        gateAnimator.TriggerEvents["close"] = new List<KeyValuePair<float, string>> { new KeyValuePair<float, string>(1f, "startBattle") };
        gateAnimator.TriggerEvents["open"] = new List<KeyValuePair<float, string>> { new KeyValuePair<float, string>(1f, "resetAlpha") };
        typeof(GatePanel).GetField("animator", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(gate, gateAnimator);

        // The battle hero: its skeleton and, on a child, the body whose contacts bring the blows. One for every basic class.
        GameObject hero = Prefab("Hero", prefabs);
        hero.AddComponent<AnimationContainer>();
        hero.AddComponent<HeroAI>();
        GameObject body = new GameObject("Body");
        body.transform.SetParent(hero.transform);
        body.AddComponent<BoxCollider2D>();
        body.AddComponent<PhysicsDetector>();
        Storage storage = (Storage)roots["Storage"];
        for (int i = 0; i < 10; i++)
            storage.BattleAnimations.Add(hero);

        // The card prefabs of the lists, each holding the card script that the list's code casts to.
        Card<QuestWindow, FractionCard>(ui, prefabs);
        ((Interface)ui).ReportWindow.GetComponent<ReportWindow>().CardPrefab = Prefab("ReportCard", prefabs);
        ((Interface)ui).ReportWindow.GetComponent<ReportWindow>().CardPrefab.AddComponent<ReportCard>();
        ((Interface)ui).LevelUpPrefab = Prefab("LevelWindow", prefabs);
        ((Interface)ui).LevelUpPrefab.AddComponent<LevelWindow>();
        BuildShops((Interface)ui);
        BuildPlayer(roots, prefabs);
        BuildItems(roots);
        BuildHeroes((Interface)ui);
        BuildPvp((Interface)ui, (RushController)roots["RushController"], prefabs);
        BuildSocial((Interface)ui, map, prefabs);
        // The item rules for an opponent's items before any inventory opens; made after the inventory's own,
        // so that a press on the open inventory reaches that one.
        Add("InventoryItems", true);
        BuildWorld(ui, map, prefabs);
        BuildScienceAndRaids((Interface)ui, prefabs);
    }

    // Sets the card prefab of the list in the window that Interface holds.
    static void Card<TList, TCard>(Component ui, GameObject holder) where TList : MemberList where TCard : ListMember
    {
        GameObject card = Prefab(typeof(TCard).Name, holder);
        card.AddComponent<Image>();
        card.AddComponent<TCard>();
        foreach (FieldInfo field in typeof(Interface).GetFields())
            if (field.GetValue(ui) is GameObject window && window.GetComponent<TList>() is TList list)
                list.CardPrefab = card;
    }

    static GameObject Prefab(string name, GameObject holder)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(holder.transform);
        return go;
    }

    // The world's scene values: the city marker prefab with its press trigger, a card for each building
    // type in the buildings window, the map's zoom on the map's objects.
    static void BuildWorld(Component ui, MapController map, GameObject prefabs)
    {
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
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        BattleStorage storage = (BattleStorage)Add("BattleStorage", true);
        // Weapons by the names HeroAI sends; a blow hits one hero of its lane, a healing spell every friend it touches.
        foreach (string name in new[] { "Sword", "Arrow", "Heal" })
        {
            GameObject weapon = Prefab(name, prefabs);
            Weapon w = name == "Heal" ? weapon.AddComponent<SpellPhysics>() : weapon.AddComponent<Weapon>();
            w.Type = 1;
            if (w is SpellPhysics heal) heal.SpellType = 1;
            weapon.AddComponent<BoxCollider2D>();
            weapon.AddComponent<AutoDestroy>().DestroyTime = 1;
            storage.WeaponList.Add(weapon);
        }
        // The spells by id, each with its effect script.
        Type[] effects = { typeof(FireBall), typeof(IceSpell), typeof(Lighting), typeof(ArrowWall) };
        for (int id = 1; id <= effects.Length; id++)
        {
            GameObject spell = Prefab(effects[id - 1].Name, prefabs);
            spell.AddComponent<MagicSpell>().SpellID = id;
            spell.AddComponent(effects[id - 1]);
            storage.SpellList.Add(spell);
        }
        for (int i = 0; i < 2; i++)
            storage.MusicList.Add(Prefab("Music" + i, prefabs));
        foreach (GameObject music in storage.MusicList)
            music.AddComponent<AudioSource>();
        foreach (List<Sprite> icons in new[] { storage.SkillIcons1, storage.SkillIcons2, storage.SkillIcons3, storage.SkillIcons4 })
            icons.AddRange(new[] { new Sprite(), new Sprite() });

        // FightController starts before the interface, which reads its counters.
        // The eight places of each side: 1-3 in front on lines 0-2, 4-6 behind them, 7-8 at the back.
        FightController fight = (FightController)Add("FightController", true);
        float[] lineY = { -3f, -1.5f, 0f };
        for (int slot = 0; slot < 8; slot++)
        {
            foreach (List<BattlePosition> side in new[] { fight.LeftPositions, fight.RightPositions })
            {
                BattlePosition position = new GameObject("Position" + (slot + 1)).AddComponent<BattlePosition>();
                position.Line = slot % 3;
                float x = 2f + 1.5f * (slot / 3);
                position.transform.position = new Vector3(side == fight.LeftPositions ? -x : x, lineY[position.Line], 0f);
                position.transform.SetParent(fight.transform);
                side.Add(position);
            }
        }

        BattleInterface ui = (BattleInterface)Add("BattleInterface", true);
        ui.FriendProfilePrefab = ProfilePrefab("FriendProfile", prefabs);
        ui.EnemyProfilePrefab = ProfilePrefab("EnemyProfile", prefabs);
        ui.HealthLinePrefab = Prefab("HealthLine", prefabs);
        ui.HealthLinePrefab.AddComponent<SpriteRenderer>();
        ui.HealthLinePrefab.AddComponent<FillBar>();
        ui.InfoLabelPrefab = Prefab("InfoLabel", prefabs);
        ui.MissLabel = Prefab("MissLabel", prefabs);
        foreach (GameObject label in new[] { ui.InfoLabelPrefab, ui.MissLabel })
        {
            label.AddComponent<Text>();
            label.AddComponent<DamageLabel>();
        }
        // The spell buttons, one for each spell id.
        for (int id = 1; id <= effects.Length; id++)
        {
            GameObject button = new GameObject("Skill" + id);
            button.transform.SetParent(ui.transform);
            button.AddComponent<Image>();
            button.AddComponent<MagicSkill>().ID = id;
            ui.SkillList.Add(button.GetComponent<MagicSkill>());
        }
        ui.RaidController.RootMyTeam = new GameObject("RaidMyTeam");
        ui.RaidController.RootEnemyTeam = new GameObject("RaidEnemyTeam");
        BuildRaidCards(ui);
    }

    // The raid's wave cards, each on its team's root, hidden until a wave comes: the card's clip ends by calling RootOff.
    static void BuildRaidCards(BattleInterface ui)
    {
        ui.RaidController.RootMyTeam.SetActive(false);
        foreach (string side in new[] { "PlayMyAnim", "PlayAnim" })
        {
            GameObject card = new GameObject(side);
            card.transform.SetParent((side == "PlayAnim" ? ui.RaidController.RootEnemyTeam : ui.RaidController.RootMyTeam).transform);
            card.AddComponent<Animator>().TriggerEvents[side] = new List<KeyValuePair<float, string>> { new KeyValuePair<float, string>(1f, "RootOff") };
            if (side == "PlayAnim") ui.RaidController.EnemyCard = card.AddComponent<DraftCard>();
            else ui.RaidController.MyCard = card.AddComponent<DraftCard>();
        }
    }

    static GameObject ProfilePrefab(string name, GameObject holder)
    {
        GameObject profile = Prefab(name, holder);
        BattleProfile card = profile.AddComponent<BattleProfile>();
        for (int i = 0; i < 6; i++)
            card.Stars.Add(new GameObject("Star" + i));
        foreach (GameObject star in card.Stars)
            star.transform.SetParent(profile.transform);
        return profile;
    }

    static T Child<T>(Component parent, string name, params Type[] more) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        foreach (Type type in more)
            go.AddComponent(type);
        return go.AddComponent<T>();
    }

    // The shops and the task window: message windows 1 and 5, the card prefab or cards of each
    // list, the premium hero carousel and its reveal.
    static void BuildShops(Interface face)
    {
        GameObject prefabs = new GameObject("ShopPrefabs");
        prefabs.SetActive(false);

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

    // Inventory (item and hero card prefabs, a card group for each of the two item levels,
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
        chests.moveSpeed = 100;
        for (int i = 0; i < chests.chestsTransforms.Length; i++)
        {
            ChestCard card = Part<ChestCard>(chests.transform);
            card.id = i % 2;
            card.transform.localPosition = new Vector3(200 * (i + 1), 0, 0);
            ((RectTransform)card.transform).sizeDelta = new Vector2(200, 100);
            chests.chestsTransforms[i] = (RectTransform)card.transform;
            card.itemsFromChest = Enumerable.Range(0, 3).Select(n => Part<ItemsFromChest>(card.transform, false)).ToArray();
            foreach (ItemsFromChest drop in card.itemsFromChest)
                drop.ItemLevels = new[] { Part<Text>(drop.transform), Part<Text>(drop.transform) };
        }
    }

    // A new object under parent holding the given components, then T.
    static T Part<T>(Transform parent, bool active = true, params Type[] with) where T : Component
    {
        T part = Child<T>(parent, typeof(T).Name, with);
        part.gameObject.SetActive(active);
        return part;
    }

    // An item slot whose count label sits on a badge of its own, as the code hides the badge.
    static ItemSlot Slot(Transform parent, params Type[] with)
    {
        ItemSlot slot = Part<ItemSlot>(parent, true, with);
        slot.Count = Part<Text>(Part<Transform>(slot.transform));
        return slot;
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
    }

    static List<T> Cards<T>(GameObject parent, int count) where T : Component
    {
        List<T> cards = new List<T>();
        for (int i = 0; i < count; i++)
            cards.Add(Prefab(typeof(T).Name + i, parent).AddComponent<T>());
        return cards;
    }
    // Player against player: the marks that the league windows index, the cards of the rating, rush and
    // history lists.
    static void BuildPvp(Interface ui, RushController rush, GameObject prefabs)
    {
        BattlePanel panel = ui.BattlePanel.GetComponent<BattlePanel>();
        for (int i = 0; i < 5; i++)
        {
            GameObject mark = Prefab("Mark" + i, panel.gameObject);
            mark.AddComponent<Image>();
            panel.MarkList.Add(mark.AddComponent<ImageSwitcher>());
        }
        // One mark for each three leagues (divisions).
        AllLeaguesWindow leagues = ui.LeagueAllWindow.GetComponent<AllLeaguesWindow>();
        for (int id = 1; id <= 2; id++)
        {
            LeagueMark mark = Prefab("LeagueMark" + id, leagues.gameObject).AddComponent<LeagueMark>();
            mark.LeagueBasicID = id;
            leagues.MarkList.Add(mark);
        }
        // The rating lists' cards, and the popup under a pressed card, hidden until then.
        RatingWindow rating = ui.RatingWindow.GetComponent<RatingWindow>();
        rating.CardPrefab = Prefab("RatingCard", prefabs);
        rating.CardPrefab.AddComponent<RatingCard>();
        rating.additionalPanel = Prefab("Popup", rating.gameObject);
        rating.additionalPanel.SetActive(false);
        RushRatingWindow rushRating = ui.RushRatingWindow.GetComponent<RushRatingWindow>();
        rushRating.CardPrefab = Prefab("RushRatingCard", prefabs);
        rushRating.CardPrefab.AddComponent<RushRatingCard>();
        rushRating.additionalPanel = Prefab("Popup", rushRating.gameObject);
        rushRating.additionalPanel.SetActive(false);
        // An attack's card shows up to three stars.
        RushSelectWndow select = ui.RushSelecterWindow.GetComponent<RushSelectWndow>();
        select.CardRevenge = Prefab("RushCard", prefabs);
        RushCard card = select.CardRevenge.AddComponent<RushCard>();
        for (int i = 0; i < 3; i++)
            card.Stars.Add(Prefab("Star" + i, select.CardRevenge));
        select.CardReflected = rush.HistoryCardPrefab = select.CardRevenge;
    }

    // J21-J23: the chat on the main screen, its three lists with their card prefabs; the clan top
    // list; the clan-war map's island with its tile art.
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
            hex.AddComponent<Image>().sprite = new Sprite();
    }

    static ChatList ChatList(GameObject window, GameObject prefabs, bool general, bool country)
    {
        GameObject go = new GameObject(general ? "GeneralList" : country ? "CountryList" : "ClanList");
        go.transform.SetParent(window.transform);
        ChatList list = go.AddComponent<ChatList>();
        GameObject card = Prefab("ChatCard", prefabs);
        ChatCard chatCard = card.AddComponent<ChatCard>();
        card.AddComponent<ButtonState>();
        card.AddComponent<Image>();
        chatCard.isGeneral = list.isGeneral = general;
        chatCard.isCountryChat = list.isCountryChat = country;
        list.CardPrefab = card;
        return list;
    }

    // The science and raid windows' cards, one for each thing the code tells apart, and the skill card prefab.
    static void BuildScienceAndRaids(Interface ui, GameObject prefabs)
    {
        foreach (ScienceType type in Enum.GetValues(typeof(ScienceType)))
            Child<ScienceTypeCard>(ui.ScienceSelectWindow.transform, "Science" + type).Science = type;
        for (int b = 1; b <= 3; b++)
        {
            ScienceBranch branch = Child<ScienceBranch>(ui.ScienceGeneralWindow.transform, "Branch" + b);
            branch.BranchID = b;
            for (int i = 0; i < 2; i++)
                branch.CardList.Add(Child<UpgradeCard>(branch, "Upgrade" + i));
            ui.ScienceGeneralWindow.GetComponent<ScienceGeneral>().Branches.Add(branch);
        }
        StatScienceWindow stats = ui.StatScienceWindow.GetComponent<StatScienceWindow>();
        (stats.StrSkill = Child<StatCard>(ui.StatScienceWindow.transform, "Strength")).StatID = 1;
        (stats.AgilSkill = Child<StatCard>(ui.StatScienceWindow.transform, "Agility")).StatID = 2;
        (stats.WisdomSkill = Child<StatCard>(ui.StatScienceWindow.transform, "Intellect")).StatID = 3;

        ScienceSkillListNew skills = ui.ScienceSkillWindow.GetComponent<ScienceSkillListNew>();
        // No card is selected in the scene: a destroyed card reads as null, and the scene's filling leaves it.
        UnityEngine.Object.Destroy(skills.CurrentSkills = Child<SkillCard>(ui.ScienceSkillWindow.transform, "None"));
        skills.SkillBut1 = Child<SkillButton>(ui.ScienceSkillWindow.transform, "SkillBut1", typeof(Image));
        skills.SkillBut2 = Child<SkillButton>(ui.ScienceSkillWindow.transform, "SkillBut2", typeof(Image));
        skills.CheckBox1 = Child<Checkbox>(ui.ScienceSkillWindow.transform, "CheckBox1", typeof(Image));
        skills.CheckBox2 = Child<Checkbox>(ui.ScienceSkillWindow.transform, "CheckBox2", typeof(Image));
        foreach (ScienceSkillListNew.UpgradeTypeNew type in Enum.GetValues(typeof(ScienceSkillListNew.UpgradeTypeNew)))
        {
            SkillTab tab = Child<SkillTab>(ui.ScienceSkillWindow.transform, "Tab" + type, typeof(Image));
            tab.ClassType = type;
            skills.TabList.Add(tab);
        }
        SkillCard card = Child<SkillCard>(prefabs.transform, "SkillCard", typeof(ButtonState));
        card.ButtonUP = Child<SkillButton>(card, "Up", typeof(Image));
        card.ButtonDown = Child<SkillButton>(card, "Down", typeof(Image));
        skills.cardPrefab = card.gameObject;

        BattleScienceWindow spells = ui.SpellScienceWindow.GetComponent<BattleScienceWindow>();
        spells.ScienceList = new List<BattleSciencePanel>();
        for (int i = 1; i <= 4; i++)
        {
            spells.ScienceList.Add(Child<BattleSciencePanel>(ui.SpellScienceWindow.transform, "Spell" + i));
            spells.ScienceList[i - 1].SpellID = i;
            spells.ScienceList[i - 1].StateControl = Child<ArrowState>(spells.ScienceList[i - 1], "Choice", typeof(Image));
        }

        RaidController raids = ui.RaidsWindow.GetComponent<RaidController>();
        raids.personalRaid = Child<RaidPanelController>(ui.RaidsWindow.transform, "PersonalRaid");
        raids.clanRaid = Child<RaidPanelController>(ui.RaidsWindow.transform, "ClanRaid");
        raids.clanRaid.IsClan = true;
    }
}
