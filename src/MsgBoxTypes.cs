/// <summary>
/// Message window codes; 1 is the generic text window.
/// </summary>
public enum MsgBoxTypes
{
	OkMsg = 1,
}
