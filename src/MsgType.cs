/// <summary>
/// Look of a battle damage label.
/// </summary>
public enum MsgType
{
	Normal,
	Crit,
}
