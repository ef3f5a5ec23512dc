/// <summary>
/// Chat message type codes (ChatMessage.type, as the server sends them) and the purchase confirm
/// window code.
/// </summary>
public static class MessageType
{
	public const int General = 0;
	public const int ClanInvite = 1;
	public const int ClanRequest = 2;
	public const int MemberRequest = 3;
	public const int PurchaseConfirm = 3;
}
