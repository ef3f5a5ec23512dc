/*
 * A Unity UI screen that lists the skill cards of one science tree in a horizontal list inherited
 * from MemberList, with a right panel describing the two skills of the selected card. Start lays
 * out the list, loads it and subscribes to server science updates, and OnDestroy removes that
 * subscription. OnEnable reloads everything, names the tabs from balance branches and selects the
 * first tab. A tab press sets the static CurrentTree, then redraws the list and window. Skill
 * choices go to ServerController, and unlocking goes through ScienceController after level and
 * crystal checks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Assets.Scripts.Data.Heroes;
using UnityEngine.EventSystems;
using Skills;

public class ScienceSkillList : MemberList
{
	public enum UpgradeType
	{
		Knight,
		Warrior,
		Magician,
		Archer,
		Rogue
	}
	
	/// <summary>
	/// Awake assigns this only while it is null, so a later copy leaves it pointing at the first
	/// screen.
	/// </summary>
	public static ScienceSkillList Instance = null;
	public SkillButton SkillBut1;
	public SkillButton SkillBut2;
	public GameObject SelectRect;

	public Vector2 Skill1Position;
	public Vector2 Skill2Position;
	public Text SkillName1;
	public Text SkillName2;
	public Text Skill1Description;
	public Text Skill2Description;
	public Text SkillEffect1;
	public Text SkillEffect2;
	public Checkbox CheckBox1;
	public Checkbox CheckBox2;
	public GameObject RightPanel;

	public SkillCard CurrentSkills;
	private int CurrentIndex = 0;
	private Vector3 Left = new Vector3(-220, 0, 0);
	private float CardOffset = 110;		// расстояние между карточками
	public List<SkillTab> TabList = new List<SkillTab>();
	private int VisibleMembers = 5; // количество отображаемых карточек

	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}

	/// <summary>
	/// Static, so every instance shares one tree number; trees are numbered from 1.
	/// </summary>
	public static int CurrentTree;

	// Use this for initialization
	void Start ()
	{
		// Tree 1 matches the Knight tab, since PressTab adds 1 to the enum value.
		CurrentTree = 1;
		SetParametersHorizontal(Left, CardOffset, VisibleMembers);
		
		UpdateList();
		int skillProgess = ScienceController.Instance.getSkillProgress(CurrentTree);
		
		UpdateWindow();
		// Subscribed only after the first fill, so a server update cannot redraw an unloaded list.
		ServerController.OnScienceUpdate += OnServerUpdate;
	}

	void OnDestroy()
	{
		ServerController.OnScienceUpdate -= OnServerUpdate;
	}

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

	public void OnServerUpdate()
	{
		// OnDestroy removes this handler; Unity's == reports a destroyed object as null. An
		// inactive screen skips the refresh.
		if (this != null && gameObject.activeInHierarchy)
		{
			UpdateAll();
			UpdateAllCards();
		}
	}

	void UpdateTabs()
	{
		// Counting starts at 1, so TabList must be ordered like the branch numbers, with the first
		// tab showing branch 1.
		int i = 1;
		foreach (SkillTab t in TabList)
		{
			var branch = BalanceController.Instance.GetSkillBranch(i);
			string s = TextController.Instance.getText(branch.Name).ToUpper();
			t.SetName(s);
			i++;
		}
	}

	void Test()
	{
	}
	
	public void PressTab(int tab)
	{
	}
	
	public void OnScroll(Vector2 dir)
	{
		// Uses the same member count of six that UpdateList loads.
		OnScroll(dir, 6);
	}

	void UpdateList()
	{
		int memberCount = 6;
		Load(memberCount);
	}

	void OnEnable()
	{
		UpdateList();
		UpdateWindow();
		UpdateTabs();
		// Runs after the first reload, which it repeats with CurrentTree set to 1.
		PressTab(UpgradeType.Knight);
	}

	void UpdateAll()
	{
		UpdateList();
		UpdateWindow();
	}

	/// <summary>
	/// Redraws the right panel from CurrentSkills, and hides the panel when no card is selected.
	/// </summary>
	void UpdateWindow()
	{
		if (CurrentSkills != null)
		{
			SkillBut1.SetSkill(CurrentSkills.skill1, false);
			SkillBut2.SetSkill(CurrentSkills.skill2, false);

			// State codes: a card that is not opened shows both buttons at 0. An opened card shows
			// the chosen skill at 1 and the other at 2, or both at 2 when nothing is chosen.
			if (!CurrentSkills.Opened)
			{
				SkillBut1.SetState(0);
				SkillBut2.SetState(0);
				CheckBox1.Uncheck();
				CheckBox2.Uncheck();
					
				SelectRect.gameObject.SetActive(false);
			}
			else
			{
				// ButtonUP is tested first, so if both flags are set, the first skill wins.
				if (CurrentSkills.ButtonUP.Selected)
				{
					SkillBut1.SetState(1);
					SkillBut2.SetState(2);
					CheckBox1.Check();
					CheckBox2.Uncheck();
					SelectRect.transform.localPosition = Skill1Position;
					SelectRect.gameObject.SetActive(true);
				}
				else
				if (CurrentSkills.ButtonDown.Selected)
				{
					SkillBut1.SetState(2);
					SkillBut2.SetState(1);
					CheckBox1.Uncheck();
					CheckBox2.Check();
					SelectRect.transform.localPosition = Skill2Position;
					SelectRect.gameObject.SetActive(true);
				}
				else
				{
					SkillBut1.SetState(2);
					SkillBut2.SetState(2);
				CheckBox1.Uncheck();
				CheckBox2.Uncheck();
					SelectRect.gameObject.SetActive(false);
				}
			}
			RightPanel.SetActive(true);
			SkillName1.text = TextController.Instance.getText(CurrentSkills.skill1.Name);
			SkillName2.text = TextController.Instance.getText(CurrentSkills.skill2.Name);

			BonusEffect effect = CurrentSkills.skill1.GetEffect();
			// Only the first effect ID is shown, as a fraction times 100; a value of 0.25 reads
			// "+25 %". With no effect, the description keeps its earlier text.
			if (effect.GetCount()>0)
			{
				int first = effect.EffectIDList[0];
				StatNode node = effect.GetEffect(first);
				SkillEffect1.text = "+" + (float)node.Value*100f + " %";
				BasicStat stat = BalanceController.Instance.GetStat( (int)node.ID );
				string s = TextController.Instance.getText(stat.Name);
				Skill1Description.text = s;
			}
			else
			{
				SkillEffect1.text = String.Empty;
			}

			effect = CurrentSkills.skill2.GetEffect();
			if (effect.GetCount()>0)
			{
				int first = effect.EffectIDList[0];
				StatNode node = effect.GetEffect(first);
				SkillEffect2.text = "+" + (float)node.Value*100f + " %";
				BasicStat stat = BalanceController.Instance.GetStat( (int)node.ID );
				string s = TextController.Instance.getText(stat.Name);
				Skill2Description.text = s;
			}
			else
			{
				SkillEffect2.text = String.Empty;
			}


			if (CurrentSkills.Opened)
			{
				SkillUpgrade skillOne = ScienceController.Instance.getSkill(CurrentTree,(int)CurrentSkills.skill1.ID);
				SkillUpgrade skillTwo = ScienceController.Instance.getSkill(CurrentTree,(int)CurrentSkills.skill2.ID);
			}
		}
		else
		{
			RightPanel.SetActive(false);
		}
	}

	GameObject GetSelectedButton()
	{
		PointerEventData pointerData = new PointerEventData(EventSystem.current);
		pointerData.position = Input.mousePosition;
		List<RaycastResult> results = new List<RaycastResult>();
		
		//Raycast using the Graphics Raycaster and mouse click position
		EventSystem.current.RaycastAll(pointerData, results);
		
		// Returns the first hit, in RaycastAll's order, that carries a SkillButton or an
		// UnlockButton, or null if none does.
		foreach (RaycastResult r in results)
		{
			if (r.gameObject.GetComponent<SkillButton>() || r.gameObject.GetComponent<UnlockButton>())
			{
				return (r.gameObject);
			}
		}	
		return null;
	}
	
	public void OnButtonSelect(int number)
	{
		// Does nothing for a card that is not opened. An already upgraded skill sends no request,
		// and any number other than 1 or 2 only redraws.
		if (CurrentSkills.Opened)
		{
			if (number == 1)
			{
				if (!CurrentSkills.skill1.Upgraded)
				ServerController.Instance.ChoiceUnitScience((int)CurrentSkills.skill1.DynamicID);
			}
			if (number == 2)
			{
				if (!CurrentSkills.skill2.Upgraded)
				ServerController.Instance.ChoiceUnitScience((int)CurrentSkills.skill2.DynamicID);
			}

			// Redraws at once; the server's answer arrives later through OnServerUpdate.
			UpdateWindow();
		}
	}

	public void UpdateAllCards ()
	{
	}

	public void PressTab(UpgradeType type)
	{
		Debug.Log(type);
		// Tabs are numbered from 1 in enum order, as UpdateTabs names them.
		CurrentTree = (int)type + 1;
		UpdateAll();
		UpdateAllCards ();
	}

	public void Back()
	{
		Interface.Instance.CloseScienceSkills();	
	}

	public void Unlock(SkillCard card)
	{
		// The price and level are read from skill1 only; casting the price to int drops any
		// fraction.
		int price = (int)card.skill1.Price;
		// A low level only logs a message and does not open the shop.
		if (Player.Instance.Level >= card.skill1.NeedLevel)
		{
			if (Player.Instance.Crystals >= price)
			{
				int skillNumber = (int)card.skill1.ID;
				Debug.Log("skill number:" + skillNumber);
				ScienceController.Instance.UnlockSkills(skillNumber);
			}
			else
			{
				// The screen closes before the resource shop opens.
				Close();
				Interface.Instance.OpenResourceShop();
			}
		}
		else
		{
			Debug.Log("Not enought level. Need: " + card.skill1.NeedLevel);
		}
	}

	public void Close()
	{
		Interface.Instance.CloseScienceSkills();	
	}
	
}
