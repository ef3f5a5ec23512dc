using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A battle resource counter (ids 1 to 7), e.g. the spell energy of each side.
/// </summary>
public class FightCounter
{
	public ObscuredInt ID;
	public ObscuredFloat Amount = 0f;

	public FightCounter(int id)
	{
		ID = id;
	}
}
