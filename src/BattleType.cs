/*
 * Lists the battle kinds, where several names share a single value.
 */
using UnityEngine;

public enum BattleType
{
	Siege,
	Riot,
	Quest,
	Event,
	PVPLeague,
	PVPClan,
	Debug,
	Rush,
	Raid,
	/// <summary>
	/// These equal Siege (0), so they cannot be told apart from Siege.
	/// </summary>
	City = Siege, PvE = Siege, SiegeNPC = Siege,
	None = -1,
}
