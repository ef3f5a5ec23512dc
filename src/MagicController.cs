using System.Collections.Generic;

/// <summary>
/// Battle spell stats. LoadMagicSkills gives the player every battle-science spell at its first
/// level once the static data is in; UpdateMagicSkills recomputes the player's spells from the
/// battle science (before each battle), or with false the opponent's, who fights with the base spells.
/// </summary>
public static class MagicController
{
	public static bool MagicLoaded = false;

	public static void LoadMagicSkills()
	{
		BalanceController.EnemyMagic.Clear();
		Fill(BalanceController.PlayerMagic, false);
		MagicLoaded = true;
	}

	public static void UpdateMagicSkills(bool forPlayer = true)
	{
		Fill(forPlayer ? BalanceController.PlayerMagic : BalanceController.EnemyMagic, forPlayer);
	}

	static void Fill(Dictionary<int, MagicSkillStat> table, bool fromScience)
	{
		table.Clear();
		foreach (KeyValuePair<int, BattleScienceBranch> pair in BalanceController.Instance.BattleBranches)
			table[pair.Key] = fromScience ? BalanceController.MakeMagicStat(pair.Key, pair.Value.Level, pair.Value.Choice) : BalanceController.MakeMagicStat(pair.Key, 1, 1);
	}
}
