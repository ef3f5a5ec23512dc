/// <summary>
/// Which clan the clan window shows: the own clan (default) or a previewed one.
/// </summary>
public enum ClanViewType
{
	MyClan,
	Preview,
}
