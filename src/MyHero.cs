/*
 * Models a hero. Persisted fields live in the nested HeroData, which GetHeroObject and SetHeroData
 * turn into and from JSON, while stats live in a dictionary keyed by numeric parameter ID. IDs 1
 * to 4 hold base strength, agility, intellect and speed, and higher IDs hold combat bonuses that
 * UpdateBonuses resets and refills from BalanceController's class and skill tables. Derived values
 * such as AttackPower, CritPower and Health combine stored parameters with stat-branch multipliers
 * and ClothBonuses on every read. The crit and dodge factors only change when UpdateKooficients
 * runs, and HeroComparer and ComparerForStars order heroes.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;


public class Hero : IComparable<Hero>
{
    /// <summary>
    /// Newtonsoft fills these fields; Level, Rarity and RarityID default to 1, so a new or
    /// partially filled hero starts at level 1.
    /// </summary>
    public class HeroData 
    {
        public Int32 ID;
        public String Name;
        public Int32 Skin;
        public Int32 BasicClass;
        public Int32 SubClass;

        public Int32 Might;
        public Int32 Intel;
        public Int32 Speed;
        public Int32 Agil;
        public Int32 Atk;
        public Int32 AtkRange;
        public Int32 CritChance;
        public Int32 CritPower;
        public Int32 DefClose;
        public Int32 DefFar;
        public Int32 HP;
        public Int32 Dodge;
        public Int32 AtkSpeed;

        public Int32 UserID;
        public Int32 Level = 1;
        public Int32 Rarity = 1;
        public Int32 RarityID = 1;
    }
    /// <summary>
    /// The properties for level, IDs, name, classes and rarity read and write this object.
    /// SetHeroData replaces it whole, which does not touch the parameter dictionary, BasicType,
    /// Gender or the localized name.
    /// </summary>
    public HeroData Data = new HeroData();

	/// <summary>
	/// Stat values keyed by parameter ID: 1 strength, 2 agility, 3 intellect, 4 speed, then bonuses
	/// from 5 upward as mapped by the properties below. A missing ID reads as 0.
	/// </summary>
	private Dictionary<int, ObscuredFloat> HeroParameters = new Dictionary<int, ObscuredFloat>(15);
	public ObscuredBool isChoosen;
	public ObscuredBool ConsumeUpgraded = false;
	public ObscuredBool isTraining = false;
	public Training currentTraining;
    public ObscuredInt BasicType = 1;  //Attack,defence,etc
	public ObscuredInt Gender = 1;			//Male-female...
    public RareBonus RarityStats;
    public ObscuredInt HirePrice;
    /// <summary>
    /// These defaults equal the lowest tier that UpdateKooficients assigns.
    /// </summary>
    private ObscuredFloat CritK = 0.7f;
    private ObscuredFloat DodgeK = 0.7f;
    private ObscuredFloat DodgeLimit = 0.35f;
    public int PrimaryStatID;
    public int SecondaryStatID;

	/// <summary>
	/// Cloth bonuses grouped by type key. The main-stat getters read type 3, attack reads 1, health
	/// reads 5 and 12, and vampirism reads 11. GetFilterInfo expects keys 1 to 12.
	/// </summary>
	public Dictionary<int, List<ClothBonus>> ClothBonuses = new Dictionary<int, List<ClothBonus>>();
	public List<int> MyItemIDs = new List<int>();
    public ObscuredFloat ClothBonus = 0;
    string localized_name;
    BonusEffect ClassBonus;
    public ObscuredBool IsBonusPercent;
    public RushUser RaidUser;
    public ObscuredInt RaidWave = -1;
    
    public Hero(int lvl, int basic_class, int classID, int user_id, int RaidWave = -1) 
    {
        // Level and BasicClass go through their setters: a lvl of 0 or less keeps the default 1,
        // and the class also sets BasicType and Gender.
        this.Level = lvl;
        this.BasicClass = basic_class;
        this.HeroSubClass = classID;
        this.UserID = user_id;
        this.RaidWave = RaidWave;
        // Only a non-negative user_id gets stat IDs from the branch. Otherwise both stay 0, and
        // parameter 0 reads as 0 unless stored, so CalculateAttackPower and GetCheckStatSum start
        // from 0.
        if (user_id >= 0)
        {
            Branch br = BalanceController.Instance.getBranch(basic_class);
            this.PrimaryStatID = (int)br.primaryStatID;
            this.SecondaryStatID = (int)br.secondaryStatID;
        }
    }
	
	
    /// <summary>
    /// Does nothing but logging unless UserID is above 0. Phase one resets bonus parameters and
    /// writes subclass effects; phase two adds positive skill-branch effects on top. Each phase has
    /// its own try, so a failure in the first still lets the second run, and the failure is
    /// reported through SendLog.
    /// </summary>
    public void UpdateBonuses()
    {
        
        try
        {
            if (this.UserID > 0)
            {
                // Starting at 5 keeps base stats 1 to 4. For example, if BasicStats holds 19
                // entries, keys 5 to 19 are reset to 0.
                for (int key = 5; key <= BalanceController.Instance.BasicStats.Count; key++)
                {
                    SetParameter(key, 0);
                }
                

                if (HeroSubClass > 0)
                {
                    ClassBonus = BalanceController.Instance.GetClassBonus(HeroSubClass);
                    int count = ClassBonus.GetCount();
                    for (int i = 0; i < count; i++)
                    {
                        StatNode node = ClassBonus.GetEffectAtIndex(i);
                        // SetParameter overwrites, so a class effect replaces the zero written
                        // just above rather than adding to an older value.
                        SetParameter((int)node.ID, node.Value);

                    }
                }
            }
        }
        catch (Exception e)
        {
            // The log text tells apart the player's own hero, an opponent (positive UserID) and
            // anything else.
            if(UserID == Player.Instance.PlayerID)
                ServerController.Instance.SendLog(1, "Exception when update MY HERO class bonus", false);
            else if (this.UserID > 0)
                ServerController.Instance.SendLog(1, "Exception when update OPPONENT class bonus", false);
            else
                ServerController.Instance.SendLog(1, "Exception when update NPC class bonus", false);
        }

        if (this.UserID > 0) {
            try
            {
                SkillBranch br = BalanceController.Instance.GetSkillBranch((int)BasicType);
                BonusEffect skill_bonus = null;
                // The player's own hero uses the branch's own totals; every other hero uses the
                // opponent totals.
                if (UserID == Player.Instance.PlayerID)
                {
                    skill_bonus = br.TotalEffect;
                }
                else
                {
                    skill_bonus = br.TotalEffectOpponent;
                }
                for (int i = 0; i < skill_bonus.GetCount(); i++)
                {
                    StatNode node = skill_bonus.GetEffectAtIndex(i);
                    float val = GetParameter((int)node.ID);
                    // Only positive effects are added. For example, a class crit bonus of 0.05
                    // plus a skill value of 0.1 gives 0.15; zero or negative skill values leave
                    // the parameter as it was.
                    if (node.Value > 0)
                    {
                        val += (float)node.Value;
                        SetParameter((int)node.ID, val);
                    }
                }
                int test = CritPower;
            }
            catch (Exception e)
            {
                if (UserID == Player.Instance.PlayerID)
                    ServerController.Instance.SendLog(1, "Exception when update MY HERO skills bonus", false);
                else
                    ServerController.Instance.SendLog(1, "Exception when update OPPONENT skills bonus", false);
            }
        }
    }

    public float CritKooficient
    {
        get
        {
            return CritK;
        }
    }

    public float DodgeKooficient
    {
        get
        {
            return DodgeK;
        }
    }

    /// <summary>
    /// Maps bonus-adjusted Intellect to the crit factor, and Agility to the dodge factor and dodge
    /// cap, using tiers with inclusive upper bounds. For example, Intellect 200 gives CritK 0.8
    /// while 201 gives 1.0, and Agility 850 gives DodgeK 1.5 with DodgeLimit 0.44.
    /// </summary>
    public void UpdateKooficients()
    {
        int val = Intellect;
        if (val <= 100)
        {
            CritK = 0.7f;
            
        }
        else if (val <= 200)
        {
            CritK = 0.8f;
        }
        else if (val <= 400)
        {
            CritK = 1.0f;

        }
        else if (val <= 800)
        {
            CritK = 1.2f;

        }
        else if (val <= 2000)
        {
            CritK = 1.5f;

        }
        else
        {
            CritK = 1.75f;
        }
        
        val = Agility;
        if (val <= 100)
        {
            DodgeK = 0.7f;
            DodgeLimit = 0.35f;
        }
        else if (val <= 200)
        {
            DodgeK = 0.8f;
            DodgeLimit = 0.37f;
        }
        else if (val <= 400)
        {
            DodgeK = 1.0f;
            DodgeLimit = 0.4f;

        }
        else if (val <= 800)
        {
            DodgeK = 1.2f;
            DodgeLimit = 0.42f;
        }
        else if (val <= 2000)
        {
            DodgeK = 1.5f;
            DodgeLimit = 0.44f;
        }
        else
        {
            DodgeK = 1.75f;
            DodgeLimit = 0.46f;
        }
    }

    public float getDodgeLimit()
    {
        return DodgeLimit;
    }

    #region Level
    public Int32 Level
    {
        get
        {
            return Data.Level;
        }
        set
        {
            // Values of 0 or less are ignored and the old level stays.
            if (value > 0)
            {
                Data.Level = value;
            }
        }
    }
    
    /// <summary>
    /// Expects RarityStats to be loaded already, for example by RareLevel, IsMaxLevel or
    /// HasRarityToUpgrade. Returns null at the highest rarity.
    /// </summary>
    public RareBonus GetNextRarity()
    {
        if (!RarityStats.MaxRarity)
        {
            return BalanceController.Instance.GetNextRarity(RarityID);
        }
        return null;
    }
    /// <summary>
    /// Loads RarityStats lazily. True only at the highest rarity and exactly its MaxLevel, so a
    /// hero capped at a lower rarity's MaxLevel is not max level.
    /// </summary>
    public bool IsMaxLevel()
    {

        if (RarityStats == null)
        {
            RarityStats = BalanceController.Instance.GetRarityBonus(this.RarityID);
        }

        if (RarityStats != null)
        {
            if (RarityStats.MaxRarity && this.Level == RarityStats.MaxLevel)
            {
                return true;
            }

            return false;
        }
        return false;
    }

    /// <summary>
    /// True when level l is below the current rarity's MaxLevel; with MaxLevel 20, l = 19 passes
    /// and 20 fails. RarityStats is loaded only when null, so a changed RarityID is seen only after
    /// RareLevel or UpdateHero reloads it.
    /// </summary>
    public bool HasRarityToUpgrade(int l)
    {
        if (RarityStats == null)
        {
            RarityStats = BalanceController.Instance.GetRarityBonus(this.RarityID);
        }
        else
        {
        }

        if (RarityStats != null && l < RarityStats.MaxLevel)
        {
            return true;
        }
        return false;
    }
   
    public Int32 ID
    {
        get
{
    return Data.ID;
}
        set
        {
            Data.ID = value;
        }
    }

	public Int32 UserID
	{
		get
{
    return Data.UserID;
}
		set
		{
            Data.UserID = value;
		}
	}

	#endregion

	#region Parameters

	/// <summary>
	/// IDs never set return 0, so an unset bonus acts as no bonus.
	/// </summary>
	public float GetParameter(int id)
    {
		if (HeroParameters.ContainsKey(id))
        {
			return HeroParameters [id];
		}

		return 0;
	}

	/// <summary>
	/// Adds the key or overwrites it; it never sums.
	/// </summary>
	public void SetParameter(int key, float value)
    {
        
        if (HeroParameters.ContainsKey(key))
        {
			HeroParameters [key] = value;
		} else
        {
			HeroParameters.Add (key, value);
		}
	}

    /// <summary>
    /// Works on stored values without bonuses. It finds the lowest of stats 1 to 3 and asks
    /// BalanceController for a limit tied to it; a limit of 0 means no cap. Otherwise the training
    /// is refused if it would reach the limit. For example, with limit 100 a stat at 95 may take
    /// intensity 4 but not 5.
    /// </summary>
    public bool CanTrainStat(int param_id, int intensity) {
        int max = 0;
        int min = (int)GetParameter(1);
        int max_param_id = 1;
        int param_val = (int)GetParameter(param_id);
        for (int i = 1; i <= 3; i++)
        {
            int val = (int)GetParameter(i);
            if (val > max)
            {
                max = val;
                max_param_id = i;
            }
            if (val < min)
            {
                min = val;
            }
        }
        int limit = BalanceController.Instance.GetAdditionalLimit(min);
        if (limit == 0) return true;
        else {
            if (param_val + intensity >= limit) return false;
            else return true;
        }
        
    }

    /// <summary>
    /// Returns twelve strings, with type k at index k-1 holding the sum of that type's BonusValue
    /// as text, or "0" when there is none. A key outside 1 to 12 throws IndexOutOfRangeException.
    /// </summary>
    public string[] GetFilterInfo()
    {
        string[] list = new string[12];
        for (int i = 0; i < list.Length; i++)
        {
            list[i] = "0";
        }
        foreach (KeyValuePair<int, List<ClothBonus>> kvp in ClothBonuses)
        {
            foreach (ClothBonus b in kvp.Value)
            {
                list[kvp.Key - 1] = (System.Convert.ToSingle(list[kvp.Key - 1])  + b.BonusValue).ToString();
            }
        }
        return list;

    }

	#region Basic Parameters

	public int Strength
	{
		get
        {
            // The stored value is scaled by 1 plus the stat branch bonus, then each flat type-3
            // cloth bonus is added rounded; percent bonuses are skipped. For example, stored 100,
            // bonus 0.2 and a flat cloth 7.6 give 120 + 8 = 128.
            int val = (int)GetParameter(1);
            StatBranch br = BalanceController.Instance.GetStatBranch(1);
            float res = 0;
            // The player's own hero uses TotalBonus; every other hero uses OpponentBonus.
            if (UserID == Player.Instance.PlayerID)
            {
                res = val * (1.0f + br.TotalBonus);
            } else
            {
                res = val * (1.0f + br.OpponentBonus);
            }
            int[] cloth_types = { 3 };
            for (int g = 0; g < cloth_types.Length; g++)
            {
                if (ClothBonuses.ContainsKey(cloth_types[g]))
                {
                    for (int c = 0; c < ClothBonuses[cloth_types[g]].Count; c++)
                    {
                        if (ClothBonuses[cloth_types[g]][c].InPersent)
                        {
                            continue;
                        }
                        res += Mathf.RoundToInt(ClothBonuses[cloth_types[g]][c].BonusValue);
                    }
                }
            }
            return (int)res;
		}
		set
		{
			// Non-positive values are ignored, so a base stat cannot be set to 0 through this
			// property.
			if (value > 0) {
				SetParameter(1,value);
			}
		}
	}

	public int Intellect
	{
		get
{
            // Same formula as Strength, using stored ID 3 and stat branch 3.
            int val = (int)GetParameter(3);
            StatBranch br = BalanceController.Instance.GetStatBranch(3);
            float res = 0;
            if (UserID == Player.Instance.PlayerID)
            {
                res = val * (1.0f + br.TotalBonus);
            }
            else
            {
                res = val * (1.0f + br.OpponentBonus);
            }
            int[] cloth_types = { 3 };
            for (int g = 0; g < cloth_types.Length; g++)
            {
                if (ClothBonuses.ContainsKey(cloth_types[g]))
                {
                    for (int c = 0; c < ClothBonuses[cloth_types[g]].Count; c++)
                    {
                        if (ClothBonuses[cloth_types[g]][c].InPersent)
                        {
                            continue;
                        }
                        res += Mathf.RoundToInt(ClothBonuses[cloth_types[g]][c].BonusValue);
                    }
                }
            }
            return (int)res;
        }
		set
        {
            if (value > 0)
            {
                SetParameter(3, value);
            }
        }
	}

	public int Agility
	{
		get
{
            // Same formula as Strength, using stored ID 2 and stat branch 2.
            int val = (int)GetParameter(2);
            StatBranch br = BalanceController.Instance.GetStatBranch(2);
            float res = 0;
            if (UserID == Player.Instance.PlayerID)
            {
                res = val * (1.0f + br.TotalBonus);
            }
            else
            {
                res = val * (1.0f + br.OpponentBonus);
            }
            int[] cloth_types = { 3 };
            for (int g = 0; g < cloth_types.Length; g++)
            {
                if (ClothBonuses.ContainsKey(cloth_types[g]))
                {
                    for (int c = 0; c < ClothBonuses[cloth_types[g]].Count; c++)
                    {
                        if (ClothBonuses[cloth_types[g]][c].InPersent)
                        {
                            continue;
                        }
                        res += Mathf.RoundToInt(ClothBonuses[cloth_types[g]][c].BonusValue);
                    }
                }
            }
            return (int)res;
        }
		set
        {
            if (value > 0)
            {
                SetParameter(2, value);
            }
        }
	}

	public int Speed
	{
		get
        {
            // Speed has no branch or cloth bonus and returns the stored value.
            return (int)GetParameter(4);
		}
		set
		{
			if (value > 0) {
				SetParameter (4, value);
			}
		}
	}

	public int Health
	{
		get
        {
            return CalculateHealth();
		}
	}

	#endregion

	#region Combat Parameters
	/// <summary>
	/// Unlike the base stats, the bonus setters accept zero and negatives, which lets UpdateBonuses
	/// reset them to 0.
	/// </summary>
	public float CritChanceBonus
	{
		get
        {
            return GetParameter(5);
		}
		set
		{
			SetParameter (5, value);
		}
	}

	public float DodgeChanceBonus
	{
		get
        {
            return GetParameter(6);
		}
		set
		{
			SetParameter (6, value);
		}
	}

	public float HealthBonus
	{
		get
        {
            return GetParameter(7);
		}
		set
		{
			SetParameter (7, value);
		}
	}

	public float CritPowerBonus
	{
		get
        {
            return GetParameter(8);
		}
		set
		{
			SetParameter (8, value);
		}
	}

	public float AtkSpeedBonus
	{
		get
        {
            return GetParameter(9);
		}
		set
		{
			SetParameter (9, value);
		}
	}

	public float DefCloseBonus
	{
		get
        {
            return GetParameter(10);
		}
		set
		{
			SetParameter (10, value);
		}
	}

	public float DefFarBonus
	{
		get
        {
            return GetParameter(11);
		}
		set
		{
			SetParameter (11, value);
		}
	}

	public float AttackRangeBonus
	{
		get
        {
            return GetParameter(12);
		}
		set
		{
			SetParameter (12, value);
		}
	}

	public float SpeedBonus
	{
		get
        {
            return GetParameter(13);
		}
		set
		{
			SetParameter (13, value);
		}
	}

	public int AttackPower
	{
		get
        {
            return CalculateAttackPower();
		}
	}

	public int CritPower
	{
		get
        {
			// AttackPower times CritMultiplicator (2) times 1 plus parameter 8. For example,
			// attack 150 with bonus 0.25 gives 150 * 2 * 1.25 = 375.
			float crit_attack = AttackPower * (float)CritMultiplicator;

			float parameterk = 1 + GetParameter (8);

			float result = crit_attack * parameterk;

			return (int)result;
		}
	}

	public float Vampirism
	{
		get
        {
            // Adds only the first type-11 cloth entry, and its InPersent flag is not checked.
            return GetParameter(14) + (ClothBonuses.ContainsKey(11) ? ClothBonuses[11][0].BonusValue : 0);
		}
		set
		{
            
			SetParameter (14, value);
		}
	}

    public float AbsoluteHPBonus
    {
        get
        {
            return GetParameter(15);
        }
        set
        {
            SetParameter(15, value);
        }
    }

    public float AbsoluteDamageBonus
    {
        get
        {
            return GetParameter(16);
        }
        set
        {
            SetParameter(16, value);
        }
    }

    public float AbsoluteShieldBonus
	{
		get
        {
            return GetParameter(17);
		}
		set
        {
            SetParameter(17, value);
		}
	}

    public float MortalHitChance
    {
        get
        {
            return GetParameter(18);
        }
        set
        {
            SetParameter(18, value);
        }
    }

    public float EnemyStunBonus
    {
        get
        {
            return GetParameter(19);
        }
        set
        {
            SetParameter(19, value);
        }
    }

    #endregion

    #endregion

    /// <summary>
    /// Multiplier applied to Additional and Mage types in CalculateAttackPower.
    /// </summary>
    private static ObscuredFloat RangeAtkKooficient = 1.7f;
	/// <summary>
	/// Health per point of bonus-adjusted Strength in CalculateHealth.
	/// </summary>
	private static ObscuredInt HealthKooficient = 14;
	/// <summary>
	/// IsNeedSubclass uses the 20-level step above level 100 and the 10-level step up to 100.
	/// </summary>
	private static ObscuredInt HighLevelConstant = 20;
	private static ObscuredInt NormalLevelConstant = 10;
	private static ObscuredInt BeginnerLevelConstant = 10;
	private static ObscuredInt BegginerClassLevel = 5;
	private static ObscuredFloat CritMultiplicator = 2f;

    /// <summary>
    /// Shared instance that orders heroes ascending by GetPowerHero.
    /// </summary>
    public static ComparerForStars StarsComparer = new ComparerForStars();

	#region Calculate Attack Power
	public float GetParamsWithBonuses(int id)
    {
		

        // IDs 1 to 3 go through the bonus-applying getters; every other ID, including 4 (speed),
        // returns the raw stored value.
        switch (id)
        {
            case 1:
                return Strength;
			case 2:
				return Agility;
			case 3:
				return Intellect;
			default:
                return GetParameter(id);
		}
	}

	/// <summary>
	/// Starts from the primary stat with bonuses, adds flat type-1 cloth bonuses (skipping percent
	/// ones), multiplies by 1.7 for Additional and Mage, then truncates. For example, a Mage with
	/// primary 128 and cloth 12 gets 140 * 1.7 = 238.
	/// </summary>
	public int CalculateAttackPower()
    {
        int[] cloth_types = { 1 };
        float atk_pow = GetParamsWithBonuses(PrimaryStatID);
        for (int i = 0; i < cloth_types.Length; i++)
        {
            if (ClothBonuses.ContainsKey(cloth_types[i]))
            {
                for (int c1 = 0; c1 < ClothBonuses[cloth_types[i]].Count; c1++)
                {
                    if (ClothBonuses[cloth_types[i]][c1].InPersent)
                    {
                        continue;
                    }
                    atk_pow += Mathf.RoundToInt(ClothBonuses[cloth_types[i]][c1].BonusValue);
                }
            }
        }

        if (BasicType == (int)Enums.BasicTypes.Additional || BasicType == (int)Enums.BasicTypes.Mage)
        {
            atk_pow *= RangeAtkKooficient;
        }

        return (int)atk_pow;
    }

	
	#endregion

	#region Calculate Health

	/// <summary>
	/// Strength times 14, scaled by 1 plus HealthBonus, plus AbsoluteHPBonus, then cloth types 5
	/// and 12 in order. Percent entries add a share of the running total, so they also scale
	/// earlier flat ones. For example, Strength 100 gives 1400, then 1540 with a 0.1 bonus, 1600
	/// with 60 absolute, and 1680 with a 0.05 percent cloth.
	/// </summary>
	public int CalculateHealth()
    {
		int result = Strength * HealthKooficient;
		float k = 1 + HealthBonus;

		result = (int)(result * k);
        
        result += (int)AbsoluteHPBonus;

        int[] cloth_types = { 5, 12 };
        for (int i = 0; i < cloth_types.Length; i++)
        {
            if (ClothBonuses.ContainsKey(cloth_types[i]))
            {
                for (int c1 = 0; c1 < ClothBonuses[cloth_types[i]].Count; c1++)
                {
                    if (ClothBonuses[cloth_types[i]][c1].InPersent)
                    {
                        result += Mathf.RoundToInt(result * ClothBonuses[cloth_types[i]][c1].BonusValue);
                    }
                    else
                    {
                        result += Mathf.RoundToInt(ClothBonuses[cloth_types[i]][c1].BonusValue);
                    }
                }
            }
        }

		return result;
	}
	#endregion

	/// <summary>
	/// Needed after Data.Name changes without the Name setter, as after SetHeroData; until then
	/// FullName keeps the old localized text.
	/// </summary>
	public void UpdateName()
    {
		localized_name = TextController.Instance.getText(Data.Name);
	}

	public string Name
	{
		get
        {
			return Data.Name;
		}
		set
		{
			// Refreshes localized_name at once, so FullName matches the new name.
			Data.Name = value;
			localized_name = TextController.Instance.getText(value);
		}
	}

	public string FullName
	{
		get
        {
			return localized_name;
		}
	}

    public int BasicClass
    {
        get
{
            return Data.BasicClass;
        }
        set
        {
            Data.BasicClass = value;
            // Classes pair onto five basic types: 1 and 10 Warrior, 2 and 9 Tanker, 3 and 8
            // Healer, 4 and 7 Additional, 5 and 6 Mage. Any other value keeps the previous
            // BasicType.
            if (value == 1 || value == 10)
            {
                BasicType = (int)Enums.BasicTypes.Warrior;
            }
            else if (value == 2 || value == 9)
            {
                BasicType = (int)Enums.BasicTypes.Tanker;
            }
            else if (value == 3 || value == 8)
            {
                BasicType = (int)Enums.BasicTypes.Healer;
            }
            else if (value == 4 || value == 7)
            {
                BasicType = (int)Enums.BasicTypes.Additional;
            }
            else if (value == 5 || value == 6)
            {
                BasicType = (int)Enums.BasicTypes.Mage;
            }

            // Classes 4, 6, 8, 9 and 10 set Gender 2; every other class sets 1.
            if (value == 4 || value == 6 || value == 8 || value == 9 || value == 10)
            {
                Gender = 2;
            }
            else
            {
                Gender = 1;
            }
        }
    }

	public int HeroSubClass
	{
		get
{
    return Data.SubClass;
}
		set
		{
            Data.SubClass = value;
		}
	}

	public int RareLevel
	{
        
		get
        {
            // Reloads RarityStats from RarityID on every read, which also refreshes the cache used
            // by IsMaxLevel and HasRarityToUpgrade. Returns 1 when no rarity data exists.
            RarityStats = BalanceController.Instance.GetRarityBonus(RarityID);
            if (RarityStats != null)
            {
                return (int)RarityStats.RarityType;
            }
            return 1;
        }
	}

	public int RarityID
    {
		get
        {
            return Data.RarityID;
		}
		set
        {
            Data.RarityID = value;
		}
	}

	#region Functions
	/// <summary>
	/// Adds to the stored base stats, not to the bonus-adjusted getters, so bonuses are not stored
	/// back.
	/// </summary>
	public void Train (int type_id)
    {
		TrainingStats tr = BalanceController.Instance.GetTrainingStats (type_id);

		// When no training stats are found, the hero is left unchanged.
		if (tr != null) {
            
			// Each sum goes through the setter, so a result of 0 or less is ignored and the old
			// value stays.
			Strength = (int)GetParameter(1) + (int)tr.StatList.STR;

			Agility = (int)GetParameter(2) + (int)tr.StatList.AGIL;

			Intellect = (int)GetParameter(3) + (int)tr.StatList.INT;

			Speed += (int)tr.StatList.SPEED;
		}
	}

	/// <summary>
	/// Checks gold against the next level's price and that the current level is under the rarity
	/// cap, then asks the server to level up. true only means the request was sent; Level is not
	/// changed here.
	/// </summary>
	public bool BuyLevel()
    {
		int price = BalanceController.Instance.GetLevelPrice (BasicClass, Level + 1);

        if (price <= Player.Instance.Gold && HasRarityToUpgrade(Level))
        {
            ServerController.Instance.LevelUp(this.ID);
			return true;
		}

		return false;
	}

	public void AddClass(SubClass subclass)
    {
		HeroSubClass = subclass.ID;
	}

	public void SetBasicParameters(Stats stat_list)
    {
        Strength = (int)stat_list.STR;
        Agility = (int)stat_list.AGIL;
        Intellect = (int)stat_list.INT;
        Speed = (int)stat_list.SPEED;
    }

    /// <summary>
    /// Copies only positive base stats 1 to 4, so a zero or missing stat in newHero keeps the local
    /// value. Bonus parameters, ClothBonuses, name and BasicClass are not copied, and RarityStats
    /// is reloaded because RarityID may differ.
    /// </summary>
    public void UpdateHero(Hero newHero)
    {
        for (int i = 1; i <= 4; i++)
        {
            int val = (int)newHero.GetParameter(i);
            if (val > 0)
            {
                SetParameter(i, val);
            }
        }
        Level = newHero.Level;
        HeroSubClass = newHero.HeroSubClass;
        RarityID = newHero.RarityID;
        RarityStats = BalanceController.Instance.GetRarityBonus(RarityID);
        isChoosen = newHero.isChoosen;
        ConsumeUpgraded = newHero.ConsumeUpgraded;
    }

    public void SetBasicParameters(int[] basic)
    {
		// Arrays shorter than four are ignored entirely, and entries past the fourth are unused.
		if (basic.Length >= 4)
        {
            Strength = basic[0];
			Agility = basic[1];
			Intellect = basic[2];
			Speed = basic[3];
		}
	}

    public void AddMight()
    {
        // Adds 1 to the stored strength, not to the bonus-adjusted value.
        Strength = (int)GetParameter(1) + 1;
    }

	#endregion
    #region Json

    public string GetHeroObject()
    {
        // Only HeroData is serialized; parameters, cloth bonuses and cached rarity stats are left
        // out.
        return JsonConvert.SerializeObject(this.Data, Formatting.Indented);
    }
    public void SetHeroData(string json_text)
    {
        this.Data = JsonConvert.DeserializeObject<Hero.HeroData>(json_text);
    }

    #endregion

    

    /// <summary>
    /// Stored base stats 1 to 4 without any bonuses. GetPowerHero below leaves out speed, and
    /// GetCheckStatSum uses the primary and secondary IDs.
    /// </summary>
    public float GetStatSum()
    {
        float res = 0f;
        res += GetParameter(1);
        res += GetParameter(2);
        res += GetParameter(3);
        res += GetParameter(4);
        return res;
    }

    public float GetPowerHero()
    {
        float res = 0f;
        res += GetParameter(1);
        res += GetParameter(2);
        res += GetParameter(3);
        return res;
    }

    public float GetCheckStatSum()
    {
        float res = 0f;
        res += GetParameter(PrimaryStatID);
        res += GetParameter(SecondaryStatID);
        return res;
    }

    /// <summary>
    /// A subclass choice falls due at levels 5 and 10, at each multiple of 10 up to 100, and at
    /// each multiple of 20 above 100, unless the current subclass already requires exactly this
    /// level. For example, level 110 is not due (110 % 20 = 10) but 120 is.
    /// </summary>
    public bool IsNeedSubclass()
    {
        SubClass cur_sub = BalanceController.Instance.getSubClass(BasicClass, HeroSubClass);
        
        bool res = false;
        if (Level == 5 || Level == 10)
        {
            res = true;

        }
        else if (Level <= 100)
        {
            if (Level % NormalLevelConstant == 0)
            {
                res = true;
            }
        }
        else
        {

            if (Level % HighLevelConstant == 0)
            {
                res = true;
            }
        }
        
        if (res&&!isClassUpgraded())
        {
            return true;
        }
        return false;
    }

    public bool isClassUpgraded()
    {
        // If no subclass is found, req stays 0, so the result is false for any positive level.
        SubClass cur_sub = BalanceController.Instance.getSubClass(BasicClass, HeroSubClass);
        int req = 0;
        if (cur_sub != null)
        {
            req = cur_sub.RequiredLevel;
        }
        if (Level != req)
        {
            return false;
        }

        return true;
    }

    public Branch GetBasicClass()
    {
        return BalanceController.Instance.getBranch(BasicClass);
    }

    /// <summary>
    /// Ascending by GetPowerHero; heroes with equal power compare as equal, as in ComparerForStars.
    /// </summary>
    public int CompareTo(Hero other)
    {
        if (GetPowerHero() > other.GetPowerHero()) return 1;
        else if (GetPowerHero() < other.GetPowerHero()) return -1;
        return 0;
    }
}

/// <summary>
/// Sort order: chosen first, then higher rarity, higher level, higher stat sum plus health, then
/// lower ID. Returns 0 only for the same ID.
/// </summary>
public class HeroComparer : IComparer<Hero>
{
    public HeroComparer() { }
    public int Compare(Hero h1, Hero h2)
    {
        if (h1.isChoosen && !h2.isChoosen) return -1;
        if (h2.isChoosen && !h1.isChoosen) return 1;

        // RareLevel reloads each hero's RarityStats as a side effect of comparing.
        if (h1.RareLevel > h2.RareLevel) return -1;
        if (h2.RareLevel > h1.RareLevel) return 1;

        if (h1.Level > h2.Level) return -1;
        if (h2.Level > h1.Level) return 1;

        // Health goes through CalculateHealth, so this tie-break includes bonuses, while
        // GetStatSum is base-only.
        float sum1 = h1.GetStatSum() + h1.Health;
        float sum2 = h2.GetStatSum() + h2.Health;
        if (sum1 > sum2) return -1;
        if (sum1 < sum2) return 1;

        if (h1.ID < h2.ID) return -1;
        if (h2.ID < h1.ID) return 1;
        return 0;
    }
}

/// <summary>
/// Orders ascending by base power (strength, agility and intellect), unlike HeroComparer's
/// descending order.
/// </summary>
public class ComparerForStars : IComparer<Hero>
{
    public ComparerForStars() { }
    public int Compare(Hero h1, Hero h2)
    {

        if (h1.GetPowerHero() > h2.GetPowerHero()) return 1;
        else if (h1.GetPowerHero() < h2.GetPowerHero()) return -1;
        return 0;
    }
}
