/*
 * Opens and closes the game's UI windows and keeps the screen in one of two states around them.
 * Most open methods call SetStatusMode(1) to dim the scene and hide the main status bar, bottom
 * panel and chat, and then EnableWindow. Most close methods call DisableWindow and
 * SetStatusMode(0) to restore the main view and fire OnMainStateOpen. EnableWindow plays a
 * pop-and-fade tween and records the window's instance ID in WindowList and WindowDictionary, so
 * CloseAllWindows can later deactivate everything still open. Several openers also complete
 * tutorial steps, and Update handles Escape to quit and a hidden tap sequence that opens the debug
 * console.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.UI;
using GameBase;
using EasyMobile;
using CodeStage.AntiCheat.ObscuredTypes;

public class Interface : MonoBehaviour {

	/// <summary>
	/// Counts every Escape press for the whole session; Update quits on the second press while
	/// login is not yet Loaded.
	/// </summary>
	int EscapeCounter;
	/// <summary>
	/// 1 after SetStatusMode(1), 0 after SetStatusMode(0); OpenSharesWindow only opens while this
	/// is 0.
	/// </summary>
	public static int InterfaceMode = 0;
	/// <summary>
	/// Instance IDs of windows opened through EnableWindow, in opening order. A window enabled
	/// twice appears twice, and DisableWindow removes only one entry, so CloseAllWindows still
	/// deactivates it.
	/// </summary>
	private List<int> WindowList = new List<int> ();
	/// <summary>
	/// Resolves the IDs in WindowList back to GameObjects. Entries are added once per window and
	/// never removed here, so an ID stays resolvable after its window closes.
	/// </summary>
	private Dictionary<int, GameObject> WindowDictionary = new Dictionary<int, GameObject> ();
	public static bool WaitForReload = false;

	/// <summary>
	/// Invoked on every SetStatusMode(0), that is, each time the main view is restored.
	/// </summary>
	public static System.Action OnMainStateOpen;
	/// <summary>
	/// Set in Awake by the first Interface only; later copies leave it unchanged.
	/// </summary>
	public static Interface Instance;
	public enum MessageType { AttackTimeout = 1 }
	/// <summary>
	/// Hero ID behind SelectedHero; the hero object itself is looked up again on each read.
	/// </summary>
	public int selected_hero;

    /// <summary>
    /// Armed by an Escape press before login is Loaded; while armed, Update counts touches toward
    /// opening the console.
    /// </summary>
    private ObscuredBool DebugModeTrigger = false;
    private ObscuredInt DebugClickCount = 0;
    /// <summary>
    /// Static, so other code can check it once the ten-tap sequence in Update has succeeded.
    /// </summary>
    public static ObscuredBool DebugModeEnabled = false;

    /// <summary>
    /// Scene windows handed to EnableWindow and DisableWindow by the open and close pairs below;
    /// each needs a CanvasGroup for the fade in EnableWindow.
    /// </summary>
    public GameObject StartQuestWindow;
	public GameObject TrainingWindow;
	public GameObject QuestWindow;
	public GameObject HireWindow;
	public GameObject HireResultWindow;
	public GameObject ClassWindow;
	public GameObject HeroShopWindow;
	public GameObject ResultWindow;
	public GameObject FlagWindow;
	public GameObject LeagueStartWindow;
	public GameObject BattlePanel;
	public GameObject LeagueListWindow;
	public GameObject BottomPanel;

	public GameObject LeagueInfoWindow;
	public GameObject LeagueAllWindow;
	public GameObject LeagueRewardWindow;
	public GameObject ClanWarListWindow;
	public GameObject ClanWindow;
	public GameObject RatingWindow;
	public GameObject ScienceSkillWindow;
	public GameObject ScienceSelectWindow;
	public GameObject ScienceGeneralWindow;
	public GameObject ClanSearchWindow;
	public GameObject ClanStatsWindow;
	public GameObject TaxesWindow;
	public GameObject BuildingsWindow;
	public GameObject CityCaptureWindow;
	public GameObject StatScienceWindow;
	public GameObject SpellScienceWindow;
	public GameObject RaidsWindow;
	public GameObject UpdateWindow;
	public GameObject RestartWindow;
	public GameObject MaintanceWindow;
	public GameObject PlayerWindow;
	public GameObject ResorceShopWindow;
	public Button HireButton;
	public GameObject StatusPanelMain;
	public GameObject StatusPanel;
	public GameObject HeroWindow;
	public GameObject TeamWindow;
	public GameObject BlackPanel;
	public GameObject OnlineLoadingScreen;
	public GameObject ClanEditWindow;
	public GameObject LoadingAnimation;
	public GameObject CityResultWindow;
	public GameObject SettingWindow;
	public GameObject SlotWindow;
	public GameObject BlackPanelFront;
	public ChatMover Chat;
	public GameObject TrainingShopWindow;
	public GameObject QuestShopWindow;
	public GameObject ReportWindow;
	public GameObject TaskWindow;
	public GameObject TradingWindow;
	public GameObject ClanWarMapWindow;
	public GameObject EventWindow;
	public GameObject SharesWindow;
	public GameObject DemoteMemberWindow;
	public GameObject PromoteWindow;
	public GameObject RushWindow;
	public GameObject RushHistory;
	public GameObject ShildWindow;
	public GameObject RushRatingWindow;
	public GameObject RushSelecterWindow;
	public GameObject InventoryWindow;
	public GameObject ItemsWindow;
	public GameObject ClanGetOutWindow;

	/// <summary>
	/// Warning windows looked up by their Code. Several may share a code, and ShowMessageWindow and
	/// CloseMessageWindow act on every match. ShowNeedResource casts the code-5 window to
	/// NeedResourceWindow.
	/// </summary>
	public List<WarningWindow> MessageWindows;
	/// <summary>
	/// Returned by GetColor for grades 1 to 7; any other index falls back to ColorGrade1.
	/// </summary>
	public Color ColorGrade1;
    public Color ColorGrade2;
    public Color ColorGrade3;
    public Color ColorGrade4;
    public Color ColorGrade5;
    public Color ColorGrade6;
    public Color ColorGrade7;
    public Material ActiveMaterial;
	public Material DisabledMaterial;
	public Material BlueMaterial;
	/// <summary>
	/// Training type chosen by TrainHero and applied by ApplyTraining; a value of 0 or less counts
	/// as no selection.
	/// </summary>
	public int selectedTraining;
	/// <summary>
	/// Screen size in canvas units, set in Start; for example a 1920-pixel-wide screen with
	/// scaleFactor 2 gives UIWidth 960.
	/// </summary>
	public float UIWidth;
	public float UIHeight;
	public float ScaleFactor;
	public Canvas currentCanvas;
	/// <summary>
	/// Width over height, set in Awake; 1920x1080 gives about 1.78, which IsWideScreen counts as
	/// wide.
	/// </summary>
	public static float ScreenRatio;
	public GameObject LevelUpPrefab;
	public Transform LevelUpRoot;
	/// <summary>
	/// Only the most recent level-up popup is referenced, and CloseLevelWindow destroys only that
	/// one.
	/// </summary>
	public GameObject LevelUpInstance;
	
	/// <summary>
	/// RestartWindow's scale as captured in Start; ShowConnectionWindow restores it before
	/// animating, so the tween target does not depend on whatever scale the window was left at.
	/// </summary>
	private Vector2 ConnectWindowSize = new Vector2 ();

    /// <summary>
    /// Runs before Start. The ratio is computed on every copy, but only the first becomes Instance
    /// and shows the loading screen.
    /// </summary>
    void Awake()
    {
        // The float cast avoids integer division; 1920 / 1080 in ints would give 1, which is never
        // wide.
        ScreenRatio = (float)Screen.width / Screen.height;

		if (Instance == null) 
		{
			Instance = this;
			ShowServerLoading ();
		}
    }

	/// <summary>
	/// The getter asks Player for the hero with the stored ID on each read. The setter ignores
	/// null, so a null assignment keeps the previous selection.
	/// </summary>
	public Hero SelectedHero
	{
		get
		{
			return Player.Instance.getHero (selected_hero);
		}
		set
		{
			if (value != null) {
				selected_hero = value.ID;
			}
		}
	}
	
	/// <summary>
	/// Puts the UI in the main state, then derives UI sizes from the canvas scale factor and
	/// captures RestartWindow's scale for later reuse.
	/// </summary>
	void Start()
    {
        Debug.LogWarning("Interface Start");
        InitState();

		SetStatusMode (0);

		UIWidth = Screen.width / currentCanvas.scaleFactor;
		UIHeight = Screen.height / currentCanvas.scaleFactor;
		ScaleFactor = currentCanvas.scaleFactor;

        StaticContent.Instance.ShowInterface(true);
		ConnectWindowSize = RestartWindow.transform.localScale;
	}

    private void InitState() {
        
    }

	/// <summary>
	/// ratio is set to ScreenRatio on both paths. Above 1.61 counts as wide: 16:9 (1.78) returns
	/// true and 4:3 (1.33) returns false.
	/// </summary>
	public static bool IsWideScreen(out float ratio)
	{
		if (ScreenRatio > 1.61f) {
			ratio = ScreenRatio;
			return true;
		}
		else
		{
			ratio = ScreenRatio;
			return false;
		}
	}

    /// <summary>
    /// Does nothing when no ServerController instance exists.
    /// </summary>
    public void PressConsole()
    {
        if (ServerController.Instance != null)
        {
            ServerController.Instance.PressConsole();
        }
    }
	
    /// <summary>
    /// Forwards to the server controller's debug output and is skipped when that controller is
    /// absent.
    /// </summary>
    public void DebugOutToConsole(int messageType, string text)
    {
        if (ServerController.Instance != null)
        {
            ServerController.Instance.DebugOut(messageType, text);
        }
    }


    public void ShowNotHeroesMessage()
    {
        ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage, "msg.team.4");
    }

	/// <summary>
	/// Resolves the localized text before passing it to the generic info window.
	/// </summary>
	public void ShowRushNotVictimFound()
	{
		string text = TextController.Instance.getText ("Rush_NoVictimsFound");
        ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage, text);
    }

	/// <summary>
	/// Shows the code-0 warning window with its existing text. This overload neither sets text nor
	/// plays the warning sound.
	/// </summary>
	public void ShowMoreGoldForRush()
	{
		ShowMessageWindow(GetMessageWindow(0));
	}

	/// <summary>
	/// Every window whose Code matches is updated and shown. A null or empty message keeps the
	/// window's current text, and the warning sound plays even when no window matched.
	/// </summary>
	public void ShowMessageWindow(int code, string message)
	{
		foreach (WarningWindow window in MessageWindows)
		{
			if (window.Code == code)
			{
				if(message != null && message.Length > 0)
					{window.SetText (message);}
				EnableWindow(window.gameObject);
			}
		}
		SoundController.Instance.PlaySound ("WarningSound");
	}

    /// <summary>
    /// Returns the first window with the given code, or null when none matches.
    /// </summary>
    public WarningWindow GetMessageWindow(int code)
    {
        foreach (WarningWindow window in MessageWindows)
        {
            if (window.Code == code)
            {
                return window;
            }
        }
        return null;
    }

    /// <summary>
    /// Only shows the window; it sets no text and plays no sound.
    /// </summary>
    public void ShowMessageWindow(WarningWindow window)
    {
        EnableWindow(window.gameObject);
    }

	/// <summary>
	/// Hides every window with the given code, not just the first.
	/// </summary>
	public void CloseMessageWindow(int code)
	{
		foreach (WarningWindow window in MessageWindows)
		{
			if (window.Code == code)
			{
				DisableWindow(window.gameObject);
			}
		}
	}

	public void OpenHeroWindow(Hero h)
	{
		SetCurrentHero (h);
		SetStatusMode (1);
		EnableWindow (HeroWindow);
	}

	public void CloseHeroWindow()
	{
		SetStatusMode(0);
		DisableWindow (HeroWindow);
	}

	/// <summary>
	/// Sets the search price from the server's static rush data before enabling the window, and
	/// fills the window's data after it is active.
	/// </summary>
	public void OpenRushSelecterWindow()
	{
		SetStatusMode (1);
		int cost =  OnlineBuffer.Instance.RushStatic.condition_gold_search;
		RushController.Instance.SetPrice (cost.ToString ());
		EnableWindow (RushSelecterWindow);
		RushSelectWndow.Instance.SetData ();
	}

	public void CloseRushSelecterWindow()
	{
		SetStatusMode (0);
		DisableWindow (RushSelecterWindow);
	}

	/// <summary>
	/// Requests the team-stats leaderboard from the server as the window opens.
	/// </summary>
	public void OpenRatingWindow()
	{
		SetStatusMode (1);
		ServerController.Instance.RatingUsersGet("user_leaderboard_teamstats");
		EnableWindow (RatingWindow);
	}

	public void CloseRatingWindow()
	{
		SetStatusMode (0);
		DisableWindow (RatingWindow);
	}

	public void OpenRushRatingWindow()
	{
		SetStatusMode (1);
		ServerController.Instance.RushRatingsGet ("user_leaderboard_rush_rating");
		EnableWindow (RushRatingWindow);
	}

	public void CloseRushRatingWindow()
	{
		SetStatusMode (0);
		DisableWindow (RushRatingWindow);
	}

	public void OpenClanGetOutWindow()
	{
		EnableWindow (ClanGetOutWindow);
	}

	public void CloseClanGetOutWindow()
	{
		DisableWindow (ClanGetOutWindow);
	}

	/// <summary>
	/// Stores the chosen training type for ApplyTraining to use.
	/// </summary>
	public void TrainHero(int type_id)
	{
		selectedTraining = type_id;

		TrainingStats stats = BalanceController.Instance.GetTrainingStats(selectedTraining);
		if (stats != null) {
		}
	}

	/// <summary>
	/// Applies the stored training to the selected hero and explains any failure. A shortfall
	/// message is turned into an amount: with GoldPrice 500 and 320 gold, ShowNeedResource receives
	/// 180. With no selected hero, result stays false and message stays "0", so the final branch
	/// shows the text looked up for "0".
	/// </summary>
	public void ApplyTraining()
	{
		bool result = false;
		string message = "0";

		// A selected hero with no training chosen gets a prompt and returns early, so no failure
		// handling runs.
		if (SelectedHero != null) {
			if (selectedTraining > 0) {
				result = TrainingController.Instance.AddTraining (SelectedHero.ID, selectedTraining, out message);

			} else {
				string text = TextController.Instance.getText ("Select_Training");
                ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage, text);
				return;
			}
		}

		if (result) {
			
		} else {

			// Price data is read again here so the missing amount can be computed for the failure
			// message.
			TrainingStats stats = BalanceController.Instance.GetTrainingStats (selectedTraining);

			if (message == "msg.needgold") {
				int needGold = (int)stats.GoldPrice - (int)Player.Instance.Gold;
				ShowNeedResource (needGold, ResourceType.Gold);

			} else if (message == "msg.needcrystals") {

				int needCrystals = (int)stats.CrystalPrice - (int)Player.Instance.Crystals;
				ShowNeedResource (needCrystals, ResourceType.Crystals);

			} else if (message == "msg.need_tp") 
			{
				int tp = (int)stats.TrainingPoints - (int)Player.Instance.TrainingPoints;
				ShowNeedResource (tp, ResourceType.TrainingPoints);

			}

			else 
			{
				string text = TextController.Instance.getText (message);
                ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage, text);
			}
		}
	}

	/// <summary>
	/// Assigns the hero before enabling the window; a null hero keeps the earlier selection.
	/// </summary>
	public void showTrainingWindow(Hero selected)
	{
		SetStatusMode (1);
		SelectedHero = selected;
		EnableWindow (TrainingWindow);
	}

	public void closeTrainingWindow()
	{
		SetStatusMode (0);
		DisableWindow (TrainingWindow);
	}

	/// <summary>
	/// Closes everything first so the quest window is the only one recorded, then completes
	/// tutorial step 11 if that step is current.
	/// </summary>
	public void openQuestWindow()
	{
		CloseAllWindows ();
		SetStatusMode (1);
		EnableWindow (QuestWindow);

		if (TutorialController.InProgress) {
			if (TutorialController.Step == 11) {
				TutorialController.Instance.FinishStep (11);
			}
		}
	}

	public void closeQuestWindow()
	{
		SetStatusMode (0);
		DisableWindow (QuestWindow);
	}

	/// <summary>
	/// When a hire is already ready, the result window opens instead of the hire window. Tutorial
	/// step 8 is completed either way.
	/// </summary>
	public void openHireWindow()
	{
		SetStatusMode (1);
		if (!MainController.Instance.HireReady) {
			EnableWindow (HireWindow);
		} else {
			openHireResult ();
		}

		if (TutorialController.InProgress) {
			if (TutorialController.Step == 8) {
				TutorialController.Instance.FinishStep (8);
			}
		}
	}

	public void openHireResult()
	{
		SetStatusMode (1);
		EnableWindow (HireResultWindow);
	}

	public void closeHireResult()
	{
		SetStatusMode (0);
		DisableWindow (HireResultWindow);
	}

	public void closeHireWindow()
	{
		SetStatusMode (0);
		DisableWindow (HireWindow);
	}

	/// <summary>
	/// Only 0 and 1 do anything. Mode 1 dims the scene and hides the main status bar, bottom panel
	/// and chat; mode 0 reverses this, also hides BlackPanelFront, refreshes the hero panel and
	/// fires OnMainStateOpen.
	/// </summary>
	public void SetStatusMode(int value)
	{
		if (value == 1) {
			InterfaceMode = 1;
			BlackPanel.SetActive (true);
			StatusPanelMain.SetActive (false);
			StatusPanel.SetActive (true);
			HeroPanel.Instance.SetActiveMode (false);
			BottomPanel.SetActive (false);
			HideChat ();
		}
		if (value == 0) {
			InterfaceMode = 0;
			StatusPanel.SetActive (false);
			StatusPanelMain.SetActive (true);
			HeroPanel.Instance.UpdatePanel ();
			BlackPanel.SetActive (false);
			BlackPanelFront.SetActive (false);
			HeroPanel.Instance.SetActiveMode (true);
			BottomPanel.SetActive (true);
			ShowChat ();


			if (OnMainStateOpen != null) {
				OnMainStateOpen ();
			}
		}
	}

	/// <summary>
	/// 0 shows the normal sprite and clears HireReady; 1 sets HireReady and shows the selected
	/// sprite. Other values change nothing.
	/// </summary>
	public void SetHireState(int state)
	{
		if (state == 0) {
			ButtonState buttonState = HireButton.GetComponent<ButtonState> ();
			HireButton.image.sprite = buttonState.normalSprite;
			MainController.Instance.HireReady = false;
		}

		if (state == 1) {
			MainController.Instance.HireReady = true;
			ButtonState buttonState = HireButton.GetComponent<ButtonState> ();
			HireButton.image.sprite = buttonState.selectedSprite;
		}
	}

	public void CloseTeamWindow()
	{
		SetStatusMode (0);
		DisableWindow (TeamWindow);
	}

	public void OpenTeamWindow(){		
		SetStatusMode (1);
		EnableWindow (TeamWindow);
	}

	public void OpenClassWindow()
	{		
		SetStatusMode (1);
		EnableWindow (ClassWindow);
	}

	public void CloseClassWindow()
	{
		SetStatusMode (0);
		DisableWindow (ClassWindow);
	}
	
	public void OpenHeroShop()
	{		
		SetStatusMode (1);
		EnableWindow (HeroShopWindow);
	}

	public void CloseHeroShop()
	{
		SetStatusMode(0);
		DisableWindow (HeroShopWindow);
	}

	public void OpenStartQuest()
	{		
		SetStatusMode (1);
		EnableWindow (StartQuestWindow);
		if (TutorialController.InProgress) {
			if (TutorialController.Step == 12) {
				TutorialController.Instance.FinishStep (12);
			}
		}
	}

	public void CloseStartQuest()
	{		
		SetStatusMode (0);
		DisableWindow (StartQuestWindow);
	}

	/// <summary>
	/// Completes tutorial step 19, closes all windows and refreshes the tournament if joined. A
	/// tournament in state 3 with an uncollected reward shows the reward window. Otherwise a player
	/// who has not joined sees the join window, a joined player sees the list, and a joined player
	/// whose league is finished sees nothing.
	/// </summary>
	public void PressLeague()
	{
		if (TutorialController.InProgress) {
			if (TutorialController.Step == 19) {
				TutorialController.Instance.FinishStep (19);
			}
		}

		CloseAllWindows ();

		if (LeagueController.Instance.isJoined()) 
		{
			ServerController.Instance.UpdateTournament();
		}

		if ((LeagueController.TournamentState == 3) && (!LeagueController.RewardCollected))
		{
			ShowLeagueReward ();
		} 
		else
		{
			if (!LeagueController.Instance.isJoined ()) {
				OpenLeagueJoin ();
			} else {
				if (!LeagueController.Instance.Finished) {
					ShowLeagueList ();
				}
			}
		}
	}

	public void OpenPVPBattleStart()
	{
		SetStatusMode (1);
		EnableWindow (BattlePanel);
	}

	public void CloseBattleStart()
	{
		SetStatusMode (0);
		DisableWindow (BattlePanel);
	}

	public void OpenLeagueJoin()
	{		
		SetStatusMode (1);
		EnableWindow (LeagueStartWindow);
	}

	public void CloseLeagueJoin()
	{		
		SetStatusMode (0);
		DisableWindow (LeagueStartWindow);
	}

	public void OpenShildWindow()
	{
		SetStatusMode (1);
		EnableWindow (ShildWindow);
	}

	public void CloseShildWindow()
	{
		SetStatusMode (0);
		DisableWindow (ShildWindow);
	}

	public void CloseFlagWindow()
	{	
		SetStatusMode (0);
		DisableWindow (FlagWindow);
	}

	public void OpenFlagWindow()
	{
		SetStatusMode (1);
		EnableWindow (FlagWindow);
	}

	public void ShowLeagueInfo()
	{
		SetStatusMode (1);
		EnableWindow (LeagueInfoWindow);
	}

	/// <summary>
	/// Opens over the current state without changing the status mode.
	/// </summary>
	public void OpenDemoteWindow()
	{
		EnableWindow (DemoteMemberWindow);
	}
	
	/// <summary>
	/// Deactivates the window directly rather than through DisableWindow, so its ID stays in
	/// WindowList until CloseAllWindows, and then hides the clan window's buttons.
	/// </summary>
	public void CloseDemoteWindow()
	{
		DemoteMemberWindow.SetActive (false);
		ClanWindow.GetComponent<ClanWindow> ().HideButtons ();
	}

	public void OpenPromoteWindow()
	{
		EnableWindow (PromoteWindow);
	}

	public void ClosePromoteWindow()
	{
		PromoteWindow.SetActive (false);
		ClanWindow.GetComponent<ClanWindow> ().HideButtons ();
	}

	/// <summary>
	/// Hides the rush rating and history windows so only one rush view is shown, and fills the skip
	/// cost from the server's static rush data.
	/// </summary>
	public void OpenRushWindow()
	{
		SetStatusMode (1);
		DisableWindow (RushRatingWindow);
		DisableWindow (RushHistory);
		EnableWindow (RushWindow);
		RushController.Instance.skipCost.text = OnlineBuffer.Instance.RushStatic.condition_gold_change.ToString ();
	}

	public void CloseRushWindow()
	{		
		SetStatusMode (0);
		DisableWindow (RushWindow);
	}

	public void CloseLeagueInfo()
	{
		SetStatusMode (0);
		DisableWindow (LeagueInfoWindow);
	}

	public void OpenLeagueAll()
	{		
		SetStatusMode (1);
		EnableWindow (LeagueAllWindow);
	}

	public void CloseLeagueAll()
	{
		SetStatusMode (0);
		DisableWindow (LeagueAllWindow);
	}

	/// <summary>
	/// Hides the main rush window while the history is shown.
	/// </summary>
	public void OpenRushHistory()
	{
		SetStatusMode (1);
		DisableWindow (RushWindow);
		EnableWindow (RushHistory);
	}

	public void CloseRushHistory()
	{
		SetStatusMode(0);
		DisableWindow (RushHistory);
	}

    /// <summary>
    /// PvE and Riot battles go to the city result window with result 1. Any other type configures
    /// the VictoryWindow as a win with its reward before enabling it.
    /// </summary>
    public void ShowWinWindow(BattleType type, Reward reward)
    {
        if (type == BattleType.PvE || type == BattleType.Riot)
        {
            OpenCityResult(WorldController.Instance.CurrentCity, 1);

        }
        else
        {
            SetStatusMode(1);
            VictoryWindow vw = ResultWindow.GetComponent<VictoryWindow>();
            vw.SetWindowType(type, true);
            vw.SetReward(reward);
            EnableWindow(ResultWindow);
        }
    }

    /// <summary>
    /// Same routing as ShowWinWindow, but passes result 0 for PvE and Riot and marks the
    /// VictoryWindow as a loss.
    /// </summary>
    public void ShowLooseWindow(BattleType type, Reward reward)
    {
        if (type == BattleType.PvE || type == BattleType.Riot)
        {
            OpenCityResult(WorldController.Instance.CurrentCity, 0);
        }
        else
        {
            SetStatusMode(1);
            VictoryWindow vw = ResultWindow.GetComponent<VictoryWindow>();
            vw.SetWindowType(type, false);
            vw.SetReward(reward);
            EnableWindow(ResultWindow);
        }
    }

    public void CloseResultWindow()
    {
        SetStatusMode (0);
        DisableWindow (ResultWindow);
    }

	public void ShowLeagueList()
	{
		SetStatusMode (1);
		EnableWindow (LeagueListWindow);
	}

	public void CloseLeagueList()
	{
		SetStatusMode(0);
		DisableWindow (LeagueListWindow);
	}

	/// <summary>
	/// Nothing is shown while the tutorial runs, which also leaves PressLeague with no window in
	/// that case.
	/// </summary>
	public void ShowLeagueReward()
	{
		if (TutorialController.InProgress) {
			return;
		}
		SetStatusMode (1);
		EnableWindow (LeagueRewardWindow);

	}

	public void CloseLeagueReward()
	{
		SetStatusMode(0);
		DisableWindow (LeagueRewardWindow);
	}

	public void OpenClanWarList()
	{
		CloseAllWindows ();
		SetStatusMode (1);
		EnableWindow (ClanWarListWindow);

	}

	public void CloseClanWarList()
	{
		SetStatusMode(0);
		DisableWindow (ClanWarListWindow);
	}

	/// <summary>
	/// Switches the clan view to the player's own clan and asks for an update. It then branches on
	/// ClanController.Joined as it stands when UpdateClan returns: the clan window if joined,
	/// otherwise clan search.
	/// </summary>
	public void OpenMyClan()
	{
		CloseAllWindows ();
		ClanController.Instance.SetVievMode (ClanViewType.MyClan);
		ClanController.Instance.UpdateClan ();
		if (ClanController.Joined) {
			OpenClanWindow ();
		} else {
			OpenClanSearch();
		}
	}

	public void OpenClanWindow()
	{
		SetStatusMode (1);
		EnableWindow (ClanWindow);
	}

	public void CloseClanWindow()
	{
		SetStatusMode(0);
		DisableWindow (ClanWindow);
	}

	public void OpenScienceSkills()
	{
		SetStatusMode (1);
		EnableWindow (ScienceSkillWindow);
	}
	
	public void CloseScienceSkills()
	{
		SetStatusMode(0);
		DisableWindow (ScienceSkillWindow);
	}

	public void OpenScienceSelect()
	{
		SetStatusMode (1);
		EnableWindow (ScienceSelectWindow);
	}
	
	public void CloseScienceSelect()
	{
		SetStatusMode(0);
		DisableWindow (ScienceSelectWindow);
	}

	public void OpenScienceGeneral()
	{
		SetStatusMode (1);
		EnableWindow (ScienceGeneralWindow);
	}
	
	public void CloseScienceGeneral()
	{
		SetStatusMode(0);
		DisableWindow (ScienceGeneralWindow);
	}

	public void OpenClanSearch()
	{
		SetStatusMode (1);
		EnableWindow (ClanSearchWindow);
	}
	
	public void CloseClanSearch()
	{
		SetStatusMode(0);
		DisableWindow (ClanSearchWindow);
	}

	public void OpenClanStats()
	{		
		SetStatusMode (1);
		ServerController.Instance.ClanList ();
		EnableWindow (ClanStatsWindow);
	}

	public void CloseClanStats()
	{		
		SetStatusMode (0);
		DisableWindow (ClanStatsWindow);
	}

	/// <summary>
	/// Pings the server before closing other windows and opening taxes.
	/// </summary>
	public void OpenTaxesWindow()
	{
		ServerController.Instance.Ping ();
		CloseAllWindows ();
		SetStatusMode (1);
		EnableWindow (TaxesWindow);
	}

	public void OpenBuildingsWindow()
	{
		CloseAllWindows ();
		SetStatusMode (1);
		EnableWindow (BuildingsWindow);
	}

	/// <summary>
	/// Static entry point that does nothing when no Interface instance exists.
	/// </summary>
	public static void OnHireResult()
	{
		if (Instance != null) {
			Instance.openHireResult ();
		}
	}

	public void CloseTaxesWindow()
	{
		SetStatusMode (0);
		DisableWindow (TaxesWindow);
	}

	public void CloseBuildingsWindow()
	{
		SetStatusMode (0);
		DisableWindow (BuildingsWindow);
	}

	public void ShowUpdateWindow()
	{
		SetStatusMode(1);
		EnableWindow (UpdateWindow);
	}

	public void CloseUpdateWindow()
	{
		SetStatusMode(0);
		DisableWindow (UpdateWindow);
	}

	/// <summary>
	/// Shows the loading screen, deletes every PlayerPrefs key, clears the player's data and starts
	/// a new login, in that order.
	/// </summary>
	public void RestartGame()
	{
		ShowServerLoading ();
		PlayerPrefs.DeleteAll ();
		Player.Instance.CleanAll ();
		ServerController.Instance.BeginLogin ();
	}

	public void ShowMaintanceWindow()
	{
		SetStatusMode(1);
		EnableWindow (MaintanceWindow);
	}

	public void CloseMaintanceWindow()
	{
		SetStatusMode(0);
		DisableWindow (MaintanceWindow);
	}

	/// <summary>
	/// Restores the scale captured in Start so EnableWindow animates around that size.
	/// </summary>
	public void ShowConnectionWindow()
	{
		SetStatusMode(1);
		RestartWindow.transform.localScale = ConnectWindowSize;
		EnableWindow (RestartWindow);
	}

	public void CloseRestartWindow()
	{
		SetStatusMode(0);
		DisableWindow (RestartWindow);
	}

	public void ShowPlayerWindow()
	{
		SetStatusMode(1);
		EnableWindow (PlayerWindow);
	}

	public void ClosePlayerWindow()
	{
		SetStatusMode(0);
		DisableWindow (PlayerWindow);
	}

	/// <summary>
	/// Sets the profile flag before enabling the player window; OpenOtherProfile sets it to false
	/// instead.
	/// </summary>
	public void OpenMyProfile()
	{
		CloseAllWindows();
		Player.IsMyProfile = true;
		ShowPlayerWindow ();
	}

	/// <summary>
	/// Completes tutorial step 4 if it is the current step.
	/// </summary>
	public void OpenCityWindow()
	{
		SetStatusMode(1);
		EnableWindow (CityCaptureWindow);

		if (TutorialController.InProgress) {
			if (TutorialController.Step == 4) {
				TutorialController.Instance.FinishStep (4);
			}
		}


	}

	public void CloseCityWindow()
	{
		SetStatusMode(0);
		DisableWindow (CityCaptureWindow);
	}

	public void OpenOtherProfile()
	{
		CloseAllWindows();
		Player.IsMyProfile = false;
		ShowPlayerWindow ();
	}


	
	/// <summary>
	/// Negative input is clamped to zero. For 3725 seconds, minutes is 62 and hours is 1, leaving 2
	/// minutes and 5 seconds, which gives 01:02:05.
	/// </summary>
	public static System.TimeSpan GetTimeSpan (int total_seconds)
	{
		if(total_seconds<0)
		{
			total_seconds=0;
		}
		int minutes = total_seconds / 60;
		int hours = minutes / 60;
		
		int restMinutes = minutes - (hours * 60);
		int restSeconds = total_seconds - (minutes * 60);
		
		System.TimeSpan time = new System.TimeSpan(hours, restMinutes, restSeconds);
		return time;
	}

	public void OpenResourceShop()
	{
		SetStatusMode (1);
		EnableWindow (ResorceShopWindow);
	}

	/// <summary>
	/// Opens the same window as OpenResourceShop, then switches it to the chest tab once it is
	/// active.
	/// </summary>
	public void OpenChestShop()
	{		
		SetStatusMode (1);
		EnableWindow (ResorceShopWindow);
		ResourceWindow rw = ResorceShopWindow.GetComponent<ResourceWindow>();
		rw.SetChestTab ();
	}	

	public void CloseResourceShop()
	{
		SetStatusMode (0);
		DisableWindow (ResorceShopWindow);
	}

	public void ShowClanEditor()
	{
		SetStatusMode(1);
		EnableWindow (ClanEditWindow);
	}

	public void CloseClanEditor()
	{
		SetStatusMode(0);
		DisableWindow (ClanEditWindow);
	}

	/// <summary>
	/// Opens only from the main state and only when stock is available; otherwise the call does
	/// nothing.
	/// </summary>
	public void OpenSharesWindow()
	{
		if(InterfaceMode == 0 && OnlineBuffer.StockAvaliable == true)
		{
			SetStatusMode (1);
			EnableWindow (SharesWindow);
		}
	}

	public void CloseSharesWindow()
	{
		SetStatusMode(0);
		DisableWindow(SharesWindow);
	}

	/// <summary>
	/// Does not change the status mode. It raises BlackPanelFront over whatever is open, disables
	/// the hero panel, and passes the slot size to the window before it shows.
	/// </summary>
	public void OpenBuySlot(int SlotSize)
	{
		HeroPanel.Instance.SetActiveMode (false);
		BlackPanelFront.SetActive(true);
		SlotWindow.GetComponent<SlotWindow>().SetSlotInfo(SlotSize);
		EnableWindow(SlotWindow);
	}

	/// <summary>
	/// Reverses OpenBuySlot without touching the status mode of any window underneath.
	/// </summary>
	public void CloseSlotWindow()
	{
		BlackPanelFront.SetActive(false);
		HeroPanel.Instance.SetActiveMode (true);
		DisableWindow(SlotWindow);
	}

	public void OpenStatScience()
	{
		SetStatusMode (1);
		EnableWindow (StatScienceWindow);
	}

	public void CloseStatSciece()
	{
		SetStatusMode(0);
		DisableWindow (StatScienceWindow);
	}

	public void OpenInventoryWindow()
	{
		SetStatusMode	(1);
		EnableWindow(InventoryWindow);
		ClothContainer.Instance.SetActiveCloseLabel(false);
	}

	/// <summary>
	/// The object test uses Unity's bool conversion, so a missing or destroyed container is
	/// skipped.
	/// </summary>
	public void CloseInventoryWindow()
	{
		SetStatusMode(0);

		if (UIDRAGGER.Instance.SelectClothContainer)
		{
			UIDRAGGER.Instance.SelectClothContainer.SetActiveCloseLabel(false);
		}
		
		DisableWindow(InventoryWindow);
	}

	public void OpenItemsWindow()
	{
		SetStatusMode	(1);
		EnableWindow(ItemsWindow);
	}

	public void CloseItemsWindow()
	{
		SetStatusMode(0);
		DisableWindow(ItemsWindow);
	}

	public void OpenBattleSciece()
	{
		SetStatusMode (1);
		EnableWindow (SpellScienceWindow);
	}

	public void CloseBattleScience()
	{
		SetStatusMode(0);
		DisableWindow (SpellScienceWindow);
	}

	/// <summary>
	/// result is 1 for a win and 0 for a loss, as passed by ShowWinWindow and ShowLooseWindow.
	/// </summary>
	public void OpenCityResult(City c, int result)
	{
		SetStatusMode(1);
		CityResultWindow resultWindow = CityResultWindow.GetComponent<CityResultWindow>();
		resultWindow.SetBattleResult (c, result);
		EnableWindow (CityResultWindow);
	}

	public void CloseCityResult()
	{
		SetStatusMode (0);
		DisableWindow (CityResultWindow);
	}

	public void OpenSettingWindow()
	{
		CloseAllWindows();
		SetStatusMode (1);
		EnableWindow (SettingWindow);
	}

	public void CloseSettingWindow()
	{
		SetStatusMode (0);
		DisableWindow (SettingWindow);
	}

	public void ShowLoadingAnimation()
	{
		LoadingAnimation.SetActive (true);
	}
	public void ShowChat()
	{
		Chat.gameObject.SetActive (true);
	}
	public void HideChat()
	{
		Chat.gameObject.SetActive (false);
	}

	/// <summary>
	/// The training and quest shops open over the current state without changing the status mode.
	/// </summary>
	public void OpenTrainingShop()
	{
		EnableWindow (TrainingShopWindow);
	}

	public void CloseTrainingShop()
	{
		DisableWindow (TrainingShopWindow);
	}

	public void OpenQuestShop()
	{
		EnableWindow (QuestShopWindow);
	}

	/// <summary>
	/// Maps the resource type to a text key; any other type leaves the key empty. The code-5
	/// message window is cast to NeedResourceWindow and filled with the text, amount and type. The
	/// sound is played here because the ShowMessageWindow overload used does not play it.
	/// </summary>
	public void ShowNeedResource(int count, ResourceType type)
	{
		string text = String.Empty;

		if (type == ResourceType.Gold) {
			text = "msg.needgold";
		} 
		if (type == ResourceType.Crystals) {
			text = "msg.needcrystals";
		} 
		if (type == ResourceType.MagicDust) {
			text = "msg.needdust";
		} 
		if (type == ResourceType.QuestPoints) {
			text = "msg.need_qp";
		}
		if (type == ResourceType.TrainingPoints) {
			text = "msg.need_tp";
		}

		text = TextController.Instance.getText (text);
		NeedResourceWindow Window = (NeedResourceWindow)GetMessageWindow (5);
		Window.SetInfo(text, count, type);
        ShowMessageWindow(Window);
		SoundController.Instance.PlaySound ("WarningSound");
	}

	public void CloseQuestShop()
	{
		DisableWindow (QuestShopWindow);
	}

	public void HideLoadingAnimation()
	{
		LoadingAnimation.SetActive (false);
	}

	/// <summary>
	/// Ignored during the tutorial; otherwise it hides the hero panel buttons, closes every window
	/// and returns to the main state.
	/// </summary>
	public void BackgroundPress()
	{
		if(!TutorialController.InProgress)
		{			
			HeroPanel.Instance.HideButtons (true);
			CloseAllWindows ();
			SetStatusMode (0);
		}
	}

	/// <summary>
	/// Hides the chat at once and completes tutorial step 5 or 13 if current. It records glory
	/// before the battle for later comparison, then starts the gate animation.
	/// </summary>
	public void ToBattle()
	{
		ChatMover.Instance.FastHide ();

		if (TutorialController.InProgress) {
			if (TutorialController.Step == 5) {
				TutorialController.Instance.FinishStep (5);
			}
			if (TutorialController.Step == 13) {
				TutorialController.Instance.FinishStep (13);
			}
		}

		Player.BeforeBattleGlory = Player.Instance.Glory;

		GatePanel.Instance.startAnimation (false);
	}

	public void ShowReportWindow()
	{
		EnableWindow (ReportWindow);
	}

	public void CloseReportWindow()
	{
		DisableWindow (ReportWindow);
	}

	public void OpenTaskWindow()
	{
		SetStatusMode (1);
		EnableWindow (TaskWindow);
	}

	public void CloseTaskWindow()
	{
		SetStatusMode(0);
		DisableWindow (TaskWindow);
	}

	public void OpenTradeWindow()
	{
		SetStatusMode (1);
		EnableWindow (TradingWindow);
	}
	
	public void CloseTradeWindow()
	{
		SetStatusMode (0);
		DisableWindow (TradingWindow);
	}

	public void OpenClanWarMap()
	{
		SetStatusMode (1);
		EnableWindow (ClanWarMapWindow);
	}
	
	public void CloseClanWarMap()
	{
		SetStatusMode (0);
		DisableWindow (ClanWarMapWindow);
	}

	public void OpenBattleEventWindow()
	{
		SetStatusMode (1);
		EnableWindow (EventWindow);
	}
	
	public void CloseBattleEventWindow()
	{
		SetStatusMode (0);
		DisableWindow (EventWindow);
	}

	public void OpenRaidsWindow()
	{
		SetStatusMode (1);
		EnableWindow (RaidsWindow);
	}
	
	public void CloseRaidsWindow()
	{
		SetStatusMode (0);
		DisableWindow (RaidsWindow);
	}

	public void PressClanWar()
	{
		if (ClanController.Instance.ClanID > 0) {

			if (ClanWarController.Instance.isWarStarted ())
				OpenClanWarList ();
			else
				OpenClanWarMap ();
		}
		else{	
			ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage, TextController.Instance.getText ("Label_JoinTheClan"));
		}
	}

	public void ShowServerLoading()
	{
		if (OnlineLoadingScreen != null)
		{
			OnlineLoadingScreen.SetActive (true);
		}
	}

	/// <summary>
	/// After the loading screen is destroyed, Unity compares the field equal to null, so later
	/// ShowServerLoading calls show nothing.
	/// </summary>
	public void CloseServerLoading()
	{
		if (OnlineLoadingScreen != null)
		{
			OnlineLoadingScreen.SetActive (false);
			Destroy (OnlineLoadingScreen);
		}
	}

	/// <summary>
	/// Deactivates every window still recorded and empties the list; the dictionary is kept. It
	/// also completes tutorial step 14, so any opener that calls this can finish that step.
	/// </summary>
	public void CloseAllWindows()
	{
		foreach (int key in WindowList) {
			if (WindowDictionary.ContainsKey (key)) {				
				WindowDictionary[key].SetActive (false);
			}
		}
		WindowList.Clear ();
	

		if (TutorialController.InProgress) {
			if (TutorialController.Step == 14) {
				TutorialController.Instance.FinishStep (14);
			}
		}
	}

	/// <summary>
	/// The target scale is the window's current scale on wide screens and 1 on narrower ones. Alpha
	/// starts at 0 and fades to 1 over 0.3 s, while scale springs to 110% and back in two 0.15 s
	/// tweens, so scale 1 goes 1.0 to 1.1 to 1.0. The window needs a CanvasGroup. Its ID is
	/// appended on every call but stored in the dictionary only once.
	/// </summary>
	public void EnableWindow(GameObject window)
	{
		Vector2 size = window.transform.localScale;
		float val;

		if (IsWideScreen (out val)) {
			size = window.transform.localScale;
		} else {
			// Resets the real scale so a narrow screen always pops from 1, whatever scale the
			// window had before.
			size = new Vector3 (1f,1f,1f);
			window.transform.localScale = size ;
		}

        window.GetComponent<CanvasGroup>().alpha = 0f;

        GoTweenConfig scaleSpring = new GoTweenConfig().scale(new Vector3(size.x * 1.1f, size.y * 1.1f, 1f), false);
        GoTweenConfig scaleSpringBack = new GoTweenConfig().scale(new Vector3(size.x, size.y, 1f), false);
        GoTweenConfig alphaTransition = new GoTweenConfig().floatProp("alpha", 1f, false).setEaseType(GoEaseType.Linear);

        GoTweenChain chain = new GoTweenChain();
        // Lets the tween library drop the chain once both scale steps have played.
        chain.autoRemoveOnComplete = true;
        chain.append(Go.to(window.transform, 0.15f, scaleSpring));
        chain.append(Go.to(window.transform, 0.15f, scaleSpringBack));
        chain.play();

        Go.to(window.GetComponent<CanvasGroup>(), 0.3f, alphaTransition);
        window.SetActive(true);

        int id = window.GetInstanceID ();

		WindowList.Add (id);

		if (!WindowDictionary.ContainsKey (id)) {

			WindowDictionary.Add(id, window);
		}
	}

	public Color GetColor(int index)
	{
		switch (index) 
		{
		case 1: return ColorGrade1;
		case 2: return ColorGrade2;
		case 3: return ColorGrade3;
		case 4: return ColorGrade4;
		case 5: return ColorGrade5;
		case 6: return ColorGrade6;
		case 7: return ColorGrade7;
		default:
			return ColorGrade1;
		}
	}

	/// <summary>
	/// The window is deactivated even if it was never recorded; List.Remove drops only its first
	/// recorded entry.
	/// </summary>
	public void DisableWindow(GameObject window)
	{
		int id = window.GetInstanceID ();
		window.SetActive (false);
		if (WindowList.Contains (id)) {
			WindowList.Remove (id);
		}
	}

	/// <summary>
	/// Instantiates a new popup under LevelUpRoot. Local scale is reset to one because SetParent
	/// keeps world scale by default, which would otherwise leave a canvas-dependent local scale.
	/// The animation is started, and the rush static data is then parsed again from the node stored
	/// on the server controller.
	/// </summary>
	public void ShowLevelWindow()
	{
		LevelUpInstance = Instantiate (LevelUpPrefab, Vector3.zero, Quaternion.identity);
		LevelUpInstance.transform.SetParent (LevelUpRoot);
		LevelUpInstance.transform.localScale = Vector3.one;
		LevelUpInstance.GetComponent<LevelWindow> ().StartAnimation ();
		LevelUpInstance.SetActive (true);
		ServerController.Instance.ParseRushStatic (ServerController.Instance.rushStaticNode);
	}

	public void CloseLevelWindow()
	{
		if (LevelUpInstance != null) {
			LevelUpInstance.SetActive (false);
			Destroy (LevelUpInstance);
		}
	}

	public void SetCurrentHero(Hero hero)
	{
		SelectedHero = hero;
	}


	/// <summary>
	/// On Escape, a Loaded login quits at once. Before that, the first press arms the debug trigger
	/// and the second quits. While the trigger is armed, each new first touch counts, and the tenth
	/// opens the server console, disarms the trigger, resets the count and sets DebugModeEnabled.
	/// </summary>
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{			
			EscapeCounter++;

			if (ServerController.Instance.getLoginStatus () == ServerController.LoginState.Loaded) {	
				Application.Quit ();
			} 
			else 
			{
				if (EscapeCounter >= 2) {
					Application.Quit ();
				}
                else
				{
                    DebugModeTrigger = true;
				}
			}
		}

        if (DebugModeTrigger && Input.touchCount > 0)
        {
            // Only the Began phase is counted, so holding a finger down adds one tap, not one per
            // frame.
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                DebugClickCount++;
                if(DebugClickCount >= 10)
                {
                    ServerController.Instance.ShowConsole(true);
                    DebugClickCount = 0;
                    DebugModeTrigger = false;
                    DebugModeEnabled = true;
                }

            }
        }
    }

    delegate void FinalClose(GameObject obj);

}
