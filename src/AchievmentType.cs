/// <summary>
/// Achievement ladders; the names are used as save-file names, so they must not change.
/// </summary>
public enum AchievmentType
{
	DESTROYER,
	LIBERATOR,
	SAGE,
	GREATEST,
	INVINCIBLE,
}
