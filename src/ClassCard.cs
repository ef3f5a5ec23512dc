/*
 * One selectable card in the class advancement window, showing a possible next sub-class for the
 * hero. ClassWindow calls SetClass, sets CurrentHero and then calls UpdateWindow, which fills the
 * hero preview, up to three stat bonuses, the name, the price and the icon. Select reports the
 * choice back to ClassWindow, which deselects the other cards and moves the highlight.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClassCard : MonoBehaviour {

	public Text ClassLabel;
	public Image ClassIcon;

	public Text Bonus1;
	public Text Bonus2;
	public Text Bonus1Desc;
	public Text Bonus2Desc;
	public Text Bonus3;

	public Image BonusIcon1;
	public Image BonusIcon2;
	public Image BonusIcon3;

	public Text PriceLabel;
	public Text ClassDesc;

	private Vector3 HeroScale = new Vector3(0.7f,0.7f,1.0f);

	
	private float PanelPos1 = -94.0f;
	private float PanelPos2 = -70.0f;

	private ButtonState ButtonStates;
	private Image Background;

	public Transform HeroPlace;

	/// <summary>
	/// Reset on every enable. Select pushes its class to ClassWindow only while this is false, so a
	/// second click just refreshes the window.
	/// </summary>
	private bool selected = false;
	private SubClass CurrentClass;
	public ImageSwitcher EffectSwitcher;

	public int Index = 0;

	public HeroProfile ProfileObject;

	public GameObject BonusPanel1;
	public GameObject BonusPanel2;
	public GameObject ParamPanel;
	
	public Hero CurrentHero;
	
	// Use this for initialization
	void Start ()
	{
		


	}

	public void OnEnable()
	{
		ButtonStates = GetComponent<ButtonState>();
		Background = GetComponent<Image>();
		Deselect();
	}
	
	public void Select()
	{
		if ( !selected )
		{
			selected = true;
			ClassWindow.Instance.isSelected = true;
			ClassWindow.Instance.SelectedClass = CurrentClass;
			ClassWindow.Instance.Refresh(this.GetHashCode());
			ClassWindow.Instance.SelectCard(Index);
		}
		ClassWindow.Instance.UpdateWindow();
	}

	public void Deselect()
	{
		selected = false;
	}

	public SubClass GetClass()
	{
		return CurrentClass;
	}

	/// <summary>
	/// UpdateWindow skips all drawing when the looked-up class is null.
	/// </summary>
	public void SetClass(int basic,int classID)
	{
		CurrentClass = BalanceController.Instance.getSubClass(basic,classID);
	}

	public void UpdateWindow()
	{
		if ( CurrentClass != null )
		{
			// The switcher state is the basic class minus one; values below 1 leave the switcher
			// unchanged.
			int basicID = (int)CurrentClass.BasicClass;
			int id = basicID - 1;

			if ( id >= 0 )
			{
				EffectSwitcher.SetState(id);
			}
			
			ProfileObject.SetScale(HeroScale);
			// Heroes with RareLevel 4 or more pass true as the third argument.
			ProfileObject.UpdateProfile(CurrentClass,Enums.ProfileType.Dynamic,
				(CurrentHero.RareLevel>=4));
			
			BonusEffect effects = BalanceController.Instance.GetClassBonus((int)CurrentClass.ID);
			
			int count = effects.GetCount();
			
			// With one or two bonuses the parameter panel moves to a fixed height; with none or
			// three it keeps its position.
			if ( count == 1 )
			{
				Vector2 panelPos = ParamPanel.transform.localPosition;
				panelPos.y = PanelPos1;
				
				ParamPanel.transform.localPosition = panelPos;
			}
			
			if ( count == 2 )
			{
				Vector2 panelPos = ParamPanel.transform.localPosition;
				panelPos.y = PanelPos2;
				
				ParamPanel.transform.localPosition = panelPos;
			}
			
			if ( count > 0 )
			{
				StatNode effect = effects.GetEffectAtIndex(0);
				
				// Values are fractions shown as percent, so 0.5 becomes "+50%".
				Bonus1.text = "+" + (effect.Value*100 + "%");
				BasicStat stat1 = BalanceController.Instance.GetStat((int)effect.ID);
				
				if ( stat1 != null )
				{
					Bonus1Desc.text = TextController.Instance.getText(stat1.Name);
				}
				
				Sprite icon1 = Storage.Instance.GetStatIcon((int)effect.ID);
				
				if ( icon1 != null )
				{
					BonusIcon1.sprite = icon1;
				}
				
				BonusPanel1.SetActive(true);
			}else
			{
				BonusPanel1.SetActive(false);
			}

			
			if ( count > 1 )
			{
				StatNode effect = effects.GetEffectAtIndex(1);
				
				Bonus2.text = "+" + (effect.Value*100 + "%");
				BasicStat stat2 = BalanceController.Instance.GetStat((int)effect.ID);
				
				if ( stat2 != null )
				{
					Bonus2Desc.text = TextController.Instance.getText(stat2.Name);
				}
				
				Sprite icon2 = Storage.Instance.GetStatIcon((int)effect.ID);
				
				if ( icon2 != null )
				{
					BonusIcon2.sprite = icon2;
				}
				
				BonusPanel2.SetActive(true);
			}else
			{
				BonusPanel2.SetActive(false);
			}			
			
			if ( count > 2 )
			{
				// The third bonus sets only its value and icon; no description is looked up and no
				// panel is toggled for it.
				StatNode effect = effects.GetEffectAtIndex(2);
				
				Bonus3.text = "+" + (effect.Value*100 + "%");
				
				Sprite icon3 = Storage.Instance.GetStatIcon((int)effect.ID);
				
				if ( icon3 != null )
				{
					BonusIcon3.sprite = icon3;
				}
			}			
			
			string cname =  TextController.Instance.getText(CurrentClass.ClassName);
			ClassLabel.text = TextController.MakeEnter(cname);
			PriceLabel.text = CurrentClass.Price.ToString();			
			
			Sprite icon = 
				Storage.Instance.GetClassIcon((int)CurrentClass.ID);
			
			if ( icon != null )
			{
				ClassIcon.sprite = icon;
				ClassIcon.SetNativeSize();
			}
		}
	}
}
