/*
 * Keeps the game-balance tables and answers the formulas built on them. The Parse* and Load*
 * methods each clear their table and refill it from a JSON node. Const and Packs read the
 * constants node that ParseConstants stores, so ParseConstants must run before LoadTrainingPacks
 * and LoadQuestPointPacks. Lookups either return null for an unknown id or create and store an
 * empty entry, depending on the table. The indicator, quest, clan and tax formulas also read the
 * Player, ClanController, OnlineBuffer and Storage singletons.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Game-balance tables (filled from the static data by Storage and by the Parse* methods here)
/// and the formulas that read them.
/// </summary>
public class BalanceController : MonoBehaviour
{
	/// <summary>
	/// The first component to wake keeps this slot, and the static spell methods go through it, so
	/// Awake must have run before MakeMagicStat is called.
	/// </summary>
	public static BalanceController Instance;

	public const int DAY_MINS_SECONS = 60;
	/// <summary>
	/// These are defaults; ParseConstants overwrites each one only when its key is present in the
	/// constants node.
	/// </summary>
	public static ObscuredInt MaxTeamSize = 5;
	public static ObscuredInt TaxesCooldown = 3600;
	/// <summary>
	/// Read as the length of one tax period in server-time units; UpdateAllIndicators divides by
	/// it.
	/// </summary>
	public static ObscuredFloat TaxPeriod = 3600f;
	public static ObscuredInt QuestPointCooldown = 600;
	public static ObscuredInt FreeTrainCount = 0;
	public static ObscuredInt RaidMemberMaximum = 5;
	public static ObscuredInt RaidUnitPerCount = 5;
	public static ObscuredInt LeaguePvpExp = 0;
	public static ObscuredInt ClanWarWinPlayerExp = 0;
	/// <summary>
	/// Player levels that open quests, the league, clans and the clan war.
	/// </summary>
	public static ObscuredInt QuestLevel = 1, LeagueLevel = 1, ClanLevel = 1, ClanWarLevel = 1;

	/// <summary>
	/// Spell stats of the player and of the opponent, keyed by spell id (1..N). Empty entries are
	/// worked out from the battle sciences (MakeMagicStat).
	/// </summary>
	public static Dictionary<int, MagicSkillStat> PlayerMagic = new Dictionary<int, MagicSkillStat>();
	/// <summary>
	/// Filled lazily by getEnemyMagic when it is empty, with every known spell at its first level.
	/// </summary>
	public static Dictionary<int, MagicSkillStat> EnemyMagic = new Dictionary<int, MagicSkillStat>();

	public Dictionary<int, BasicStat> BasicStats = new Dictionary<int, BasicStat>();
	public List<ChestShopStat> ChestShopInfo = new List<ChestShopStat>();
	public Dictionary<int, QuestGroup> QuestGroupList = new Dictionary<int, QuestGroup>();
	public List<RaidsInfo> RaidsBalance = new List<RaidsInfo>();

	/// <summary>
	/// Keyed by basic class id; being sorted, FindSubClass searches the branches in ascending id
	/// order.
	/// </summary>
	public SortedDictionary<int, Branch> Branches = new SortedDictionary<int, Branch>();
	public Dictionary<int, BonusEffect> ClassBonuses = new Dictionary<int, BonusEffect>();
	public SortedDictionary<int, RareBonus> Rarities = new SortedDictionary<int, RareBonus>();
	/// <summary>
	/// A step with BasicClassID 0 applies to every class; GetLevelPrice prefers a class-specific
	/// step at the same level.
	/// </summary>
	public List<LevelBonus> LevelBonuses = new List<LevelBonus>();
	public Dictionary<int, TrainingStats> Trainings = new Dictionary<int, TrainingStats>();
	/// <summary>
	/// Order matters: GetAdditionalLimit returns the first limit in list order whose
	/// basic_parameter exceeds the stat.
	/// </summary>
	public List<TrainLimits> TrainingLimits = new List<TrainLimits>();
	/// <summary>
	/// Order matters: GetConsumeEfficiency takes the first matching row of a rarity, or the first
	/// row of that rarity as a fallback.
	/// </summary>
	public List<HeroUseStat> HeroUseStats = new List<HeroUseStat>();
	public List<HireStat> HireStats = new List<HireStat>();
	public Dictionary<int, FactionStat> Factions = new Dictionary<int, FactionStat>();
	public Dictionary<int, LevelStat> Levels = new Dictionary<int, LevelStat>();
	public SortedDictionary<int, LeagueStat> Leagues = new SortedDictionary<int, LeagueStat>();
	public Dictionary<int, GeneralScienceBranch> GeneralBranches = new Dictionary<int, GeneralScienceBranch>();
	public Dictionary<int, StatBranch> StatBranches = new Dictionary<int, StatBranch>();
	public SortedDictionary<int, SkillBranch> SkillBranches = new SortedDictionary<int, SkillBranch>();
	public SortedDictionary<int, BattleScienceBranch> BattleBranches = new SortedDictionary<int, BattleScienceBranch>();
	public Dictionary<int, HeroShopStat> PremiumHires = new Dictionary<int, HeroShopStat>();
	public Dictionary<int, TeamSlot> Slots = new Dictionary<int, TeamSlot>();
	public List<LevelPrice> SellLevels = new List<LevelPrice>();
	public List<RarePrice> SellRarities = new List<RarePrice>();
	public List<StatPrice> SellStats = new List<StatPrice>();
	public SortedDictionary<int, TaskInfo> Tasks = new SortedDictionary<int, TaskInfo>();
	public Dictionary<int, TaskType> TaskTypes = new Dictionary<int, TaskType>();
	/// <summary>
	/// Open tasks of the player, closest to done first (rebuilt by UpdateTaskList).
	/// </summary>
	public List<TaskInfo> TaskList = new List<TaskInfo>();
	public Dictionary<int, BuildingInfo> Buildings = new Dictionary<int, BuildingInfo>();
	public Dictionary<int, ClanWarRegion> ClanWarRegions = new Dictionary<int, ClanWarRegion>();
	/// <summary>
	/// ParseTaxNode sorts these by MinHours, and SearchTaxModel and GetLastTaxModel both rely on
	/// that order.
	/// </summary>
	public List<TaxModel> TaxModels = new List<TaxModel>();
	public Dictionary<int, int[]> UnitGroups = new Dictionary<int, int[]>();
	/// <summary>
	/// Sorted by id and read at position id-1, so pack n is found only when the ids run 1, 2, 3 and
	/// so on.
	/// </summary>
	public List<TrainingPointPack> TrainingPacks = new List<TrainingPointPack>();
	public List<QuestPointPack> QuestPointPacks = new List<QuestPointPack>();

	/// <summary>
	/// Quest-point caps: { level_from, level_to, limit }.
	/// </summary>
	List<int[]> QuestPointLimits = new List<int[]>();
	/// <summary>
	/// Null until ParseConstants stores it; Const and Packs index into it.
	/// </summary>
	JSONNode Constants;

	void Awake()
	{
		if (Instance == null)
			Instance = this;
	}

	#region Static-data parsers
	/// <summary>
	/// A missing key keeps the field's current value. For example, a node without max_team_size
	/// leaves MaxTeamSize at 5.
	/// </summary>
	public void ParseConstants(JSONNode node)
	{
		Constants = node;
		MaxTeamSize = Const("max_team_size", MaxTeamSize);
		TaxesCooldown = Const("taxes_cooldown", TaxesCooldown);
		// The current value is truncated to an int to serve as the default, and Mathf.Max keeps it
		// at 1 or more because it is used as a divisor.
		TaxPeriod = Mathf.Max(1, Const("tax_period", (int)(float)TaxPeriod));
		// Also clamped to at least 1.
		QuestPointCooldown = Mathf.Max(1, Const("quest_point_cooldown", QuestPointCooldown));
		FreeTrainCount = Const("free_train_count", FreeTrainCount);
		RaidMemberMaximum = Const("raid_member_maximum", RaidMemberMaximum);
		RaidUnitPerCount = Const("raid_unit_per_count", RaidUnitPerCount);
		// This limit belongs to FightController but comes from the same constants node.
		FightController.MaxRushHeroes = Const("max_rush_heroes", FightController.MaxRushHeroes);
		LeaguePvpExp = Const("league_pvp_exp", LeaguePvpExp);
		ClanWarWinPlayerExp = Const("clan_war_win_player_exp", ClanWarWinPlayerExp);
		QuestLevel = Const("quest_level", QuestLevel);
		LeagueLevel = Const("league_level", LeagueLevel);
		ClanLevel = Const("clan_level", ClanLevel);
		ClanWarLevel = Const("clan_war_level", ClanWarLevel);
	}

	/// <summary>
	/// Returns def when the key is absent from Constants, otherwise the key's integer value.
	/// </summary>
	int Const(string key, int def)
	{
		return Constants[key] != null ? Constants[key].AsInt : def;
	}

	public void ParseQuestPointLimits(JSONNode node)
	{
		// The list is replaced, not merged. Each row is an inclusive level range with its cap, and
		// rows are kept in node order.
		QuestPointLimits.Clear();
		for (int i = 0; i < node.Count; i++)
			QuestPointLimits.Add(new[] { node[i]["level_from"].AsInt, node[i]["level_to"].AsInt, node[i]["limit"].AsInt });
	}

	public void ParseTaxNode(JSONNode node)
	{
		TaxModels.Clear();
		for (int i = 0; i < node.Count; i++)
			TaxModels.Add(new TaxModel { ID = node[i]["id"].AsInt, MinHours = node[i]["min_hours"].AsInt, MaxHours = node[i]["max_hours"].AsInt, K = node[i]["k"].AsFloat });
		// Sorting by MinHours makes the first match in SearchTaxModel the earliest range and the
		// last element the longest period.
		TaxModels.Sort((a, b) => ((int)a.MinHours).CompareTo((int)b.MinHours));
	}

	/// <summary>
	/// node = [ { "id", "units": [basic class ids] } ].
	/// </summary>
	public void ParseUnitGroups(JSONNode node)
	{
		UnitGroups.Clear();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode units = node[i]["units"];
			int[] ids = new int[units.Count];
			for (int j = 0; j < ids.Length; j++)
				ids[j] = units[j].AsInt;
			// A repeated group id overwrites the earlier group.
			UnitGroups[node[i]["id"].AsInt] = ids;
		}
	}

	public void ParseRaids(JSONNode node)
	{
		RaidsBalance.Clear();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode r = node[i];
			// Builds one RaidsInfo per level range and difficulty, then attaches its personal and
			// clan reward rows.
			RaidsInfo info = new RaidsInfo(r["level_from"].AsInt, r["level_to"].AsInt, r["difficulty"].AsInt);
			for (int j = 0; j < r["personal"].Count; j++)
			{
				JSONNode p = r["personal"][j];
				info.personalRaidRevard.Add(new RaidsInfo.PersonalRaidRevard { dynamicID = p["id"].AsInt, raidID = p["raid_id"].AsInt,
					reward_hp_package = p["reward_hp_package"].AsInt, goldTaxPecent = p["gold_tax_percent"].AsFloat,
					userExp = p["user_exp"].AsInt, magicDust = p["magic_dust"].AsInt });
			}
			for (int j = 0; j < r["clan"].Count; j++)
			{
				JSONNode c = r["clan"][j];
				info.clanRaidRevard.Add(new RaidsInfo.ClanRaidRevard { dynamicID = c["id"].AsInt, raidID = c["raid_id"].AsInt,
					reward_hp_package = c["reward_hp_package"].AsInt, item_level = c["item_level"].AsInt, item_count = c["item_count"].AsFloat });
			}
			RaidsBalance.Add(info);
		}
	}

	public void LoadTrainingPacks()
	{
		TrainingPacks.Clear();
		// Reads the constants node, so ParseConstants must have run first.
		foreach (int[] p in Packs("training_packs"))
			TrainingPacks.Add(new TrainingPointPack { ID = p[0], Points = p[1], Price = p[2] });
	}

	public void LoadQuestPointPacks()
	{
		QuestPointPacks.Clear();
		foreach (int[] p in Packs("quest_point_packs"))
			QuestPointPacks.Add(new QuestPointPack { ID = p[0], Points = p[1], Price = p[2] });
	}

	List<int[]> Packs(string key)
	{
		List<int[]> packs = new List<int[]>();
		JSONNode node = Constants[key];
		for (int i = 0; i < node.Count; i++)
			packs.Add(new[] { node[i]["id"].AsInt, node[i]["points"].AsInt, node[i]["price"].AsInt });
		// Sorting by id lets getTrainingPack and getQuestPack index by id-1.
		packs.Sort((a, b) => a[0].CompareTo(b[0]));
		return packs;
	}
	#endregion

	#region Classes, stats, rarity, levels
	public Branch getBranch(int basicClass)
	{
		Branch br;
		return Branches.TryGetValue(basicClass, out br) ? br : null;
	}

	/// <summary>
	/// The subclass of the class branch, its basic class for classId 0 or an unknown id.
	/// </summary>
	public SubClass getSubClass(int basicClass, int classId)
	{
		// Returns null when the basic class is unknown.
		Branch br = getBranch(basicClass);
		return br == null ? null : br.GetClass(classId);
	}

	/// <summary>
	/// A subclass by its id alone (subclass ids are unique over all branches).
	/// </summary>
	public SubClass FindSubClass(int classId)
	{
		// Returns the first branch that has the subclass, and null when none does.
		foreach (Branch br in Branches.Values)
			if (br.HasSubclass(classId))
				return br.GetClass(classId);
		return null;
	}

	public BonusEffect GetClassBonus(int subclassId)
	{
		BonusEffect effect;
		// Never returns null: an unknown subclass gets an empty BonusEffect, which is stored so
		// that later additions to it persist.
		if (!ClassBonuses.TryGetValue(subclassId, out effect))
		{
			effect = new BonusEffect();
			ClassBonuses[subclassId] = effect;
		}
		return effect;
	}

	public BasicStat GetStat(int statId)
	{
		BasicStat stat;
		return BasicStats.TryGetValue(statId, out stat) ? stat : null;
	}

	public RareBonus GetRarityBonus(int rarityId)
	{
		RareBonus r;
		return Rarities.TryGetValue(rarityId, out r) ? r : null;
	}

	/// <summary>
	/// The next rarity step of the same basic class; null at the top.
	/// </summary>
	public RareBonus GetNextRarity(int rarityId)
	{
		// Scans all rarities for the smallest RarityType above the current one within the same
		// basic class. With types 1, 2 and 3 and the current one at 1, the result is 2.
		RareBonus cur = GetRarityBonus(rarityId);
		if (cur == null)
			return null;
		RareBonus next = null;
		foreach (RareBonus r in Rarities.Values)
			if (r.BasicClassID == cur.BasicClassID && r.RarityType > cur.RarityType && (next == null || r.RarityType < next.RarityType))
				next = r;
		return next;
	}

	/// <summary>
	/// Gold price of reaching the level: the level step of the class (or of all classes) that
	/// starts at or below it.
	/// </summary>
	public int GetLevelPrice(int basicClass, int level)
	{
		// Takes the highest step at or below the level; at equal levels a class step beats a
		// general one. Steps (class 0, level 1, price 100), (0, 10, 500) and (3, 10, 700) give 700
		// for class 3 at level 12, 500 for class 2, and 0 when no step qualifies.
		LevelBonus best = null;
		foreach (LevelBonus b in LevelBonuses)
			if ((b.BasicClassID == 0 || b.BasicClassID == basicClass) && b.Level <= level && (best == null || b.Level > best.Level
				|| (b.Level == best.Level && b.BasicClassID != 0)))
				best = b;
		return best == null ? 0 : (int)best.Price;
	}

	public LevelStat GetLevelInfo(int level)
	{
		LevelStat stat;
		if (Levels.TryGetValue(level, out stat))
			return stat;
		// For a level missing from the table, returns the highest known level; returns null only
		// when Levels is empty.
		LevelStat top = null;
		foreach (LevelStat s in Levels.Values)
			if (top == null || s.Level > top.Level)
				top = s;
		return top;
	}
	#endregion

	#region Sciences
	public StatBranch GetStatBranch(int statId)
	{
		StatBranch br;
		// Never returns null: an unknown stat gets an empty branch, which is stored.
		if (!StatBranches.TryGetValue(statId, out br))
		{
			br = new StatBranch(statId, 0, string.Empty, string.Empty);
			StatBranches[statId] = br;
		}
		return br;
	}

	public SkillBranch GetSkillBranch(int basicType)
	{
		SkillBranch br;
		if (!SkillBranches.TryGetValue(basicType, out br))
		{
			br = new SkillBranch { ID = basicType };
			SkillBranches[basicType] = br;
		}
		return br;
	}

	public int GetSkillBranchSize(int tree)
	{
		// Asking for an unknown tree creates and stores an empty branch.
		return GetSkillBranch(tree).GetSkillCount();
	}

	public GeneralScienceBranch GetGeneralBranch(int id)
	{
		GeneralScienceBranch br;
		if (!GeneralBranches.TryGetValue(id, out br))
		{
			br = new GeneralScienceBranch { ID = id };
			GeneralBranches[id] = br;
		}
		return br;
	}

	public GeneralUpgrade GetGeneralUpgrade(int upgradeId)
	{
		// Searches the branches in dictionary order and returns the first upgrade found.
		foreach (GeneralScienceBranch br in GeneralBranches.Values)
		{
			GeneralUpgrade u = br.GetUpgradeByID(upgradeId);
			if (u != null)
				return u;
		}
		return null;
	}

	/// <summary>
	/// True for id 0 (nothing needed) or a bought general upgrade.
	/// </summary>
	public bool IsGeneralUpgradeBought(int upgradeId)
	{
		if (upgradeId == 0)
			return true;
		foreach (GeneralScienceBranch br in GeneralBranches.Values)
		{
			// An upgrade counts as bought when its position in the list is below Progress. With
			// list [7, 8, 9] and Progress 2, upgrades 7 and 8 are bought and 9 is not.
			int index = br.UpgradeList.IndexOf(upgradeId);
			if (index >= 0)
				return index < br.Progress;
		}
		// An id found in no branch counts as not bought.
		return false;
	}

	public BattleScienceBranch GetBattleBranch(int spellId)
	{
		BattleScienceBranch br;
		return BattleBranches.TryGetValue(spellId, out br) ? br : null;
	}

	/// <summary>
	/// Spell stats from the battle science: the skill of the given level (1-based) and the
	/// chosen side (2 = right, else left). Fireball damage is stored x1000.
	/// </summary>
	public static MagicSkillStat MakeMagicStat(int spellId, int level, int choice)
	{
		BattleScienceBranch br = Instance.GetBattleBranch(spellId);
		MagicSkillStat stat = new MagicSkillStat(spellId, 0);
		// For a spell without a branch, returns a stat with power 0.
		if (br == null)
			return stat;
		// A level of 0 or below uses the first skill. When the level's index yields null, the last
		// skill is used: level 5 with three skills falls back to index 2.
		BattleScienceSkill skill = br.GetSkillByIndex(Mathf.Max(0, level - 1)) ?? br.GetSkillByIndex(br.SkillList.Count - 1);
		stat.Name = stat.SkillName = br.SpellName;
		if (skill != null)
		{
			SpellStats spell = choice == 2 ? skill.Spell2 : skill.Spell1;
			// A Fireball damage of 2500 becomes 2.5. Other spells are truncated to a whole number
			// before becoming float.
			stat.Power = spellId == Enums.BattleSpellType.Fireball ? spell.Damage / 1000f : (float)(int)spell.Damage;
			stat.ActivationPrice = spell.ActivationPrice;
			stat.TargetNumber = spell.TargetNumber;
		}
		return stat;
	}

	public static MagicSkillStat GetMagicStat(int id)
	{
		MagicSkillStat stat;
		if (PlayerMagic.TryGetValue(id, out stat))
			return stat;
		BattleScienceBranch br = Instance.GetBattleBranch(id);
		// On a cache miss, the stat is built from the branch's own Level and Choice but is not
		// stored, so each call builds it again.
		return br == null ? MakeMagicStat(id, 1, 1) : MakeMagicStat(id, br.Level, br.Choice);
	}

	public static MagicSkillStat GetEnemyMagicStat(int id)
	{
		MagicSkillStat stat;
		// An id absent from the enemy table gets a first-level stat, which has power 0 when the
		// spell has no branch.
		return Instance.getEnemyMagic().TryGetValue(id, out stat) ? stat : MakeMagicStat(id, 1, 1);
	}

	/// <summary>
	/// Opponent spells keyed 1..N; without data of the opponent every spell at its first level.
	/// </summary>
	public Dictionary<int, MagicSkillStat> getEnemyMagic()
	{
		// The table is filled only when empty; once it holds any entry, nothing more is added.
		if (EnemyMagic.Count == 0)
			foreach (int id in BattleBranches.Keys)
				EnemyMagic[id] = MakeMagicStat(id, 1, 1);
		return EnemyMagic;
	}

	/// <summary>
	/// Recomputes the science bonuses from the upgrade progress the game state set.
	/// </summary>
	public void UpdateAllSciences()
	{
		foreach (StatBranch br in StatBranches.Values)
		{
			float total = 0;
			for (int i = 0; i < br.UpgradeList.Count; i++)
			{
				StatUpgrade up = br.GetUpgrade(i);
				// Upgraded is set from position, and only upgraded bonuses are summed. Bonuses [5,
				// 3, 2] with Progress 2 give a total of 8.
				up.Upgraded = i < br.Progress;
				if (up.Upgraded)
					total += up.BonusValue;
			}
			br.TotalBonus = total;
		}
		foreach (SkillBranch br in SkillBranches.Values)
			br.UpdateTotalEffect();
		// Clearing the cache makes GetMagicStat rebuild spells from the updated battle branches.
		PlayerMagic.Clear();
	}
	#endregion

	#region Heroes: training, consuming, selling, hiring
	public TrainingStats GetTrainingStats(int trainingId)
	{
		TrainingStats t;
		return Trainings.TryGetValue(trainingId, out t) ? t : null;
	}

	/// <summary>
	/// While the weakest basic stat is below a limit's basic_parameter, a stat may not reach its
	/// other_parameters; 0 = no cap.
	/// </summary>
	public int GetAdditionalLimit(int minStat)
	{
		// Limits (10, 20) and (20, 40) give 20 for minStat 5, 40 for minStat 15, and 0 for minStat
		// 25.
		foreach (TrainLimits l in TrainingLimits)
			if (minStat < l.basic_parameter)
				return l.other_parameters;
		return 0;
	}

	/// <summary>
	/// Share of the consumed hero's primary stat passed on, by its rarity, level and stat.
	/// </summary>
	public float GetConsumeEfficiency(Hero hero)
	{
		// The stat is truncated to an int before the range checks.
		int stat = (int)hero.GetParameter(hero.PrimaryStatID);
		HeroUseStat byRarity = null;
		foreach (HeroUseStat u in HeroUseStats)
		{
			if (u.RarityID != hero.RareLevel)
				continue;
			// Ranges are inclusive. The first row of the hero's rarity that matches both level and
			// stat wins; otherwise the first row of that rarity is used, and 0 is returned when
			// the rarity has no rows.
			if (hero.Level >= u.MinLevel && hero.Level <= u.MaxLevel && stat >= u.StatMin && stat <= u.StatMax)
				return u.Coefficient;
			if (byRarity == null)
				byRarity = u;
		}
		return byRarity == null ? 0f : (float)byRarity.Coefficient;
	}

	/// <summary>
	/// Level step + rarity + stat-sum bonuses of selling.
	/// </summary>
	public int GetHeroSellPrice(Hero hero)
	{
		int price = 0;
		LevelPrice lp = null;
		// Only the highest level step at or below the hero's level counts. With steps at levels 1
		// and 5, a level-7 hero gets step 5.
		foreach (LevelPrice l in SellLevels)
			if (l.level <= hero.Level && (lp == null || l.level > lp.level))
				lp = l;
		if (lp != null)
			price += lp.bonus_sell;
		// Every rarity row and every stat-sum range that matches is added, so overlapping rows all
		// count.
		foreach (RarePrice r in SellRarities)
			if (r.rarity == hero.RareLevel)
				price += r.bonus_sell;
		float sum = hero.GetStatSum();
		foreach (StatPrice s in SellStats)
			if (sum >= s.stat_sum_min && sum <= s.stat_sum_max)
				price += s.bonus_sell;
		return price;
	}

	public HireStat GetHireByIndex(int index)
	{
		// Returns null for an index outside the list.
		return index >= 0 && index < HireStats.Count ? HireStats[index] : null;
	}

	public int GetHireCount()
	{
		return HireStats.Count;
	}

	public HeroShopStat GetPremiumHire(int id)
	{
		HeroShopStat s;
		return PremiumHires.TryGetValue(id, out s) ? s : null;
	}

	public TeamSlot GetSlot(int slotNumber)
	{
		TeamSlot s;
		return Slots.TryGetValue(slotNumber, out s) ? s : null;
	}
	#endregion

	#region Leagues, quests, packs
	public LeagueStat GetLeague(int leagueId)
	{
		LeagueStat l;
		return Leagues.TryGetValue(leagueId, out l) ? l : null;
	}

	public QuestGroup GetQuestGroup(int id)
	{
		QuestGroup g;
		return QuestGroupList.TryGetValue(id, out g) ? g : null;
	}

	public Quest GetQuest(int questId)
	{
		foreach (QuestGroup g in QuestGroupList.Values)
		{
			// Returns the first group's quest with that id, or null.
			Quest q = g.getQuest(questId);
			if (q != null)
				return q;
		}
		return null;
	}

	/// <summary>
	/// Forgets the player's quest instances before the server's quest list is parsed again.
	/// </summary>
	public void ResetQuests()
	{
		foreach (QuestGroup g in QuestGroupList.Values)
			foreach (KeyValuePair<int, object> pair in g.QuestList)
			{
				// Every quest in every group loses its instance id and in-progress flag; the
				// group's values are cast to Quest.
				Quest q = (Quest)pair.Value;
				q.DynamicID = 0;
				q.InProgress = false;
			}
	}

	/// <summary>
	/// Quest-point cap of the player's level, raised by the clan level's bonus.
	/// </summary>
	public int GetMaxQuestPoints()
	{
		int level = Player.Instance.Level;
		int limit = 0;
		// The loop does not break, so the last matching row wins. Rows (1-10: 50) and (11-20: 80)
		// give 80 at level 15.
		foreach (int[] l in QuestPointLimits)
			if (level >= l[0] && level <= l[1])
				limit = l[2];
		// When no row gives a limit above 0, the last row's limit is used, and the result is 0
		// when there are no rows.
		if (limit == 0 && QuestPointLimits.Count > 0)
			limit = QuestPointLimits[QuestPointLimits.Count - 1][2];
		if (ClanController.Instance.ClanID > 0)
		{
			ClanLevelInfo clan = Storage.Instance.GetClanLevel(ClanController.Instance.Level);
			if (clan != null)
				limit = (int)(limit * (1f + clan.quest_point_limit));
		}
		return limit;
	}

	public QuestPointPack getQuestPack(int id)
	{
		// Reads by 1-based position; an id out of range returns null.
		return id >= 1 && id <= QuestPointPacks.Count ? QuestPointPacks[id - 1] : null;
	}

	public TrainingPointPack getTrainingPack(int id)
	{
		return id >= 1 && id <= TrainingPacks.Count ? TrainingPacks[id - 1] : null;
	}
	#endregion

	#region Buildings, clan war, taxes
	public BuildingInfo GetBuildingInfo(int typeId)
	{
		BuildingInfo b;
		return Buildings.TryGetValue(typeId, out b) ? b : null;
	}

	public ClanWarRegion GetClanWarRegion(int id)
	{
		ClanWarRegion r;
		return ClanWarRegions.TryGetValue(id, out r) ? r : null;
	}

	/// <summary>
	/// Daily income of the clan's regions (the first RegionsCount regions) at its level.
	/// </summary>
	public void UpdateClanIncome()
	{
		ClanController clan = ClanController.Instance;
		int gold = 0, crystals = 0;
		// Without a clan both incomes become 0. Missing regions are skipped. Real income is used
		// when it is above 0, otherwise the level bonus minimum, otherwise 0.
		if (clan.ClanID > 0)
			for (int id = 1; id <= clan.RegionsCount; id++)
			{
				ClanWarRegion region = GetClanWarRegion(id);
				if (region == null)
					continue;
				RegionBonus bonus = region.GetBonus(clan.Level);
				gold += region.RealGoldIncome > 0 ? region.RealGoldIncome : bonus == null ? 0 : bonus.GoldMin;
				crystals += region.RealCrystalIncome > 0 ? region.RealCrystalIncome : bonus == null ? 0 : bonus.CrystalMin;
			}
		clan.IncomeHourGold = gold;
		clan.IncomeHourCrystal = crystals;
	}

	/// <summary>
	/// The model of the longest period.
	/// </summary>
	public TaxModel GetLastTaxModel()
	{
		// Requires TaxModels to hold at least one model.
		return TaxModels[TaxModels.Count - 1];
	}

	/// <summary>
	/// The model covering the number of whole periods elapsed (period p lies in hours
	/// MinHours-1 .. MaxHours); the last model beyond them.
	/// </summary>
	public TaxModel SearchTaxModel(int periods)
	{
		// Models (1-3) and (4-6) match 0-2 periods and 3-5 periods respectively; 6 or more periods
		// fall through to the last model.
		foreach (TaxModel m in TaxModels)
			if (periods >= m.MinHours - 1 && periods < m.MaxHours)
				return m;
		return GetLastTaxModel();
	}
	#endregion

	#region Indicators and tasks
	/// <summary>
	/// Availability flags of the main screen and the tax period, from the player state.
	/// </summary>
	public void UpdateAllIndicators()
	{
		Player p = Player.Instance;
		int level = p.Level;
		// Finds the cheapest quest among unlocked groups. If it stays int.MaxValue, no quest
		// exists and quests are shown as unavailable.
		int cheapest = int.MaxValue;
		foreach (QuestGroup g in QuestGroupList.Values)
			if (g.IsUnlocked())
				foreach (KeyValuePair<int, object> pair in g.QuestList)
					cheapest = Mathf.Min(cheapest, ((Quest)pair.Value).QuestPoints);
		MainController.QuestAvaliable = level >= QuestLevel && cheapest != int.MaxValue && p.QuestPoints >= cheapest;
		MainController.LeagueAvaliable = level >= LeagueLevel;
		MainController.ClanAvaliable = level >= ClanLevel;
		MainController.ClanWarAvaliable = level >= ClanWarLevel && ClanController.Instance.ClanID > 0;

		int last = OnlineBuffer.Instance.LastTaxTime;
		// Without a previous tax time, 0 periods have elapsed. With TaxPeriod 3600, 9000 elapsed
		// gives 2.5, which is truncated to 2 for the search.
		float periods = last > 0 ? (OnlineBuffer.ServerTime - last) / (float)TaxPeriod : 0f;
		MainController.TaxPeriodIndex = SearchTaxModel((int)Mathf.Max(0, periods)).ID;
		TaxModel top = GetLastTaxModel();
		// With TaxPeriod 3600, MaxHours 12, K 1.5 and an income of 100, the result is 100 × 12 × 1
		// × 1.5 = 1800.
		MainController.MaxTaxesAmmount = Storage.Instance.GetTotalIncome() * (int)top.MaxHours * 3600f / TaxPeriod * top.K;
	}

	public TaskInfo GetTask(int id)
	{
		TaskInfo t;
		return Tasks.TryGetValue(id, out t) ? t : null;
	}

	/// <summary>
	/// Open tasks: level reached, previous task rewarded, not rewarded yet; sorted by progress.
	/// </summary>
	public void UpdateTaskList()
	{
		int level = Player.Instance.Level;
		TaskList.Clear();
		foreach (TaskInfo t in Tasks.Values)
		{
			// Computed for every task, listed or not. Progress 30 of 40 gives 0.75; the value is
			// clamped to 0..1 and is 0 when ParameterMax is 0 or below.
			t.ProgressProcent = t.ParameterMax > 0 ? Mathf.Clamp01((float)(int)t.Progress / t.ParameterMax) : 0f;
			TaskInfo before = GetTask(t.ConditionTaskID);
			// A ConditionTaskID of 0 means no prerequisite; an unknown prerequisite id keeps the
			// task closed.
			bool open = level >= t.ConditionLevel && (t.ConditionTaskID == 0 || (before != null && before.IsRewarded));
			if (open && !t.IsRewarded)
				TaskList.Add(t);
		}
		TaskList.Sort(new TaskComparer());
	}
	#endregion
}
