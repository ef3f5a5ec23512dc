using System.Collections.Generic;

/// <summary>
/// Orders fights by time, oldest first, so the newest fight is last.
/// </summary>
public class FightComparer : IComparer<FightInfo>
{
	public int Compare(FightInfo f1, FightInfo f2)
	{
		return ((int)f1.time).CompareTo((int)f2.time);
	}
}
