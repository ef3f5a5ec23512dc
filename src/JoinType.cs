/// <summary>
/// How players join a clan; the values are the server codes (3 = closed).
/// </summary>
public enum JoinType
{
	Open = 1,
	Invitations = 2,
	Closed = 3,
}
