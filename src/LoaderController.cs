/*
 * Loading screen singleton that turns the static LoadingStep into a progress bar, a stage label
 * and the service id text. Other code raises LoadingStep as loading advances. FixedUpdate
 * refreshes the display only once per Period seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoaderController : MonoBehaviour {

    public static LoaderController Instance;

    public Image ProgressBar;
    public Text LoadingText;
    public Text ServiceID;
    public  static int MaxSteps=18;
    /// <summary>
    /// Can be written directly, which bypasses the forward-only rule of LoadingStep.
    /// </summary>
    public static int LastStep;
    private float last_time;
    private float Period=0.3f;
    public static string UserServiceID=string.Empty;
    private string Stage1 = "Connection to server";
    private string Stage2 = "Connection succesfull";
    private string Stage3 = "Reading static data";
    private string Stage4 = "Balance loaded";
    private string Stage5 = "Start Google Play connection";
    private string Stage6 = "Connect stage finished";
    private string Stage7 = "Start login to account";
    private string Stage8 = "Login data loaded";
    private string Stage9 = "Read Loading data";
    private string Stage10 = "Loading data readed";
    private string Stage11 = "Map updated";
    private string Stage12 = "Events Updated";
    private string Stage13 = "Clan Updated";
    private string Stage14 = "Tournament Updated";
    private string Stage15 = "Team updated";
    private string Stage16 = "Task Updated";
    private string Stage17 = "Login Finished";
    private string Stage18 = "Store Initialized";
    

	void Awake ()
    {
        Instance = this;
	}

    public static int LoadingStep
    {
        get { return LastStep; }
        set
        {
             // Steps only move forward: with LastStep 7, setting 5 leaves 7.
             if (value >= LastStep)
                 LastStep = value;
        }
    }

    public void UpdateLoadingText()
    {
       
     if (LoadingText==null)
         return;


        // Steps outside 1 to 18 leave the label unchanged.
        switch (LoadingStep)
        {
                case 1  : LoadingText.text=Stage1;break;
                case 2  : LoadingText.text = Stage2; break;
                case 3  : LoadingText.text = Stage3; break;
                case 4  : LoadingText.text = Stage4; break;
                case 5  : LoadingText.text = Stage5; break;
                case 6  : LoadingText.text = Stage6; break;
                case 7  : LoadingText.text = Stage7; break;
                case 8  : LoadingText.text = Stage8; break;
                case 9  : LoadingText.text = Stage9; break;
                case 10 : LoadingText.text = Stage10; break;
                case 11 : LoadingText.text = Stage11; break;
                case 12 : LoadingText.text = Stage12; break;
                case 13 : LoadingText.text = Stage13; break;
                case 14 : LoadingText.text = Stage14; break;
                case 15 : LoadingText.text = Stage15; break;
                case 16 : LoadingText.text = Stage16; break;
                case 17 : LoadingText.text = Stage17; break;
                case 18 : LoadingText.text = Stage18; break;
                
            }

    }


    void FixedUpdate()
    {
        // With Period 0.3 the display refreshes about three times a second; since last_time starts
        // at 0, the first refresh comes once Time.time reaches 0.3.
        if ((Time.time - last_time) >=Period) 
        {
            last_time = Time.time;
            // Step 9 of 18 gives 0.5.
            var t = (float)LoadingStep / MaxSteps;
            
            // Steps past MaxSteps would overfill, so the fill is capped at 1.
            if (t>1)
                t = 1;

            if (ProgressBar!=null)
            {
            ProgressBar.fillAmount = t;
            UpdateLoadingText();
            // ServiceID is written only when ProgressBar exists, and is assumed to be set as well.
            ServiceID.text=UserServiceID;
            }
        }

    }
    
}
