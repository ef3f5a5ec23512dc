using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// What a fight gives, shown after it. PrevMagicDust and PrevGlory are the player's values taken
/// before the reward was applied.
/// </summary>
public class Reward
{
	public ObscuredInt Gold = 0;
	public ObscuredInt Crystals = 0;
	public ObscuredInt Exp = 0;
	public ObscuredInt Glory = 0;
	public ObscuredInt Reputation = 0;
	public ObscuredInt PrevMagicDust = 0;
	public ObscuredInt PrevGlory = 0;
}
