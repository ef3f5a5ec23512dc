/*
 * Drives the battle science window. It refreshes every spell panel, highlights the selected spell
 * and shows that spell's level, its upgrade price against the player's magic dust, a level
 * requirement and a long description of the chosen variant. Panels call SetCurrentSpell to change
 * the focus. Server science updates and re-enabling the window trigger a full refresh through
 * UpdateAll, which updates the panels first and then the detail area. UpgradeScience checks the
 * dust balance before it sends an upgrade request for the next skill.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BattleScienceWindow : MonoBehaviour
{
    public static BattleScienceWindow Instance;
    public Text SkillName;
    public Text SkillDesc1;
    public Text SkillDesc2;
    public Text LevelLabel;
    public Image Icon;

    public List<BattleSciencePanel> ScienceList;
    /// <summary>
    /// This is static, so the selected spell carries over when the window is created again; it
    /// starts at spell 1.
    /// </summary>
    public static int CurrentSpellID = 1;
    BattleScienceSkill CurrentSkill;
    BattleScienceBranch CurrentBranch;

    public Text PriceLabel;
    public Text MagicDustLabel;
    public Text NeedObject;
    public Text NeedLabel;

    int SelectedSide;

    public GameObject UpgradeButton;
    public GameObject MaxLevelButton;

    bool Initialized;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // Only this component is destroyed, not its GameObject, so the first instance stays
            // the one that panels reach through Instance.
            Destroy(this);
        }
    }
	void Start ()
    {
        ServerController.OnScienceUpdate += OnServerUpdate;


        // OnEnable runs before Start on the first activation, while CurrentBranch is still unset;
        // this flag keeps OnEnable from refreshing until Start has loaded the branch.
        Initialized = true;

        CurrentBranch = BalanceController.Instance.GetBattleBranch(CurrentSpellID);
        int offset = CurrentBranch.Level - 1;
        if (offset < 0)
        {
            offset = 0;
        }
        CurrentSkill = CurrentBranch.GetSkillByIndex(offset);
        UpdateAll();

	}

	void Update ()
    {
	
	}

    void OnDestroy()
    {
        ServerController.OnScienceUpdate -= OnServerUpdate;
    }

    public void OnServerUpdate()
    {
        // Updates that arrive while the window is hidden are ignored; OnEnable refreshes the
        // window when it is shown again.
        if (gameObject.activeInHierarchy)
        {
            UpdateAll();
        }
    }

    void UpdateAll()
    {

        foreach (BattleSciencePanel panel in ScienceList)
        {
            panel.UpdateInfo();
            
            // This must follow panel.UpdateInfo, which always hides the panel's select line.
            if (panel.SpellID == CurrentSpellID)
            {
                panel.MakeSelected(true);
            }
            else
            {
                panel.MakeSelected(false);
            }
        }

        UpdateWindow();

    
    }
    void OnEnable()
    {
        if (Initialized)
        {
            UpdateAll();
        }
    }

    public void CloseWindow()
    { 
        Interface.Instance.CloseBattleScience();
    }

    public void SetCurrentSpell(int spellID, BattleScienceSkill skill)
    {
        Debug.Log("Select" + spellID);
        CurrentSpellID = spellID;
        // UpdateWindow recomputes CurrentSkill from the branch level, so the refresh below
        // replaces the skill passed in here.
        CurrentSkill = skill;
        CurrentBranch = BalanceController.Instance.GetBattleBranch(spellID);
        UpdateAll();
    }

    void UpdateWindow()
    {

        int choice = CurrentBranch.Choice;
        int offset = CurrentBranch.Level - 1;
        if (offset < 0)
        {
            offset = 0;
        }
        MagicDustLabel.text = Player.Instance.MagicDust.ToString();


        int max = CurrentBranch.SkillList.Count;
        CurrentSkill = CurrentBranch.GetSkillByIndex(offset);

        int level = CurrentBranch.Level;
        
        // The next skill's index equals Level and is clamped to the last index. For example, with
        // 5 skills and Level 5, index 4 is used, the same as the current skill, and the max-level
        // button replaces the upgrade button. With Level 0, both the current and the next skill
        // are index 0.
        if (level >= max)
        {
            level = max - 1;
            UpgradeButton.SetActive(false);
            MaxLevelButton.SetActive(true);
        }
        else
        {
            UpgradeButton.SetActive(true);
            MaxLevelButton.SetActive(false);
        }

        BattleScienceSkill nextSkill = CurrentBranch.GetSkillByIndex(level);

        // If the player's level is below the next skill's requirement, the upgrade button is
        // greyed out with the disabled material and made non-interactive, and the required level
        // is shown.
        if (nextSkill.NeedLevel > Player.Instance.Level)
        {
            NeedLabel.text = string.Empty + nextSkill.NeedLevel;
            NeedObject.gameObject.SetActive(true);

            UpgradeButton.GetComponent<Image>().material = Interface.Instance.DisabledMaterial;
            UpgradeButton.GetComponent<Button>().interactable = false;
        }
        else
        {
            NeedLabel.text = string.Empty;
            NeedObject.gameObject.SetActive(false);

            UpgradeButton.GetComponent<Image>().material = null;
            UpgradeButton.GetComponent<Button>().interactable = true;   
        }

        SkillName.text = TextController.Instance.getText(CurrentBranch.SpellName);
        LevelLabel.text = TextController.Instance.getText(Enums.LabelType.Label_Lvl.ToString()) + ": " + CurrentBranch.Level;
        PriceLabel.text = nextSkill.NeedDust.ToString();
        string description = string.Empty;

        // When Choice is neither 1 nor 2, the description stays empty and the large icon keeps its
        // previous sprite.
        if (choice == 1)
        {
            string iconTextLeft = string.Empty + CurrentSpellID + "1";

            Sprite icon =  Storage.Instance.GetBattleScienceIcon(iconTextLeft);
            if (icon != null)
            {
                Icon.sprite = icon;
                Icon.SetNativeSize();
            }


            description = TextController.Instance.getText(CurrentBranch.DescLeftLong);

            // <x>, <t> and <y> describe the current skill, while <a> and <b> describe the next
            // skill.
            description = description.Replace("<x>", CurrentSkill.Spell1.ActivationPrice.ToString());
            description = description.Replace("<t>", CurrentSkill.Spell1.TargetNumber.ToString());
            description = description.Replace("<a>", nextSkill.Spell1.ActivationPrice.ToString());
            // Each period gets two line breaks after it before the damage values are inserted, so
            // a Fireball value such as 2.5 keeps its decimal point on one line.
            description = description.Replace(".", ".\n\n");
            if (CurrentBranch.BranchID != Enums.BattleSpellType.Fireball)
            {
                description = description.Replace("<y>", CurrentSkill.Spell1.Damage.ToString());
                description = description.Replace("<b>", nextSkill.Spell1.Damage.ToString());
            }
            else
            {
                description = description.Replace("<y>", ((int)CurrentSkill.Spell1.Damage / 1000f).ToString());
                description = description.Replace("<b>", ((int)nextSkill.Spell1.Damage / 1000f).ToString());
            }
        }
        else if (choice == 2)
        {
            string iconTextRight = string.Empty + CurrentSpellID + "2";

            Sprite icon2 =Storage.Instance.GetBattleScienceIcon(iconTextRight);
            if (icon2 != null)
            {
                Icon.sprite = icon2;
                Icon.SetNativeSize();
            }
            description = TextController.Instance.getText(CurrentBranch.DescRightLong);

            description = description.Replace("<x>", CurrentSkill.Spell2.ActivationPrice.ToString());
            description = description.Replace("<t>", CurrentSkill.Spell2.TargetNumber.ToString());
            description = description.Replace("<a>", nextSkill.Spell2.ActivationPrice.ToString());
            description = description.Replace(".", ".\n\n");
            if (CurrentBranch.BranchID != Enums.BattleSpellType.Fireball)
            {
                description = description.Replace("<y>", CurrentSkill.Spell2.Damage.ToString());
                description = description.Replace("<b>", nextSkill.Spell2.Damage.ToString());
            }
            else
            {
                description = description.Replace("<y>", ((int)CurrentSkill.Spell2.Damage / 1000f).ToString());
                description = description.Replace("<b>", ((int)nextSkill.Spell2.Damage / 1000f).ToString());
            }
        }



        SkillDesc1.text = description;

    }

    public void UpgradeScience()
    {
        BattleScienceBranch branch = BalanceController.Instance.GetBattleBranch(CurrentSpellID);
        // The level comes from CurrentBranch while the skill comes from the freshly fetched
        // branch; both are looked up by the same spell ID.
        int level = CurrentBranch.Level;
        if (level < CurrentBranch.SkillList.Count)
        {
            BattleScienceSkill skill = branch.GetSkillByIndex(branch.Level);
            // The level itself is raised by the server request; on a shortfall, the missing amount
            // is shown instead. For example, a cost of 500 with 320 dust shows 180.
            if (Player.Instance.MagicDust >= skill.NeedDust)
            {
                ServerController.Instance.UpgradeBattleScience(skill.ID);
            }
            else
            {
                Debug.Log("Need more magic dust");
                Interface.Instance.ShowNeedResource(skill.NeedDust - Player.Instance.MagicDust, ResourceType.MagicDust);
            }
        }
        else
        {
            Debug.Log("Max Level");
        }
    
    }

}
