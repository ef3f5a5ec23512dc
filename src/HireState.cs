/// <summary>
/// States for Interface.SetHireState: 0 idle, 1 heroes ready, 2 search sent to the server.
/// </summary>
public static class HireState
{
	public const int REQUEST_CREATION = 2;
}
