/// <summary>
/// Log codes for ServerController.SendLog; 3 is the console error type.
/// </summary>
public static class Log
{
	public const int Exception = 3;
}
