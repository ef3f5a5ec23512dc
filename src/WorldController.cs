/*
 * Singleton that keeps the current island and the list of world events. Start subscribes to
 * ServerController's static-load and event-update events. Load resolves the island for the static
 * IslandID through Storage and then has MapController load the map. UpdateEvents takes the events
 * from OnlineBuffer and has MapController place each one not already on the map. The other methods
 * are lookups.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;

public class WorldController : MonoBehaviour
{
	public static WorldController Instance;
	public static int MaxIslandCount = 19;

	public int MapID = 0;

	private Island CurrentIsland;

	private int gold_income = 0;

	public static bool Loaded;

	public City CurrentCity;
	public static int IslandID;

	public List<GameEvent> EventList = new List<GameEvent>();
    public Vector2 EventPosition;

	void Awake()
	{
		// The first instance wins; a later one keeps running but does not replace Instance.
		if( Instance == null )
			Instance = this;
	}

	public bool IsEventActive( int id )
	{
		// Only the first event with a matching DynamicID is checked. It counts as active while it
		// is not performed.
		foreach( GameEvent ev in EventList )
			if( ev.DynamicID == id ) {
				if( ev.Performed == false )
					return true;
				else
					return false;
			}
		return false;
	}

	public void UpdateEvents()
	{
		EventList = OnlineBuffer.Instance.CurrentEvents;

		foreach( GameEvent ev in EventList ) {
			// Revolt events and performed events get no map marker. RefreshEvents still runs
			// afterwards, even when nothing was created.
			if( ev.GetEventType() == TypeOfEvent.Revolt || ev.Performed )
				continue;

			if( !MapController.Instance.IsEventOnMap( ev.DynamicID ) ) {
				MapController.Instance.CreateEvent( ev );
			}
		}
		MapController.Instance.RefreshEvents();
	}

	public int GetActiveIslandsCount()
	{
		// Unlike the getters below, this has no null check, so Load must have run first. The
		// result has a floor of 3: island 1 gives 3, island 5 gives 5.
		int count = CurrentIsland.IslandID;

		if( count<3)
			count = 3;

		return count;
	}

	public GameEvent GetEventWithType( TypeOfEvent type )
	{
		foreach( GameEvent ev in EventList )
			if( ev.GetEventType() == type )
				return ev;
		return null;
	}

	public GameEvent GetEventWithTime( TypeOfEvent type, int start_time )
	{
		foreach( GameEvent ev in EventList )
			if( ev.GetEventType() == type && ev.EventGenerationTime == start_time )
				return ev;
		return null;
	}

	void Start()
	{
		ServerController.OnStaticLoaded += Load;
		ServerController.OnEventsUpdate += UpdateEvents;
	}

	void OnDestroy()
	{
		ServerController.OnStaticLoaded -= Load;
		ServerController.OnEventsUpdate -= UpdateEvents;
	}

	
	public void SetCurrentCity( City c )
	{
		CurrentCity = c;
	}

	public void Load()
	{
		UpdateIslandID();
		MapController.Instance.LoadMap ();
	}
	public void UpdateIslandID()
	{
		
		// IslandID is static and must be set before this runs.
		CurrentIsland = Storage.Instance.GetIsland(IslandID);
		Loaded = true;
	}

	public int GetIslandCityCount()
	{
		// Before an island is loaded, this falls back to 1 city; the two getters below fall back
		// to ID 0.
		if( CurrentIsland != null )
			return CurrentIsland.GetCityCount();
		else
			return 1;
	}

	public int GetLastIslandID()
	{
		if( CurrentIsland != null )
			return CurrentIsland.LastCityID;
		else
			return 0;
	}

	public int GetFirstCityID()
	{
		if( CurrentIsland != null )
			return CurrentIsland.GetFirstCityID();
		else
			return 0;
	}

	public City GetCity( int id )
	{
		return Storage.Instance.GetWorldCity( id );
	}
}
