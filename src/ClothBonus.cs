using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// One item bonus on a hero stat, flat or in percent. Two bonuses with the same value and kind are
/// equal, so a list can drop the bonus of an item taken off.
/// </summary>
public class ClothBonus
{
	public ObscuredFloat BonusValue = 0f;
	public ObscuredBool InPersent = false;

	public override bool Equals(object obj)
	{
		ClothBonus other = obj as ClothBonus;
		return other != null && (float)other.BonusValue == (float)BonusValue && (bool)other.InPersent == (bool)InPersent;
	}

	public override int GetHashCode()
	{
		return ((float)BonusValue).GetHashCode() * 2 + ((bool)InPersent ? 1 : 0);
	}
}
