/// <summary>
/// Kind of a world-map event.
/// </summary>
public enum TypeOfEvent
{
	Exchange,
	Siege,
	Revolt,
}
