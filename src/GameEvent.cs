using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

/// <summary>
/// A timed world-map event (trader, siege or city revolt). DynamicID is the server's id of this
/// occurrence, ID the static event type it was made from.
/// </summary>
public class GameEvent
{
	public ObscuredInt DynamicID;
	public ObscuredInt ID;
	public TypeOfEvent Type = TypeOfEvent.Exchange;
	public string EventName = string.Empty;
	public string EventDesc = string.Empty;
	public ObscuredInt GoldReward;
	public ObscuredInt CrystalReward;
	public int ExchangeLimit;
	public int EventGenerationTime;
	public ObscuredBool Performed = false;
	/// <summary>
	/// Place on the island map; zero lets the map choose.
	/// </summary>
	public Vector2 Position = Vector2.zero;

	public TypeOfEvent GetEventType()
	{
		return Type;
	}
}
