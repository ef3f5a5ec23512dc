/// <summary>
/// Values of Interface.InterfaceMode: 0 is the main screen with the hero strip.
/// </summary>
public static class InterfaceMode
{
	public const int InGameHero = 0;
}
