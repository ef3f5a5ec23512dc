/*
 * Runs the hero skill-tree screen. It builds one card per pair of skills, fills the cards from the
 * branch picked by the tabs, and shows the selected card's two skills in a detail panel. The tabs
 * set the static CurrentTree (1 to 5), which UpdateCards and SkillButton both read, so it must
 * change before the cards are refilled. Choosing or unlocking a skill goes to ServerController or
 * ScienceController. The OnScienceUpdate event then refreshes the cards and the panel. Cards,
 * buttons and tabs call back into the screen through the static Instance.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class ScienceSkillListNew : MonoBehaviour 
{
	//Public cards
	public GameObject cardPrefab;
	public Transform cardsContainer;

	[Header("Right Cards")]
	public SkillButton SkillBut1;
	public SkillButton SkillBut2;
	public GameObject SelectRect;
	public Text Skill1Description;
	public Text Skill2Description;
	public Text SkillEffect1;
	public Text SkillEffect2;
	public Checkbox CheckBox1;
	public Checkbox CheckBox2;
	public GameObject RightPanel;
	
	//Current
	public SkillCard CurrentSkills;
	
	int CurrentIndex;
	
	public static ScienceSkillListNew Instance=null;

	public List<SkillTab> TabList = new List<SkillTab>();

	List<SkillCard> CardList = new List<SkillCard>();
	
	public static int CurrentTree;
	
	public Material Class1Mat;
	public Material Class2Mat;
	public Material Class3Mat;
	public Material Class4Mat;
	public Material Class5Mat;
	
	public Material Class1MatSelect;
	public Material Class2MatSelect;
	public Material Class3MatSelect;
	public Material Class4MatSelect;
	public Material Class5MatSelect;
	
	/// <summary>
	/// Tab order gives the branch number: PressTab maps Knight (0) to tree 1 through Magician (4)
	/// to tree 5, and SkillButton picks the Class1 to Class5 materials by that number.
	/// </summary>
	public enum UpgradeTypeNew{Knight, Warrior, Archer, Rogue, Magician}
	
	void Awake ()
	{
		// Only the first instance builds cards and subscribes to server updates. A later copy
		// leaves Instance and the event as they are.
		if(Instance==null)
		{
		Instance=this;
		initList ();
		ServerController.OnScienceUpdate+=OnServerUpdate;	
		}	
	}
	
	
	void OnDestroy()
	{
		ServerController.OnScienceUpdate-=OnServerUpdate;
	}

	/// <summary>
	/// Enabling always resets the screen to the Knight tab, so reopening shows tree 1 whatever tab
	/// was open before.
	/// </summary>
	void OnEnable()
	{
		UpdateWindow ();
		UpdateTabs ();
		PressTab (UpgradeTypeNew.Knight);
	}
	
	void Start ()
	{
		CurrentTree=1;
		// Progress counts the opened cards of tree 1. With progress 3 the preselected card is
		// CardList[2], the last opened one. Progress 0 leaves CurrentSkills unchanged.
		int progress=ScienceController.Instance.getSkillProgress(CurrentTree);
		if(progress>0)
		{
			CurrentSkills=CardList[progress-1];
		}
		
		UpdateCards ();
		UpdateWindow ();
	}
	
	void initList()
	{
		// Each card holds two skills, so a branch of 10 skills gives 5 cards. The size of branch 1
		// sets the card count for every tree.
		int count=BalanceController.Instance.GetSkillBranchSize(1)/2;
		for(int i=0;i<count;i++)
		{
			GameObject go = Instantiate(cardPrefab, Vector3.zero, Quaternion.identity);
			go.transform.SetParent(cardsContainer);
			go.transform.localScale = Vector3.one;
			SkillCard card=go.GetComponent<SkillCard>();
			card.Index=i+1;
			CardList.Add(card);
		}
	}
	
    
	public void OnServerUpdate()
	{
	       // OnDestroy removes the handler; an inactive screen skips the refresh.
	       if (this!=null && gameObject.activeInHierarchy)
        {
     
            // Cards get fresh skill data first, then UpdateAllCards marks the chosen skills, and
            // only then does the panel read the selected card.
            UpdateCards();
			UpdateAllCards();
            UpdateWindow();
      	}
	}

	/// <summary>
	/// Tabs are named in list order from branches 1, 2, and so on, so the order of TabList must
	/// follow the branch numbers.
	/// </summary>
	void UpdateTabs()
	{
		int k=1;
		foreach(SkillTab tab in TabList)
		{
			SkillBranch branch=BalanceController.Instance.GetSkillBranch(k);
			string text=TextController.Instance.getText(branch.Name);
			tab.SetName(text.ToUpper());
			k++;
		}

	}

	/// <summary>
	/// The left side shows the selected card's two skills. The right side shows the text of each
	/// skill's first effect. With no card selected, the right panel is hidden.
	/// </summary>
	void UpdateWindow()
	{
		//Left Window component
		if(CurrentSkills!=null)
		{		
		SkillBut1.SetSkill(CurrentSkills.skill1,false);
		SkillBut2.SetSkill(CurrentSkills.skill2,false);
		
		if(CurrentSkills.Opened==false)
		{
			SkillBut1.SetState(0);
			SkillBut2.SetState(0);
			CheckBox1.Uncheck ();
			CheckBox2.Uncheck ();
			SelectRect.gameObject.SetActive(false);
		}
		else
		{
			// On an opened card, the chosen skill's button gets state 1 and the other gets state
			// 2. SelectRect moves to x -57 for the first skill or x 57 for the second.
			if(CurrentSkills.ButtonUP.Selected==true)
			{
			SkillBut1.SetState(1);
			SkillBut2.SetState(2);
			CheckBox1.Check ();
			CheckBox2.Uncheck ();
			SelectRect.transform.localPosition=new Vector3(-57,0,0);
			SelectRect.gameObject.SetActive(true);
			}
			else
			if(CurrentSkills.ButtonDown.Selected==true)
			{
			SkillBut1.SetState(2);
			SkillBut2.SetState(1); 
			CheckBox1.Uncheck ();
			CheckBox2.Check ();
			SelectRect.transform.localPosition=new Vector3(57,0,0);
			SelectRect.gameObject.SetActive(true);
			}
			else
			{

			SkillBut1.SetState(2);
			SkillBut2.SetState(2);			
			CheckBox1.Uncheck ();
			CheckBox2.Uncheck ();
			SelectRect.gameObject.SetActive(false);
			}		
		}
		
		//Right Window Component
		RightPanel.SetActive(true);
		
		BonusEffect skillEffect=CurrentSkills.skill1.GetEffect();
		// Only the first effect of each skill is described. A skill with no effects only clears
		// its value label.
		if(skillEffect.GetCount()>0)
		{
			int effectID=skillEffect.EffectIDList[0];
			StatNode node=skillEffect.GetEffect(effectID);
			
			BasicStat stat=BalanceController.Instance.GetStat(node.ID);
			string text=TextController.Instance.getText(stat.Descr);
			
			Skill1Description.text=text;
			SkillEffect1.text="+"+node.ValueWithPercentString;
		}
		else
		{
			SkillEffect1.text=string.Empty;
		}
		
		skillEffect=CurrentSkills.skill2.GetEffect();
		if(skillEffect.GetCount()>0)
		{
			int effectID=skillEffect.EffectIDList[0];
			StatNode node=skillEffect.GetEffect(effectID);
			
			BasicStat stat=BalanceController.Instance.GetStat(node.ID);
			string text=TextController.Instance.getText(stat.Descr);

			Skill2Description.text=text;
			SkillEffect2.text="+"+node.ValueWithPercentString;
		}
		else
		{
			SkillEffect2.text=string.Empty;
		}
		
		if(CurrentSkills.Opened==true)
		{
		SkillUpgrade upUpgrade=ScienceController.Instance.getSkill(CurrentTree,(int)CurrentSkills.skill1.ID);
		SkillUpgrade downUpgrade=ScienceController.Instance.getSkill(CurrentTree,(int)CurrentSkills.skill2.ID);
		}
		}
		else
		{
			RightPanel.SetActive(false);
		}
	}
	
	/// <summary>
	/// Refills every card from the current tree. Card k gets skills 2k and 2k+1, is opened when
	/// branch progress is above k, and is marked next when progress equals k. For example, progress
	/// 2 opens cards 0 and 1 and makes card 2 the next to unlock. Each card's Index is reset to its
	/// zero-based position.
	/// </summary>
	public void UpdateCards()
	{
		int k=0;
		SkillBranch branch=BalanceController.Instance.GetSkillBranch(CurrentTree);
		foreach(SkillCard card in CardList)
		{
			if(k<CardList.Count)
			{
			bool opened=false;
			
			int progress= (int)branch.Progress;
			
			card.Index=k;
			
			if(progress>k)
			{
				opened=true;
			}
			
			int i=k*2;
			SkillUpgrade upUpgrade=branch.getSkillOfIndex(i);
			SkillUpgrade downUpgrade=branch.getSkillOfIndex(i+1);
			
			// Next is set before setState because setState reads it to decide whether to show the
			// unlock button.
			if(progress==k)
			{
				card.SetNext(true);
			}
			else
			{
				card.SetNext(false);
			}
			
			card.setSkills(upUpgrade,downUpgrade);
			card.setState(opened,(bool)upUpgrade.Upgraded,(bool)downUpgrade.Upgraded);
			}
			k++;
		}
	}
	
	
	/// <summary>
	/// Number 1 is the card's first skill and 2 its second. A choice is sent only for an opened
	/// card and only for a skill not yet upgraded.
	/// </summary>
	public void OnButtonSelect(int number)
	{
		Debug.Log ("Button"+number+"CurrentSkills"+CurrentSkills.Index);
		CurrentIndex=CurrentSkills.Index;
		if(CurrentSkills.Opened==true)
		{
		if(number==1)
		{
		if(CurrentSkills.skill1.Upgraded==false)
		ServerController.Instance.ChoiceUnitScience((int)CurrentSkills.skill1.DynamicID);		
		}
		
		if(number==2)
		{
		if(CurrentSkills.skill2.Upgraded==false)
		ServerController.Instance.ChoiceUnitScience((int)CurrentSkills.skill2.DynamicID);		
		}	
		UpdateWindow();
		}
	}
	
	/// <summary>
	/// Called from SkillButton.press; a skill that is already upgraded is ignored.
	/// </summary>
	public void pressOnSkill(SkillButton button)
	{
		if(button.CurrentSkill.Upgraded==false)
		ServerController.Instance.ChoiceUnitScience((int)button.CurrentSkill.DynamicID);
	}
	
	public void UpdateAllCards()
	{
		foreach(var c in CardList)
		{
			c.UpdateInfo();
		}
	}

	/// <summary>
	/// CurrentTree must change before UpdateCards reads the branch, and UpdateAllCards must follow
	/// so the marked selections match the new skills.
	/// </summary>
	public void PressTab(UpgradeTypeNew type)
	{
		Debug.Log (type);
		RefreshTabs (type);
		CurrentTree=(int)type+1;
		UpdateCards ();
		UpdateAllCards ();
		UpdateWindow ();
	}
	
	public void Back()
	{
		Interface.Instance.CloseScienceSkills();
	}
	
	/// <summary>
	/// ID is the card's position in the list, which equals SkillCard.Index once UpdateCards has
	/// run.
	/// </summary>
	public void pressOnCard(int ID)
	{
		SkillCard card=CardList[ID];
		CurrentSkills=card;
		CurrentIndex=card.Index;
		foreach(var c in CardList)
		{
			c.UpdateInfo();
		}
		UpdateWindow();
		
	}
	
	/// <summary>
	/// Only the first skill's price and level are checked. With enough level and crystals, it asks
	/// ScienceController to unlock by that skill's ID. Short of crystals, it closes this screen and
	/// opens the resource shop. Short of level, it only logs.
	/// </summary>
	public void Unlock (SkillCard card)
	{
		int price=(int)card.skill1.Price;
		if(Player.Instance.Level>=card.skill1.NeedLevel)
		{
			if(Player.Instance.Crystals>=price)
			{
			int number=(int)card.skill1.ID;
			Debug.Log ("skill number:"+number);
			ScienceController.Instance.UnlockSkills(number);
			}
			else
			{
				Close();
				Interface.Instance.OpenResourceShop();			
			}
		}
		else
		{			
			Debug.Log ("Not enought level. Need: "+card.skill1.NeedLevel);
		}
	}
	
	/// <summary>
	/// Tabs whose ClassType matches the given type are selected, and all others are unselected.
	/// </summary>
	void RefreshTabs(UpgradeTypeNew type)
	{
		foreach(var t in TabList)
		{
			if(t.ClassType!=type)
			{
				t.Unselect();
			}
			else
			{
				t.Select();
			}
		}
	}
	
	public void Close()
	{
		Interface.Instance.CloseScienceSkills();
	}
}
