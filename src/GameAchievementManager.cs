/// <summary>
/// The game's achievement ladders (see AchievementManager).
/// </summary>
public class GameAchievementManager : AchievementManager
{
}
