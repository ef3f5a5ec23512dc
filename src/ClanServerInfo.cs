/// <summary>
/// Chat messages carrying a clan invite's details or a join request, each with an ID.
/// </summary>
public class ClanInvite : ChatMessage

{
	public int ID;
	public int ClanGlory;
	public int ClanLevel;
	public int ClanZones;
	public int JoinType;
	public int CountryID;
}

public class ClanRequest : ChatMessage
{
	public int ID;
}
