using System.Collections.Generic;

/// <summary>
/// Orders clans by glory, highest first, then by level.
/// </summary>
public class ClanComparer : IComparer<ClanInfo>
{
	public int Compare(ClanInfo c1, ClanInfo c2)
	{
		if (c1.Glory != c2.Glory)
			return c1.Glory > c2.Glory ? -1 : 1;
		if (c1.Level != c2.Level)
			return c1.Level > c2.Level ? -1 : 1;
		return 0;
	}
}
