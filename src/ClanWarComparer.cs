using System.Collections.Generic;

/// <summary>
/// Orders clan-war members by wins, most first, then by fewer losses.
/// </summary>
public class ClanWarComparer : IComparer<ClanMember>
{
	public int Compare(ClanMember m1, ClanMember m2)
	{
		if (m1.ClanWarWins != m2.ClanWarWins)
			return m1.ClanWarWins > m2.ClanWarWins ? -1 : 1;
		if (m1.ClanWarLooses != m2.ClanWarLooses)
			return m1.ClanWarLooses < m2.ClanWarLooses ? -1 : 1;
		return 0;
	}
}
