using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Cost of a building; the one field above zero is the currency paid.
/// </summary>
public class BuildingPrice
{
	public ObscuredInt ConditionGold;
	public ObscuredInt ConditionCrystal;
}
