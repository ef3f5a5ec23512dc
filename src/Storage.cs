/*
 * Holds the scene's art in 1-based lists and fills the static tables from parsed JSON nodes. Most
 * tables go into BalanceController; the world, the events, the countries, the clan levels and the
 * ad settings stay here. Every loader except LoadInapps first clears or replaces its target, so
 * loading again replaces the data instead of adding to it. Some calls depend on earlier loads:
 * ParseMap reads what LoadIslands built, GetClassIcon walks the tree LoadClassTree filled, and
 * GetTotalIncome looks up the buildings that LoadBuildings stored.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Asset store of the main scene (camera, materials, icons, prefabs) and loader of the static
/// data: the world, the class tree and the other balance tables it hands to BalanceController.
/// Lists of art are 1-based by id; art that is missing falls back to the blank sprite or prefab.
/// </summary>
public class Storage : MonoBehaviour
{
	/// <summary>
	/// Set by the first Storage whose Awake runs, and null before that.
	/// </summary>
	public static Storage Instance;

	public Camera mainCam;
	public Material GoldMaterial1;
	public Material UIGoldMat;
	/// <summary>
	/// The fallback for every sprite lookup below that misses, including an unknown battle science
	/// key.
	/// </summary>
	public Sprite BlankSprite;
	/// <summary>
	/// The fallback for every prefab lookup that misses.
	/// </summary>
	public GameObject BlankPrefab;
	public BattleIcon RushHeroIcon;

	public List<Sprite> ProfileIcons = new List<Sprite>();
	public List<Sprite> LeagueIcons = new List<Sprite>();
	public List<Sprite> CountryIcons = new List<Sprite>();
	public List<Sprite> QuestGroupIcons = new List<Sprite>();
	public List<Sprite> HireIcons = new List<Sprite>();
	public List<Sprite> StatIcons = new List<Sprite>();
	public List<Sprite> ClassIcons = new List<Sprite>();
	public List<Sprite> SkillIcons = new List<Sprite>();
	public List<Sprite> HeroMiniIcons = new List<Sprite>();
	public List<Sprite> ItemIcons = new List<Sprite>();
	/// <summary>
	/// Found by sprite name: spell id + "1" (left choice) or "2" (right choice).
	/// </summary>
	public List<Sprite> BattleScienceIcons = new List<Sprite>();
	public List<BattleIcon> RushHeroIcons = new List<BattleIcon>();
	/// <summary>
	/// Hero prefabs by basic class (1-based).
	/// </summary>
	public List<GameObject> HeroAnimations = new List<GameObject>();
	public List<GameObject> HeroGoldAnimations = new List<GameObject>();
	public List<GameObject> HeroImages = new List<GameObject>();
	public List<GameObject> BattleAnimations = new List<GameObject>();
	public List<GameObject> BattleGoldAnimations = new List<GameObject>();
	public List<GameObject> ClanBuildings = new List<GameObject>();

	/// <summary>
	/// Starts as an empty 0×0 map so GetClanMapHex has a map to ask before ParseClanWars replaces
	/// it.
	/// </summary>
	public MapStructure ClanWarMap = new MapStructure(0, 0);
	/// <summary>
	/// The island ParseMap prepared for the map, and its hex layout (null: no tiles).
	/// </summary>
	public Island CurrentIsland;
	/// <summary>
	/// Left null by TryGetValue in ParseMap when the island has no layout.
	/// </summary>
	public MapStructure IslandMap;
	public Dictionary<int, MapStructure> IslandMaps = new Dictionary<int, MapStructure>();
	/// <summary>
	/// Sorted, so GetTotalIncome visits islands in ascending id order.
	/// </summary>
	public SortedDictionary<int, Island> Islands = new SortedDictionary<int, Island>();
	/// <summary>
	/// Every city by id; the same objects as in the islands' CityList.
	/// </summary>
	public Dictionary<int, City> WorldCities = new Dictionary<int, City>();
	public Dictionary<int, GameEvent> StaticEvents = new Dictionary<int, GameEvent>();
	public Dictionary<int, string> Countries = new Dictionary<int, string>();
	public Dictionary<int, ClanLevelInfo> ClanLevels = new Dictionary<int, ClanLevelInfo>();
	public Dictionary<string, int> AdSettings = new Dictionary<string, int>();

	void Awake()
	{
		// A second Storage does not take over; the first instance keeps the slot.
		if (Instance == null)
			Instance = this;
	}

	/// <summary>
	/// Read on every use, so the loaders below write into whatever BalanceController.Instance is at
	/// call time, and it must already exist.
	/// </summary>
	BalanceController BC { get { return BalanceController.Instance; } }

	#region Assets
	Sprite Pick(List<Sprite> list, int id)
	{
		// Ids are 1-based, so id 1 reads list[0]. With three entries, id 3 gives list[2], while id
		// 4, id 0, a negative id or a null slot gives BlankSprite.
		return id >= 1 && id <= list.Count && list[id - 1] != null ? list[id - 1] : BlankSprite;
	}

	GameObject Pick(List<GameObject> list, int id)
	{
		// Same 1-based rule as the sprite overload, with BlankPrefab as the fallback.
		return id >= 1 && id <= list.Count && list[id - 1] != null ? list[id - 1] : BlankPrefab;
	}

	/// <summary>
	/// Each wrapper below hands its id straight to Pick, so an out-of-range id yields the blank
	/// sprite instead of an exception.
	/// </summary>
	public Sprite getProfile(int factionId) { return Pick(ProfileIcons, factionId); }
	public Sprite GetLeagueIcon(int leagueId) { return Pick(LeagueIcons, leagueId); }
	public Sprite GetCountryIcon(int countryId) { return Pick(CountryIcons, countryId); }
	public Sprite GetQuestGroupIcon(int groupId) { return Pick(QuestGroupIcons, groupId); }
	public Sprite GetHireIcon(int index) { return Pick(HireIcons, index); }
	public Sprite GetStatIcon(int statId) { return Pick(StatIcons, statId); }
	public Sprite GetSkillIcon(int skillId) { return Pick(SkillIcons, skillId); }
	public Sprite GetHeroMiniIcon(int basicClass) { return Pick(HeroMiniIcons, basicClass); }

	/// <summary>
	/// Subclass icons are listed in class-tree order (subclass ids are not dense).
	/// </summary>
	public Sprite GetClassIcon(int subclassId)
	{
		// Counts subclasses across all branches in the order the dictionaries enumerate, and the
		// nth subclass met gets ClassIcons[n-1]. For example, with branch A holding subclasses 10
		// and 11 and branch B holding 20, id 20 is the third and uses ClassIcons[2].
		int index = 0;
		foreach (Branch br in BC.Branches.Values)
			foreach (KeyValuePair<int, object> pair in br.ClassList)
			{
				index++;
				if (pair.Key == subclassId)
					return Pick(ClassIcons, index);
			}
		// Reached for an unknown subclass id, or when the class tree is still empty.
		return BlankSprite;
	}

	public Sprite GetBattleScienceIcon(string key)
	{
		// Linear search by sprite name that skips null entries; the first match wins. For spell 3
		// the keys are "31" and "32".
		foreach (Sprite s in BattleScienceIcons)
			if (s != null && s.name == key)
				return s;
		return BlankSprite;
	}

	public BattleIcon GetRushHeroMiniIcon(int basicClass)
	{
		// Same 1-based rule as Pick, but a miss falls back to the RushHeroIcon field instead of
		// the blank sprite.
		return basicClass >= 1 && basicClass <= RushHeroIcons.Count && RushHeroIcons[basicClass - 1] != null ? RushHeroIcons[basicClass - 1] : RushHeroIcon;
	}

	public GameObject GetHeroAnimation(int basic, int sub, bool gold)
	{
		// The gold list is used only when it has entries; otherwise the regular animations serve.
		// Only basic indexes the list; sub plays no part in the choice.
		return Pick(gold && HeroGoldAnimations.Count > 0 ? HeroGoldAnimations : HeroAnimations, basic);
	}

	public GameObject GetHeroImage(int basic, int sub) { return Pick(HeroImages, basic); }
	public GameObject GetBattleAnimation(int basic, int sub) { return Pick(BattleAnimations, basic); }
	/// <summary>
	/// Falls back to the plain battle animations while the gold list is empty.
	/// </summary>
	public GameObject GetBattleGoldAnimation(int basic, int sub) { return Pick(BattleGoldAnimations.Count > 0 ? BattleGoldAnimations : BattleAnimations, basic); }
	public GameObject GetClanBuilding(int cityType) { return Pick(ClanBuildings, cityType); }

	public HexInfo GetClanMapHex(int x, int y)
	{
		return ClanWarMap.GetHex(x, y);
	}

	public static void DestroyThis(GameObject go)
	{
		// Object.Destroy, so the object goes away at the end of the current frame, not at once.
		Destroy(go);
	}
	#endregion

	#region World
	public Island GetIsland(int id)
	{
		Island island;
		// Null for an unknown id, as with the other getters here.
		return Islands.TryGetValue(id, out island) ? island : null;
	}

	public City GetWorldCity(int id)
	{
		City city;
		return WorldCities.TryGetValue(id, out city) ? city : null;
	}

	/// <summary>
	/// Gold per hour of all captured cities and of their buildings.
	/// </summary>
	public int GetTotalIncome()
	{
		// Adds each island's own GetIncome to the GoldReward of every building in its captured
		// cities. For example, island income 100 plus one captured city with buildings worth 10
		// and 15 gives 125.
		int income = 0;
		foreach (Island island in Islands.Values)
		{
			income += island.GetIncome();
			foreach (KeyValuePair<int, object> p in island.CityList)
				if (((City)p.Value).Status == BuildingStatus.Captured)
					foreach (CityBuilding b in ((City)p.Value).Buildings)
						income += BC.GetBuildingInfo(b.TypeID).GoldReward;
		}
		return income;
	}

	public void LoadIslands(JSONNode node)
	{
		// All three tables are emptied together, so islands and cities missing from the new data
		// disappear from every lookup.
		Islands.Clear();
		IslandMaps.Clear();
		WorldCities.Clear();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode n = node[i];
			Island island = new Island(n["id"].AsInt, n["name"]);
			island.Description = n["description"];
			JSONNode cities = n["cities"];
			for (int j = 0; j < cities.Count; j++)
			{
				JSONNode c = cities[j];
				City city = new City
				{
					ID = c["id"].AsInt, Name = c["name"], Description = c["description"],
					Position = new Vector3(c["x"].AsFloat, c["y"].AsFloat, 0f), CityType = c["type"].AsInt,
					OccupationPrice = c["occupation_price"].AsInt, GoldIncome = c["gold_income"].AsInt,
					CrystalIncome = c["crystal_income"].AsInt, RewardGold = c["reward_gold"].AsInt,
					RewardCrystals = c["reward_crystals"].AsInt, RewardXP = c["reward_xp"].AsInt,
					MaxBuildings = c["max_buildings"].AsInt, NPCList = ParseNPCs(c["npc"])
				};
				island.AddCity(city);
				// The same City object sits in the island and in WorldCities, so a change made
				// through one is seen through the other. A later city with the same id overwrites
				// the earlier one here.
				WorldCities[city.ID] = city;
			}
			island.LastCityID = n["last_city_id"].AsInt;
			// Computed after the loop, once the island holds all of its cities.
			island.ConditionCity = island.GetFirstCityID();
			// A later island with the same id replaces the earlier one, and its hex layout
			// replaces the earlier layout too.
			Islands[island.IslandID] = island;
			IslandMaps[island.IslandID] = ParseHexes(n["width"].AsInt, n["height"].AsInt, n["hexes"]);
		}
	}

	public static List<NPCStat> ParseNPCs(JSONNode node)
	{
		List<NPCStat> list = new List<NPCStat>();
		// An empty or absent npc node gives an empty list.
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode n = node[i];
			list.Add(new NPCStat(n["id"].AsInt, n["basic_class"].AsInt, n["level"].AsInt, n["class_id"].AsInt, n["count"].AsInt,
				n["primary"].AsInt, n["secondary"].AsInt, n["wave"] != null ? n["wave"].AsInt : -1));
		}
		return list;
	}

	/// <summary>
	/// Prepares the island of WorldController.IslandID for the map: its hex layout (IslandMap)
	/// and the states of its cities from the game state (OnlineBuffer.RefreshIsland).
	/// </summary>
	public void ParseMap()
	{
		// Null when WorldController.IslandID names no loaded island.
		CurrentIsland = GetIsland(WorldController.IslandID);
		// On a miss, TryGetValue sets IslandMap to null, so no tiles are built for that island.
		IslandMaps.TryGetValue(WorldController.IslandID, out IslandMap);
		// Runs after both fields are set, so it sees the island just chosen.
		OnlineBuffer.Instance.RefreshIsland();
		WorldController.Instance.UpdateIslandID();
	}

	public void ParseStaticEvents(JSONNode node)
	{
		// Keyed by id; with duplicate ids the last entry wins.
		StaticEvents.Clear();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode n = node[i];
			GameEvent ev = new GameEvent
			{
				ID = n["id"].AsInt, Type = (TypeOfEvent)n["type"].AsInt, EventName = n["name"], EventDesc = n["description"],
				GoldReward = n["gold"].AsInt, CrystalReward = n["crystals"].AsInt, ExchangeLimit = n["exchange_limit"].AsInt
			};
			StaticEvents[ev.ID] = ev;
		}
	}

	public GameEvent GetStaticEvent(int id)
	{
		GameEvent ev;
		return StaticEvents.TryGetValue(id, out ev) ? ev : null;
	}
	#endregion

	#region Heroes
	public void LoadClassTree(JSONNode node)
	{
		// Both tables are cleared before any branch is built, so no branch or class bonus from an
		// earlier load survives.
		BC.Branches.Clear();
		BC.ClassBonuses.Clear();
		JSONNode classes = node["classes"];
		for (int i = 0; i < classes.Count; i++)
		{
			JSONNode c = classes[i];
			int basic = c["id"].AsInt;
			Branch br = new Branch(basic, c["name"], c["description"]);
			br.ID = basic;
			br.primaryStatID = c["primary_stat"].AsInt;
			br.secondaryStatID = c["secondary_stat"].AsInt;
			br.RequiredLevel = c["required_level"].AsInt;
			// The branch's basic subclass takes the class name and description.
			br.BasicSubClass.ClassName = c["name"];
			br.BasicSubClass.ClassDescription = c["description"];
			JSONNode subs = c["subclasses"];
			for (int j = 0; j < subs.Count; j++)
			{
				JSONNode s = subs[j];
				SubClass sub = new SubClass(s["id"].AsInt)
				{
					BasicClass = basic, ClassLevel = s["level"].AsInt, BasicName = br.Name, ClassName = s["name"],
					ClassDescription = s["description"], Price = s["price"].AsInt, RequiredLevel = s["required_level"].AsInt,
					ATK = s["atk"].AsInt
				};
				br.AddSubClass(sub.ID, sub);
				// Each bonus entry is a pair [effect id, value]. For example, [3, 0.1] calls
				// AddEffect(3, 0.1f) on the subclass's BonusEffect.
				BonusEffect effect = BC.GetClassBonus(sub.ID);
				for (int k = 0; k < s["bonus"].Count; k++)
					effect.AddEffect(s["bonus"][k][0].AsInt, s["bonus"][k][1].AsFloat);
			}
			BC.Branches[basic] = br;
		}
		BC.Rarities.Clear();
		JSONNode rarities = node["rarities"];
		for (int i = 0; i < rarities.Count; i++)
		{
			JSONNode r = rarities[i];
			RareBonus rb = new RareBonus(r["basic_class"].AsInt, r["id"].AsInt, r["type"].AsInt, r["price"].AsInt, r["max_level"].AsInt, r["name"]);
			// Always exactly four bonus values: missing ones are 0 and extra ones are ignored.
			rb.SetBonuses(Ints(r["bonus"], 4));
			BC.Rarities[rb.RariryID] = rb;
		}
		// Flagged only after the whole table is loaded, because GetNextRarity needs every rarity;
		// a rarity with no successor is the maximum.
		foreach (RareBonus rb in BC.Rarities.Values)
			rb.MaxRarity = BC.GetNextRarity(rb.RariryID) == null;
		BC.LevelBonuses.Clear();
		JSONNode levels = node["levels"];
		for (int i = 0; i < levels.Count; i++)
		{
			JSONNode l = levels[i];
			int[] b = Ints(l["bonus"], 4);
			// The four bonus ints go to the constructor in file order, so b[0] through b[3] keep
			// their positions.
			BC.LevelBonuses.Add(new LevelBonus(l["basic_class"].AsInt, l["level"].AsInt, l["price"].AsInt, b[0], b[1], b[2], b[3]));
		}
	}

	static int[] Ints(JSONNode node, int size)
	{
		// Fixed size with zero padding. For example, [5, 7] with size 4 gives {5, 7, 0, 0}, [1, 2,
		// 3, 4, 5] gives {1, 2, 3, 4}, and an absent node gives all zeros.
		int[] a = new int[size];
		for (int i = 0; i < size && i < node.Count; i++)
			a[i] = node[i].AsInt;
		return a;
	}

	/// <summary>
	/// Ids 1..N are the hero parameter ids.
	/// </summary>
	public void LoadBasicStats(JSONNode node)
	{
		BC.BasicStats.Clear();
		for (int i = 0; i < node.Count; i++)
			BC.BasicStats[node[i]["id"].AsInt] = new BasicStat(node[i]["id"].AsInt, node[i]["name"], node[i]["description"]);
	}

	public void LoadTrainings(JSONNode node)
	{
		BC.Trainings.Clear();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode n = node[i];
			// The four stats are read as four ints, with missing ones at 0.
			int[] s = Ints(n["stats"], 4);
			BC.Trainings[n["id"].AsInt] = new TrainingStats(n["id"].AsInt, n["name"], n["science_id"].AsInt, n["training_points"].AsInt,
				n["gold"].AsInt, n["crystals"].AsInt, n["level"].AsInt, new Stats(s[0], s[1], s[2], s[3]));
		}
	}

	public void LoadTrainingLimits(JSONNode node)
	{
		BC.TrainingLimits.Clear();
		for (int i = 0; i < node.Count; i++)
			BC.TrainingLimits.Add(new TrainLimits(node[i]["basic_parameter"].AsInt, node[i]["other_parameters"].AsInt));
		// Sorted ascending by basic_parameter once all entries are in, whatever order the file
		// uses.
		BC.TrainingLimits.Sort((a, b) => ((int)a.basic_parameter).CompareTo((int)b.basic_parameter));
	}

	public void LoadHeroUseStats(JSONNode node)
	{
		BC.HeroUseStats.Clear();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode n = node[i];
			// Kept in file order; nothing sorts this list.
			BC.HeroUseStats.Add(new HeroUseStat(n["rarity"].AsInt, n["level_min"].AsInt, n["level_max"].AsInt, n["stat_min"].AsInt,
				n["stat_max"].AsInt, n["k"].AsFloat));
		}
	}

	public void LoadHireStats(JSONNode node)
	{
		BC.HireStats.Clear();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode n = node[i];
			BC.HireStats.Add(new HireStat(n["id"].AsInt, n["name"], n["description"], n["price"].AsInt, n["science_id"].AsInt));
		}
	}

	public void LoadFactionStats(JSONNode node)
	{
		BC.Factions.Clear();
		for (int i = 0; i < node.Count; i++)
			BC.Factions[node[i]["id"].AsInt] = new FactionStat(node[i]["id"].AsInt, node[i]["name"], node[i]["description"]);
	}

	/// <summary>
	/// "exp" is the total to reach the level.
	/// </summary>
	public void LoadLevelsStats(JSONNode node)
	{
		BC.Levels.Clear();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode n = node[i];
			LevelStat l = new LevelStat(n["id"].AsInt, n["level"].AsInt, n["exp"].AsInt, n["gold"].AsInt, n["crystals"].AsInt);
			// Keyed by level, not by the row id.
			BC.Levels[l.Level] = l;
		}
	}

	public void LoadLeagueStats(JSONNode node)
	{
		BC.Leagues.Clear();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode n = node[i];
			LeagueStat l = new LeagueStat(n["id"].AsInt, n["name"], n["description"], n["min_rating"].AsInt, n["max_rating"].AsInt)
			{
				Reward1 = Reward(n["reward_1"]), Reward2 = Reward(n["reward_2"]), Reward3 = Reward(n["reward_3"]),
				RewardOther = Reward(n["reward_other"]), FightWin = Reward(n["fight_win"]), FightLoose = Reward(n["fight_loose"])
			};
			BC.Leagues[l.ID] = l;
		}
	}

	static LeagueReward Reward(JSONNode n)
	{
		// Any missing field reads as 0 through AsInt.
		return new LeagueReward(n["gold"].AsInt, n["crystals"].AsInt) { Exp = n["exp"].AsInt };
	}

	/// <summary>
	/// "price" in crystals; "description" describes the price.
	/// </summary>
	public void LoadHeroShopBalance(JSONNode node)
	{
		BC.PremiumHires.Clear();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode n = node[i];
			BC.PremiumHires[n["id"].AsInt] = new HeroShopStat(n["id"].AsInt, n["price"].AsInt, n["name"], n["description"]);
		}
	}

	public void LoadSlots(JSONNode node)
	{
		BC.Slots.Clear();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode n = node[i];
			TeamSlot s = new TeamSlot { ID = n["id"].AsInt, Index = n["index"].AsInt, NeedLevel = n["need_level"].AsInt,
				NeedGold = n["need_gold"].AsInt, NeedCrystals = n["need_crystals"].AsInt };
			// Keyed by slot index, not by id.
			BC.Slots[s.Index] = s;
		}
	}

	public void LoadSellBonuses(JSONNode node)
	{
		// The three lists are cleared together and each keeps its file order.
		BC.SellLevels.Clear();
		BC.SellRarities.Clear();
		BC.SellStats.Clear();
		for (int i = 0; i < node["levels"].Count; i++)
		{
			JSONNode n = node["levels"][i];
			BC.SellLevels.Add(new LevelPrice { level = n["level"].AsInt, bonus_buy = n["bonus_buy"].AsInt, bonus_sell = n["bonus_sell"].AsInt });
		}
		for (int i = 0; i < node["rarity"].Count; i++)
		{
			JSONNode n = node["rarity"][i];
			BC.SellRarities.Add(new RarePrice { rarity = n["rarity"].AsInt, bonus_buy = n["bonus_buy"].AsInt, bonus_sell = n["bonus_sell"].AsInt });
		}
		for (int i = 0; i < node["stats"].Count; i++)
		{
			JSONNode n = node["stats"][i];
			BC.SellStats.Add(new StatPrice { id = n["id"].AsInt, stat_sum_min = n["stat_sum_min"].AsInt, stat_sum_max = n["stat_sum_max"].AsInt,
				bonus_buy = n["bonus_buy"].AsInt, bonus_sell = n["bonus_sell"].AsInt });
		}
	}
	#endregion

	#region Quests and sciences
	public void LoadQuestsGroups(JSONNode node)
	{
		BC.QuestGroupList.Clear();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode n = node[i];
			QuestGroup g = new QuestGroup { ID = n["id"].AsInt, Name = n["name"], MaxReputation = n["max_reputation"].AsInt };
			for (int j = 0; j < n["quests"].Count; j++)
			{
				JSONNode q = n["quests"][j];
				g.AddQuest(new Quest
				{
					ID = q["id"].AsInt, Name = q["name"], Description = q["description"], GoldReward = q["gold"].AsInt,
					CrystalReward = q["crystals"].AsInt, ExpReward = q["exp"].AsInt, ReputationReward = q["reputation"].AsInt,
					QuestPoints = q["quest_points"].AsInt, NPCList = ParseNPCs(q["npc"])
				});
			}
			BC.QuestGroupList[g.ID] = g;
		}
	}

	public void LoadGeneralScience(JSONNode node)
	{
		BC.GeneralBranches.Clear();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode n = node[i];
			// The branch comes from BC.GetGeneralBranch after the clear; only its name and
			// upgrades are filled here.
			GeneralScienceBranch br = BC.GetGeneralBranch(n["id"].AsInt);
			br.Name = n["name"];
			for (int j = 0; j < n["upgrades"].Count; j++)
			{
				JSONNode u = n["upgrades"][j];
				br.AddUpgrade(new GeneralUpgrade
				{
					ID = u["id"].AsInt, Name = u["name"], Description = u["description"], Price = u["price"].AsInt,
					NeedLevel = u["need_level"].AsInt, RewardValue = u["value"].AsFloat, RewardID = u["reward_id"].AsInt
				});
			}
		}
	}

	/// <summary>
	/// Branch ids are the stats 1..3.
	/// </summary>
	public void LoadStatsScience(JSONNode node)
	{
		BC.StatBranches.Clear();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode n = node[i];
			StatBranch br = new StatBranch(n["id"].AsInt, n["need_level"].AsInt, n["name"], n["description"]);
			for (int j = 0; j < n["upgrades"].Count; j++)
			{
				JSONNode u = n["upgrades"][j];
				br.AddUpgrade(new StatUpgrade(u["id"].AsInt, u["stat_id"].AsInt, u["bonus"].AsFloat, u["req_id"].AsInt, u["need_level"].AsInt, u["price"].AsInt));
			}
			// Keyed by the branch id, which is the stat id.
			BC.StatBranches[br.ID] = br;
		}
	}

	/// <summary>
	/// Branch ids are the hero types 1..5; skills come in pairs, one choice per card.
	/// </summary>
	public void LoadSkillScience(JSONNode node)
	{
		BC.SkillBranches.Clear();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode n = node[i];
			// Same pattern as the general science: the branch comes from BC.GetSkillBranch, then
			// its name and skills are filled.
			SkillBranch br = BC.GetSkillBranch(n["id"].AsInt);
			br.Name = n["name"];
			for (int j = 0; j < n["skills"].Count; j++)
			{
				JSONNode s = n["skills"][j];
				SkillUpgrade skill = new SkillUpgrade { ID = s["id"].AsInt, Name = s["name"], Description = s["description"],
					Price = s["price"].AsInt, NeedLevel = s["need_level"].AsInt };
				for (int k = 0; k < s["bonus"].Count; k++)
					skill.Effect.AddEffect(s["bonus"][k][0].AsInt, s["bonus"][k][1].AsFloat);
				br.AddSkill(skill);
			}
		}
	}

	public void ParseBattleScience(JSONNode node)
	{
		// Each old branch is a component on a child GameObject of this object. It is destroyed
		// before the clear so that a reload leaves no stale children, but the objects linger until
		// the end of the frame.
		foreach (BattleScienceBranch old in BC.BattleBranches.Values)
			Destroy(old.gameObject);
		BC.BattleBranches.Clear();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode n = node[i];
			// One child GameObject per spell, named "Spell" plus its id and parented under
			// Storage.
			GameObject go = new GameObject("Spell" + n["id"].AsInt);
			go.transform.SetParent(transform);
			BattleScienceBranch br = go.AddComponent<BattleScienceBranch>();
			br.BranchID = n["id"].AsInt;
			br.SpellName = n["name"];
			br.NeedLevel = n["need_level"].AsInt;
			br.DescLeftShort = n["desc_left_short"];
			br.DescLeftLong = n["desc_left_long"];
			br.DescRightShort = n["desc_right_short"];
			br.DescRightLong = n["desc_right_long"];
			for (int j = 0; j < n["skills"].Count; j++)
			{
				JSONNode s = n["skills"][j];
				// spell1 and spell2 are read as three ints each, with missing values at 0.
				int[] s1 = Ints(s["spell1"], 3), s2 = Ints(s["spell2"], 3);
				br.AddSkill(new BattleScienceSkill
				{
					ID = s["id"].AsInt, BranchID = br.BranchID, Level = s["level"].AsInt, NeedLevel = s["need_level"].AsInt,
					NeedDust = s["need_dust"].AsInt, NeedUpgradeID = j > 0 ? n["skills"][j - 1]["id"].AsInt : 0,
					Spell1 = new SpellStats(s1[0], s1[1], s1[2]), Spell2 = new SpellStats(s2[0], s2[1], s2[2])
				});
			}
			BC.BattleBranches[br.BranchID] = br;
		}
	}
	#endregion

	#region Items, clans, shops, tasks, buildings
	public void LoadItems(JSONNode node)
	{
		// Fills OnlineBuffer's own list in place rather than building a new one.
		List<Item> items = OnlineBuffer.Instance.itemsDB;
		items.Clear();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode n = node[i];
			Item item = new Item
			{
				itemID = n["id"].AsInt - 1, itemLevel = n["level"].AsInt, ItemStatID = n["stat_id"].AsInt, ItemStatValue = n["value"].AsFloat,
				itemNextCraft = n["next"].AsInt - 1, componentID = n["component"].AsInt - 1
			};
			// Adds 1 back so Pick's 1-based rule finds the icon; item id 1 uses ItemIcons[0].
			item.ico = Pick(ItemIcons, item.itemID + 1);
			items.Add(item);
		}
		// When ids run 1..N without gaps, itemsDB[k] ends up holding itemID k.
		items.Sort((a, b) => a.itemID.CompareTo(b.itemID));
	}

	public void ParseCountries(JSONNode node)
	{
		Countries.Clear();
		for (int i = 0; i < node.Count; i++)
			Countries[node[i]["id"].AsInt] = node[i]["name"];
	}

	public void ParseClanLevels(JSONNode node)
	{
		ClanLevels.Clear();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode n = node[i];
			ClanLevelInfo l = new ClanLevelInfo
			{
				level = n["level"].AsInt, exp_limit = n["exp_limit"].AsInt, max_members = n["max_members"].AsInt,
				coleader_count = n["coleader_count"].AsInt, bonus_training_points = n["bonus_training_points"].AsFloat,
				quest_point_limit = n["quest_point_limit"].AsFloat, tax_bonus_leader = n["tax_bonus_leader"].AsFloat,
				tax_bonus_coleader = n["tax_bonus_coleader"].AsFloat, tax_bonus_member = n["tax_bonus_member"].AsFloat
			};
			// Keyed by clan level.
			ClanLevels[l.level] = l;
		}
	}

	public ClanLevelInfo GetClanLevel(int level)
	{
		ClanLevelInfo l;
		return ClanLevels.TryGetValue(level, out l) ? l : null;
	}

	public void LoadChestShopBalance(JSONNode node)
	{
		BC.ChestShopInfo.Clear();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode n = node[i];
			// The drop array is sized from the node, so an absent drop list gives an empty array.
			ChestShopStat chest = new ChestShopStat { chestName = n["name"], chestCost = n["cost"].AsInt, chestDrop = new ChestShopStat.Drop[n["drop"].Count] };
			for (int j = 0; j < chest.chestDrop.Length; j++)
			{
				JSONNode d = n["drop"][j];
				chest.chestDrop[j] = new ChestShopStat.Drop
				{
					id_from = d["id_from"].AsInt, id_to = d["id_to"].AsInt, count_from = d["count_from"].AsInt, count_to = d["count_to"].AsInt,
					level_from = d["level_from"].AsInt, level_to = d["level_to"].AsInt, item_level = d["item_level"].AsInt
				};
			}
			BC.ChestShopInfo.Add(chest);
		}
	}

	public void LoadTaskBalance(JSONNode node)
	{
		BC.Tasks.Clear();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode n = node[i];
			TaskInfo t = new TaskInfo
			{
				ID = n["id"].AsInt, ConditionLevel = n["condition_level"].AsInt, ConditionTaskID = n["condition_task_id"].AsInt,
				TypeID = n["type_id"].AsInt, ParameterMax = n["parameter_max"].AsInt, RewardGold = n["reward_gold"].AsInt,
				RewardExp = n["reward_exp"].AsInt, RewardCrystals = n["reward_crystals"].AsInt
			};
			BC.Tasks[t.ID] = t;
		}
	}

	public void LoadTaskTypes(JSONNode node)
	{
		BC.TaskTypes.Clear();
		for (int i = 0; i < node.Count; i++)
			BC.TaskTypes[node[i]["id"].AsInt] = new TaskType { ID = node[i]["id"].AsInt, Name = node[i]["name"], Desc = node[i]["description"] };
	}

	/// <summary>
	/// "gold" and "crystals" are the price; both 0 = not for sale.
	/// </summary>
	public void LoadBuildings(JSONNode node)
	{
		BC.Buildings.Clear();
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode n = node[i];
			BuildingInfo b = new BuildingInfo
			{
				ID = n["id"].AsInt, Name = n["name"], GoldReward = n["gold_reward"].AsInt, CrystalReward = n["crystal_reward"].AsInt,
				TrainingPoints = n["training_points"].AsInt, DustReward = n["dust_reward"].AsInt, QuestPoints = n["quest_points"].AsInt,
				ExpReward = n["exp_reward"].AsInt
			};
			// Price is set only when gold or crystals is positive; otherwise it stays as
			// BuildingInfo leaves it.
			if (n["gold"].AsInt > 0 || n["crystals"].AsInt > 0)
				b.Price = new BuildingPrice { ConditionGold = n["gold"].AsInt, ConditionCrystal = n["crystals"].AsInt };
			BC.Buildings[b.ID] = b;
		}
	}

	public void ParseClanWars(JSONNode node)
	{
		// The new map replaces the whole previous one; the cities are then added to it.
		ClanWarMap = ParseHexes(node["width"].AsInt, node["height"].AsInt, node["hexes"]);
		for (int i = 0; i < node["cities"].Count; i++)
		{
			JSONNode c = node["cities"][i];
			ClanWarMap.AddCity(c["id"].AsInt, new CityInfo { CityID = c["id"].AsInt, CityType = c["type"].AsInt, X = c["x"].AsInt, Y = c["y"].AsInt });
		}
		// Regions are cleared and refilled by id; a duplicate id keeps the last entry.
		BC.ClanWarRegions.Clear();
		for (int i = 0; i < node["regions"].Count; i++)
		{
			JSONNode r = node["regions"][i];
			ClanWarRegion region = new ClanWarRegion { ID = r["id"].AsInt, RegionName = r["name"], Description = r["description"], IsDefault = r["is_default"].AsInt };
			for (int j = 0; j < r["bonuses"].Count; j++)
			{
				JSONNode b = r["bonuses"][j];
				region.AddBonus(new RegionBonus { ClanLevel = b["clan_level"].AsInt, GoldMin = b["gold_min"].AsInt, CrystalMin = b["crystal_min"].AsInt });
			}
			BC.ClanWarRegions[region.ID] = region;
		}
	}

	static MapStructure ParseHexes(int w, int h, JSONNode hexes)
	{
		MapStructure map = new MapStructure(w, h);
		// Rows are read by y, then x, as hexes[y][x]. With w=2 and h=1 the reads are hexes[0][0]
		// and hexes[0][1], and a missing cell reads as type 0.
		for (int y = 0; y < h; y++)
			for (int x = 0; x < w; x++)
				map.AddHex(x, y, new HexInfo { HexType = hexes[y][x].AsInt });
		return map;
	}

	/// <summary>
	/// Package names already handed to the shop. The set is never cleared, so it outlives each
	/// reload.
	/// </summary>
	HashSet<string> Inapps = new HashSet<string>();

	/// <summary>
	/// A product is handed to the shop once (static data is parsed at every connect).
	/// </summary>
	public void LoadInapps(JSONNode node)
	{
		for (int i = 0; i < node.Count; i++)
		{
			ProductVO product = new ProductVO();
			product.parseNode(node[i]);
			// HashSet.Add returns false for a package name already seen, so a repeat is skipped.
			if (Inapps.Add(product.packageName))
				ShopController.Instance.AddProductToList(product);
		}
	}

	public void LoadAdwareData(JSONNode node)
	{
		AdSettings.Clear();
		// Takes every key of the node, with each value read as an int.
		foreach (string key in node.Keys)
			AdSettings[key] = node[key].AsInt;
	}
	#endregion

	#region Languages
	/// <summary>
	/// These forwarders let callers reach language data through Storage.
	/// </summary>
	public string GetLanguageKey(int code) { return TextController.GetLanguageKey(code); }
	public string GetLanguage(int code) { return TextController.Instance.GetLanguageName(code); }
	public int GetLanguageCount() { return TextController.GetLanguageCount(); }
	#endregion
}
