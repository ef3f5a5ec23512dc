/// <summary>
/// The four science screens.
/// </summary>
public enum ScienceType
{
	Battle,
	General,
	Heroes,
	Stats,
}
