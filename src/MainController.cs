/*
 * Acts as the central hub of the game's main scene: one MonoBehaviour, reached through the static
 * Instance, that wires server, map and player events to panel refreshes, moves between the main
 * scene and the additively loaded battle scene, and shows battle rewards on return. A repeating
 * UpdateTaxes call recomputes the accrued tax amount, the hourly rate and a progress fraction into
 * static fields, then raises OnTaxesChanged so that UpdateAllPanels redraws the tax views. When
 * the app is paused or quits, PrepareLocalPush cancels and reschedules Android local notifications
 * from quest point and league timers. UI raycast helpers at the end report which named object or
 * list entry lies under the pointer.
 */
using AdvancedInspector;
using Area730.Notifications;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



public class MainController : MonoBehaviour
{
	/// <summary>
	/// Set only by the first instance whose Awake runs; later instances leave it untouched.
	/// </summary>
	public static MainController Instance;
	/// <summary>
	/// Static multicast events; invokers check them for null, because an event with no subscribers
	/// is null.
	/// </summary>
	public static Action OnTaxesChanged;
	public static Action OnProfileChanged;
	public static Action OnLevelUP;

	[Group("Rules", false)]
	public ObscuredBool DebugBuild = false;
	public ObscuredBool CleanFirstRun = false;

    /// <summary>
    /// NonSerialized keeps these out of the scene data, so they start at their defaults on every
    /// run.
    /// </summary>
    [NonSerialized]
	public ObscuredInt HireLocation;
	[NonSerialized]
	public bool HireReady;

	[Group("CTS", false)]
	public static ObscuredFloat TaxesProgress = 0;
	/// <summary>
	/// Interval in seconds for the repeating UpdateTaxes call; it is read once, when
	/// StartTaxesUpdate schedules the call.
	/// </summary>
	public static ObscuredFloat TaxesIncomeTimeout = 10;
	public static ObscuredFloat CurrentTaxesAmount = 0;
	public static ObscuredFloat LastTaxesCollect = 0;
	public static ObscuredFloat TaxesPerHour = 0;
	/// <summary>
	/// Hourly income after the science bonus but before the period coefficient.
	/// </summary>
	public static ObscuredFloat TaxesPerHourBest = 0;
	/// <summary>
	/// Seconds left until the end of the current tax model's MaxHours window, never below zero.
	/// </summary>
	public static ObscuredFloat SecondsToNextPeriod = 0;
	public static ObscuredInt TaxPeriodIndex = 0;
	public static ObscuredFloat MaxTaxesAmmount = 100;
	/// <summary>
	/// Set to the real time since startup when a quest point notification is scheduled.
	/// </summary>
	ObscuredFloat LastUpdateTime = 0;
	public static ObscuredBool TaxesHintActive = false;
	public static ObscuredBool InBattle = false;
	public static ObscuredBool BattleFinished = false;
	public static ObscuredInt BattleResult = 0;
	/// <summary>
	/// Gates all notification scheduling; Start overwrites it from player prefs.
	/// </summary>
	ObscuredBool startPushCheck = true;
	public static ObscuredBool QuestAvaliable = false;
	public static ObscuredBool LeagueAvaliable = false;
	public static ObscuredBool ClanAvaliable = false;
	public static ObscuredBool ClanWarAvaliable = false;
	public static ObscuredBool TrainingAvaliable = false;

	[Group("Cloning", false)]
	public Canvas DebugCanvas;

	public static float ScrollSencity = 150;
	public static float SoundVolume = 0.3f;
	public static float MusicVolume = 0.3f;

    public static ObscuredInt KillsMyHeroes = 0;
	public static ObscuredInt LastBattleKills = 0;
	public static ObscuredInt CurrentLanguage = 0;
	public static class LanguageType { public const int NONE = 0; }
	public static ObscuredInt SelectedEventID = 0;
	public static ObscuredBool TestFlag = false;
	public static ObscuredBool CanCollectTaxes = false;

	public static string ClientVersion = "1.088";

	public static AsyncOperation SceneLoadingProgress;


