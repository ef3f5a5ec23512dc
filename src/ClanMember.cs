/// <summary>
/// A member of a clan, with his clan and clan-war score.
/// </summary>
public class ClanMember : Member
{
	public int ClanID;
	public int ClanWarWins;
	public int ClanWarLooses;
}
