/// <summary>
/// Battle counter ids (FightController counters 1..7): the player spell energy and the enemy one.
/// </summary>
public static class ResType
{
	public const int Crystals = 4;
	public const int EnemyMana = 5;
}