	void Awake()
    {
		if(Instance == null) {

			// Prefs are wiped before the volumes are read, so a clean run falls back to the 0.3
			// defaults.
			if(CleanFirstRun) {
				PlayerPrefs.DeleteAll();
			}

			// Test flags survive only in the Windows editor; every other platform forces them off.
			if( Application.platform != RuntimePlatform.WindowsEditor) {
				FightController.TestFlag = false;
				TestFlag = false;
			}

			SoundVolume = PlayerPrefs.GetFloat("SoundVolume", 0.3f);
			MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.3f);

			Instance = this;

			HireReady = false;
			
		}
    }

    void Start ()
	{
		// Delegates fire in the order they were added, so taxes start updating before the server
		// loading screen is closed, and the hero panel reloads before the panels refresh.
		ServerController.OnLoginFinished += StartTaxesUpdate;
		ServerController.OnLoginFinished += OnLogin;
		MapController.OnMapLoaded += OnMapLoadedEvent;
		ServerController.OnStaticLoaded += ActionOnReload;
		// OnReload is an instance field; += on a null delegate simply creates it.
		OnReload += ActionOnReload;
		ServerController.OnStaticLoaded += UpdateAllPanels;
		OnReload += UpdateAllPanels;
		OnTaxesChanged += UpdateAllPanels;
        Player.OnResourcesChanged += UpdateAllPanels;

		if (DebugBuild)
		{
			ForceShowConsole();
		}
        SoundController.Instance.FadeIn();
		
		// Music resumes after a random delay of 5 to 10 seconds rather than at once.
		float time_delay = UnityEngine.Random.Range(5.0f, 10.0f);
		SoundController.Instance.ResumeMusic(time_delay);

		// Notifications stay enabled only when the stored value is exactly "on"; any other value
		// or an absent key disables them.
		if (PlayerPrefs.GetString("OnNotific") == "on")
			startPushCheck = true;
		else startPushCheck = false;

		// Set last so that OnApplicationPause and OnApplicationQuit do nothing until Start has
		// finished and its events are wired.
		isCompleteLoaded = true;
	}

	/// <summary>
	/// Applies enemy equipment bonuses by matching each item's per-hero entries against enemy
	/// heroes by ID; a hero matched by several entries receives one SetClothBonuses call per match.
	/// </summary>
	public void LoadEnemyBonusesItem()
	{
		Dictionary<int, Item> clothsOnUnit = OnlineBuffer.Instance.ClothAtEnemyUnit;
		Hero targetHero = null;
		foreach (KeyValuePair<int, Item> item in clothsOnUnit) {
			foreach (Hero hero in OnlineBuffer.Instance.EnemyTeam) {
				foreach (KeyValuePair<int,Item.ItemOnHero> itemsOnHero in item.Value.itemsOnHero) {
					if( hero.ID == itemsOnHero.Value.heroID) {
						targetHero = hero;
						bool isClanEnable = false;
						// Stat IDs above 7 are passed to SetClothBonuses with the clan flag set.
						if(item.Value.ItemStatID > 7) {
							isClanEnable = true;
						}
						InventoryItems.Instance.SetClothBonuses(item.Value.ItemStatID, targetHero, item.Value.ItemStatValue, isClanEnable, true, item.Value);
					}
				}
			}
		}

	}

	/// <summary>
	/// Copies a dictionary with the same comparer and capacity, keeping the keys and storing each
	/// value's Clone(), so how deep the copy goes depends on each value type's Clone; a null
	/// dictionary or a null value throws.
	/// </summary>
	public static Dictionary<TKey, TValue> CloneDictionaryCloningValues<TKey, TValue> (Dictionary<TKey, TValue> original) where TValue : ICloneable
	{
		Dictionary<TKey, TValue> ret = new Dictionary<TKey, TValue>(original.Count,
												 original.Comparer);
		foreach (KeyValuePair<TKey, TValue> entry in original) {
			ret.Add(entry.Key, (TValue)entry.Value.Clone());
		}
		return ret;
	}

	public void ForceShowConsole()
	{
		// A sorting order of 5 draws the debug canvas above canvases with a lower order.
		DebugCanvas.sortingOrder = 5;
		ServerController.Instance.ShowConsole(true);
	}

	public Image chatFlag;

	public void OnLogin()
	{
        Interface.Instance.CloseServerLoading();
		ServerController.Instance.UpdateEvent();
	}

	public void OpenMainScene()
	{
		// The interface is shown and OnReload fired before the reward windows open, so those
		// windows sit over refreshed panels.
		StaticContent.Instance.ShowInterface(true);

		if(OnReload != null) {
			OnReload();
		}

		if(InBattle) {
			InBattle = false;

			// League and clan rewards must be built here, before ShowBattleReward reads
			// BattleReward; other battle types are expected to have set it already.
			if ( CurrentBattle == BattleType.PVPLeague || CurrentBattle == BattleType.PVPClan)
				SetLeagueReward();

			// Rush battles return without a win or loss window.
			if (CurrentBattle != BattleType.Rush)
				ShowBattleReward();

			float time_delay = UnityEngine.Random.Range(10.0f, 20.0f);
			SoundController.Instance.ResumeMusic(time_delay);

		} else {
			float time_delay = UnityEngine.Random.Range(10.0f, 20.0f);
			SoundController.Instance.ResumeMusic(time_delay);
		}

		OnlineBuffer.Instance.InvokeUpdate();
		ServerController.Instance.UpdateEvent();

		// A tutorial in progress takes priority: steps 6 and 13 advance to 7 and 14, and any
		// pending level-up window waits for a later return.
		if(TutorialController.InProgress) {
			if(TutorialController.Step == 6)
				TutorialController.Instance.BeginStep(7);
			if(TutorialController.Step == 13)
				TutorialController.Instance.BeginStep(14);
		} else if(OnlineBuffer.LevelChanged) {
			// Cleared before showing so the level window appears only once per level change.
			OnlineBuffer.LevelChanged = false;
			Interface.Instance.ShowLevelWindow();
		}

		GatePanel.Instance.setCamera(Storage.Instance.mainCam);
	}

	

	/// <summary>
	/// Builds team_size NPC stats with IDs 1 through team_size, each getting PrimaryPower and half
	/// of it truncated to int (101 gives 50), then loads them as the enemy team and enters battle.
	/// </summary>
	public void LoadDebugBattle(int team_size, int PrimaryPower)
	{
		CurrentBattle = BattleType.Debug;
		List<NPCStat> stats = new List<NPCStat>();
		for(int i = 1; i <= team_size; i++) {
			NPCStat stat = new NPCStat(i, 1, 5, 0, 1, PrimaryPower, (int)(PrimaryPower * 0.5f), -1);

			stats.Add(stat);
		}
		OnlineBuffer.Instance.LoadNPCHeroes(stats, false);
        Interface.Instance.ToBattle();
	}

	public void SetLanguage(int code)
	{
		// The server is asked to change localization only when the code differs, but the code is
		// stored either way.
		if(CurrentLanguage != code) {
			ServerController.Instance.ChangeLocalization(code);
		}
		CurrentLanguage = code;
	}

	public static void SetBattleReward(Reward reward)
	{
		// Records the player's magic dust and glory as they stand now in the reward before
		// publishing it as BattleReward.
		reward.PrevMagicDust = Player.Instance.MagicDust;
		reward.PrevGlory     = Player.Instance.Glory;
		BattleReward         = reward;
	}

	void OnMapLoadedEvent()
	{
	}	

	public Action OnReload;
	void ActionOnReload()
	{
		HeroPanel.Instance.Load();
	}

	/// <summary>
	/// Each panel is null-checked because it may not exist when any of the four subscribed events
	/// fires.
	/// </summary>
	void UpdateAllPanels()
	{
		if (MainStatusPanel.Instance != null)
			MainStatusPanel.Instance.UpdatePanel();
		if (StatusPanel.Instance  != null)
			StatusPanel.Instance.UpdatePanel();
		if (TaxesWindow.Instance  != null)
			TaxesWindow.Instance.UpdateWindow();
		if (BuildingsWindow.Instance != null)
			BuildingsWindow.Instance.UpdateTaxes();
	}

	/// <summary>
	/// Battle type, reward and event that persist across the scene switch and are read by
	/// OpenMainScene.
	/// </summary>
	public static BattleType CurrentBattle = BattleType.None;
	public static Reward BattleReward;
	public static GameEvent CurrentEvent;

	public void SetRushReward()
	{
		Reward reward = new Reward();
		// Rush rewards carry only the gold collected by the fight controller.
		reward.Gold = FightController.Instance.gold;
		SetBattleReward(reward);
	}

	public void SetLeagueReward()
	{
		// Reward amounts come from the current league's balance entry; BattleResult 1 takes the
		// win amounts and any other value takes the loss amounts.
		LeagueStat stat = BalanceController.Instance.GetLeague(LeagueController.CurrentLeague);
		Reward reward = new Reward();
		if(BattleResult == 1) {
			reward.Gold = stat.FightWin.Gold;
			reward.Crystals = stat.FightWin.Crystal;
			// Glory is the gain since the pre-battle snapshot, computed the same way in both
			// branches.
			reward.Glory = Player.Instance.Glory - Player.BeforeBattleGlory;
		} else {
			reward.Gold = stat.FightLoose.Gold;
			reward.Crystals = stat.FightLoose.Crystal;
			reward.Glory = Player.Instance.Glory - Player.BeforeBattleGlory;
		}
		SetBattleReward(reward);
	}

	public void ShowBattleReward()
	{
		// BattleResult 1 counts as a victory; city and riot battles use their own win and loss
		// sounds.
		if (BattleResult == 1) {
			GameServiceController._instance.manager.CountVictory(CurrentBattle);
			Interface.Instance.ShowWinWindow(CurrentBattle, BattleReward);
			if (CurrentBattle == BattleType.City || CurrentBattle == BattleType.Riot)
				SoundController.Instance.PlaySound("VictoryCity");
			else
				SoundController.Instance.PlaySound("VictoryBattle");
		} else {
			Interface.Instance.ShowLooseWindow(CurrentBattle, BattleReward);
			if (CurrentBattle == BattleType.City || CurrentBattle == BattleType.Riot)
				SoundController.Instance.PlaySound("LooseCity");
			else
				SoundController.Instance.PlaySound("LooseBattle");
		}
	}

	public void StartTaxesUpdate()
	{
		// The string overload finds UpdateTaxes by name; the first call runs at once and later
		// ones every TaxesIncomeTimeout seconds.
		InvokeRepeating("UpdateTaxes", 0, TaxesIncomeTimeout);
	}

	public bool IsCanCollect()
	{
		float seconds_step = OnlineBuffer.ServerTime - OnlineBuffer.Instance.LastTaxTime;
		// The first call flips CanCollectTaxes and refreshes the map cities once; the method
		// returns true in every case.
		if(!CanCollectTaxes) {
			CanCollectTaxes = true;
			MapController.Instance.UpdateCities();
		}
		return true;
	}

	/// <summary>
	/// Recomputes tax state from server time. With a hypothetical tax model of MinHours 3 and
	/// MaxHours 6 and 10800 seconds passed: end_time is 21600, start_time is 2 hours,
	/// SecondsToNextPeriod is 10800, progress_line is 10800 - 7200 = 3600, and TaxesProgress is
	/// 3600/21600, about 0.167.
	/// </summary>
	public void UpdateTaxes()
	{
		float seconds_passed = 0;
		
		// With no recorded collection time, seconds_passed stays 0 and the model is looked up for
		// period 0.
		if(OnlineBuffer.Instance.LastTaxTime > 0)
			seconds_passed = OnlineBuffer.ServerTime - OnlineBuffer.Instance.LastTaxTime;
		
		// Whole tax periods elapsed; the truncated value selects the tax model that supplies the
		// coefficient and the hour bounds.
		float progress = seconds_passed/BalanceController.TaxPeriod;

		TaxModel model = BalanceController.Instance.GetLastTaxModel();

		float koef = 1;
		float start_time = 0;
		float end_time = 0;

		TaxModel taxModel = BalanceController.Instance.SearchTaxModel((int)progress);
		koef = taxModel.K;
		end_time = taxModel.MaxHours * 3600;
		// MinHours minus one, in hours; it is scaled to seconds at the progress-line step, and the
		// first models (ID 1 or lower) start at zero.
		start_time = (taxModel.MinHours-1);

		if (taxModel.ID <= 1)
			start_time = 0;
		float sec = (end_time - seconds_passed);
		if (sec < 0)
			sec = 0;
		SecondsToNextPeriod = sec;

		TaxesPerHour = Storage.Instance.GetTotalIncome();

		GeneralScienceBranch branch = BalanceController.Instance.GetGeneralBranch(2);
		// Branch 2's bonus applies only once it has progress; the upgrade at Progress-1 is the
		// latest unlocked one, and a RewardValue of 0.2 multiplies income by 1.2.
		if(branch.Progress > 0) {
			GeneralUpgrade upgrade = branch.GetUpgradeByIndex(branch.Progress-1);
			float value = upgrade.RewardValue;
			TaxesPerHour = TaxesPerHour * (1 + value);
		}
		TaxesPerHourBest = TaxesPerHour;
		TaxesPerHour = TaxesPerHour * koef;

		if (progress < 0)
			progress = 0;

		// Accrued taxes are the periods elapsed times the hourly rate, truncated to a whole
		// number.
		CurrentTaxesAmount = (int)(progress * TaxesPerHour);
		if (CurrentTaxesAmount < 0)
			CurrentTaxesAmount = 0;

		// Time is capped at the window end so the progress fraction cannot exceed 1.
		if (seconds_passed > end_time )
		{
			seconds_passed = end_time;
		}
		float progress_line = (seconds_passed - start_time * 3600);
		if (progress_line < 0)
			progress_line =  0;
		TaxesProgress = progress_line / end_time;

		// The progress bar stays empty until at least one whole unit of tax has accrued.
		if (CurrentTaxesAmount < 1) {
			TaxesProgress = 0;
		}

		IsCanCollect();

		// Listeners are not notified while a battle is running.
		if(OnTaxesChanged != null && !InBattle) {
			OnTaxesChanged();
		}
	}

	/// <summary>
	/// Zeroes the displayed tax state and notifies listeners unless a battle is running.
	/// </summary>
	public void ResetTaxes()
	{
		TaxesProgress = 0;
		CurrentTaxesAmount = 0;
		if(OnTaxesChanged != null && !InBattle) {
			OnTaxesChanged();
		}
	}


	void OnApplicationPause(bool pauseStatus)
	{
		// проверяем что сцена загружена и пуши могли быть настроены
		if(!isCompleteLoaded) return;

		// On resume, a restart is triggered if OnlineBuffer says relogin is due; on pause, the
		// current server time is stored as the last login. Either way the notifications are
		// rebuilt.
		if(!pauseStatus) {

			if(OnlineBuffer.isTimeToRelogin()) {
				ServerController.Instance.PressRestart();
			}
		} else {
			OnlineBuffer.LastUserLogin = OnlineBuffer.ServerTime;
		}
		PrepareLocalPush();
	}

	void OnApplicationQuit()
	{
		PrepareLocalPush();
	}
	bool isCompleteLoaded = false;
	/// <summary>
	/// Rebuilds every local notification from the current game state; an exception anywhere stops
	/// the remaining scheduling and is only logged.
	/// </summary>
	void PrepareLocalPush()
	{
		try
		{
		if (startPushCheck)
		                 	{ 
			                	//отменяем ранее отправленные пуши если они были
			                	AndroidNotifications.cancelAll();

							//проверяем очки опыта - если они не полные - уведомляем игрока когда они придут в норму
			                   if (Player.Instance.QuestPoints < Player.MaxQuestPoints) {
				                   
				                   // Worked example: with a maximum of 10 quest points and 7 held,
				                   // 3 are missing, so the delay is the running quest timer plus
				                   // two cooldowns.
				                   LastUpdateTime = Time.realtimeSinceStartup;
				                   int QuestPointsRest = Player.MaxQuestPoints - Player.Instance.QuestPoints;
				                   // рассчитываем кол-во минут до докачки ОП
				                   int playerQuestPoint = BalanceController.QuestPointCooldown * (QuestPointsRest - 1);
				                   Interface.Instance.DebugOutToConsole(0 , "playerQuestPoint " + playerQuestPoint);

				                   int deltaTimer = QuestController.Instance.GetQuestTimer() + playerQuestPoint;
				                   TimeSpan timeToCharge = Interface.GetTimeSpan(deltaTimer);
				                   int ID          = 1;
				                   string title    = "Hero Rush";
				                   string description   = TextController.Instance.getText("Notification_QP");

				                   NotificationBuilder builder = new NotificationBuilder(ID, title, description);				                   
				                   builder.setDelay(timeToCharge); 				                   
				                   builder.setSmallIcon("ic_stat_av_new_releases"); 				                   
				                   builder.setLargeIcon("ic_launcher"); 				                   
				                   builder.setAutoCancel(true);				                   
				                   AndroidNotifications.scheduleNotification(builder.build());
				                   Interface.Instance.DebugOutToConsole (0,"AndroidNotifications Hours"+ timeToCharge.Hours + " min " + timeToCharge.Minutes + " sec "+ timeToCharge.Seconds);

							}
				                
				                // A player who has not joined the league is reminded after a fixed
				                // 24 hours.
				                if (!LeagueController.Instance.isJoined()) {				                	
				                    TimeSpan timeReadyTournament = new TimeSpan(24,0,0);				                   
				                   
				                    int ID          = 2;
				                    string title    = "Hero Rush";
				                    string description   = TextController.Instance.getText("Notification_TMS");	
				                   NotificationBuilder builder = new NotificationBuilder(ID, title, description);
				                   builder.setDelay(timeReadyTournament); 				                   
				                   builder.setSmallIcon("ic_stat_av_new_releases"); 				                   
				                   builder.setLargeIcon("ic_launcher"); 				                   
				                   builder.setAutoCancel(true);				                   
				                   AndroidNotifications.scheduleNotification(builder.build());
				                   Interface.Instance.DebugOutToConsole (0,"AndroidNotifications Hours"+ timeReadyTournament.Hours + " min " + timeReadyTournament.Minutes + " sec "+ timeReadyTournament.Seconds);
								}

				               //проверяем тайминг подготовки к турниру  
				               if (LeagueController.TournamentState == 1 && LeagueController.BattlesLeft == 0  ) {
				                      
				                       // Preparation phase (state 1) with no battles left: this
				                       // notification fires when the league timer runs out.
				                       int deltaTimer = LeagueController.Instance.GetLeagueTimer();
				                       TimeSpan timeReadyTournament = Interface.GetTimeSpan(deltaTimer);

				                       int ID          = 3;
				                       string title    = "Hero Rush";
				                       string description   = TextController.Instance.getText("Notification_TStart");				                   
				                       NotificationBuilder builder = new NotificationBuilder(ID, title, description);				                   
				                       builder.setDelay(timeReadyTournament); 				                   
				                       builder.setSmallIcon("ic_stat_av_new_releases"); 				                   
				                       builder.setLargeIcon("ic_launcher"); 				                   
				                       builder.setAutoCancel(true);				                   
				                       AndroidNotifications.scheduleNotification(builder.build());
				               Interface.Instance.DebugOutToConsole (0,"AndroidNotifications Hours"+ timeReadyTournament.Hours + " min " + timeReadyTournament.Minutes + " sec "+ timeReadyTournament.Seconds);

								}

				                   //проверяем тайминг окончания  турнира 
				                   if (LeagueController.TournamentState == 2 && LeagueController.BattlesLeft >= 0 ) {
				                      
				                       // State 2: the league timer counts down to the tournament
				                       // end, announced with the end text.
				                       int deltaTimer = LeagueController.Instance.GetLeagueTimer();
				                       TimeSpan timeReadyTournament   = Interface.GetTimeSpan(deltaTimer);
				                       int ID          = 3;
				                       string title    = "Hero Rush";
				                       string description   = TextController.Instance.getText("Notification_TEnd");				                   
				                       NotificationBuilder builder = new NotificationBuilder(ID, title, description);				                   
				                       builder.setDelay(timeReadyTournament); 				                   
				                       builder.setSmallIcon("ic_stat_av_new_releases"); 				                   
				                       builder.setLargeIcon("ic_launcher"); 				                   
				                       builder.setAutoCancel(true);				                   
				                       AndroidNotifications.scheduleNotification(builder.build());
				                    Interface.Instance.DebugOutToConsole (0,"AndroidNotifications Hours"+ timeReadyTournament.Hours + " min " + timeReadyTournament.Minutes + " sec "+ timeReadyTournament.Seconds);

							}

				                   //пушим окончание турнира и старт подготовки для участия
				               if (LeagueController.TournamentState == 1 && LeagueController.BattlesLeft == 0 ) {
				                       int deltaTimer = LeagueController.Instance.GetLeagueTimer();
				               // Fires at 48 hours minus the league timer; a timer of 6 hours
				               // gives 42 hours.
				               TimeSpan timeReadyTournament   = new TimeSpan(24,0,0) - Interface.GetTimeSpan(deltaTimer) + new TimeSpan(24,0,0);
				                       int ID          = 4;
				                       string title    = "Hero Rush";
				                       string description   = TextController.Instance.getText("Notification_TEnd");				                   
				                       NotificationBuilder builder = new NotificationBuilder(ID, title, description);				                   
				                       builder.setDelay(timeReadyTournament); 				                   
				                       builder.setSmallIcon("ic_stat_av_new_releases"); 				                   
				                       builder.setLargeIcon("ic_launcher"); 				                   
				                       builder.setAutoCancel(true);				                   
				                       AndroidNotifications.scheduleNotification(builder.build());
				                   Interface.Instance.DebugOutToConsole (0,"AndroidNotifications Hours"+ timeReadyTournament.Hours + " min " + timeReadyTournament.Minutes + " sec "+ timeReadyTournament.Seconds);

							}
					        }

			}catch(Exception) {
				Debug.Log("Analytics exception");
			}
	}

	public void ToBattleScene()
	{
        Interface.Instance.CloseAllWindows();
        SoundController.Instance.PauseMusic();
        // Starting the coroutine by name lets it also be stopped by name; music is paused and
        // windows closed before the battle scene loads.
        StartCoroutine("LoadBattleScene");
	}

	public IEnumerator LoadBattleScene()
	{
		// Waits until the end of the current frame, then loads "battle" additively so the main
		// scene stays loaded beneath it.
		yield return new WaitForEndOfFrame ();
		UnityEngine.SceneManagement.SceneManager.LoadScene("battle", UnityEngine.SceneManagement.LoadSceneMode.Additive);
	
	}

	public void UpdateLoading()
	{
	}

	public void StartHire(int location_id)
	{   
		// The interface enters the request-creation state before the server call is sent.
		Interface.Instance.SetHireState(HireState.REQUEST_CREATION);
		ServerController.Instance.HireStart(location_id);
	}

	/// <summary>
	/// Returns true when any UI object under the pointer has a name that exactly matches any name
	/// in NameList.
	/// </summary>
	public bool isObjectSelected(string[] NameList)
	{
        // Create a pointer event data with null for it's/parent object.
        PointerEventData pData = new PointerEventData(EventSystem.current);
        // Set the pointer event position to the current cursor/touch position.
        pData.position = Input.mousePosition;

        // RaycastAll fills this list with every UI object under the pointer, in the order the
        // EventSystem sorts them.
        List<RaycastResult> hits = new List<RaycastResult>();
        // Cast out into the world and see what UI it hits
        EventSystem.current.RaycastAll(pData, hits);

        foreach (RaycastResult rr in hits) {
			foreach (string Name in NameList)
				if (rr.gameObject.name == Name)
                    return true;
        }
		return false;
	}

	/// <summary>
	/// Returns the first hit whose name equals need_name; result is null whenever false is
	/// returned.
	/// </summary>
	public bool IsObjectSelected(string need_name, out GameObject result)
	{
        // Create a pointer event data with null for it's/parent object.
        PointerEventData pData = new PointerEventData(EventSystem.current);
        // Set the pointer event position to the current cursor/touch position.
		pData.position = Input.mousePosition;

        List<RaycastResult> hits = new List<RaycastResult>();
		// Cast out into the world and see what UI it hits
		EventSystem.current.RaycastAll(pData, hits);
		foreach (RaycastResult rr in hits) {
			if (rr.gameObject.name == need_name)
            {
				result = rr.gameObject;
				return true;
            }
		}
		result = null;
		return false;
	}

	/// <summary>
	/// Returns the ListMember on the first hit object that carries one, checking only the hit
	/// object itself and not its parents, or null when none does.
	/// </summary>
	public ListMember GetSelectedMember()
	{
        // Create a pointer event data with null for it's/parent object.
        PointerEventData pData = new PointerEventData(EventSystem.current);
        // Set the pointer event position to the current cursor/touch position.
        pData.position = Input.mousePosition;

        List<RaycastResult> hits = new List<RaycastResult>();
        // Cast out into the world and see what UI it hits
        EventSystem.current.RaycastAll(pData, hits);

        foreach (RaycastResult rr in hits) {
			if(rr.gameObject.GetComponent<ListMember>() != null) {
				return rr.gameObject.GetComponent<ListMember>();
			}
        }
		return null;
	}

	private void restartApplication() 
	{		
	}
}
