/// <summary>
/// Message window codes not named elsewhere.
/// </summary>
public static class MSGWindowType
{
	public const int BuildingConfirm = 6;
}
