/// <summary>
/// Hero.BasicType codes of the front-line roles placed first in battle.
/// </summary>
public static class HeroType
{
	public const int Tanker = 2;
	public const int Healer = 3;
}
