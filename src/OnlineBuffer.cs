/*
 * Turns the server's JSON replies into client state and keeps that state between answers. The
 * class is a MonoBehaviour whose last Awake sets Instance, and much of its code reaches Player,
 * Storage, BalanceController, ClanController and the other controllers through their own Instance
 * fields. ParseLoginData rebuilds everything after CleanState, calling the narrower Parse methods
 * in an order where later steps read what earlier ones stored. Later answers go to those Parse
 * methods one by one; they merge into the same objects and often edit catalog entries (items,
 * cities, quests, sciences, tasks) in place rather than copying them. Changes reach the UI through
 * static Action callbacks and Player.OnResourcesChanged, and a small static part holds the server
 * clock, the city under siege and the active quest.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Runtime mirror of the server replies: the user model, the enemy, raids, clans, items, quests.
/// The node shapes it reads are written down once in data/new_player.json ("_doc").
/// </summary>
public class OnlineBuffer : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the static helpers FinishSiege and the code of other classes reach the buffer
    /// through it.
    /// </summary>
    public static OnlineBuffer Instance;

    /// <summary>
    /// Mirror of "user_model"; Player.MyData is the same object.
    /// </summary>
    public class UserData
    {
        /// <summary>
        /// Fields keep the server key names; ParseUserModel maps a few keys with other names
        /// (tax_time, video_time, rush_search_time and so on) onto them.
        /// </summary>
        public ObscuredInt id, level, exp, gold, crystals, magic_dust, quest_points, train_points, train_points_max;
        public ObscuredInt team_slots, faction_id, league_id, trophies, island_id, clan_id;
        public ObscuredInt sieges_won, team_stats, rush_rating;
        public ObscuredInt GoldStolenWeek, GoldStolenTotal, clanRaidPoints, personalRaidPoints;
        public ObscuredInt RushCooldown, clanLeaveTimestamp, lastWatchVideoTime, lastTaxTime, lastQuestPointTime, lastClanTaxTime;
        public string name = string.Empty;

        /// <summary>
        /// Drops the cached team totals after the roster changed; Player.TeamPower then counts the team.
        /// </summary>
        public void CleanHeroes()
        {
            team_stats = 0;
        }
    }

    /// <summary>
    /// The user's active special offer: stockId is the static offer, stock_tempId the user's copy of it.
    /// </summary>
    public class UserStock
    {
        public ObscuredInt stockId;
        public ObscuredInt stock_tempId;
    }

    #region Static state
    /// <summary>
    /// Thirty minutes; isTimeToRelogin compares the time since LastUserLogin against it.
    /// </summary>
    public const int ReloginSeconds = 1800;
    /// <summary>
    /// serverBase is the last server timestamp given to ServerTime and realBase the
    /// Time.realtimeSinceStartup reading taken at that moment; both change only in the setter.
    /// </summary>
    static int serverBase;
    static float realBase;

    /// <summary>
    /// Server Unix time in seconds: the last server timestamp plus the real time elapsed since.
    /// </summary>
    public static int ServerTime
    {
        // Example: the setter got 1,000,000 at 10.0 s of real time; at 25.7 s the getter returns
        // 1,000,000 + (int)15.7 = 1,000,015, since the cast drops the fraction. The clock keeps
        // running while the app is paused because realtimeSinceStartup does.
        get { return serverBase + (int)(Time.realtimeSinceStartup - realBase); }
        set
        {
            // Both values must be taken together, otherwise the elapsed part would be measured
            // from the wrong moment.
            serverBase = value;
            realBase = Time.realtimeSinceStartup;
        }
    }
    /// <summary>
    /// Server time of the last login, in the same seconds as ServerTime.
    /// </summary>
    public static int LastUserLogin;
    public static bool LevelChanged;
    public static int HeroToUseID;
    public static int HeroToSellID;
    public static int LastBattleResult;
    public static bool StockAvaliable;
    static City siegeCity;
    static Quest activeQuest;

    public static Action OnChatUpdate;
    public static Action OnClanMembersUpdate;
    public static Action OnItemCrafted;
    public static Action<Item[]> OnItemsBought;
    public static Action<Hero> OnPremiumHeroGetInfo;

    public static bool isTimeToRelogin()
    {
        // True once 1800 or more server seconds have passed since LastUserLogin, for example a
        // login at 5,000 and ServerTime 6,800.
        return ServerTime - LastUserLogin >= ReloginSeconds;
    }

    public static void SetCityUnderSiege(City c) { siegeCity = c; }
    public static City GetCityUnderSiege() { return siegeCity; }
    public static void SetActiveQuest(Quest q) { activeQuest = q; }
    public static Quest GetActiveQuest() { return activeQuest; }

    /// <summary>
    /// The capture is settled on the server: the city is no longer under attack and the garrison is gone.
    /// </summary>
    public static void FinishSiege()
    {
        // The city object is the shared one from the static map data, so clearing UnderAttack here
        // is seen by the map markers too.
        if (siegeCity != null)
            siegeCity.UnderAttack = false;
        siegeCity = null;
        // A new list rather than Clear, so a list already handed out elsewhere keeps its old
        // heroes.
        Instance.EnemyTeam = new List<Hero>();
        Instance.EnemyStatSum = 0;
    }

    public static DateTime toDateTime(int seconds)
    {
        // Counts seconds from the Unix epoch and gives a UTC DateTime; 86,400 gives the start of
        // the second day of 1970.
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds);
    }

    /// <summary>
    /// Every saved file lives directly under Application.persistentDataPath.
    /// </summary>
    static string FilePath(string name) { return Path.Combine(Application.persistentDataPath, name); }
    public static bool IsFileExist(string name) { return File.Exists(FilePath(name)); }
    public static string OpenTextFile(string name) { return File.ReadAllText(FilePath(name)); }
    public static void SaveTextFile(string text, string name)
    {
        // CreateDirectory does nothing when the folder is there, so writing never fails for a
        // missing folder.
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath(name), text);
    }
    #endregion

    #region State
    public UserData CurrentUserData = new UserData();
    public UserStock LastStock;
    public PublicUser CurrentEnemy;
    public List<Hero> EnemyTeam = new List<Hero>();
    /// <summary>
    /// Both dictionaries are keyed by the id of the item copy, not by the catalog item id; the
    /// enemy one holds separate Item objects, the player's one holds the catalog items themselves.
    /// </summary>
    public Dictionary<int, Item> ClothAtEnemyUnit = new Dictionary<int, Item>();
    public Dictionary<int, Item> ClothAtUnit = new Dictionary<int, Item>();
    /// <summary>
    /// The item catalog; AddCopy reads it by item_id minus one, so the list must stay in id order
    /// starting at 1.
    /// </summary>
    public List<Item> itemsDB = new List<Item>();
    public List<Hero> HireHeroesList = new List<Hero>();
    public List<NPCStat> EventNPCList;
    public List<GameEvent> CurrentEvents = new List<GameEvent>();
    public List<Quest> UnfinishedQuests = new List<Quest>();
    public ProfileInfo OnlineProfile;
    public StaticRush RushStatic = new StaticRush();
    public List<RushFight> RushDefendStory = new List<RushFight>();
    public Dictionary<int, PersonalRaidUser> RaidsPersonalMembers = new Dictionary<int, PersonalRaidUser>();
    public Dictionary<int, PersonalRaidUser> RaidsClanMembers = new Dictionary<int, PersonalRaidUser>();
    public bool ClanRaidStarted;
    /// <summary>
    /// Picks the clan raid members while a clan raid runs, else the personal raid members; both
    /// dictionaries are filled by ParseRaidsList.
    /// </summary>
    public Dictionary<int, PersonalRaidUser> RaidMembers { get { return ClanRaidStarted ? RaidsClanMembers : RaidsPersonalMembers; } }
    public int RaidUnitPerCount { get { return BalanceController.RaidUnitPerCount; } }
    public List<NPCStat> RaidNPCList = new List<NPCStat>();
    public List<List<Hero>> NPCWaves = new List<List<Hero>>();
    public UserRaidsInfo CurrentPersonalRaid;
    public UserRaidsInfo CurrentClanRaid;
    public Dictionary<int, ClanInfo> ClanList = new Dictionary<int, ClanInfo>();
    public Dictionary<int, ClanInfo> ClanSearchList = new Dictionary<int, ClanInfo>();
    public Dictionary<int, ClanMember> ClanMembers = new Dictionary<int, ClanMember>();
    public Dictionary<int, ClanMember> OtherClanMembers = new Dictionary<int, ClanMember>();
    public int EnemyStatSum;
    /// <summary>
    /// The static City objects the player has state in, keyed by the user city id from the server,
    /// so ParseBuildings can find a building's city.
    /// </summary>
    readonly Dictionary<int, City> userCities = new Dictionary<int, City>();

    public int LastTaxTime { get { return CurrentUserData.lastTaxTime; } }
    public int LastQuestPointTime { get { return CurrentUserData.lastQuestPointTime; } }
    #endregion

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Forgets everything the last login brought (before a re-login).
    /// </summary>
    public void CleanState()
    {
        // A fresh UserData with all fields zero; ParseUserModel relies on level 0 here to skip the
        // level-up event on the first fill.
        CurrentUserData = new UserData();
        LastStock = null;
        StockAvaliable = false;
        CurrentEnemy = null;
        EnemyTeam = new List<Hero>();
        ClothAtEnemyUnit.Clear();
        ClothAtUnit.Clear();
        // The catalog itself survives a re-login; only the counts and the copies of the last
        // player are dropped.
        foreach (Item it in itemsDB)
        {
            it.itemCount = 0;
            it.itemsOnHero.Clear();
        }
        HireHeroesList = new List<Hero>();
        EventNPCList = null;
        CurrentEvents = new List<GameEvent>();
        UnfinishedQuests.Clear();
        RushDefendStory = new List<RushFight>();
        RaidsPersonalMembers.Clear();
        RaidsClanMembers.Clear();
        CurrentPersonalRaid = new UserRaidsInfo();
        CurrentClanRaid = new UserRaidsInfo();
        ClanMembers.Clear();
        OtherClanMembers.Clear();
        // These cities belong to the static map data, so their player state has to be reset here
        // before the references are forgotten, or the next login would still show them captured.
        foreach (City c in userCities.Values)
        {
            c.Owned = false;
            c.UnderAttack = false;
            c.UnderRevolt = false;
            c.UserCityID = 0;
            c.Buildings.Clear();
            c.Status = BuildingStatus.NotAvaliable;
        }
        // Cleared only after the loop above, which needs the references.
        userCities.Clear();
        siegeCity = null;
        activeQuest = null;
        LevelChanged = false;
    }

    static void Read(JSONNode n, string key, ref ObscuredInt f)
    {
        // A key missing from the node leaves the field as it was, so answers with a partial
        // user_model update only what they carry.
        if (n[key] != null) f = n[key].AsInt;
    }

    #region Login and user model
    /// <summary>
    /// The whole player state of the login answer ("gamestate"); "rush" is parsed by ParseRushStory.
    /// A player without a faction gets the flag window (first run).
    /// </summary>
    public void ParseLoginData(JSONNode g)
    {
        // Everything below assumes empty state: the roster, cities and items are rebuilt from
        // scratch.
        CleanState();
        // Runs first because the id it reads becomes ServerController.UserID and then the player
        // id that ParseHero gives to every unit below; login is true, so no level-up window
        // appears.
        ParseUserModel(g["user_model"], true);
        Player p = Player.Instance;
        // An id of 0 or less keeps the user id that ServerController already had.
        if (CurrentUserData.id > 0) ServerController.UserID = CurrentUserData.id;
        p.PlayerID = ServerController.UserID;
        // A new roster, so every unit of the answer is added rather than merged into a hero of the
        // earlier login.
        p.AllHeroes = new List<Hero>();
        JSONNode units = g["units"];
        for (int i = 0; i < units.Count; i++)
            ParseHero(units[i], true);
        // replace is true: this list is the player's complete set of item copies.
        ApplyItems(g["items"], true);
        // Cities must come before buildings, because ParseBuildings looks each building's city up
        // among the cities stored here.
        ParseCities(g["cities"]);
        ParseBuildings(g["user_buildings"]);
        ParseQuests(g["quests"]);
        ParseQuestGroups(g["quest_groups"]);
        ParseEvents(g["events"]);
        // The science parsers get false, so they only store progress and do not call
        // UpdateAllSciences.
        ParseGeneralScience(g["science_common"], false);
        ParseStatScience(g["science_skill"], false);
        ParseUnitScience(g["science_unit"], false);
        ParseBattleScience(g["fight_sciences"], false);
        // Without a clan model the player is in no clan, and CleanClanInfo resets the clan id and
        // rank.
        if (g["clan_model"] != null)
            ParseMyClan(g["clan_model"]);
        else
            CleanClanInfo();
        if (g["tournament"] != null) ParseTournament(g["tournament"]);
        ParseUserTasks(g["user_tasks"]);
        ParseRaid(g["raid_personal"], true);
        ParseRaid(g["raid_clan"], false);
        // The rush static data is kept by ServerController as a node and parsed only now.
        ServerController.Instance.ParseRushStatic(ServerController.Instance.rushStaticNode);
        p.SortHeroes();
        // faction_id 0 means the player never picked a side.
        if (CurrentUserData.faction_id == 0)
            Interface.Instance.OpenFlagWindow();
    }

    /// <summary>
    /// Updates the keys present in "user_model"; login is true for the login state (no level-up window then).
    /// </summary>
    public void ParseUserModel(JSONNode n, bool login)
    {
        UserData d = CurrentUserData;
        // Taken before the reads so a level rise can be detected below.
        int oldLevel = d.level;
        Read(n, "id", ref d.id);
        Read(n, "level", ref d.level);
        Read(n, "exp", ref d.exp);
        Read(n, "gold", ref d.gold);
        Read(n, "crystals", ref d.crystals);
        Read(n, "magic_dust", ref d.magic_dust);
        Read(n, "quest_points", ref d.quest_points);
        Read(n, "train_points", ref d.train_points);
        Read(n, "train_points_max", ref d.train_points_max);
        Read(n, "team_slots", ref d.team_slots);
        Read(n, "faction_id", ref d.faction_id);
        Read(n, "league_id", ref d.league_id);
        Read(n, "trophies", ref d.trophies);
        Read(n, "island_id", ref d.island_id);
        Read(n, "clan_id", ref d.clan_id);
        Read(n, "sieges_won", ref d.sieges_won);
        Read(n, "team_stats", ref d.team_stats);
        Read(n, "rush_rating", ref d.rush_rating);
        Read(n, "rush_gold_grabbed_week", ref d.GoldStolenWeek);
        Read(n, "rush_gold_grabbed_total", ref d.GoldStolenTotal);
        Read(n, "clan_raid_points", ref d.clanRaidPoints);
        Read(n, "personal_raid_points", ref d.personalRaidPoints);
        Read(n, "rush_search_time", ref d.RushCooldown);
        Read(n, "clan_leave_time", ref d.clanLeaveTimestamp);
        Read(n, "video_time", ref d.lastWatchVideoTime);
        Read(n, "tax_time", ref d.lastTaxTime);
        Read(n, "quest_point_time", ref d.lastQuestPointTime);
        Read(n, "clan_tax_time", ref d.lastClanTaxTime);
        if (n["name"] != null) d.name = n["name"];

        // Zero values are not pushed into these statics, so a reply without the key or with 0
        // keeps the current faction, island and league.
        if (d.faction_id > 0) Player.FractionID = d.faction_id;
        if (d.island_id > 0) WorldController.IslandID = d.island_id;
        if (d.league_id > 0) LeagueController.CurrentLeague = d.league_id;
        // Without a "stock" node the stored offer is left untouched; a node with id 0 or less
        // removes it.
        if (n["stock"] != null)
        {
            JSONNode s = n["stock"];
            if (s["id"].AsInt > 0)
            {
                LastStock = new UserStock { stockId = s["stock_id"].AsInt, stock_tempId = s["id"].AsInt };
                // The offer counts as available while PlayerPrefs has 0 (or nothing) under "stock"
                // plus the offer id, for example "stock7" for stockId 7.
                StockAvaliable = PlayerPrefs.GetInt("stock" + LastStock.stockId, 0) == 0;
            }
            else
            {
                LastStock = null;
                StockAvaliable = false;
            }
        }
        // Example: a reply after login moves level from 4 to 5, so LevelChanged is set and
        // OnLevelUP runs; at login or with oldLevel 0 (just after CleanState) nothing fires.
        if (!login && d.level > oldLevel && oldLevel > 0)
        {
            LevelChanged = true;
            if (MainController.OnLevelUP != null) MainController.OnLevelUP();
        }
    }

    /// <summary>
    /// Tells the UI that resources or other buffered data changed.
    /// </summary>
    public void InvokeUpdate()
    {
        if (Player.OnResourcesChanged != null) Player.OnResourcesChanged();
    }

    public void InvokeUpdateChat()
    {
        if (OnChatUpdate != null) OnChatUpdate();
    }

    /// <summary>
    /// Answers that carry only resources (training points bought): the root holds "user_model".
    /// </summary>
    public void ParseUserUpgrade(JSONNode N)
    {
        ParseUserModel(N["user_model"], false);
        InvokeUpdate();
    }
    #endregion

    #region Heroes
    /// <summary>
    /// Builds a hero from a unit node; toPlayer adds it to (or updates it in) the player's roster.
    /// </summary>
    public Hero ParseHero(JSONNode n, bool toPlayer)
    {
        // Heroes for the player default to the player's id; others default to user 0 unless the
        // node has user_id.
        return ParseHero(n, toPlayer, toPlayer ? (int)Player.Instance.PlayerID : 0);
    }

    Hero ParseHero(JSONNode n, bool toPlayer, int defaultUser)
    {
        // A user_id in the node always wins over the default.
        int uid = n["user_id"] != null ? n["user_id"].AsInt : defaultUser;
        // A node without "wave" gets wave -1.
        Hero h = new Hero(n["level"].AsInt, n["basic_class"].AsInt, n["class_id"].AsInt, uid, n["wave"] != null ? n["wave"].AsInt : -1);
        h.ID = n["id"].AsInt;
        // A rarity of 0 or a missing key is raised to 1.
        h.RarityID = Mathf.Max(1, n["rarity_id"].AsInt);
        h.SetBasicParameters(new int[] { n["strength"].AsInt, n["agility"].AsInt, n["intellect"].AsInt, n["speed"].AsInt });
        h.isChoosen = n["is_team"].AsBool;
        h.ConsumeUpgraded = n["consume_upgraded"].AsBool;
        h.HirePrice = n["price"].AsInt;
        // An empty or missing name falls back to the basic class name, but only for a user id of 0
        // or more; a negative id keeps whatever name the Hero constructor set.
        if (n["name"] != null && ((string)n["name"]).Length > 0)
            h.Name = n["name"];
        else if (uid >= 0)
            h.Name = h.GetBasicClass().Name;
        if (!toPlayer)
            return h;
        // The roster is matched by hero ID: a new ID is appended, a known one is updated in place.
        Hero old = Player.Instance.getHero(h.ID);
        if (old == null)
        {
            Player.Instance.AllHeroes.Add(h);
            return h;
        }
        // The existing object is kept and returned, so windows and lists holding that hero see the
        // new values.
        old.UpdateHero(h);
        return old;
    }

    /// <summary>
    /// Hero answers (level, rarity, class, training, consume, hire): root with "user_model" and the
    /// changed "user_unit". Returns the player's hero.
    /// </summary>
    public Hero ParseHeroUpgrade(JSONNode N)
    {
        ParseUserModel(N["user_model"], false);
        // Stays null when the answer has no "user_unit"; the roster is then not re-sorted.
        Hero h = null;
        if (N["user_unit"] != null)
        {
            h = ParseHero(N["user_unit"], true);
            HeroesChanged();
        }
        InvokeUpdate();
        return h;
    }

    /// <summary>
    /// "user_units_team": the team after a change; heroes not listed are out of the team.
    /// </summary>
    public void ParseHeroesUpgrade(JSONNode node)
    {
        if (node == null) return;
        List<int> team = new List<int>();
        // Every listed hero is merged into the roster first, so heroes new to the client are in
        // AllHeroes before team flags are set.
        for (int i = 0; i < node.Count; i++)
            team.Add(ParseHero(node[i], true).ID);
        // Heroes missing from the node lose their team flag, so the node must list the whole team.
        foreach (Hero h in Player.Instance.AllHeroes)
            h.isChoosen = team.Contains(h.ID);
        HeroesChanged();
    }

    void HeroesChanged()
    {
        // Re-sorts, recomputes the hero parameters and then tells the profile listeners, in that
        // order.
        Player.Instance.SortHeroes();
        Player.Instance.UpdateHeroParameters();
        if (MainController.OnProfileChanged != null) MainController.OnProfileChanged();
    }

    public void ParseHireHeroes(JSONNode node)
    {
        HireHeroesList = new List<Hero>();
        // Heroes for hire are built with toPlayer false, so they are never added to the roster
        // here.
        for (int i = 0; i < node.Count; i++)
            HireHeroesList.Add(ParseHero(node[i], false));
    }

    public void OnHireUpdate()
    {
        Interface.Instance.SetHireState(1);
        Interface.OnHireResult();
    }

    public void ParseActionHero(JSONNode node)
    {
        for (int i = 0; i < node.Count; i++)
            ParseHero(node[i], true);
        HeroesChanged();
    }

    public void ParsePremiumBuy(JSONNode N)
    {
        Hero h = ParseHeroUpgrade(N);
        if (h != null && OnPremiumHeroGetInfo != null) OnPremiumHeroGetInfo(h);
    }
    #endregion

    #region Items
    Item AddCopy(JSONNode n, Dictionary<int, Item> target)
    {
        // A catalog item is picked by item_id minus one: item_id 1 is itemsDB[0].
        Item it = itemsDB[n["item_id"].AsInt - 1];
        // With a target, the copy goes onto a new Item that repeats the catalog values, so enemy
        // gear never changes the player's catalog counts; without one, the catalog item itself
        // records the copy.
        if (target != null)
        {
            Item copy = new Item { itemID = it.itemID, itemLevel = it.itemLevel, ItemStatID = it.ItemStatID, ItemStatValue = it.ItemStatValue, ico = it.ico, itemNextCraft = it.itemNextCraft, componentID = it.componentID };
            target[n["id"].AsInt] = copy;
            it = copy;
        }
        // Copies are keyed by the copy id from "id"; an existing record is reused so the same copy
        // is never counted twice.
        Item.ItemOnHero d = it.GetItemData(n["id"].AsInt);
        if (d == null)
        {
            d = new Item.ItemOnHero();
            it.itemsOnHero.Add(n["id"].AsInt, d);
        }
        // Hero and slot are overwritten every time; a heroID of 0 means the copy lies unworn in
        // the bag.
        d.heroID = n["user_unit_id"].AsInt;
        d.heroSlot = n["slot"].AsInt;
        return it;
    }

    /// <summary>
    /// Applies item copies; replace means the node is the player's complete item list.
    /// </summary>
    void ApplyItems(JSONNode node, bool replace, List<Item> added = null)
    {
        // With replace, every copy the client knew is dropped first, so copies absent from the
        // node disappear.
        if (replace)
            foreach (Item it in itemsDB) it.itemsOnHero.Clear();
        for (int i = 0; i < node.Count; i++)
        {
            Item it = AddCopy(node[i], null);
            if (added != null) added.Add(it);
        }
        // The player's list is cleared in place, so code holding this list sees the new contents.
        List<int> ids = Player.Instance.ItemsIDs;
        ids.Clear();
        ClothAtUnit.Clear();
        // Counts are rebuilt from all copies, not only from the ones in the node. Example: an item
        // with three copies, one worn, gets itemCount 2, one entry in ClothAtUnit, and its id in
        // ItemsIDs.
        foreach (Item it in itemsDB)
        {
            it.itemCount = 0;
            foreach (KeyValuePair<int, Item.ItemOnHero> c in it.itemsOnHero)
            {
                if (c.Value.heroID == 0) it.itemCount++;
                else ClothAtUnit[c.Key] = it;
            }
            if (it.itemCount > 0) ids.Add(it.itemID);
        }
    }

    /// <summary>
    /// "items" of the craft answer: the player's complete item list after the craft.
    /// </summary>
    public void ParseItemsCraft(JSONNode node)
    {
        ApplyItems(node, true);
        if (OnItemCrafted != null) OnItemCrafted();
        InvokeUpdate();
    }

    /// <summary>
    /// Chest answer: "user_model" and "items", the copies just received.
    /// </summary>
    public void ParseItemsFromChest(JSONNode N)
    {
        ParseUserModel(N["user_model"], false);
        List<Item> added = new List<Item>();
        ApplyItems(N["items"], false, added);
        if (OnItemsBought != null) OnItemsBought(added.ToArray());
        InvokeUpdate();
    }

    /// <summary>
    /// "items" of a fight reward: the copies just received; the last one is shown by RewardPanel.
    /// </summary>
    public void ParseItemReward(JSONNode node)
    {
        List<Item> added = new List<Item>();
        ApplyItems(node, false, added);
        // With no item in the answer the previous reward item stays as it was.
        if (added.Count > 0) Player.Instance.rewardItem = added[added.Count - 1].itemID;
    }

    /// <summary>
    /// Items worn by the opponent's heroes (copies with user_unit_id and slot).
    /// </summary>
    public void ParseEnemyItems(JSONNode node)
    {
        // A new dictionary on each call, so gear of an earlier opponent never mixes in.
        ClothAtEnemyUnit = new Dictionary<int, Item>();
        for (int i = 0; i < node.Count; i++)
            AddCopy(node[i], ClothAtEnemyUnit);
    }
    #endregion

    #region Enemy, NPC, profile
    PublicUser ParsePublicUser(JSONNode n)
    {
        PublicUser u = new PublicUser();
        u.UserID = n["id"].AsInt;
        u.UserName = n["name"];
        u.Level = n["level"].AsInt;
        u.Expirience = n["exp"].AsInt;
        u.FactionID = n["faction_id"].AsInt;
        u.LeagueID = n["league_id"].AsInt;
        u.Glory = n["trophies"].AsInt;
        u.TeamPower = n["team_stats"].AsInt;
        u.TeamLevel = n["team_level"].AsInt;
        return u;
    }

    /// <summary>
    /// "opponent_model": the user fields plus "units"; in rush every unit fights, elsewhere the team.
    /// </summary>
    public void ParseEnemyModel(JSONNode n, bool rush)
    {
        if (n == null)
        {
            CurrentEnemy = null;
            EnemyTeam = new List<Hero>();
            return;
        }
        // Units default to the enemy's own id as owner, and ParseHero's false flag keeps them out
        // of the player's roster.
        CurrentEnemy = ParsePublicUser(n);
        List<Hero> team = new List<Hero>();
        JSONNode units = n["units"];
        for (int i = 0; i < units.Count; i++)
        {
            Hero h = ParseHero(units[i], false, CurrentEnemy.UserID);
            // In rush every unit is kept; elsewhere only units with is_team set.
            if (rush || h.isChoosen) team.Add(h);
        }
        foreach (Hero h in team)
        {
            // Only kept heroes get bonuses and coefficients computed; EnemyStatSum is not changed
            // here.
            h.UpdateBonuses();
            h.UpdateKooficients();
        }
        EnemyTeam = team;
    }

    Hero MakeNPC(NPCStat s)
    {
        // Owner id -1 marks the hero as an NPC, which also keeps the class-name fallback of
        // ParseHero out of play.
        Hero h = new Hero(s.UnitLevel, s.BasicClass, s.UnitClass, -1, s.RaidWave);
        h.ID = s.ID;
        Branch br = BalanceController.Instance.getBranch(s.BasicClass);
        h.PrimaryStatID = br.primaryStatID;
        h.SecondaryStatID = br.secondaryStatID;
        // All four base stats start at the secondary value and the class's primary stat is then
        // overwritten: primary 120, secondary 40 gives 120 on the primary stat and 40 on the other
        // three.
        h.SetBasicParameters(new int[] { s.SecondaryStat, s.SecondaryStat, s.SecondaryStat, s.SecondaryStat });
        // Unlike ParseEnemyModel, NPC heroes get UpdateKooficients but not UpdateBonuses.
        h.SetParameter(h.PrimaryStatID, s.PrimaryStat);
        h.Name = br.Name;
        h.isChoosen = true;
        h.UpdateKooficients();
        return h;
    }

    /// <summary>
    /// Builds the enemy team from NPC records (Count heroes each); waves groups them by RaidWave.
    /// The primary stat goes to the class's primary stat, the secondary to all the others.
    /// </summary>
    public void LoadNPCHeroes(List<NPCStat> list, bool waves)
    {
        EnemyTeam = new List<Hero>();
        EnemyStatSum = 0;
        if (waves) NPCWaves = new List<List<Hero>>();
        foreach (NPCStat s in list)
        {
            // A Count of 0 or less still yields one hero.
            for (int i = 0; i < Mathf.Max(1, (int)s.Count); i++)
            {
                Hero h = MakeNPC(s);
                EnemyTeam.Add(h);
                // The sum grows per hero made: Count 3 with primary 100 and secondary 30 adds 390.
                EnemyStatSum += (int)s.PrimaryStat + (int)s.SecondaryStat;
                if (waves)
                {
                    // A negative wave goes to wave 0, and the wave list grows until the index
                    // exists: wave 2 on an empty list makes three lists and leaves the first two
                    // empty.
                    int w = Mathf.Max(0, (int)s.RaidWave);
                    while (NPCWaves.Count <= w) NPCWaves.Add(new List<Hero>());
                    NPCWaves[w].Add(h);
                }
            }
        }
    }

    /// <summary>
    /// Enemy team power against the player's team, from 1 (easy) to 5 (hopeless).
    /// </summary>
    public float GetDifficultyValue()
    {
        float enemy = 0, mine = 0;
        foreach (Hero h in EnemyTeam) enemy += h.GetStatSum();
        foreach (Hero h in Player.Instance.GetBattleHeroes()) mine += h.GetStatSum();
        // With no battle power on the player's side the result is the hardest value, which also
        // avoids dividing by zero.
        if (mine <= 0) return 5f;
        // Example: enemy 800 against 1000 gives 0.8 × 2.5 = 2.0; equal power gives 2.5; anything
        // at double the player's power or more is 5.
        return Mathf.Clamp(enemy / mine * 2.5f, 1f, 5f);
    }

    public int GetPrimSecondStats()
    {
        return EnemyStatSum;
    }

    public int GetRushStarsValue(float percent)
    {
        // percent is a fraction: 0.5 gives one star, 0.7 two, 1.0 or more three, below 0.33 none;
        // NaN gives none.
        if (float.IsNaN(percent)) return 0;
        if (percent >= 1f) return 3;
        if (percent >= 0.66f) return 2;
        if (percent >= 0.33f) return 1;
        return 0;
    }

    public void SetOnlineProfile(ProfileInfo info)
    {
        OnlineProfile = info;
        // The profile is stored even without data; only the window waits for data.
        if (info.data != null)
            Interface.Instance.OpenOtherProfile();
    }
    #endregion

    #region World: cities, buildings, events, quests
    /// <summary>
    /// A user city: merges the player's state into the static city and returns it.
    /// </summary>
    public City ParseCity(JSONNode n)
    {
        // The static world city is changed in place; an unknown city_id stores nothing and returns
        // null.
        City c = Storage.Instance.GetWorldCity(n["city_id"].AsInt);
        if (c == null) return null;
        c.UserCityID = n["id"].AsInt;
        c.RevoltTime = n["revolt_time"].AsInt;
        // A captured city with a revolt time above 0 is in revolt and not owned. Example: captured
        // with revolt_time 0 is Owned and Captured; captured with revolt_time 300 is Riot and not
        // Owned.
        c.UnderRevolt = n["captured"].AsBool && c.RevoltTime > 0;
        c.Owned = n["captured"].AsBool && !c.UnderRevolt;
        c.UnderAttack = n["under_attack"].AsBool;
        c.Status = c.UnderRevolt ? BuildingStatus.Riot : c.Owned ? BuildingStatus.Captured : BuildingStatus.Avaliable;
        // Keyed by user city id, so a later answer for the same city replaces the entry.
        userCities[c.UserCityID] = c;
        RefreshIsland();
        return c;
    }

    public void ParseCities(JSONNode node)
    {
        for (int i = 0; i < node.Count; i++)
            ParseCity(node[i]);
        RefreshIsland();
    }

    /// <summary>
    /// City states of the current island in map order: owned cities are captured, a captured city in
    /// revolt is not owned until the revolt is put down; the city after the last captured one and every
    /// city the server listed are open, the rest closed.
    /// </summary>
    public void RefreshIsland()
    {
        Island isl = Storage.Instance.GetIsland(WorldController.IslandID);
        if (isl == null) return;
        // Starts true so the first city of the island is always open.
        bool prevOwned = true;
        foreach (KeyValuePair<int, object> p in isl.CityList)
        {
            City c = (City)p.Value;
            if (c.UnderRevolt) c.Status = BuildingStatus.Riot;
            else if (c.Owned) c.Status = BuildingStatus.Captured;
            else c.Status = prevOwned || c.UserCityID > 0 ? BuildingStatus.Avaliable : BuildingStatus.NotAvaliable;
            // A city in revolt counts as taken for its successor. Example: A captured, B unlisted,
            // C unlisted gives A Captured, B Avaliable, C NotAvaliable.
            prevOwned = c.Owned || c.UnderRevolt;
        }
        isl.GetIncome();
    }

    /// <summary>
    /// "user_buildings": every building of the player's cities.
    /// </summary>
    public void ParseBuildings(JSONNode node)
    {
        // Every building list is emptied first, so the node must hold all buildings of all the
        // player's cities.
        foreach (City c in userCities.Values) c.Buildings.Clear();
        for (int i = 0; i < node.Count; i++)
        {
            JSONNode n = node[i];
            City c;
            // Buildings of a city that ParseCity did not store are skipped.
            if (!userCities.TryGetValue(n["user_city_id"].AsInt, out c)) continue;
            c.Buildings.Add(new CityBuilding { ID = n["id"].AsInt, TypeID = n["building_id"].AsInt, UserCityID = n["user_city_id"].AsInt });
        }
    }

    public void ParseEvents(JSONNode node)
    {
        List<GameEvent> list = new List<GameEvent>();
        for (int i = 0; i < node.Count; i++)
        {
            JSONNode n = node[i];
            // An unknown event id falls back to an empty GameEvent, giving default type, texts and
            // rewards.
            GameEvent s = Storage.Instance.GetStaticEvent(n["event_id"].AsInt) ?? new GameEvent();
            // A new object per user event, so the static event is never changed; a position of
            // (0,0) lets MapController.CreateEvent place the event next to the others.
            GameEvent e = new GameEvent
            {
                DynamicID = n["id"].AsInt, ID = n["event_id"].AsInt, Type = s.Type, EventName = s.EventName, EventDesc = s.EventDesc,
                GoldReward = s.GoldReward, CrystalReward = s.CrystalReward, ExchangeLimit = s.ExchangeLimit,
                EventGenerationTime = n["start_time"].AsInt, Performed = n["performed"].AsBool,
                Position = new Vector2(n["x"].AsFloat, n["y"].AsFloat)
            };
            list.Add(e);
        }
        CurrentEvents = list;
    }

    public void ParseEventNPCs(JSONNode node)
    {
        EventNPCList = Storage.ParseNPCs(node);
    }

    Quest ApplyQuest(JSONNode n)
    {
        // The catalog quest itself gets the user's id and progress flag; unknown quest ids give
        // null.
        Quest q = BalanceController.Instance.GetQuest(n["quest_id"].AsInt);
        if (q == null) return null;
        q.DynamicID = n["id"].AsInt;
        q.InProgress = n["in_progress"].AsBool;
        return q;
    }

    public void ParseQuests(JSONNode node)
    {
        UnfinishedQuests.Clear();
        for (int i = 0; i < node.Count; i++)
        {
            Quest q = ApplyQuest(node[i]);
            // Only quests still in progress are kept; UnfinishedQuests is cleared first, so the
            // node is the full list.
            if (q != null && q.InProgress) UnfinishedQuests.Add(q);
        }
    }

    /// <summary>
    /// "user_quest_model" of a started quest; an unknown quest still gives a (reward-less) Quest.
    /// </summary>
    public Quest ParseQuest(JSONNode n)
    {
        // The fallback Quest is marked in progress, since this node comes from a quest just
        // started.
        return ApplyQuest(n) ?? new Quest { ID = n["quest_id"].AsInt, DynamicID = n["id"].AsInt, InProgress = true };
    }

    public void ParseQuestGroups(JSONNode node)
    {
        for (int i = 0; i < node.Count; i++)
        {
            QuestGroup g = BalanceController.Instance.GetQuestGroup(node[i]["quest_group_id"].AsInt);
            if (g != null) g.Reputation = node[i]["reputation"].AsInt;
        }
    }
    #endregion

    #region Sciences, tasks, tournament
    public void ParseGeneralScience(JSONNode node, bool update)
    {
        for (int i = 0; i < node.Count; i++)
            BalanceController.Instance.GetGeneralBranch(node[i]["branch_id"].AsInt).Progress = node[i]["progress"].AsInt;
        // With update false only the progress is stored; true also recalculates all sciences.
        if (update) BalanceController.Instance.UpdateAllSciences();
    }

    public void ParseStatScience(JSONNode node, bool update)
    {
        for (int i = 0; i < node.Count; i++)
            BalanceController.Instance.GetStatBranch(node[i]["branch_id"].AsInt).Progress = node[i]["progress"].AsInt;
        if (update) BalanceController.Instance.UpdateAllSciences();
    }

    public void ParseUnitScience(JSONNode node, bool update)
    {
        for (int i = 0; i < node.Count; i++)
        {
            JSONNode n = node[i];
            SkillBranch b = BalanceController.Instance.GetSkillBranch(n["branch_id"].AsInt);
            SkillUpgrade u = b.GetSkillByID(n["skill_id"].AsInt);
            if (u == null) continue;
            u.DynamicID = n["id"].AsInt;
            u.Upgraded = n["upgraded"].AsBool;
            // Skills come two per card: a skill at index 5 of SkillList is on card 3.
            int card = b.SkillList.IndexOf(n["skill_id"].AsInt) / 2 + 1;
            // Progress only ever rises here, so the highest card seen wins whatever the node
            // order.
            if (card > b.Progress) b.Progress = card;
        }
        if (update) BalanceController.Instance.UpdateAllSciences();
    }

    public void ParseBattleScience(JSONNode node, bool update)
    {
        for (int i = 0; i < node.Count; i++)
        {
            BattleScienceBranch b = BalanceController.Instance.GetBattleBranch(node[i]["branch_id"].AsInt);
            if (b == null) continue;
            b.DynamicID = node[i]["id"].AsInt;
            b.Level = node[i]["level"].AsInt;
            b.Choice = node[i]["choice"].AsInt;
        }
        if (update) BalanceController.Instance.UpdateAllSciences();
    }

    public void ParseUserTasks(JSONNode node)
    {
        for (int i = 0; i < node.Count; i++)
        {
            JSONNode n = node[i];
            TaskInfo t = BalanceController.Instance.GetTask(n["task_id"].AsInt);
            if (t == null) continue;
            t.DynamicID = n["id"].AsInt;
            t.Progress = n["progress"].AsInt;
            t.IsRewarded = n["is_rewarded"].AsBool;
        }
    }

    public void ParseTournament(JSONNode node)
    {
        LeagueController.Instance.ParseTournament(node);
    }
    #endregion

    #region Clans
    ClanInfo ParseClanInfo(JSONNode n)
    {
        ClanInfo c = new ClanInfo();
        c.ClanID = n["id"].AsInt;
        c.Name = n["name"];
        c.Description = n["description"];
        c.Country = n["country_id"].AsInt;
        // Join type and level below 1, or missing, become 1.
        c.JoinType = Mathf.Max(1, n["join_type"].AsInt);
        c.MinGlory = n["join_min_trophies"].AsInt;
        c.Level = Mathf.Max(1, n["level"].AsInt);
        c.Glory = n["trophies"].AsInt;
        c.Regions = n["regions"].AsInt;
        // A "members" array counts directly; otherwise the member count key is used.
        c.MembersCount = n["members"] != null ? n["members"].Count : n["members_count"].AsInt;
        return c;
    }

    static ClanMember ParseClanMember(JSONNode n, int clanID)
    {
        ClanMember m = new ClanMember();
        m.PlayerID = n["user_id"].AsInt;
        m.Name = n["name"];
        m.Rank = Mathf.Max(1, n["role"].AsInt);
        m.Rating = n["trophies"].AsInt;
        m.Wins = n["wins"].AsInt;
        m.Losses = n["losses"].AsInt;
        // A member without its own clan_id takes the clan id of the list being parsed.
        m.ClanID = n["clan_id"] != null ? n["clan_id"].AsInt : clanID;
        // The rating is repeated in the public data so profile views show the same glory.
        m.PublicData.Glory = m.Rating;
        m.PublicData.Level = n["level"].AsInt;
        m.PublicData.FactionID = n["faction_id"].AsInt;
        return m;
    }

    static Dictionary<int, ClanMember> ParseMembers(JSONNode node, int clanID)
    {
        Dictionary<int, ClanMember> d = new Dictionary<int, ClanMember>();
        for (int i = 0; i < node.Count; i++)
        {
            ClanMember m = ParseClanMember(node[i], clanID);
            // Keyed by user id; a user listed twice keeps the last entry.
            d[m.PlayerID] = m;
        }
        return d;
    }

    public void ParseMyClan(JSONNode n)
    {
        ClanInfo info = ParseClanInfo(n);
        ClanMembers = ParseMembers(n["members"], info.ClanID);
        ClanMember me;
        // The player's rank is set only when the player is among the members; otherwise the
        // previous rank stays.
        if (ClanMembers.TryGetValue(ServerController.UserID, out me)) ClanController.CurrentRank = me.Rank;
        CurrentUserData.clan_id = info.ClanID;
        ClanController.Instance.UpdateMyClanInfo(info);
        if (OnClanMembersUpdate != null) OnClanMembersUpdate();
    }

    public void ParseOtherClan(JSONNode n, bool preview)
    {
        ClanInfo info = ParseClanInfo(n);
        OtherClanMembers = ParseMembers(n["members"], info.ClanID);
        // Without preview only the member list changes, not the clan shown as preview.
        if (preview) ClanController.Instance.SetPreviewClan(info);
        if (OnClanMembersUpdate != null) OnClanMembersUpdate();
    }

    Dictionary<int, ClanInfo> ParseClans(JSONNode node)
    {
        Dictionary<int, ClanInfo> d = new Dictionary<int, ClanInfo>();
        for (int i = 0; i < node.Count; i++)
        {
            ClanInfo c = ParseClanInfo(node[i]);
            d[c.ClanID] = c;
        }
        return d;
    }

    public void ParseClanList(JSONNode node) { ClanList = ParseClans(node); }
    public void ParseClanSearch(JSONNode node) { ClanSearchList = ParseClans(node); }

    public static void ReadMessage(ChatMessage m, JSONNode n, int type)
    {
        m.type = type;
        m.userID = n["user_id"].AsInt;
        m.userName = n["user_name"];
        m.clanID = n["clan_id"].AsInt;
        m.ClanName = n["clan_name"];
        m.message = n["message"];
        // Keeps seconds since midnight UTC only: timestamp 90,000 gives 3,600, that is 01:00.
        m.sendTime = n["timestamp"].AsInt % 86400;
        m.Glory = n["trophies"].AsInt;
        m.Level = n["level"].AsInt;
    }

    public void ParseClanInvites(JSONNode node)
    {
        // The old invites are dropped first, so the node is the complete list.
        ClanController.Instance.CleanInvites();
        for (int i = 0; i < node.Count; i++)
        {
            JSONNode n = node[i];
            ClanInvite inv = new ClanInvite();
            ReadMessage(inv, n, MessageType.ClanInvite);
            inv.ID = n["id"].AsInt;
            inv.ClanGlory = n["clan_trophies"].AsInt;
            inv.ClanLevel = n["clan_level"].AsInt;
            inv.ClanZones = n["clan_regions"].AsInt;
            inv.JoinType = n["join_type"].AsInt;
            inv.CountryID = n["country_id"].AsInt;
            ClanController.Instance.AddInvite(inv);
        }
    }

    public void ParseClanRequests(JSONNode node)
    {
        ClanController.Instance.CleanRequests();
        for (int i = 0; i < node.Count; i++)
        {
            ClanRequest r = new ClanRequest();
            ReadMessage(r, node[i], MessageType.ClanRequest);
            r.ID = node[i]["id"].AsInt;
            ClanController.Instance.AddRequest(r);
        }
    }

    public void ParseClanWar(JSONNode n)
    {
        // The region count is the length of the "regions" node; it is copied into the current clan
        // when there is one.
        int count = n["regions"].Count;
        ClanController.Instance.RegionsCount = count;
        if (ClanController.Instance.CurrentClan != null) ClanController.Instance.CurrentClan.Regions = count;
    }

    public void ParseMyClanWar(JSONNode n)
    {
        ClanWarController w = ClanWarController.Instance;
        w.Phase = n["phase"].AsInt;
        w.ClanWarStartTime = n["start_time"].AsInt;
        w.Glory = n["glory"].AsInt;
        w.Clan1 = ParseClanInfo(n["clan1"]);
        w.Clan2 = ParseClanInfo(n["clan2"]);
        w.ClanID1 = w.Clan1.ClanID;
        w.ClanID2 = w.Clan2.ClanID;
        w.Clan1Score = n["clan1_score"].AsInt;
        w.Clan2Score = n["clan2_score"].AsInt;
        w.Clan1Fights = n["clan1_fights"].AsInt;
        w.Clan2Fights = n["clan2_fights"].AsInt;
        w.Clan1MemberList = new List<ClanMember>(ParseMembers(n["clan1"]["members"], w.ClanID1).Values);
        w.Clan2MemberList = new List<ClanMember>(ParseMembers(n["clan2"]["members"], w.ClanID2).Values);
        // A phase of 0 means no war.
        ClanWarController.HasWar = w.Phase > 0;
        // The fight list is rebuilt from the node and then sorted, so fights of an earlier reply
        // never stay.
        w.CleanFightStory();
        JSONNode f = n["fights"];
        for (int i = 0; i < f.Count; i++)
            w.AddFightInfo(new FightInfo { attacker_id = f[i]["attacker_id"].AsInt, defender_id = f[i]["defender_id"].AsInt, isWin = f[i]["is_win"].AsInt, time = f[i]["time"].AsInt });
        w.SortFights();
    }

    public void CleanClanInfo()
    {
        ClanMembers = new Dictionary<int, ClanMember>();
        CurrentUserData.clan_id = 0;
        // Leaving a clan drops the rank back to 1 and shows an empty ClanInfo as the player's
        // clan.
        ClanController.CurrentRank = 1;
        ClanController.Instance.UpdateMyClanInfo(new ClanInfo());
    }
    #endregion

    #region Rush and raids
    static RushUser ParseRushUser(JSONNode n)
    {
        RushUser u = new RushUser();
        u.UserID = n["id"].AsInt;
        u.UserName = n["name"];
        u.Level = n["level"].AsInt;
        u.ClanID = n["clan_id"].AsInt;
        // A missing clan name stays null rather than an empty string.
        u.ClanName = n["clan_name"] != null ? (string)n["clan_name"] : null;
        u.ClanRole = n["clan_role"].AsInt;
        return u;
    }

    public void ParseRushStory(JSONNode node)
    {
        List<RushFight> list = new List<RushFight>();
        for (int i = 0; i < node.Count; i++)
        {
            JSONNode n = node[i];
            RushFight f = new RushFight();
            f.ID = n["id"].AsInt;
            f.attacker_id = n["attacker_id"].AsInt;
            f.defender_id = n["defender_id"].AsInt;
            f.gold_stolen = n["gold_stolen"].AsInt;
            f.is_win = n["is_win"].AsInt;
            f.is_revenged = n["is_revenged"].AsBool;
            f.percents_count = n["percents_count"].AsInt;
            f.rating_stolen = n["rating_stolen"].AsInt;
            f.stars_count = n["stars_count"].AsInt;
            f.timestamp = n["timestamp"].AsInt;
            f.Attacker = ParseRushUser(n["attacker"]);
            f.Defender = ParseRushUser(n["defender"]);
            for (int j = 0; j < n["attacker_units"].Count; j++) f.AttackerHeroes.Add(ParseHero(n["attacker_units"][j], false));
            for (int j = 0; j < n["defender_units"].Count; j++) f.DefenderHeroes.Add(ParseHero(n["defender_units"][j], false));
            list.Add(f);
        }
        // Newest fight first: a larger timestamp sorts earlier.
        list.Sort((a, b) => b.timestamp.CompareTo(a.timestamp));
        RushDefendStory = list;
    }

    public void ParseRaidsList(JSONNode node, bool clan)
    {
        Dictionary<int, PersonalRaidUser> d = new Dictionary<int, PersonalRaidUser>();
        for (int i = 0; i < node.Count; i++)
        {
            RushUser u = ParseRushUser(node[i]["user"]);
            JSONNode units = node[i]["units"];
            PersonalRaidUser m = new PersonalRaidUser().setUser(u).setHeroesCount(units.Count);
            for (int j = 0; j < units.Count; j++)
            {
                Hero h = ParseHero(units[j], false);
                // Each listed user is one wave: the first user's heroes are wave 0, the next wave
                // 1, and so on.
                h.RaidWave = i;
                h.RaidUser = u;
                h.isChoosen = true;
                m.addUnit(h);
            }
            m.sortHeores();
            d[u.UserID] = m;
        }
        if (clan)
            RaidsClanMembers = d;
        else
            RaidsPersonalMembers = d;
    }

    public void ParseRaid(JSONNode n, bool personal)
    {
        // A fresh record each time, so a missing raid node gives zero id and timestamp.
        UserRaidsInfo r = new UserRaidsInfo().setRaidID(n["id"].AsInt).setTimestamp(n["timestamp"].AsInt);
        if (personal)
            CurrentPersonalRaid = r;
        else
            CurrentClanRaid = r;
    }

    public void ParseRaidNPC(JSONNode node)
    {
        RaidNPCList = Storage.ParseNPCs(node);
        // Besides storing the list, builds the enemy team and its waves from it.
        LoadNPCHeroes(RaidNPCList, true);
    }
    #endregion
}
