/// <summary>
/// Message window codes of the rush screens.
/// </summary>
public enum RushMessageType
{
	TimePauseLocked = 10,
}
