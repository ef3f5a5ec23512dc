/*
 * Lets the player trade gold for crystals, or crystals for gold from level 60, within the exchange
 * limit of the current exchange event. SelectGold and SelectCrystals set ExchangeType and call
 * RefreshValues, which resets both sliders and sets their ranges from the limit and the player's
 * funds. OnSliderChange then mirrors the chosen amount into the result slider. PressExchange sends
 * the request; on OnEventFinish the ranges are recomputed and the window closes once the event is
 * performed.
 */
using UnityEngine;
using UnityEngine.UI;

public class TradingWindow : MonoBehaviour
{

	public GameObject GoldButton;
	public GameObject CrystalButton;

	public Slider ExchangeSlider;
	public Slider ResultSlider;
	public Text CurrentValue;
	public Text ResultLabel;

	public Text SourceMin;
	public Text SourceMax;

	public Text ResultMin;
	public Text ResultMax;

	public Text MessageLabel;

	public Image ResultImage;

	public Sprite GoldIcon;
	public Sprite CrystalIcon;

	private int ExchangeValue = 0;
	private int ResultValue = 0;

	/// <summary>
	/// 1 trades gold for crystals and 2 trades crystals for gold; set by SelectGold and
	/// SelectCrystals.
	/// </summary>
	private int ExchangeType = 0;

	private GameEvent CurrentEvent;

	/// <summary>
	/// Gold paid per crystal, and gold received per crystal.
	/// </summary>
	private float GoldToCrystalRate = 1000.0f;
	private float CrystalToGoldRate = 300.0f;

	// Use this for initialization
	void Start ()
	{
		ServerController.OnEventFinish += RefreshValues;
		ServerController.OnEventFinish += CheckFinish;
	}

	void OnDestroy()
	{
		ServerController.OnEventFinish -= RefreshValues;
		ServerController.OnEventFinish -= CheckFinish;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void CheckFinish()
	{
		if ( CurrentEvent!=null && 
		    CurrentEvent.GetEventType() == TypeOfEvent.Exchange )
		{
			if ( CurrentEvent.Performed )
			{
				CloseWindow();
			}
		}
	}

	void OnEnable()
	{
		CurrentEvent = MainController.CurrentEvent;
		
		SelectGold();

		if ( Player.Instance.Level < 60 )
		{
			CrystalButton.SetActive(false);
		}else
		{
			CrystalButton.SetActive(true);
		}
	}
	
	public void OnSliderChange()
	{
		ExchangeValue = (int)ExchangeSlider.value;

		int result = 0;

		// For gold to crystals, the slider counts crystals and the label shows their gold cost: 3
		// gives 3000 gold. For crystals to gold, the slider counts crystals given: 3 gives 900
		// gold.
		if ( ExchangeType == 1 )
		{
			result = ExchangeValue;
		
			int gold = (int)(result*GoldToCrystalRate);

			CurrentValue.text = gold.ToString();
		}else
		{
			result = (int)(ExchangeValue*CrystalToGoldRate);
			CurrentValue.text = ExchangeValue.ToString();
		}
		
		ResultLabel.text = result.ToString();
		ResultSlider.value = result;
		ResultValue = result;
	}

	public void CloseWindow(  )
	{
		Interface.Instance.CloseTradeWindow();
	}

	public void SelectGold()
	{
		ExchangeType = 1;
		GoldButton.GetComponent<TradeButton>().SetSelected(true);
		CrystalButton.GetComponent<TradeButton>().SetSelected(false);
		ResultImage.sprite = CrystalIcon;
		ResultImage.SetNativeSize();

		RefreshValues();
	}

	public void SelectCrystals()
	{

		if ( Player.Instance.Level >= 60 )
		{
			ExchangeType = 2;
			GoldButton.GetComponent<TradeButton>().SetSelected(false);
			CrystalButton.GetComponent<TradeButton>().SetSelected(true);
			ResultImage.sprite = GoldIcon;
			ResultImage.SetNativeSize();
			
			RefreshValues();
		}
	}

	public void RefreshValues()
	{
		if ( CurrentEvent != null )
		{
			int sourceMax = 1;
			int sourceMin = 0;

			int resultMax = 0;

			ExchangeSlider.value = 0;
			ResultSlider.value = 0;
		
			if ( ExchangeType == 1 )
			{
				sourceMax = CurrentEvent.ExchangeLimit;

				// The gold-side cap is the smaller of the event limit and the crystals the player
				// can pay for. For example, 4500 gold buys 4, so with a limit of 10 the slider
				// runs to 4 and the label shows 4000 gold.
				int affordable = (int)(Player.Instance.Gold/GoldToCrystalRate);

				if ( affordable < CurrentEvent.ExchangeLimit )
				{
					sourceMax = affordable;
				}else
				{
					sourceMax = CurrentEvent.ExchangeLimit;
				}

				resultMax = CurrentEvent.ExchangeLimit;

				int goldMax = (int)(sourceMax*GoldToCrystalRate);

				SourceMax.text = goldMax.ToString(); 

				string msg = TextController.Instance.getText("Trader_BuyCrystal");
				msg = msg.Replace("<x>",GoldToCrystalRate.ToString());
				MessageLabel.text = msg; 
			}else
			if ( ExchangeType == 2 )
			{
				sourceMax = CurrentEvent.ExchangeLimit;

				int crystals = Player.Instance.Crystals;
				
				if ( crystals < sourceMax )
				{
					sourceMax = crystals;
				}

				// Crystal side: 5 spendable crystals give a result maximum of 1500 gold.
				resultMax = (int)(sourceMax*CrystalToGoldRate);

				SourceMax.text = sourceMax.ToString(); 

				string msg = TextController.Instance.getText("Trader_BuyGold");
				msg = msg.Replace("<x>",CrystalToGoldRate.ToString());
				MessageLabel.text = msg; 
			}
		
			ExchangeSlider.maxValue = sourceMax;
			ResultSlider.maxValue = resultMax;
		
			SourceMin.text = sourceMin.ToString(); 
			ResultMin.text = sourceMin.ToString(); 
			ResultMax.text = resultMax.ToString(); 
			
		}
	}
	
	public void PressExchange()
	{
		if ( ExchangeValue > 0 )
		{
			if ( CurrentEvent != null )
			{
				if ( ExchangeType == 1 )
				{
					int gold = (int)(ExchangeValue*GoldToCrystalRate);
					ServerController.Instance.ExchangeGoldToCrystals(
						CurrentEvent.DynamicID,gold);
				}else
					if ( ExchangeType == 2 )
				{
					
					// The level check repeats here, so a crystal trade is never sent below level
					// 60.
					if ( Player.Instance.Level >= 60 )
					{
						ServerController.Instance.ExchangeCrystalsToGold(
							CurrentEvent.DynamicID,ExchangeValue);
					}
				}
			}
		}else
		if ( ExchangeType == 1 )
		{
			if ( ExchangeSlider.value > 0 )
			{
				Interface.Instance.ShowNeedResource(
					1000 - (int)Player.Instance.Gold, ResourceType.Gold);
			}
		}
	}	
}
