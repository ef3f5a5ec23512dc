/*
 * Runs the class advancement screen for the hero selected in Interface. On enable it fills the two
 * ClassCard entries with the hero's next sub-classes from its branch, preselects the first card
 * and draws the hero's level, name, current class and selected class. Cards call Refresh,
 * SelectCard and UpdateWindow when clicked, and Engage spends crystals and asks the server for the
 * class change. The window closes itself when MainController reports a profile change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ClassWindow : MonoBehaviour {

	public static ClassWindow Instance;

	public List<ClassCard> CardList;

	public Text LvlLabel;
	public Text NameLabel;
	public Text ClassLabel;
	public Text NextClassLabel;

	public GameObject AdvanceButton;

	public Hero CurrentHero;

	public GameObject Shield;
	public Transform ShieldPoint1;
	public Transform ShieldPoint2;

	public Image SelectRect;

	void Awake ()
	{
		// Only the first instance becomes the singleton. Card indices 0 and 1 are the ones
		// SelectCard handles.
		if( Instance == null )
		{
			Instance = this;
			CardList[0].Index = 0;
			CardList[1].Index = 1;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		MainController.OnProfileChanged += CloseWindow;
	}

	void OnDestroy ()
	{
		MainController.OnProfileChanged -= CloseWindow;
	}

	public SubClass SelectedClass;
	public bool isSelected = false;


	void OnEnable()
	{
		CurrentHero = Interface.Instance.SelectedHero;
		Player.Instance.UpdateHeroParameters();

		AdvanceButton.SetActive(false);

		LoadSubClasses();

		SelectedClass = CardList[0].GetClass();

		SelectCard(0);

		UpdateWindow();
	}

	public void CloseWindow()
	{
		// this != null uses Unity's overloaded check, so a destroyed window that is still
		// subscribed does nothing.
		if ( this != null )
		{
			if ( this.gameObject.activeInHierarchy )
			{
				Interface.Instance.CloseClassWindow();
			}
		}
	}

	public void UpdateWindow()
	{
		if ( this != null )
		if ( this.gameObject.activeInHierarchy )
		{
			if ( CurrentHero != null )
			{
				LvlLabel.text = CurrentHero.Level.ToString();
				NameLabel.text = TextController.Instance.getText(CurrentHero.Name);
								
				SubClass Current = BalanceController.Instance.getSubClass( 
					CurrentHero.BasicClass,
					CurrentHero.HeroSubClass);
				
				// A sub-class of 0 shows the basic class name instead of a sub-class name.
				if ( CurrentHero.HeroSubClass == 0 )
				{
					ClassLabel.text = TextController.Instance.getText(
						Current.BasicName);
				}else
				{
					ClassLabel.text = TextController.Instance.getText(
						Current.ClassName);
				}
				
				if ( SelectedClass != null )
				{
					NextClassLabel.text = TextController.Instance.getText(
						SelectedClass.ClassName);

					AdvanceButton.SetActive(true);
				}else
				{
					NextClassLabel.text = string.Empty;
					AdvanceButton.SetActive(false);
				}
			}
		}
	}
	
	void LoadSubClasses ()
	{
		Branch b = BalanceController.Instance.getBranch(CurrentHero.BasicClass);
		
		if ( b != null )
		{
			// Branch index i picks one of two next classes. When none exists or outof is set, the
			// card gets class (0,0) and a log entry is sent.
			for ( int i = 0 ; i < 2 ; i++ )
			{
				ClassCard Card = CardList[i];
				bool outof = false;
				SubClass NextClass = b.GetNextClass(CurrentHero.HeroSubClass,i,out outof);
				
				
				
				
				if ( NextClass != null && !outof)
				{
					Card.SetClass((int)NextClass.BasicClass,(int)NextClass.ID);
					Card.CurrentHero = CurrentHero;
					Card.UpdateWindow();
				}else
				{
					// No basic class 0, so the card holds no class and cannot be chosen.
					Card.SetClass(0,0);
					ServerController.Instance.SendLog(2,"Class Not Finded: Out of Class ID",false);
				}
				
				
			}
		}
	}

	public void SelectCard( int index )
	{
		if ( index == 0 )
		{
			Shield.transform.SetParent(ShieldPoint1);
			Shield.transform.localPosition = Vector3.zero;
		

			SelectRect.transform.SetParent(CardList[0].transform);
			SelectRect.transform.SetSiblingIndex(1);
			SelectRect.transform.localPosition = new Vector3(0,-31.9f,0);

		}else if ( index == 1 )
		{
			Shield.transform.SetParent(ShieldPoint2);
			Shield.transform.localPosition = Vector3.zero;

			SelectRect.transform.SetParent(CardList[1].transform);
			SelectRect.transform.SetSiblingIndex(1);
			SelectRect.transform.localPosition = new Vector3(0,-31.9f,0);

		}
	}

	public void Refresh(int card_code)
	{
		foreach( ClassCard c in CardList )
		{
			// Cards are told apart by GetHashCode, so every card except the one that sent its code
			// is deselected.
			if (c.GetHashCode()!=card_code)
			{
				c.Deselect();
			}
		}
	}


	public void Engage()
	{
		if ( SelectedClass != null )
		{
			int price = (int)SelectedClass.Price;
			
			// Crystals are spent locally before the server call. If the player is short, the
			// missing amount is shown: a price of 50 with 30 crystals shows 20.
			if ( price <= Player.Instance.Crystals )
			{
				Player.Instance.SpendCrystals(price);
				
				ServerController.Instance.ClassUp(CurrentHero.ID,(int)SelectedClass.ID);
			}else
			{
				int left = price - (int)Player.Instance.Crystals;
				
				Interface.Instance.ShowNeedResource(left, ResourceType.Crystals);
			}
		}
	}

	public void Back()
	{
		Interface.Instance.CloseClassWindow();
		Interface.Instance.OpenHeroWindow(CurrentHero);
	}
}
