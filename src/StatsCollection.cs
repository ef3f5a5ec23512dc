/*
 * Holds data records for balance tables: stats, skills, rarity and level bonuses, shops, leagues,
 * NPCs, tasks and class branches. Most are holders of ObscuredInt and ObscuredFloat values, filled
 * by their constructors. A few carry logic. Stats maps four named stats onto one array and finds
 * the highest. LeagueStat derives a tier and a division from its ID. ChestShopStat formats drop
 * ranges, and TaskComparer orders tasks by progress. Branch resolves subclasses and walks a
 * two-way upgrade tree through BalanceController.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class StatsCollection
{
}

public class MagicSkillStat
{
	public ObscuredInt ID;
	public ObscuredFloat Power;
	public ObscuredFloat ActiveTime = 1f;
	public ObscuredFloat CastTime = 1f;
	/// <summary>
	/// This is a plain float, unlike Power, and Copy does not carry it over.
	/// </summary>
	public float CurrentSkillPower;
	public ObscuredInt CounterType = 1;
	public ObscuredInt ActivationPrice = 10;
	public int TargetNumber = 1;
	public string SkillName, Name;

	public ObscuredBool Positive = false;
	public Vector2 InitPostition = Vector2.zero;

	public MagicSkillStat( int id, float power )
	{
		ID = id;
		Power = power;
	}

	/// <summary>
	/// Copies every field except CurrentSkillPower, which starts at 0 in the copy.
	/// </summary>
	public MagicSkillStat Copy()
	{
		return new MagicSkillStat( ID, Power ) {
			Positive = this.Positive,
			ActiveTime = this.ActiveTime,
			CastTime = this.CastTime,
			CounterType = this.CounterType,
			ActivationPrice = this.ActivationPrice,
			TargetNumber = this.TargetNumber,
			SkillName = this.SkillName,
			Name = this.Name,
			InitPostition = this.InitPostition
		};
	}
}






public class BattleScienceInfo
{
	public ObscuredInt BranchID;
	public ObscuredInt Level, Choose, DynamicID;

	/// <summary>
	/// Resets only Level and Choose to 1; BranchID and DynamicID keep their values.
	/// </summary>
	public void Reset()
	{
		Level = 1;
		Choose = 1;
	}
}





public class RareBonus
{
	/// <summary>
	/// Stays null until SetBonuses runs.
	/// </summary>
	public Stats StatList;
	public ObscuredInt BasicClassID, RariryID, RarityType, MaxLevel, Price;
	public string RarityName;
	public ObscuredBool MaxRarity = false;

	public RareBonus( int basic_id, int rarity_id, int type, int price, int max_level, string name )
	{
		BasicClassID = basic_id;
		Price = price;
		RarityName = name;
		RariryID = rarity_id;
		RarityType = type;
		MaxLevel = max_level;
	}

	/// <summary>
	/// Reads the first four entries as STR, AGIL, INT and SPEED. A shorter array throws
	/// IndexOutOfRangeException, and any extra entries are ignored.
	/// </summary>
	public void SetBonuses( int[] bonus )
	{
		StatList = new Stats( bonus[0], bonus[1], bonus[2], bonus[3] );
	}
}




public class LevelBonus
{
	public Stats StatList;
	public ObscuredInt Level, BasicClassID, Price;

	public LevelBonus( int basic_id, int level, int price, int STR, int AGIL, int INT, int SPEED )
	{	
		BasicClassID = basic_id;
		Level = level;
		StatList = new Stats( STR, AGIL, INT, SPEED );
		Price = price;
	}
}





[System.Serializable]
public class BasicStat
{
	public ObscuredInt ID;
	public string Name, Descr;

	public BasicStat( int i, string n, string d )
	{
		ID = i;
		Name = n;
		Descr = d;
	}
}


[System.Serializable]
public class TrainLimits
{
	public ObscuredInt basic_parameter, other_parameters;

	public TrainLimits( int basic, int other )
	{
		basic_parameter = basic;
		other_parameters = other;
	}
}




[System.Serializable]
public class HeroUseStat
{
	public ObscuredInt RarityID, MinLevel, MaxLevel, StatMin, StatMax;
	public ObscuredFloat Coefficient;

	public HeroUseStat( int rarity, int min_lvl, int max_lvl, int min_stat, int max_stat, float k )
	{
		RarityID = rarity;
		MinLevel = min_lvl;
		MaxLevel = max_lvl;
		StatMin = min_stat;
		StatMax = max_stat;
		Coefficient = k;
	}
}






public class TrainingStats
{
	public ObscuredInt TrainingID, RequiredScienceID, TrainingPoints, TrainingLevel;
	public ObscuredInt GoldPrice, CrystalPrice;
	public string Name;
	public Stats StatList;

	public TrainingStats( int id, string n, int science_id, int tp, int gold, int gems, int train_level, Stats stats )
	{
		TrainingID = id;
		Name = n;
		RequiredScienceID = science_id;
		TrainingPoints = tp;
		GoldPrice = gold;
		CrystalPrice = gems;
		TrainingLevel = train_level;
		StatList = stats;
	}
}






public class Stats
{
	/// <summary>
	/// Fixed order is STR, AGIL, INT, SPEED. The four properties and SetStat all index into this
	/// array.
	/// </summary>
	private ObscuredInt[] StatList = new ObscuredInt[] { 0, 0, 0, 0 };

	public ObscuredInt STR
	{
		get { return StatList[0]; }
		set { StatList[0] = value; }
	}
	public ObscuredInt AGIL
	{
		get { return StatList[1]; }
		set { StatList[1] = value; }
	}
	public ObscuredInt INT
	{
		get { return StatList[2]; }
		set { StatList[2] = value; }
	}
	public ObscuredInt SPEED
	{
		get { return StatList[3]; }
		set { StatList[3] = value; }
	}
	
	public Stats()
	{
	}
	
	public Stats( int s, int ag, int intel, int sp )
	{
		STR = s;
		AGIL = ag;
		INT = intel;
		SPEED = sp;
	}
	
	/// <summary>
	/// Stat IDs are 1-based, so id 1 sets STR and id 4 sets SPEED. Any id outside 1 to 4 changes
	/// nothing; for example, id 0 gives index -1 and is skipped.
	/// </summary>
	public void SetStat( int id, int value )
	{
		int index = id - 1;
		if( index >= 0 && index < StatList.Length )
			StatList[index] = value;
	}
	
	/// <summary>
	/// Returns the highest value, not which stat holds it. For example, STR 5, AGIL 9, INT 9 and
	/// SPEED 2 returns 9.
	/// </summary>
	public ObscuredInt GetMain()
	{
		int max = (int)STR;
		
		if( (int)AGIL > max )
			max = AGIL;
		if( (int)INT > max )
			max = INT;
		if( (int)SPEED > max )
			max = SPEED;
		
		return max;
	}
}



public class HireStat
{
	public ObscuredInt ID, ReqScience;
	public string Name, Description;
	public ObscuredInt SearchPrice;
	
	public HireStat( int id, string n, string d, int price, int req_science )
	{
		ID = id;
		Name = n;
		Description = d;
		SearchPrice = price;
		ReqScience = req_science;
	}
}




public class HeroShopStat
{
	public ObscuredInt ID;
	public ObscuredInt PriceCrystals;
	public string Name, Description;
	
	public HeroShopStat( int id, int price, string n, string d )
	{
		ID = id;
		PriceCrystals = price;
		Name = n;
		Description = d;
	}
}




public class ChestShopStat
{
	
	
	public string chestName;
	public int  chestCost;
	public struct Drop
	{
		public int id_from;
		public int id_to;
		
		public int count_from;
		public int count_to;
		
		public int level_from;
		public int level_to;

		public int item_level;
	}
	
	public Drop[] chestDrop;

	/// <summary>
	/// Needs chestDrop to be assigned and index to be within it.
	/// </summary>
	public int getDropLevel( int index )
	{
		return chestDrop[index].item_level;
	}
	
	/// <summary>
	/// Equal bounds give a single number, e.g. "3". Differing bounds give a range, e.g. from 1 to 3
	/// gives "1 - 3".
	/// </summary>
	public string getDropCount( int index )
	{
		string summ = chestDrop[index].count_to.ToString();
		
		if( chestDrop[index].count_to - chestDrop[index].count_from != 0 )
			summ = chestDrop[index].count_from.ToString() + " - " + summ ;
		
		return summ;
	}
	
	
}






public class FactionStat
{
	public ObscuredInt ID;
	public string Name;
	public string Description;
	
	public FactionStat( int id, string n, string d )
	{
		ID = id;
		Name = n;
		Description = d;
	}
}




public class LevelStat
{
	public ObscuredInt ID;
	public ObscuredInt TotalExp;
	public ObscuredInt Level;
	public ObscuredInt Gold;
	public ObscuredInt Crystals;
	
	public LevelStat( int id, int lvl, int exp, int gold, int crystals )
	{
		ID = id;
		Level = lvl;
		
		TotalExp = exp;
		Gold = gold;
		Crystals = crystals;
	}
}



#region Leagues
public class LeagueStat
{
	public ObscuredInt Division;
	public ObscuredInt BasicID;
	public ObscuredInt ID;
	public string Name;
	public string Description;
	public ObscuredInt min_rating, max_rating;
	/// <summary>
	/// The constructor leaves all six rewards null.
	/// </summary>
	public LeagueReward Reward1, Reward2, Reward3, RewardOther, FightWin, FightLoose;
	
	public LeagueStat ( int id, string n, string d, int min, int max )
	{
		ID = id;
		// IDs come in groups of three, and integer division gives the group. Division counts down
		// within the group: ID 4 gives BasicID 2 and Division 3, ID 5 gives Division 2, and ID 6
		// gives Division 1.
		BasicID = (ID - 1) / 3 + 1;
		Division = 3 * BasicID - ID + 1;
		Name = n;
		Description = d;
		min_rating = min;
		
		max_rating = max;
	}
}

public class LeagueReward
{
	public ObscuredInt Gold = 0;
	public ObscuredInt Crystal = 0;
	public ObscuredInt Exp = 0;
	
	public LeagueReward( int gold, int crystal )
	{
		Gold = gold;
		Crystal = crystal;
	}
}
#endregion _Leagues




#region NPC
public class NPCStat
{
	public ObscuredInt BasicClass;
	public ObscuredInt ID;
	public ObscuredInt UnitLevel;
	public ObscuredInt UnitClass;
	public ObscuredInt Count;
	public ObscuredInt PrimaryStat;
	public ObscuredInt SecondaryStat;
	/// <summary>
	/// Defaults to -1 both here and in the constructor parameter.
	/// </summary>
	public ObscuredInt RaidWave = -1;
	
	public NPCStat( int id, int basic_class_id, int level, int classID, int count, int primary, int secondary, int Wave = -1 )
	{
		ID = id;
		BasicClass = basic_class_id;
		UnitLevel = level;
		UnitClass = classID;
		Count = count;
		PrimaryStat = primary;
		SecondaryStat = secondary;
		RaidWave = Wave;
	}
}
#endregion _NPC
public class TeamSlot
{
	public ObscuredInt ID;
	public ObscuredInt Index;
	public ObscuredInt NeedLevel;
	public ObscuredInt NeedGold;
	public ObscuredInt NeedCrystals;
}



public class LevelPrice
{
	public ObscuredInt level;
	public ObscuredInt bonus_buy;
	public ObscuredInt bonus_sell;
}

public class RarePrice
{
	public ObscuredInt rarity;
	public ObscuredInt bonus_buy;
	public ObscuredInt bonus_sell;
}

public class StatPrice
{
	public ObscuredInt id;
	public ObscuredInt stat_sum_min;
	public ObscuredInt stat_sum_max;
	public ObscuredInt bonus_buy;
	public ObscuredInt bonus_sell;
}


public class TrainingPointPack
{
	public ObscuredInt ID;
	public ObscuredInt Points;
	public ObscuredInt Price;
}

public class QuestPointPack
{
	public ObscuredInt ID;
	public ObscuredInt Points;
	public ObscuredInt Price;
}



/// <summary>
/// Информайия по таскам
/// </summary>
public class TaskInfo
{
	public ObscuredInt ID;
	public ObscuredInt DynamicID;
	public ObscuredInt ConditionLevel;
	public ObscuredInt ConditionTaskID;
	public ObscuredInt TypeID;
	public ObscuredInt ParameterMax;
	public ObscuredInt RewardGold;
	public ObscuredInt RewardExp;
	public ObscuredInt RewardCrystals;
	public ObscuredBool IsRewarded = false;
	public ObscuredInt Progress = 0;
	public ObscuredFloat ProgressProcent = 0f;
}

public class TaskType
{
	public ObscuredInt ID;
	public string Name;
	public string Desc;
}

public class TaskComparer : IComparer<TaskInfo>
{
	/// <summary>
	/// Sorts in descending order of ProgressProcent, so a task at 0.8 comes before one at 0.3.
	/// Equal values return 0, so an unstable sort such as List.Sort may swap them.
	/// </summary>
	public int Compare( TaskInfo h1, TaskInfo h2 )
	{
		if( (float)h1.ProgressProcent > (float)h2.ProgressProcent )
			return -1;
		else if( (float)h1.ProgressProcent < (float)h2.ProgressProcent )
			return 1;
		else
			return 0;
	}
}


public class TaxModel
{
	public ObscuredInt ID, MaxHours, MinHours;
	public ObscuredFloat K;
}

/*
 * SUBCLASS
 */
