/*
 * Value type holding a raid ID and the server time from which it can be played; as a struct, its
 * chained setters return modified copies.
 */
using UnityEngine;

public struct UserRaidsInfo
{
	private int raidID;
	private int timestamp;
	public UserRaidsInfo setRaidID(int id)
	{
		raidID = id;
		return this;
	}
	public UserRaidsInfo setTimestamp(int timestamp)
	{
		this.timestamp = timestamp;
		return this;
	}
	public int RaidID
	{
		get{ return raidID; }
		set{ raidID = value; }
	}
	/// <summary>
	/// Playable once a nonzero ID is set and server time has reached the timestamp.
	/// </summary>
	public bool isCanBePlayedPersonal(){ return raidID != 0 && OnlineBuffer.ServerTime >= timestamp; }
	public bool isCanBePlayedClan(){ return isCanBePlayedPersonal(); }
	public int Timestamp
	{
		get{ return timestamp; }
	}
}
