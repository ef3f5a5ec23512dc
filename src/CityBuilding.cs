using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A building the player has built in one of his cities.
/// </summary>
public class CityBuilding
{
	public ObscuredInt ID;
	public ObscuredInt TypeID;
	public ObscuredInt UserCityID;
}