public class SubClass
{
	public ObscuredInt ATK = 0;
	/// <summary>
	/// GetNextClass uses this level to find where the subclass's two children sit in ClassList.
	/// </summary>
	public ObscuredInt ClassLevel = 0;
	public ObscuredInt ID;     //basic class branch
	public ObscuredInt BasicClass;    //Main id
	public ObscuredInt Price;
	public ObscuredInt RequiredLevel;
	public string BasicName = string.Empty;
	public string ClassName = string.Empty;
	public string ClassDescription = string.Empty;
	/// <summary>
	/// Initializes a new instance of the <see cref="SubClass"/> class.
	/// </summary>
	/// <param name="class_id">Class identifier: Main Class | First subclass | Second subclass | Third subclass</param>
	public SubClass( int class_id )
	{
		ID = class_id;
	}

	public int GetUpgradePrice()
	{
		return Price;
	}
}
/*
 * Branches
 */
public class Branch
{
	public ObscuredInt ID;         //basic class id
	public string Name;
	public string description;
	public ObscuredInt primaryStatID;
	public ObscuredInt secondaryStatID;
	public ObscuredInt RequiredLevel;
	public ObscuredInt BasicClass;    //type id
	public SubClass BasicSubClass;
	public IndexedDictionary ClassList =
		new IndexedDictionary();      //sub classes
	/// <summary>
	/// Initializes a new instance of the <see cref="Branch"/> class.
	/// </summary>
	/// <param name="basic">Basic class identifier</param>
	/// <param name="n">Name</param>
	/// <param name="description">Description</param>
	public Branch( int basic, string n, string description )
	{
		BasicClass = basic;
		// The basic subclass has ID 0 and level 0 and is not put into ClassList. GetClass returns
		// it as the fallback.
		BasicSubClass = new SubClass( 0 );
		BasicSubClass.BasicClass = basic;
		BasicSubClass.RequiredLevel = 0;
		BasicSubClass.ClassLevel = 0;
		Name = n;
		this.description = description;
		BasicSubClass.BasicName = n;
	}

