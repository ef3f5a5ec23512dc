/// <summary>
/// One hex of the clan-war map; HexType picks the tile.
/// </summary>
public class HexInfo
{
	public int HexType;
}
