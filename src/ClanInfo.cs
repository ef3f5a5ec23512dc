using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A clan as listed in search and top lists, or the one the player belongs to. ClanID 0 means no
/// clan.
/// </summary>
public class ClanInfo
{
	public ObscuredInt ClanID = 0;
	public string Name = string.Empty;
	public string Description = string.Empty;
	public int Country;
	/// <summary>
	/// JoinType code: 1 open, 2 invitations, 3 closed.
	/// </summary>
	public int JoinType = 1;
	public ObscuredInt MinGlory;
	public int Level = 1;
	public int Glory;
	public int Regions;
	public int MembersCount;
}
