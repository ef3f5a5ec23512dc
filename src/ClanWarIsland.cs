/*
 * Builds the clan-war island from Storage once: it lays hex tiles out in staggered rows and places
 * a clan building on the hex of each city. It then shows buildings according to the region counts
 * of the clans at war. OnEnable runs BuildMap and LoadCities while MapLoaded is false and then
 * calls UpdateBuildings. UpdateBuildings also runs on each ClanWarController.OnDataUpdate, which
 * is subscribed in Start and removed in OnDestroy. Buildings live in BuildingObjects keyed by
 * CityID, and UpdateBuildings reads fixed keys from it, so those city IDs must exist in the map
 * data. Update keeps the scrolled map inside a fixed rectangle.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class ClanWarIsland : MonoBehaviour {

    /// <summary>
    /// Set in Awake to the latest instance. ClanBuilding reads its status colours through it.
    /// </summary>
    public static ClanWarIsland Instance;

    public static System.Action OnMapLoaded;

    public static float Scale = 0.55f;


	public ScrollRect MapScroll;
	public GameObject ScrollObject;


    public Color HiddenColor;
    public Color CapturedColor;
    public Color EnemyColor;
    public Color AttackColor;

    public static int Width = 5;
    public static int Height = 5;

    /// <summary>
    /// Static, so its value outlives one instance. Awake resets it, which makes a fresh instance
    /// build its map again.
    /// </summary>
    public static bool MapLoaded = false;

    float LastMove = 0;

    public static int IslandID = 1;
    Vector2 MapSize = new Vector2(3994, 2577);

    /// <summary>
    /// Indexed as [column, row]. BuildMap fills it and LoadCities reads it to find the hex a city
    /// stands on.
    /// </summary>
    GameObject[,] HexMatrix;

    /// <summary>
    /// Keyed by CityID. If two cities share an ID, both get spawned but only the first is stored.
    /// </summary>
    Dictionary<int, ClanBuilding> BuildingObjects = new Dictionary<int, ClanBuilding>();

    public List<GameObject> HexesList = new List<GameObject>();
    public Dictionary<int, GameObject> HexesDictionary = new Dictionary<int, GameObject>();
    bool AllowPress = true;

    public float BottomOffset = 50;

    float width = 15f;
    float height = 8f;
    float MoveTimeSpeed = 1f;
    Vector3 StartPosition = new Vector3(0f, 0f, 0f);

    List<GameObject> RowsList = new List<GameObject>();

    public Transform MapRootObject;


    public GameObject WarFire;
	GameObject IslandParent;
	// Use this for initialization
	void Awake () {
        Instance = this;
        MapLoaded = false;
	}

	void Start(){
		ClanWarController.OnDataUpdate += UpdateBuildings;
	}

	void OnDestroy(){
		ClanWarController.OnDataUpdate -= UpdateBuildings;
	}



	Vector3 RootPos = new Vector3(0f,0f,0f);
	public void LoadHexes(){
        

            
            

    }

    /// <summary>
    /// Hides every building first. It then reactivates enemy buildings from key 8 upward and
    /// captured ones from key 1 upward, and finally handles key 2 by war state. Every key it
    /// reaches must be present, because the dictionary indexer throws on a missing key.
    /// </summary>
    public void UpdateBuildings() {
        BalanceController.Instance.UpdateClanIncome();
        int enemyRegions = 0;
        int ownRegions = 0;
        foreach (KeyValuePair<int, ClanBuilding> mo in BuildingObjects) {
            ClanBuilding building = mo.Value;
            building.SetStatus(CastleStatus.Hidden);
            building.gameObject.SetActive(false);
        }
        if (ClanWarController.Instance.IsHasClanWarNow()) {
                // enemyRegions is the opposing clan's count and ownRegions our own, picked by which
                // side this clan is on. Clan2 or Clan1 is read without a null check.
                if (ClanController.Instance.ClanID != ClanWarController.Instance.ClanID1) {
                if (ClanWarController.Instance.Clan1 != null) {

                        enemyRegions = ClanWarController.Instance.Clan1.Regions;
                        ownRegions = ClanWarController.Instance.Clan2.Regions;

                    }
                } else {
                if (ClanWarController.Instance.Clan2 != null) {
                    
                        enemyRegions = ClanWarController.Instance.Clan2.Regions;
                        ownRegions = ClanWarController.Instance.Clan1.Regions;

                    }
                }
            }


            // If no war count was found, the clan's own RegionsCount is used. If that is also
            // zero, the value becomes 1, so ownRegions is always at least 1 past this point.
            if (ownRegions == 0) {

            if (ClanController.Instance.RegionsCount > 0) {
                
                ownRegions = ClanController.Instance.RegionsCount;
                
                    
            } else {
                ownRegions = 1;
            }
        }
        int setcount = 1;
         
        // Enemy buildings take consecutive keys from 8. With enemyRegions 3 the loop marks keys 8,
        // 9 and 10. With enemyRegions 7 the strict comparison stops one step earlier, so only keys
        // 8 to 13 are marked.
        if (enemyRegions > 0) {
            int lastindex = 8;
            while(enemyRegions!=7? (setcount <= enemyRegions):(setcount < enemyRegions)) {
                ClanBuilding mo = BuildingObjects[lastindex];
                if (mo != null) {
                    mo.SetStatus(CastleStatus.Enemy);
                    mo.gameObject.SetActive(true);
                }
                setcount++;
                lastindex++;
            }
        }

        if (ownRegions > 0) {
            int setcount2 = 1;
            // Captured buildings take keys from 1. When the count is not 7, one extra key is
            // marked: ownRegions 2 marks keys 1, 2 and 3, while ownRegions 7 marks keys 1 to 7.
            while (ownRegions !=7? (setcount2 <= ownRegions + 1): (setcount2 <= ownRegions)) {
                ClanBuilding mo = BuildingObjects[setcount2];
                if (mo != null) {
                    mo.SetStatus(CastleStatus.Captured);
                    mo.gameObject.SetActive(true);
                }
                UnityEngine.Debug.Log("BuildingObjects - " + BuildingObjects[setcount2]);
                setcount2++;
            }

        }

        // Key 2 is set after the captured loop has run. During a war it therefore shows as under
        // attack even though the loop just marked it captured, and outside a war it ends up
        // hidden.
        ClanBuilding mo2 = BuildingObjects[2];
        if (ClanWarController.Instance.IsHasClanWarNow()) {
            mo2.SetStatus(CastleStatus.UnderAttack);
            // The fire effect is created only once and parented to building 2, with its CityID
            // kept for GetFireBuildingID. Later calls reuse the same effect.
            if (FireParticles == null) {

                FireBuildingID = mo2.CityID;
                FireParticles = Instantiate(WarFire, mo2.transform.position, Quaternion.identity);
                FireParticles.transform.SetParent(mo2.transform);
                FireParticles.transform.localPosition = WarFire.transform.localPosition;
                FireParticles.transform.localScale = WarFire.transform.localScale;
            }

            mo2.gameObject.SetActive(true);
        } else {
            mo2.SetStatus(CastleStatus.Hidden);
            mo2.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clamps the map root to x in [-290, 124] and y in [-130, -13]. For example, x 200 becomes 124
    /// and y 0 becomes -13. When any axis is clamped, the scroll rect's movement is stopped so its
    /// inertia does not keep pushing past the edge.
    /// </summary>
    void Update() {

        if (gameObject.activeInHierarchy) {
            RootPos = MapRootObject.transform.localPosition;
            bool scroll=true;
            if (RootPos.x > 124) {
                RootPos.x = 124;
                scroll = false;
            }

            if (RootPos.x < -290) {
                RootPos.x = -290;
                scroll = false;
            }

            if (RootPos.y > -13) {
                RootPos.y = -13;
                scroll = false;
            }
            if (RootPos.y < -130) {
                RootPos.y = -130;
                scroll = false;
            }

            if (!scroll){
                MapScroll.StopMovement();
                MapRootObject.transform.localPosition = RootPos;
            }
        }

    }

    void OnEnable() {

        // BuildMap has to run before LoadCities, because cities are placed on HexMatrix. Since
        // Awake clears MapLoaded, both run only once for each island.
        if (!MapLoaded) {
            BuildMap();
        }

        if (!MapLoaded) {
            LoadCities();
        }


        UpdateBuildings();
        // Every enable puts the map back at the same starting offset, which lies inside Update's
        // clamp range.
        MapRootObject.transform.localPosition = new Vector2(-85f, -45f);
    }

    /// <summary>
    /// Lays out Width by Height tiles centred on the origin. StartPosition is the top-left grid
    /// point; each column steps HexagonX to the right and each row steps HexagonY down. On a 5 by 5
    /// map the extent is 4 × 187.06 by 4 × 127, so the first tile sits near (-374.1, 254).
    /// </summary>
    public void BuildMap() {
            MapStructure mS = Storage.Instance.ClanWarMap;
            Width = mS.Width;
            Height = mS.Height;
            float x = (Width - 1) * HexagonX;
            float y = (Height - 1) * HexagonY;
            MapSize = new Vector2(x, y);
            StartPosition = new Vector3(-x * 0.5f, y * 0.5f, 0);

            Vector3 spawnpos = new Vector3(StartPosition.x, StartPosition.y, StartPosition.z);
            ScrollObject.transform.localPosition = Vector3.zero;

            bool odd = true;
            int SummCount = 0;
            HexMatrix = new GameObject[Width, Height + SummCount];


            float radius = HexagonR;

            float diam = radius * 2;
            float sqrt = Sqrt3 * radius;

            int Init_Index = 0;
            int Rows_Index = 0;

            IslandParent = new GameObject();
            IslandParent.name = "Island" + WorldController.IslandID;
            IslandParent.transform.SetParent(MapRootObject);
            IslandParent.transform.localScale = Vector3.one;

            Vector3 _localscale = new Vector3(1f, 1f, 1f);
            for (int j = 0; j < Height + SummCount; j++) {

                // Each map row gets two containers, both under the island parent and both given
                // the same name. Even columns are parented to the first container and odd columns
                // to the second.
                GameObject first_row = new GameObject();
                first_row.transform.SetParent(IslandParent.transform);
                first_row.transform.localScale = Vector3.one;
                first_row.name = "row" + Rows_Index;

                GameObject second_row = new GameObject();
                second_row.transform.SetParent(IslandParent.transform);
                second_row.transform.localScale = Vector3.one;

                second_row.name = "row" + Rows_Index;


                for (int i = 0; i < Width; i++) {
                    HexInfo hinfo;
                    if (j < Height) {
                        hinfo = Storage.Instance.GetClanMapHex(i, j);
                    } else {
                        hinfo = new HexInfo();
                        hinfo.HexType = UnityEngine.Random.Range(0, 20);
                    }
                    GameObject myhex = MapController.Instance.GetClanMapHex(hinfo.HexType);
                    GameObject tilenew = Instantiate(myhex, spawnpos, myhex.transform.rotation);


                    Vector3 new_spawn_pos = spawnpos;

	                // Even columns are raised by 63.5, which is half of HexagonY, to give the
	                // staggered hex layout.
	                if (i % 2 ==0){
	                  new_spawn_pos.y += 63.5f;
	                  tilenew.transform.SetParent(first_row.transform);
	                } else {
	                  tilenew.transform.SetParent(second_row.transform);
	                }

                    Image my_image = tilenew.GetComponent<Image>();
                    // Moves the tile so the vertical centre of its sprite, not its pivot, sits on
                    // the grid point. For a sprite 200 pixels high with a pivot y of 40, the tile
                    // moves up by 60; a sprite pivoted at its centre does not move.
                    float my_off = my_image.sprite.rect.height * 0.5f - my_image.sprite.pivot.y;

                    new_spawn_pos.y += my_off;



	                tilenew.transform.localScale = _localscale;
	                tilenew.transform.SetAsLastSibling();

	                tilenew.transform.localPosition = new_spawn_pos;



	                tilenew.name = "Hex_" + Init_Index;
	                HexMatrix[i, j] = tilenew;
	                // Next column: same row height, one HexagonX further right.
	                spawnpos.Set(spawnpos.x + HexagonX, spawnpos.y, spawnpos.z);

	                Init_Index++;


                }

                // Next row: x returns to the left edge and y drops by HexagonY.
                spawnpos.Set(StartPosition.x, spawnpos.y - HexagonY, spawnpos.z);
                Rows_Index+=2;
            }
    }

    /// <summary>
    /// Spawns one building per city in Storage on the hex at the city's column and row, placed
    /// slightly below the hex centre in world units. Cities whose type has no prefab, and null city
    /// entries, are skipped. MapLoaded is set at the end, so later enables skip both this and
    /// BuildMap.
    /// </summary>
    public void LoadCities() {
        MapStructure mS = Storage.Instance.ClanWarMap;
        for (int i = 0; i < mS.GetCityCount(); i++) {
            CityInfo ci = mS.GetCityWithIndex(i);
            if (ci != null) {
                GameObject go = Storage.Instance.GetClanBuilding(ci.CityType);
                if (go != null) {
                    GameObject hex_model = HexMatrix[ci.X, ci.Y];
                    if (hex_model != null) {
                        Vector3 pos = new Vector3(hex_model.transform.position.x, hex_model.transform.position.y - 0.38f, 0);
                        GameObject go2 = GameObject.Instantiate(go, pos, Quaternion.identity);
                        go2.transform.SetParent(MapRootObject.transform);
                        go2.transform.localScale = Vector3.one;
                        // The prefab is expected to carry a ClanBuilding component.
                        ClanBuilding cb = go2.GetComponent<ClanBuilding>();
                        cb.CityID = ci.CityID;
                        if (!BuildingObjects.ContainsKey(ci.CityID)) {
                            BuildingObjects.Add(ci.CityID, cb);
                        }
                    }
                }
            }
        }

        MapLoaded = true;
    }

    public void OnPress() {
        
    }

    public void OnScroll() {
        
    }

    GameObject FireParticles;
    int FireBuildingID;

    public GameObject GetFireParticles(){
        return FireParticles;
    }

    public int GetFireBuildingID() {
        return FireBuildingID;
    }

	/// <summary>
	/// Distance between neighbouring hex centres, per column and per row, in local units.
	/// </summary>
	const float HexagonX=187.06148f;
    const float HexagonY = 127f;

    const float HexagonR = 108f;
    const float HexagonD = 216f;
    const float Sqrt3 = 1.7320508f;
}
