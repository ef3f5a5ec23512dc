using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The island map of the main screen: hex tiles, one Building per city of the current island and
/// the event objects. ServerController.LoadMap rebuilds it (CleanHexes, CleanMap, BuildMap) after
/// Storage.ParseMap; the next frame refreshes the cities and raises OnMapLoaded. Scale is the zoom
/// set by PinchZoom and MapScale.
/// </summary>
public class MapController : MonoBehaviour
{
	public static MapController Instance;
	public static float Scale = 0.55f;
	public static bool MapLoaded = false;
	public static System.Action OnMapLoaded;

	public Color ClosedColor = Color.gray;
	public Color AvaliableColor = Color.white;
	public Color BuildedColor = Color.green;
	public Color CapturedColor = Color.yellow;

	public ScrollRect MapScroll;
	public GameObject ScrollObject;
	public Transform MapRootObject;
	public GameObject CityPrefab;
	public GameObject ExchangeEventPrefab;
	public GameObject SiegeEventPrefab;
	/// <summary>
	/// Island tiles and clan-war tiles, by hex type.
	/// </summary>
	public List<GameObject> MapHexes = new List<GameObject>();
	public List<GameObject> ClanHexes = new List<GameObject>();
	public Vector2 MapSize = new Vector2(3994, 2577);
	public float EventOffset = 120f;

	Dictionary<int, Building> Cities = new Dictionary<int, Building>();
	Dictionary<int, EventObject> Events = new Dictionary<int, EventObject>();
	List<GameObject> Hexes = new List<GameObject>();
	bool NextIslandShown;

