/*
 * Horizontal scrolling list of hire types built on MemberList, with one HireCard per type and four
 * visible at a time. Selecting an unlocked card starts a paid search if the player has enough
 * gold, and otherwise shows the shortfall. The hire count is reloaded from balance data on each
 * enable, and scrolling is disabled during the tutorial.
 */
using UnityEngine;
using UnityEngine.UI;


public class HireWindow : MemberList {
	public static HireWindow Instance;
	/// <summary>
	/// Position of the first card. CardOffset is the spacing between cards.
	/// </summary>
	public Vector3 Left = new Vector3(0, 83,0);
	public float CardOffset = 44;
	public float RightOffset = 10;
	public Color SelectedColor;
	
	int VisibleMembers = 4;
	/// <summary>
	/// Replaced by the balance count in both Start and OnEnable.
	/// </summary>
	int HireCount = 15;

	void Awake()
	{
		if(Instance == null)
		{
			Instance = this;
		}
	}
	
	// Use this for initialization
	void Start () 
	{

		HireCount = BalanceController.Instance.GetHireCount();


		// Subscribes once, in Start. OnEnable runs before Start on first activation, so the first
		// show loads the list twice.
		OnSelect += OnMemberSelect;		
		SetParametersHorizontal(Left, CardOffset, VisibleMembers);
		SetRightOffset(RightOffset);
		UpdateList();
		UpdateWindow();



		if(TutorialController.InProgress)
			DisableScroll();
	}
	
	void OnEnable()
	{
		HireCount = BalanceController.Instance.GetHireCount();
		UpdateList();
		UpdateWindow();
		ResetAll();
	}


	void UpdateList()
	{
		Load(HireCount);
	}

	public void DisableScroll()
	{
		SlideArea.enabled = false;
	}

	public void EnableScroll()
	{
		SlideArea.enabled = true;
	}
	
	public void UpdateWindow()
	{
		
	}
	
	public void OnScroll(Vector2 dir)
	{
		OnScroll(dir, HireCount);
	}



	/// <summary>
	/// The cast assumes every member of this list is a HireCard. Locked cards only log a message.
	/// </summary>
	public void OnMemberSelect(ListMember member)
	{
		HireCard hc = (HireCard)member; 

		//Task is unlock
		if(hc.IsUnlocked())
		{
			StartHiring(hc.CurrentHire);
		}
		else
		{
			Debug.Log("Locked");
		}



	}


	public void StartHiring(HireStat SelectedType)
	{


		// For example, a search price of 300 with 120 gold asks for 180 more gold.
		if((int)SelectedType.SearchPrice <= (int)Player.Instance.Gold)
		{
			// The chosen hire type is recorded before the window closes and the hire starts.
			MainController.Instance.HireLocation = SelectedType.ID;
			Interface.Instance.closeHireWindow();
			MainController.Instance.StartHire((int)SelectedType.ID);
			// Finishes tutorial step 9 when the search starts during that step.
			if(TutorialController.InProgress && TutorialController.Step == 9)
			{
				TutorialController.Instance.FinishStep(9);
			}
		}
		else
			Interface.Instance.ShowNeedResource((int)SelectedType.SearchPrice - (int)Player.Instance.Gold, ResourceType.Gold);
	}
	

	public void CloseWindow()
	{
		Interface.Instance.closeHireWindow();
	}
}
