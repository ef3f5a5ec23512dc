/// <summary>
/// The game's achievement ladders (see AchievementManager), counting the player's deeds: each science
/// learned (SAGE), each level reached (GREATEST), and each won battle: its damage adds to DESTROYER,
/// a siege or riot counts for LIBERATOR, a league or clan fight for INVINCIBLE.
/// </summary>
public class GameAchievementManager : AchievementManager
{
	public GameAchievementManager()
	{
		ServerController.OnScienceUpdate += () => SaveAndCheckData(AchievmentType.SAGE);
		MainController.OnLevelUP += () => SaveAndCheckData(AchievmentType.GREATEST);
	}

	public void CountVictory(BattleType type)
	{
		float damage = 0;
		foreach (BattleStatistic hero in BattleController.Instance.MyAnalytics)
			damage += hero.Damage;
		AchievementSaveData saved = Player.Instance.AchievementList.Find(a => a.achName == AchievmentType.DESTROYER.ToString());
		damageCount = (saved != null ? saved.count : 0) + (int)damage;
		SaveAndCheckData(AchievmentType.DESTROYER);
		if (type == BattleType.Siege || type == BattleType.Riot)
			SaveAndCheckData(AchievmentType.LIBERATOR);
		if (type == BattleType.PVPLeague || type == BattleType.PVPClan)
			SaveAndCheckData(AchievmentType.INVINCIBLE);
	}
}
