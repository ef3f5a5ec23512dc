using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The local player: profile, resources (kept in OnlineBuffer's user model) and heroes. AllHeroes is
/// kept in HeroComparer order, team heroes first.
/// </summary>
public class Player : MonoBehaviour
{
    public static Player Instance;

    public static ObscuredInt FractionID;
    public static bool IsMyProfile = true;
    public static ObscuredInt BeforeBattleGlory;
    public static Action OnResourcesChanged;

    /// <summary>
    /// Quest-point cap for the player's level.
    /// </summary>
    public static int MaxQuestPoints
    {
        get { return BalanceController.Instance.GetMaxQuestPoints(); }
    }

    /// <summary>
    /// Public profile of any player, as the profile window shows it.
    /// </summary>
    public class PublicData
    {
        public string Name = string.Empty;
        public ObscuredInt Rating, ID, Exp, IconID, Sieges, Wins, RushWeek, HeroesUsed, TeamPower, TeamLevel;
    }

    public ObscuredInt PlayerID;
    public List<Hero> AllHeroes = new List<Hero>();
    public List<int> ItemsIDs = new List<int>();

    /// <summary>
    /// The achievements that AchievementManager has counted, as saved under persistentDataPath.
    /// </summary>
    public List<AchievementSaveData> AchievementList
    {
        get
        {
            List<AchievementSaveData> list = new List<AchievementSaveData>();
            foreach (AchievmentType type in Enum.GetValues(typeof(AchievmentType)))
                if (System.IO.File.Exists(Application.persistentDataPath + "/" + type))
                    list.Add(JsonUtility.FromJson<AchievementSaveData>(System.IO.File.ReadAllText(Application.persistentDataPath + "/" + type)));
            return list;
        }
    }
    public int rewardItem = -1;
    static readonly HeroComparer comparer = new HeroComparer();

    void Awake()
    {
        Instance = this;
    }

    public OnlineBuffer.UserData MyData
    {
        get { return OnlineBuffer.Instance.CurrentUserData; }
    }

    #region Resources and profile
    public int Gold
    {
        get { return MyData.gold; }
        set { MyData.gold = value; }
    }
    public int Crystals
    {
        get { return MyData.crystals; }
        set { MyData.crystals = value; }
    }
    public int MagicDust
    {
        get { return MyData.magic_dust; }
        set { MyData.magic_dust = value; }
    }
    public int QuestPoints
    {
        get { return MyData.quest_points; }
        set { MyData.quest_points = value; }
    }
    public int TrainingPoints
    {
        get { return MyData.train_points; }
        set { MyData.train_points = value; }
    }
    public int MaxTrainPoints { get { return MyData.train_points_max; } }
    public int Level { get { return MyData.level; } }
    public int Exp { get { return MyData.exp; } }
    public int Glory { get { return MyData.trophies; } }
    public int IconID { get { return MyData.faction_id; } }
    public int TeamSlots { get { return MyData.team_slots; } }
    public int RushStatistic { get { return MyData.rush_rating; } }
    public int SiegesWon { get { return MyData.sieges_won; } }
    public int GetRushWeek { get { return MyData.GoldStolenWeek; } }

    public string Name
    {
        get { return MyData.name; }
        set { MyData.name = value; }
    }

    /// <summary>
    /// One-based number of the next team slot that can be bought (the owned count when all are owned).
    /// </summary>
    public int FirstSlotsCount
    {
        get { return TeamSlots < BalanceController.MaxTeamSize ? TeamSlots + 1 : TeamSlots; }
    }

    /// <summary>
    /// The server's team total, or the stat sum of the team when it is not known.
    /// </summary>
    public int TeamPower
    {
        get
        {
            if (MyData.team_stats > 0) return MyData.team_stats;
            float sum = 0;
            foreach (Hero h in GetBattleHeroes()) sum += h.GetStatSum();
            return (int)sum;
        }
    }

    public int GetLastClanTaxTime()
    {
        return MyData.lastClanTaxTime;
    }

    public void SpendCrystals(int count)
    {
        Crystals = Mathf.Max(0, Crystals - count);
        if (OnResourcesChanged != null) OnResourcesChanged();
    }

    /// <summary>
    /// Chooses the faction flag and sends it to the server.
    /// </summary>
    public void setHeroFlag(int id)
    {
        FractionID = id;
        MyData.faction_id = id;
        ServerController.Instance.SetFractionID(id);
    }

    public void OpenMemberProfile(int userID)
    {
        ServerController.Instance.RequestProfile(userID);
    }

    /// <summary>
    /// Forgets the player before a re-login.
    /// </summary>
    public void CleanAll()
    {
        AllHeroes = new List<Hero>();
        ItemsIDs.Clear();
        rewardItem = -1;
        PlayerID = 0;
        FractionID = 0;
        BeforeBattleGlory = 0;
        IsMyProfile = true;
        OnlineBuffer.Instance.CleanState();
    }
    #endregion

    #region Heroes
    public void SortHeroes()
    {
        AllHeroes.Sort((a, b) => ReferenceEquals(a, b) ? 0 : comparer.Compare(a, b));
    }

    /// <summary>
    /// Recomputes every hero's bonuses: worn items, class and skill sciences, crit and dodge factors.
    /// </summary>
    public void UpdateHeroParameters()
    {
        foreach (Hero h in AllHeroes)
            h.ClothBonuses.Clear();
        foreach (Item it in OnlineBuffer.Instance.itemsDB)
        {
            foreach (KeyValuePair<int, Item.ItemOnHero> c in it.itemsOnHero)
            {
                Hero h = c.Value.heroID != 0 ? getHero(c.Value.heroID) : null;
                if (h == null) continue;
                List<ClothBonus> list;
                if (!h.ClothBonuses.TryGetValue(it.ItemStatID, out list))
                    h.ClothBonuses.Add(it.ItemStatID, list = new List<ClothBonus>());
                list.Add(new ClothBonus { BonusValue = it.ItemStatValue, InPersent = it.ItemStatID > 7 });
            }
        }
        foreach (Hero h in AllHeroes)
        {
            h.UpdateBonuses();
            h.UpdateKooficients();
        }
    }

    public Hero getHero(int id)
    {
        return AllHeroes.Find(h => h.ID == id);
    }

    public Hero getHeroAtIndex(int index)
    {
        return index >= 0 && index < AllHeroes.Count ? AllHeroes[index] : null;
    }

    public int getHeroesCount()
    {
        return AllHeroes.Count;
    }

    public List<Hero> GetBattleHeroes()
    {
        return AllHeroes.FindAll(h => h.isChoosen);
    }

    public List<Hero> BattleHeroes
    {
        get { return GetBattleHeroes(); }
    }

    public List<Hero> GetAllHeroes()
    {
        return new List<Hero>(AllHeroes);
    }

    public int getTeamCount()
    {
        return GetBattleHeroes().Count;
    }

    public Hero getBattleHero(int index)
    {
        List<Hero> team = GetBattleHeroes();
        return index >= 0 && index < team.Count ? team[index] : null;
    }

    public Hero getNextHero(Hero hero)
    {
        return getHeroAtIndex(AllHeroes.IndexOf(hero) + 1);
    }

    public Hero getPrevHero(Hero hero)
    {
        int i = AllHeroes.IndexOf(hero);
        return i > 0 ? AllHeroes[i - 1] : null;
    }

    /// <summary>
    /// Cards of the main hero strip: the team slots up to the next buyable one, then the heroes
    /// outside the team.
    /// </summary>
    public int GetActiveCardCount()
    {
        return FirstSlotsCount + getHeroesCount() - getTeamCount();
    }

    /// <summary>
    /// Puts the hero in the team if a slot is free (the server confirms with unit_team_add).
    /// </summary>
    public void AddToTeam(Hero hero)
    {
        if (hero.isChoosen || getTeamCount() >= TeamSlots) return;
        ServerController.Instance.ToTeam(hero.ID);
        SortHeroes();
    }

    public void RemoveFromTeam(Hero hero)
    {
        if (!hero.isChoosen) return;
        ServerController.Instance.FromTeam(hero.ID);
        SortHeroes();
    }

    /// <summary>
    /// Drops a sold or consumed hero; the windows showing the roster hear OnProfileChanged.
    /// </summary>
    public void removeHero(int id)
    {
        AllHeroes.RemoveAll(h => h.ID == id);
        if (MainController.OnProfileChanged != null) MainController.OnProfileChanged();
    }
    #endregion
}
