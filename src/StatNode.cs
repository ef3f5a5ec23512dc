using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A bonus to one stat; Value is a fraction (0.15 = +15%).
/// </summary>
public class StatNode
{
	public ObscuredInt ID;
	public ObscuredFloat Value;

	public StatNode(int id, float value)
	{
		ID = id;
		Value = value;
	}

	public string ValueWithPercentString
	{
		get { return ((float)Value * 100f).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + "%"; }
	}
}
