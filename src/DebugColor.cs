/// <summary>
/// Console message types of ServerController.DebugOut: 3 is an error, 4 a warning.
/// </summary>
public enum DebugColor
{
	red = 3,
	yellow = 4,
}
