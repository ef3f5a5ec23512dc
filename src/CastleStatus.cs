/// <summary>
/// State of a clan-war castle: held by the own clan, by the enemy, being attacked, or not shown.
/// </summary>
public enum CastleStatus
{
	Captured,
	Enemy,
	UnderAttack,
	Hidden,
}
