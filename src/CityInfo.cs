/// <summary>
/// A castle on the clan-war map, placed on hex (X, Y).
/// </summary>
public class CityInfo
{
	public int CityID;
	public int CityType;
	public int X;
	public int Y;
}
