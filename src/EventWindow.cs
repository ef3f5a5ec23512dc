/*
 * Shows the current battle event: name, description, gold and crystal reward, and difficulty. It
 * is redrawn on enable and when ServerController.OnEventLoaded fires. Attack starts an event
 * battle whose reward is taken from the shown event.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventWindow : MonoBehaviour {

	public static EventWindow Instance;

	public SpriteBar DifficultyBar;
	public Text EventName;
	public Text EventDesc;
	public Text RewardGold;
	public Text RewardCrystal;

	public Text WindowTitle;

	public GameObject SiegeButton;

	public ImageSwitcher EventSwitcher;

	
	void Awake ()
	{
		if( Instance == null )
		{
			Instance = this;
		}
	}

	// Use this for initialization
	void Start ()
	{
		ServerController.OnEventLoaded += UpdateWindow;
	}

	private float Difficulty = 0;
	private bool confirmed = false;

	public void OnEnable(  )
	{
		UpdateWindow();
	}
	
	GameEvent CurrentEvent;

	public void Attack()
	{
		ServerController.Instance.DebugOut(0,"Start Battle Event");
		MainController.CurrentBattle = BattleType.Event;
		
		// Experience is fixed at 0; only the event's gold and crystals become the battle reward.
		MainController.SetBattleReward(
			new Reward {
				Gold = CurrentEvent.GoldReward,
				Crystals = CurrentEvent.CrystalReward,
				Exp = 0 });
		
		Interface.Instance.ToBattle();
	}

	public void Close()
	{
		Interface.Instance.CloseBattleEventWindow();
	}

	public void UpdateWindow()
	{
		// With no current event, CurrentEvent and the labels keep their previous values.
		if ( MainController.CurrentEvent != null )
		{
			CurrentEvent = MainController.CurrentEvent;

			WindowTitle.text = "BATTLE EVENT".ToUpper();

			string name = TextController.Instance.getText(CurrentEvent.EventName);
			EventName.text = name.ToUpper();
			string desc = TextController.Instance.getText(CurrentEvent.EventDesc);
			
			
			EventDesc.text = desc;
			
			RewardGold.text = string.Empty + CurrentEvent.GoldReward;
			RewardCrystal.text = string.Empty + CurrentEvent.CrystalReward;
			
			if ( OnlineBuffer.Instance.EventNPCList != null )
			{
				OnlineBuffer.Instance.LoadNPCHeroes(
					OnlineBuffer.Instance.EventNPCList,false);
			}

			float diffic = OnlineBuffer.Instance.GetDifficultyValue();
			Difficulty = diffic;

			
			// The difficulty is truncated to a whole number before it reaches the bar, so 2.7
			// shows as 2.
			DifficultyBar.SetProgress((int)diffic);
		}
	}
}
