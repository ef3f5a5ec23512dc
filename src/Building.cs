/*
 * Mirrors a City's status onto a CityCircle marker under RootObject by setting its colour, its
 * spin and whether it is shown. SetCity stores the city and applies its status, and UpdateBuilding
 * re-applies the status later; SetCity has to run first. A Captured city that can still build more
 * fades from the available colour to the captured colour over fadeTime seconds in FixedUpdate,
 * then stops spinning. A bag icon appears for captured cities while taxes can be collected.
 * Pressing the marker selects the city and opens the city window or the buildings window,
 * depending on ownership.
 */
using UnityEngine;
using UnityEngine.UI;

public class Building : MapObject {

    /// <summary>
    /// Set only by SetCity or UpdateInfo, and null until then.
    /// </summary>
    private City CurrentCity;
    private int CityID;
    public int BuildingType;
    public GameObject RootObject;
    public GameObject BagIcon;
    private BuildingStatus CurrentStatus;
    private bool Fading;
    private bool RootStop;
    private float timer;
    private float fadeTime = 2f;
    void Start()
    {
      

    }

    public void SetCity(City c)
    {
        CurrentCity = c;
        // The id is kept so that UpdateInfo can fetch the city again from WorldController.
        CityID = (int)c.ID;
        SetStatus(CurrentCity.Status);

    }

    public void UpdateBuilding()
    {
        SetStatus(CurrentCity.Status);
    }

    public BuildingStatus getStatus()
    {
        return CurrentStatus;
    }
    public void SetStatus(BuildingStatus status)
    {
        // The fade timer resets only when the status really changes.
        if (CurrentStatus != status)
            timer = 0;
        CurrentStatus = status;
        CityCircle c=RootObject.GetComponent<CityCircle>();

        // Without a CityCircle on RootObject only the bag icon below is updated, so the fade never
        // starts.
        if (c!=null)
        {
                switch (status)
                {
                    // NotAvaliable also hides the circle, which makes its colour and rotation
                    // irrelevant until it is shown again.
                    case BuildingStatus.NotAvaliable: c.SetRotation(false); c.SetColor(MapController.Instance.ClosedColor); c.gameObject.SetActive(false); break;
                    case BuildingStatus.Avaliable   : c.SetRotation(true); c.SetColor(MapController.Instance.AvaliableColor); c.gameObject.SetActive(true); break;
                    case BuildingStatus.Captured:
                        {
                            c.gameObject.SetActive(true);
                            if (CurrentCity.IsCanBuildMore())
                            {
                                // The timer restarts on each change of status, so a city captured
                                // again fades again, while a repeated Captured does not.
                                Fading = true;
                                RootStop = true;
                            }
                            else
                            {
                               
                                // A captured city that cannot build more gets the built colour at
                                // once, with no fade.
                                c.SetColor(MapController.Instance.BuildedColor); 
                            }
                        }break;
                    case BuildingStatus.Riot: c.SetRotation(true); c.SetColor(MapController.Instance.AvaliableColor); c.gameObject.SetActive(true); break;
                }
  
        }
        // Only the Captured case shows the bag, so leaving Captured hides it again.
        if (CurrentStatus == BuildingStatus.Captured&& (bool)MainController.CanCollectTaxes)
        {
            BagIcon.gameObject.SetActive(true);
        }
        else
        {
            BagIcon.gameObject.SetActive(false);
        }
    }

    void FixedUpdate()
    {
        if (Fading)
        {
            

            // No null check here, because Fading is set only in SetStatus after a CityCircle was
            // found.
            CityCircle c = RootObject.GetComponent<CityCircle>();
            
            if (timer <= fadeTime)
            {
                timer += Time.deltaTime;
                // t runs from 0 to 1 over fadeTime seconds, so after 1 s of a 2 s fade the colour is
                // halfway between.
                float t = timer / fadeTime;
                // The last step can push t slightly past 1, but Color.Lerp clamps t, so the colour
                // stops at the captured colour.
                c.SetColor(Color.Lerp(MapController.Instance.AvaliableColor, MapController.Instance.CapturedColor, t));
            }
            else
            {
              
                // The tick after the timer passes fadeTime stops the spin and ends the fade.
                c.SetRotation(false);
                Fading = false;
            }

        }
    }


    void UpdateInfo()
    {
        CurrentCity = WorldController.Instance.GetCity(CityID);
    }

    void UpdatePosition()
    {
        transform.localPosition = CurrentCity.Position;
    }

    /*
     * set selected city
     * open city window
     * */
    public override void OnPress()
    {
        // Presses before SetCity do nothing.
        if (CurrentCity!=null)
        {
        ServerController.Instance.DebugOut(0, "City:" + CurrentCity.Name);        
        // The city is selected before any window opens.
        WorldController.Instance.SetCurrentCity(CurrentCity);
        // Unowned cities open the city window, and if the city is under attack the siege is also
        // recorded in OnlineBuffer; owned cities open the buildings window.
        if (!CurrentCity.Owned)
        {
            Interface.Instance.OpenCityWindow();
            if (CurrentCity.UnderAttack)
            {
                OnlineBuffer.SetCityUnderSiege(CurrentCity);
            }
        }
        else
        {
            Interface.Instance.OpenBuildingsWindow();
        }
        }


    }


}
