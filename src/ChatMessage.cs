/*
 * Holds one chat entry's sender, clan details, text and send time.
 */
using UnityEngine;


public class ChatMessage
{
	public int type;
	public int userID;
	public int clanID;
	public int ClanRank;
	public string ClanName;
	public string userName;
	public string message;
	public double sendTime;
	public int Glory;
	public int Level;
	public int leadgueID = 1;

}
