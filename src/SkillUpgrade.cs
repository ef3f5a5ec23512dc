using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// One skill of a hero skill tree. Skills come in pairs; Upgraded marks the one chosen of its pair.
/// </summary>
public class SkillUpgrade
{
	public ObscuredInt ID;
	public ObscuredInt DynamicID;
	public string Name = string.Empty;
	public string Description = string.Empty;
	public ObscuredInt Price;
	public ObscuredInt NeedLevel;
	public ObscuredBool Upgraded = false;
	public BonusEffect Effect = new BonusEffect();

	public BonusEffect GetEffect()
	{
		return Effect;
	}
}
