/// <summary>
/// Income of a clan-war region for a clan of the given level.
/// </summary>
public class RegionBonus
{
	public int ClanLevel;
	public int GoldMin;
	public int CrystalMin;
}
