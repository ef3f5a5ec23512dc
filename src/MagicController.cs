using System.Collections.Generic;

/// <summary>
/// Battle spell stats. LoadMagicSkills prepares one entry per battle-science spell once the static
/// data is in; UpdateMagicSkills recomputes the player's spells from the player's battle science
/// (before each battle), or with false the opponent's spells for a fight against a player, who
/// fights with the base spells.
/// </summary>
public static class MagicController
{
	public static bool MagicLoaded = false;

	public static void LoadMagicSkills()
	{
		BalanceController.PlayerMagic.Clear();
		BalanceController.EnemyMagic.Clear();
		MagicLoaded = BalanceController.Instance != null;
		if (MagicLoaded)
			foreach (int id in BalanceController.Instance.BattleBranches.Keys)
				BalanceController.PlayerMagic[id] = BalanceController.MakeMagicStat(id, 1, 1);
	}

	public static void UpdateMagicSkills(bool forPlayer = true)
	{
		if (!MagicLoaded)
			LoadMagicSkills();
		if (BalanceController.Instance == null)
			return;
		Dictionary<int, MagicSkillStat> table = forPlayer ? BalanceController.PlayerMagic : BalanceController.EnemyMagic;
		table.Clear();
		foreach (KeyValuePair<int, BattleScienceBranch> pair in BalanceController.Instance.BattleBranches)
		{
			BattleScienceBranch branch = pair.Value;
			table[pair.Key] = forPlayer ? BalanceController.MakeMagicStat(pair.Key, branch.Level, branch.Choice) : BalanceController.MakeMagicStat(pair.Key, 1, 1);
		}
	}
}
