/*
 * Shows the clan war window: war state and score, daily clan tax and region bonuses. UpdateWindow
 * rebuilds every label and button from ClanWarController, ClanController and server time, and runs
 * on enable and on each ClanWarController.OnDataUpdate. FixedUpdate refreshes the day countdown
 * about once a second while showTimer is set, and requests fresh war data about every 15 seconds.
 * Stage is written by UpdateWindow and decides whether StartWar searches for a war or only shows a
 * waiting text.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ClanWarMap : MonoBehaviour {

	public Text Clan1Name;
	public Text Clan2Name;
	public Text CountLabel;
	public Text IncomeGoldLabel;
	public Text IncomeCrystalLabel;
	public Text IncomeGoldDay;
	public Text IncomeCrystalDay;
	public Text WarForGoldLabel;
	public Text WarForCrystalLabel;
	public Text ClanWarStatus;
	
	public Text DescriptionLabel;
	public Text DescriptionLabel2;

	public ColorBar TaxBar;
	public ColorBar DayBar;

	public GameObject StartWarButton;
	public Text StartWarLabel;
	public GameObject NextBattleButton;

	public GameObject ClanWarScores;

	public Image CollectButton;
	/// <summary>
	/// Written only by UpdateWindow; Collect sends the tax request only while it is true.
	/// </summary>
	private bool CanCollect = false;

	private string TimerString = string.Empty;
	/// <summary>
	/// UpdateWindow clears it when there is no war or the war has finished, and FixedUpdate then
	/// hides DescriptionLabel2.
	/// </summary>
	private bool showTimer = true;

	private float LastUpdateTime = 0;
	private float LastWarUpdate = 0;
	private TimeSpan TimeLeft;

	/// <summary>
	/// 0 is the start state, 1 means waiting for an opponent clan, 2 means war phase 1; StartWar
	/// only tests for 1.
	/// </summary>
	private int Stage = 0;

	// Use this for initialization
	void Start ()
	{
		// Subscribed once in Start and removed only in OnDestroy, so server war updates keep
		// refreshing this window.
		ClanWarController.OnDataUpdate += UpdateWindow;
	}

	void OnDestroy ()
	{
		ClanWarController.OnDataUpdate -= UpdateWindow;
	}
	
	public void Close()
	{
		Interface.Instance.CloseClanWarMap();
	}
	
	public void Back()
	{
		Interface.Instance.CloseClanWarMap();
		Interface.Instance.OpenClanWarList();
	}

	public void Collect()
	{
		if ( CanCollect )
		{
			ServerController.Instance.CollectClanTax();
		}
	}

	public void StartWar()
	{
		// While waiting for an opponent, a click only shows a text. Otherwise ranks 3 and 4 start
		// a search and other ranks get a message window.
		if ( Stage != 1 )
		{
			if ( ClanController.CurrentRank == 3 ||
			    ClanController.CurrentRank == 4  ) 
			{
				ServerController.Instance.SearchClanWar();
			}else
			{
				string msg = TextController.Instance.getText("War_Stage.0.message");
				Interface.Instance.ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage,msg);
			}
		}else
		{
			string msg = TextController.Instance.getText("War_Stage.1.message");
			DescriptionLabel.text = msg;
		}
	}

	void OnEnable()
	{
		// Resetting LastWarUpdate delays the next periodic poll by 15 seconds, while UpdateWindow
		// draws the cached data right away.
		ServerController.Instance.UpdateClanWar();
		LastWarUpdate = Time.time;
		UpdateWindow();
	}

	public void FixedUpdate()
	{
		if ( Time.time - LastUpdateTime > 1.0f )
		{
			LastUpdateTime = Time.time;

			if ( showTimer )
			{
				DescriptionLabel2.gameObject.SetActive(true);
				UpdateTimer();
			}else
			{
				DescriptionLabel2.gameObject.SetActive(false);
			}
		}

		if ( Time.time - LastWarUpdate > 15.0f )
		{
			LastWarUpdate = Time.time;
			ServerController.Instance.UpdateClanWar();
		}
	}

	/// <summary>
	/// Counts down to the next whole day of server time, which is tsNow.Days+1 with zero hours. For
	/// example, 3 days 05:00:00 gives a boundary of 4 days and a TimeLeft of 19:00:00, shown after
	/// the Label_TimeLeft text. UpdateWindow also reads TimeLeft after calling this.
	/// </summary>
	public string UpdateTimer()
	{

		TimeSpan tsNow = Interface.GetTimeSpan(OnlineBuffer.ServerTime);
		
		TimeSpan tsBeginNextDay = new TimeSpan(tsNow.Days+1,0,0,0);
		
		TimeLeft = tsBeginNextDay.Subtract(tsNow);
		
		if ( TimeLeft.TotalSeconds > 0 )
		{
			TimerString = TimeLeft.Duration().ToString();

			string timestr = TextController.Instance.getText("Label_TimeLeft");
			timestr = timestr + "  " + TimerString;

			DescriptionLabel2.text = timestr;
		}else
		{
			TimerString = "00:00:00";
			string timestr = TextController.Instance.getText("Label_TimeLeft");
			timestr = timestr + "  " + TimerString;
			
			DescriptionLabel2.text = timestr;
		}


		return TimerString;
	}

	public void UpdateWindow()
	{
		if ( ClanWarController.Instance.IsHasClanWarNow() )
		{
			// A zero ID on either side means there is no opponent yet: Stage 1, the disabled
			// material on the start button and the waiting texts.
			if ( ClanWarController.Instance.ClanID2 == 0 || ClanWarController.Instance.ClanID1 == 0 )
			{
				Stage = 1;

				NextBattleButton.SetActive(false);
				ClanWarScores.SetActive(false);
			
				string statusmsg = TextController.Instance.getText("Label_WaitClan");
				ClanWarStatus.text = statusmsg;
				ClanWarStatus.gameObject.SetActive(true);

				StartWarLabel.text = TextController.Instance.getText("Label_Waiting");
				StartWarButton.GetComponent<Image>().material = Interface.Instance.DisabledMaterial;

				string txt = TextController.Instance.getText("War_Stage.1");
				DescriptionLabel.text = txt;
			}else
			{
				ClanWarStatus.gameObject.SetActive(false);
				StartWarButton.SetActive(false);
				
				if ( ClanWarController.Instance.Clan1 != null )
				{
					Clan1Name.text = ClanWarController.Instance.Clan1.Name;
				}
				
				if ( ClanWarController.Instance.Clan2 != null )
				{
					Clan2Name.text = ClanWarController.Instance.Clan2.Name;
				}
				
				CountLabel.text = string.Empty  + 
					ClanWarController.Instance.Clan1Score + ":" +
						ClanWarController.Instance.Clan2Score;

				ClanWarScores.SetActive(true);
				
				// Phase 1 shows the next-battle button greyed, not interactable and with the
				// countdown. Any other phase of an unfinished war makes the button clickable.
				if ( ClanWarController.Instance.Phase == 1 )
				{
					Stage = 2;
					NextBattleButton.GetComponent<Image>().material = Interface.Instance.DisabledMaterial;
					NextBattleButton.GetComponent<Button>().interactable = false;
					NextBattleButton.SetActive(true);
					UpdateTimer();
					showTimer = true;

					string txt = TextController.Instance.getText("War_Stage.2");
					DescriptionLabel.text = txt;
				}else
					if ( !ClanWarController.Instance.isWarFinished() )
					{

						NextBattleButton.SetActive(true);
						NextBattleButton.GetComponent<Button>().interactable = true;
						NextBattleButton.GetComponent<Image>().material = null;

						showTimer = true;
						UpdateTimer();

						string txt = TextController.Instance.getText("War_Stage.3");
						DescriptionLabel.text = txt;
					}else
					{
						// TimeLeft is refreshed first. A finished war goes back to the start state
						// once TimeLeft is no longer positive or Phase is 3; otherwise the
						// countdown stays and the next-battle button is hidden.
						UpdateTimer();
						if ( TimeLeft.TotalSeconds <= 0 || ClanWarController.Instance.Phase == 3 )
						{
							Stage = 0;
							showTimer = false;
							StartWarButton.SetActive(true);
							StartWarButton.GetComponent<Button>().interactable = true;
							StartWarButton.GetComponent<Image>().material = null;

							string txt = TextController.Instance.getText("War_Stage.0");
							DescriptionLabel.text = txt;
						}else
						{
							showTimer = true;
							NextBattleButton.SetActive(false);
						}
					}
			}
		}else
		{
			// No war: the start button gets the enabled look only for ranks 3 and 4, the same
			// ranks StartWar lets search.
			Stage = 0;
			NextBattleButton.SetActive(false);

			StartWarButton.SetActive(true);

			string txt = TextController.Instance.getText("War_Stage.0");
			DescriptionLabel.text = txt;

			string swstr = TextController.Instance.getText("Label_ClanWarStart");
			StartWarLabel.text = swstr;

			if ( ClanController.CurrentRank == 3 ||
			    ClanController.CurrentRank == 4  ) 
			{
				StartWarButton.GetComponent<Image>().material = null;
			}else
			{
				StartWarButton.GetComponent<Image>().material = Interface.Instance.DisabledMaterial;
			}
			
			
			string statusmsg = TextController.Instance.getText("Label_WaitClanWar");
			ClanWarStatus.text = statusmsg;
			ClanWarScores.SetActive(false);
			ClanWarStatus.gameObject.SetActive(true);

			showTimer = false;
		}

		// The tax part runs in every state. Tax can be collected once per server day: daysPassed
		// compares the whole days of now and of the last collection, and a last time of 0 counts
		// as never collected.
		BalanceController.Instance.UpdateClanIncome();

		int lastIncomeTime = Player.Instance.GetLastClanTaxTime();
		TimeSpan LastIncome = Interface.GetTimeSpan(lastIncomeTime);
		
		TimeSpan CurrentTime = Interface.GetTimeSpan(OnlineBuffer.ServerTime);
		
		bool CanGet = false;
		
		// Pending tax covers at most one day. For example, a last collection on day 10 and now day
		// 12 give 2, which is capped to 1 below.
		int daysPassed = CurrentTime.Days - LastIncome.Days;
		
		if ( daysPassed > 0 || lastIncomeTime==0 )
		{
			CanGet = true;
		}

		if ( daysPassed > 1 )
			daysPassed = 1;

		CanCollect = CanGet;

		if ( CanGet )
		{
			CollectButton.material = null;
			CollectButton.GetComponent<Button>().interactable = true;
		}else
		{
			CollectButton.material = Interface.Instance.DisabledMaterial;
			CollectButton.GetComponent<Button>().interactable = false;
		}

		if ( CanGet )
		{
			TaxBar.SetProgress(1.0f);
		}else
		{
			// Until tax can be collected, the bar follows the time of day: 06:00 is 360 minutes,
			// and 360/1440 = 0.25.
			float minutes = CurrentTime.Hours * 60 + CurrentTime.Minutes;
			
			float barpos = minutes/1440.0f;
			
			TaxBar.SetProgress(barpos);
		}


		if ( ClanController.Instance.ClanID > 0 )
		{
			int lvl = ClanController.Instance.CurrentClan.Level;
			ClanLevelInfo level = Storage.Instance.GetClanLevel(lvl);

			// Rank 4 adds tax_bonus_leader, rank 3 tax_bonus_coleader and any other rank
			// tax_bonus_member. Without a clan, all income labels keep their old text.
			float addBonus = 0.0f;
			
			if ( ClanController.CurrentRank ==4 )
			{
				addBonus = level.tax_bonus_leader;
			}else
				if ( ClanController.CurrentRank == 3 )
				{
					addBonus = level.tax_bonus_coleader;
				}else
				{
					addBonus = level.tax_bonus_member;
				}
			
			int hGold = ClanController.Instance.IncomeHourGold;
			int hCrystal = ClanController.Instance.IncomeHourCrystal;
			
			// Only gold gets the bonus: 200 with a bonus of 0.1 gives (int)(200 * 1.1) = 220.
			hGold = (int)(hGold * (1.0f + addBonus));
			hCrystal = (int)(hCrystal);

			string lang_day = TextController.Instance.getText("Label_Day");

			IncomeGoldDay.text = string.Empty + hGold + "/" + lang_day;
			IncomeCrystalDay.text = string.Empty + hCrystal + "/" + lang_day;
			
			
			
			// A last time of 0 on the same day still shows one day pending. On the same day as a
			// real collection, both sums are 0.
			if ( daysPassed==0 && CanGet)
			{
				daysPassed = 1;
			}
			
			float goldSum = hGold * daysPassed;
			float crystalSum = hCrystal * daysPassed;
			
			IncomeGoldLabel.text = string.Empty + (int)goldSum;
			IncomeCrystalLabel.text = string.Empty + (int)crystalSum;

			int rcount = ClanController.Instance.RegionsCount;
			int next = rcount+1;

			// Shows the minimum bonus of the next region to capture (region count plus one) at the
			// clan's level. A missing region leaves the labels unchanged.
			ClanWarRegion Region = BalanceController.Instance.GetClanWarRegion(next);
			if ( Region!=null )
			{
				RegionBonus bonus = Region.GetBonus(ClanController.Instance.Level);
				WarForGoldLabel.text = string.Empty + bonus.GoldMin;
				WarForCrystalLabel.text = string.Empty + bonus.CrystalMin;
			}

			
		}
		UpdateZonesInfo();
	}

	/// <summary>
	/// DayBar shows how much of six days has passed since region 1 was captured: 3 days gives
	/// 259200/518400 = 0.5, clamped to 1. A capture time of 0 or less counts as now, and clans with
	/// at most one region always see an empty bar.
	/// </summary>
	public void UpdateZonesInfo()
	{
		ClanWarRegion Region = BalanceController.Instance.GetClanWarRegion(1);

		if ( Region != null )
		{
			int regionrent = Region.CaptureTime;
			
			if ( regionrent <= 0 )
			{
				regionrent = OnlineBuffer.ServerTime;
			}
			
			int now = OnlineBuffer.ServerTime;
						
			int past = now - regionrent;
			
			float pos = past / 518400.0f; // seconds for 6 days 
			if ( pos > 1.0f )
			{
				pos = 1.0f;
			}


			if ( ClanController.Instance.RegionsCount <= 1 )
			{
				pos = 0.0f;
			}
				
			DayBar.SetProgress(pos);
		}
	}

	public void NextBattle()
	{
		Interface.Instance.CloseClanWarMap();
		Interface.Instance.OpenClanWarList();
	}
	
}