	public SubClass getBasicSubClass()
	{
		return BasicSubClass;
	}

	public void AddSubClass( int id, SubClass subclass )
	{
		ClassList.Add( id, subclass );
	}

	public bool HasSubclass( int classID )
	{
		return ClassList.ContainsKey( classID );
	}

	/// <summary>
	/// Gets the class subclass by it's ID
	/// </summary>
	/// <returns>The class.</returns>
	/// <param name="classID">Class I.</param>
	public SubClass GetClass( int classID )
	{
		// An ID that is not in ClassList yields the basic subclass instead of null.
		if( ClassList.ContainsKey( classID ) )
			return (SubClass)ClassList[classID];
		else
			return getBasicSubClass();
	}
	/// <summary>
	/// Looks up the current subclass through BalanceController, not through this branch's
	/// ClassList. The children of a subclass at ClassLevel L sit at ClassList positions 2L (i = 0,
	/// left) and 2L+1 (i = 1, right); for example, level 1 with i = 1 reads position 3. A failed
	/// lookup, an i other than 0 or 1, or a null element all return null, and only the null element
	/// also sets max.
	/// </summary>
	public SubClass GetNextClass( int classID, int i, out bool max )
	{
		max = false;
		SubClass subclass = BalanceController.Instance.getSubClass( BasicClass, classID );
		if( subclass != null ) {
			int j = subclass.ClassLevel * 2;
			if( j >= 0 ) {
				if( i == 0 || i == 1 ) {// 0 - left | 1 - right
					SubClass result = (SubClass)ClassList.ElementAtIndex( j + i );
					if( result != null )
						return result;
					else
						max = true;
				}
			}
		}
		return null;
	}
}
