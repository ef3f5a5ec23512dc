using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Static data of one building type: name, price and what it yields.
/// </summary>
public class BuildingInfo
{
	public ObscuredInt ID;
	public string Name = string.Empty;
	public BuildingPrice Price;
	public ObscuredInt GoldReward;
	public ObscuredInt CrystalReward;
	public ObscuredInt TrainingPoints;
	public ObscuredInt DustReward;
	public ObscuredInt QuestPoints;
	public ObscuredInt ExpReward;

	/// <summary>
	/// Null when the type cannot be bought.
	/// </summary>
	public BuildingPrice GetPrice()
	{
		return Price;
	}

	/// <summary>
	/// Looks the user city up on the current island and returns its building of this type.
	/// </summary>
	public bool HasBuildingInCity(int userCityID, out CityBuilding building)
	{
		building = null;
		Island island = Storage.Instance.GetIsland(WorldController.IslandID);
		if (island == null)
			return false;
		foreach (KeyValuePair<int, object> pair in island.CityList)
		{
			City c = (City)pair.Value;
			if (c.UserCityID == userCityID)
			{
				building = c.GetBuilding(ID);
				break;
			}
		}
		return building != null;
	}
}
