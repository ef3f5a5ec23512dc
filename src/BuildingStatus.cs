/// <summary>
/// State of a world-map city for the player: closed, open to attack, owned, or in revolt.
/// </summary>
public enum BuildingStatus
{
	NotAvaliable,
	Avaliable,
	Captured,
	Riot,
}
