/*
 * Runs the city buildings window as a singleton that is set in Awake. UpdateWindow reads the
 * current city's building count and limit and shows them as text and a progress bar. It also
 * refreshes the cards and shows the taxes amount. It runs on enable, on the server's
 * building-update event, and after Next or Prev switches city. While the window is enabled,
 * UpdateTaxes runs every second to show the time left before taxes can be collected. BuildCount
 * and MaxBuildCount are the shared state behind CanBuildMore, which both the cards and Build
 * consult.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class BuildingsWindow : MonoBehaviour
{
    public static BuildingsWindow Instance
    {
        get;
        private set;
    }
    public BuildingsPanel panel;
    public ColorBar progressBar;
    public Button collectButton;
    public Text collectedText;
    public Text taxesText;

    public Text CollectLabel;
    public Text TaxTimer;
    public Text CityName;

    public Sprite greenSprite;
    public Sprite greySprite;

    int currentMaxBuilding;
    int constructedBuilding;
    /// <summary>
    /// Default limit of 6, used until UpdateWindow replaces it with the city's own maximum.
    /// </summary>
    int MAX_BUILDING = 6;
    City CurrentCity;
    void Start()
    {
        // Subscribes on Start and unsubscribes on destroy, so no handler outlives this window.
        ServerController.OnBuildingUpdate += UpdateWindow;
        MainController.OnTaxesChanged += UpdateTaxes;
    }

    void OnDestroy()
    {
        ServerController.OnBuildingUpdate -= UpdateWindow;
        MainController.OnTaxesChanged -= UpdateTaxes;
    }

    public void UpdateTaxes()
    {
        
        // Seconds elapsed since the last tax collection, by server time. For example, a cooldown
        // of 3600 with 600 elapsed passes 3000 to Interface.GetTimeSpan.
        int timer = OnlineBuffer.ServerTime - OnlineBuffer.Instance.LastTaxTime;
        if (timer < BalanceController.TaxesCooldown)
        {
            int interval = BalanceController.TaxesCooldown - timer;
            System.TimeSpan t = Interface.GetTimeSpan(interval);

            TaxTimer.text = t.Duration().ToString();
            // The collect label shifts up while the timer text shows and returns to its origin
            // when the timer is empty.
            CollectLabel.gameObject.transform.localPosition = new Vector3(0, 8.5f, 0);
        }
        else
        {
            TaxTimer.text = string.Empty;
            CollectLabel.gameObject.transform.localPosition = Vector3.zero;
        }
    }
    public void Collect()
    {
        if (TutorialController.Step == 33)
        {
            TutorialController.Instance.FinishStep(33);
        }
        Interface.Instance.OpenTaxesWindow();
    }

    /// <summary>
    /// Scans forward from the next city ID up to the last island ID, trying at most 40 IDs, for a
    /// captured city that can still take buildings. If none is found, the current city stays. For
    /// example, from city 5, a missing or uncaptured city 6 moves the scan on to 7.
    /// </summary>
    public void Next()
    {
        City c = WorldController.Instance.CurrentCity;
        int id = (int)c.ID + 1;
        int lastID = WorldController.Instance.GetLastIslandID();

        bool complete = false;
        City nextCity = null;
        for (int i = 0; id <= lastID && !complete && i < 40;i++)
        {
            nextCity = WorldController.Instance.GetCity(id);
            if (nextCity!= null && nextCity.Status == BuildingStatus.Captured && nextCity.IsCanBuildMore())
            {
                complete = true;
            }
            if (!complete)
                id++;
        }

        // nextCity may still hold the last city tried when the search fails, so complete decides
        // whether to switch.
        if (complete && nextCity!=null)
        {
            WorldController.Instance.SetCurrentCity(nextCity);
            UpdateWindow();
        }
    }
    /// <summary>
    /// Mirrors Next but scans downward to the first city ID, trying at most 40 IDs.
    /// </summary>
    public void Prev()
    {
        City c = WorldController.Instance.CurrentCity;
        int id = (int)c.ID - 1;
        int firstID = WorldController.Instance.GetFirstCityID();

        bool complete = false;
        City prevCity = null;
        for (int i = 0; id >= firstID && !complete && i < 40; i++)
        {
            prevCity = WorldController.Instance.GetCity(id);
            if (prevCity != null && prevCity.Status == BuildingStatus.Captured && prevCity.IsCanBuildMore())
            {
                complete = true;
            }
            if (!complete)
                id--;
        }

        if (complete && prevCity != null)
        {
            WorldController.Instance.SetCurrentCity(prevCity);
            UpdateWindow();
        }
    }

    public void Build(int buildingID)
    {
        CurrentCity = WorldController.Instance.CurrentCity;
        if (CurrentCity != null)
        {
            // Uses the counts from the last UpdateWindow; creating a building here does not change
            // them until a later UpdateWindow.
            if (BuildCount < MaxBuildCount)
            {
                ServerController.Instance.CreateBuilding((int)CurrentCity.UserCityID, buildingID);

                Dictionary<string, string> param = new Dictionary<string, string>();
                param.Add("BuildingID", string.Empty + buildingID);
                param.Add("CityID", string.Empty + CurrentCity.ID);
            }
            else
                Debug.Log("Max Building Reached");
        }
    }

    public int BuildCount
    {
        get
        {
            return constructedBuilding;
        }
        set
        {
            constructedBuilding = value;
        }
    }

    public int MaxBuildCount
    {
        get
        {
            return MAX_BUILDING;
        }
        set
        {
            MAX_BUILDING = value;
        }
    }

    /// <summary>
    /// True while the built count is below the limit; with the default of 6 and 6 built, it returns
    /// false.
    /// </summary>
    public bool CanBuildMore()
    {
        if (BuildCount < MaxBuildCount)
            return true;
        return false;
    }

    public void CloseThisWindow()
    {
        Interface.Instance.CloseBuildingsWindow();
    }

    void Awake()
    {
        // Other scripts can read Instance only after this Awake has run.
        Instance = this;
    }

    void OnEnable()
    {
        // Sets MainController.LastTaxesCollect to the current server time on every enable.
        MainController.LastTaxesCollect = (ObscuredFloat)(float)OnlineBuffer.ServerTime;
        // Cancelling first stops a repeated enable from starting a second repeating call.
        CancelInvoke("UpdateTaxes");
        InvokeRepeating("UpdateTaxes", 0.0f, 1.0f);
        UpdateWindow();
        if (TutorialController.Step == 31)
        {
            TutorialController.Instance.FinishStep(31);
        }
    }

    void OnDisable()
    {
        CancelInvoke("UpdateTaxes");
    }

    public void UpdateWindow()
    {
        if (WorldController.Instance.CurrentCity != null)
        {
            // Skips the refresh while the window is inactive, because the building-update event
            // can fire while it is hidden.
            if (gameObject.activeSelf)
            {
                CurrentCity = WorldController.Instance.CurrentCity;
                CityName.text = TextController.Instance.getText(CurrentCity.Name);
                MaxBuildCount = CurrentCity.GetMaxBuildings();
                BuildCount = CurrentCity.GetBuildingCount();
                collectedText.text = BuildCount + "/" + MaxBuildCount;
                // For example, 3 built of 6 gives a progress of 0.5. A limit of 0 gives NaN or
                // infinity here, not an exception.
                float colorValue = (float)BuildCount/(float)MaxBuildCount;
                progressBar.SetProgress(colorValue);
                panel.UpdateCards();
                taxesText.text = MainController.CurrentTaxesAmount.ToString();
            }
        }
    }
}
