using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// One step of a general science branch; RewardValue is its effect (a fraction, e.g. the tax
/// bonus), RewardID what it unlocks (e.g. a hire type).
/// </summary>
public class GeneralUpgrade
{
	public ObscuredInt ID;
	public string Name = string.Empty;
	public string Description = string.Empty;
	public ObscuredInt Price;
	public ObscuredInt NeedLevel;
	public ObscuredFloat RewardValue;
	public ObscuredInt RewardID;
}
