using System.Collections.Generic;

/// <summary>
/// Orders clan members by rank (leader first), then by rating, highest first.
/// </summary>
public class ClanMemberComparer : IComparer<ClanMember>
{
	public int Compare(ClanMember m1, ClanMember m2)
	{
		if (m1.Rank != m2.Rank)
			return m1.Rank > m2.Rank ? -1 : 1;
		if (m1.Rating != m2.Rating)
			return m1.Rating > m2.Rating ? -1 : 1;
		return 0;
	}
}
