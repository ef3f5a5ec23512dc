using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// A world-map city: static data (rewards, price, garrison) plus the player's state in it
/// (status, user city id, buildings).
/// </summary>
public class City
{
	public ObscuredInt ID;
	public string Name = string.Empty;
	public string Description = string.Empty;
	public Vector3 Position;
	/// <summary>
	/// One-based city look.
	/// </summary>
	public ObscuredInt CityType = 1;
	public ObscuredInt GoldIncome;
	public ObscuredInt CrystalIncome;
	public ObscuredInt OccupationPrice;
	public ObscuredInt RewardGold;
	public ObscuredInt RewardCrystals;
	public ObscuredInt RewardXP;
	public ObscuredInt MaxBuildings;
	public List<NPCStat> NPCList = new List<NPCStat>();

	public BuildingStatus Status = BuildingStatus.NotAvaliable;
	public ObscuredInt UserCityID;
	public ObscuredBool Owned = false;
	public ObscuredBool UnderAttack = false;
	public ObscuredBool UnderRevolt = false;
	/// <summary>
	/// Start time of the revolt, matched against GameEvent.EventGenerationTime.
	/// </summary>
	public ObscuredInt RevoltTime;
	public List<CityBuilding> Buildings = new List<CityBuilding>();

	public int GetMaxBuildings()
	{
		return MaxBuildings;
	}

	public int GetBuildingCount()
	{
		return Buildings.Count;
	}

	public bool IsCanBuildMore()
	{
		return GetBuildingCount() < GetMaxBuildings();
	}

	/// <summary>
	/// The building of this type in the city, or null.
	/// </summary>
	public CityBuilding GetBuilding(int typeID)
	{
		foreach (CityBuilding b in Buildings)
			if (b.TypeID == typeID)
				return b;
		return null;
	}

	/// <summary>
	/// Primary plus secondary stat of every garrison unit; the server checks the capture with it.
	/// </summary>
	public int GetNPCStatSum()
	{
		int sum = 0;
		foreach (NPCStat npc in NPCList)
			sum += ((int)npc.PrimaryStat + (int)npc.SecondaryStat) * Mathf.Max(1, (int)npc.Count);
		return sum;
	}
}