	const float HexagonX = 187.06148f;
	const float HexagonY = 127f;

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		ServerController.OnMapUpdated += UpdateCities;
	}

	void Update()
	{
		if (!MapLoaded && WorldController.Loaded)
		{
			UpdateCities();
			NormalizeMapPosition();
			MapLoaded = true;
			if (OnMapLoaded != null)
				OnMapLoaded();
		}
		Vector3 pos = ScrollObject.transform.localPosition;
		Vector3 fixedPos = NormalizePosition(pos);
		if (fixedPos != pos)
		{
			MapScroll.StopMovement();
			ScrollObject.transform.localPosition = fixedPos;
		}
	}

	public void SetScale(float scale)
	{
		Scale = scale;
	}

	/// <summary>
	/// Keeps a content position inside the map at the current Scale, so the view never leaves the
	/// map; a map smaller than the view stays centred.
	/// </summary>
	public Vector3 NormalizePosition(Vector3 scrollPos)
	{
		float maxX = Mathf.Max(0f, (MapSize.x * Scale - Interface.Instance.UIWidth) * 0.5f);
		float maxY = Mathf.Max(0f, (MapSize.y * Scale - Interface.Instance.UIHeight) * 0.5f);
		scrollPos.x = Mathf.Clamp(scrollPos.x, -maxX, maxX);
		scrollPos.y = Mathf.Clamp(scrollPos.y, -maxY, maxY);
		return scrollPos;
	}

	public void NormalizeMapPosition()
	{
		ScrollObject.transform.localPosition = NormalizePosition(ScrollObject.transform.localPosition);
	}

	/// <summary>
	/// Rebuilds the map of the current island.
	/// </summary>
	public void LoadMap()
	{
		CleanHexes();
		CleanMap();
		BuildMap();
	}

	public void CleanHexes()
	{
		foreach (GameObject hex in Hexes)
			Destroy(hex);
		Hexes.Clear();
	}

	/// <summary>
	/// Removes the city markers and events.
	/// </summary>
	public void CleanMap()
	{
		foreach (KeyValuePair<int, Building> pair in Cities)
			Destroy(pair.Value.gameObject);
		Cities.Clear();
		foreach (KeyValuePair<int, EventObject> pair in Events)
			Destroy(pair.Value.gameObject);
		Events.Clear();
	}

	public void BuildMap()
	{
		BuildHexes(Storage.Instance.IslandMap);
		Island island = GetIsland();
		if (island != null)
		{
			foreach (KeyValuePair<int, object> pair in island.CityList)
			{
				City city = (City)pair.Value;
				GameObject obj = Instantiate(CityPrefab, Vector3.zero, Quaternion.identity);
				obj.transform.SetParent(MapRootObject);
				obj.transform.localScale = Vector3.one;
				obj.transform.localPosition = city.Position;
				obj.name = "City" + city.ID;
				Building building = obj.GetComponent<Building>();
				building.SetCity(city);
				Cities[(int)city.ID] = building;
			}
		}
		NextIslandShown = false;
		MapLoaded = false;
	}

	/// <summary>
	/// One tile per hex, rows HexagonY apart and columns HexagonX apart with even columns raised
	/// half a row, centred on the map root.
	/// </summary>
	void BuildHexes(MapStructure map)
	{
		if (map == null)
			return;
		Vector3 start = new Vector3(-(map.Width - 1) * HexagonX * 0.5f, (map.Height - 1) * HexagonY * 0.5f, 0f);
		for (int j = 0; j < map.Height; j++)
		{
			for (int i = 0; i < map.Width; i++)
			{
				HexInfo info = map.GetHex(i, j);
				GameObject prefab = info != null ? GetHexPrefab(MapHexes, info.HexType) : null;
				if (prefab == null)
					continue;
				Vector3 pos = start + new Vector3(i * HexagonX, -j * HexagonY + (i % 2 == 0 ? HexagonY * 0.5f : 0f), 0f);
				GameObject tile = Instantiate(prefab, pos, prefab.transform.rotation);
				tile.transform.SetParent(MapRootObject);
				tile.transform.localScale = Vector3.one;
				tile.transform.localPosition = pos;
				tile.transform.SetAsFirstSibling();
				tile.name = "Hex_" + i + "_" + j;
				Hexes.Add(tile);
			}
		}
	}

	static GameObject GetHexPrefab(List<GameObject> list, int hexType)
	{
		if (list.Count == 0)
			return null;
		return list[Mathf.Abs(hexType) % list.Count];
	}

	public GameObject GetClanMapHex(int hexType)
	{
		return GetHexPrefab(ClanHexes, hexType);
	}

	Island GetIsland()
	{
		return Storage.Instance.GetIsland(WorldController.IslandID);
	}

	/// <summary>
	/// Re-reads every city of the island into its marker (status, tax bag), and offers the next
	/// island once this one is captured.
	/// </summary>
	public void UpdateCities()
	{
		Island island = GetIsland();
		if (island == null)
			return;
		foreach (KeyValuePair<int, Building> pair in Cities)
		{
			City city = island.GetCity(pair.Key);
			if (city != null && pair.Value != null)
				pair.Value.SetCity(city);
		}
		island.GetIncome();
		if (!NextIslandShown && island.GetCityCount() > 0 && island.IsCaptured() && WorldController.IslandID < WorldController.MaxIslandCount)
		{
			NextIslandShown = true;
			Interface.Instance.ShowMessageWindow((int)Enums.WindowCode.NextIslandMessage, string.Empty);
		}
	}

	/// <summary>
	/// Asks the server to move the player to the next island; the answer rebuilds the map.
	/// </summary>
	public void NextIsland()
	{
		if (WorldController.IslandID < WorldController.MaxIslandCount)
			ServerController.Instance.SetIsland(WorldController.IslandID + 1);
	}

	public bool IsEventOnMap(int dynamicID)
	{
		return Events.ContainsKey(dynamicID);
	}

	/// <summary>
	/// Places a trader or siege event at its own position, or else next to the previous ones from
	/// WorldController.EventPosition.
	/// </summary>
	public void CreateEvent(GameEvent ev)
	{
		GameObject prefab = ev.GetEventType() == TypeOfEvent.Exchange ? ExchangeEventPrefab : ev.GetEventType() == TypeOfEvent.Siege ? SiegeEventPrefab : null;
		if (prefab == null)
			return;
		Vector2 pos = ev.Position;
		if (pos == Vector2.zero)
			pos = WorldController.Instance.EventPosition + new Vector2(Events.Count * EventOffset, 0f);
		GameObject obj = Instantiate(prefab, Vector3.zero, Quaternion.identity);
		obj.transform.SetParent(MapRootObject);
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = pos;
		obj.name = "Event" + ev.DynamicID;
		EventObject eventObject = obj.GetComponent<EventObject>();
		eventObject.Type = ev.GetEventType();
		eventObject.SetEvent(ev);
		Events[(int)ev.DynamicID] = eventObject;
	}

	/// <summary>
	/// Removes events that are performed or gone from WorldController.EventList and hands the
	/// others their current data.
	/// </summary>
	public void RefreshEvents()
	{
		Dictionary<int, GameEvent> active = new Dictionary<int, GameEvent>();
		foreach (GameEvent ev in WorldController.Instance.EventList)
		{
			if (!ev.Performed)
				active[(int)ev.DynamicID] = ev;
		}
		List<int> gone = new List<int>();
		foreach (KeyValuePair<int, EventObject> pair in Events)
		{
			GameEvent ev;
			if (active.TryGetValue(pair.Key, out ev))
				pair.Value.SetEvent(ev);
			else
				gone.Add(pair.Key);
		}
		foreach (int id in gone)
		{
			Events[id].Remove();
			Events.Remove(id);
		}
	}
}
