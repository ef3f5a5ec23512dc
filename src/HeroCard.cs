/*
 * Drives one team slot card and routes taps on it. SetHero loads a hero's name, level and profile.
 * SetState picks the visuals: state 1 is an active hero, state 2 is a greyed hero, and any other
 * value is an empty slot. For an empty slot, SetState classifies it from the player's slot counts
 * as open, next to buy, or beyond reach. Press reads the HasHero, SlotType and CurrentHero values
 * that those calls leave behind. It advances matching tutorial steps, then either asks ManagePanel
 * for the right hero buttons or handles the empty slot. VisibleCard fades out cards that sit
 * outside a fixed horizontal range.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroCard : MonoBehaviour
{
    public Text LevelLabel;
    public Text NameLabel;

    public Image EmptyGrass;
    public Image EmptyFlag;

    public Text UpLabel;
    public Text NeedLevelLabel;
    public Text NeedLevelText;
    public Text CenterLabel;



    public Hero CurrentHero;

    public GameObject ActiveState;
    public GameObject EmptyState;
    public GameObject DisabledState;
    public GameObject LockedState;
    public GameObject BuySlotState;

    public Text SlotPrice;
    public Text AddHeroLabel;
    public Text BuySlotText;

    public HeroProfile ProfileObject;

    public GameObject StatusFlag;

    public Image GrassImages;

    public Material ShineMaterial;
    public Material GreyMaterial;

    public GameObject AddTeamButton;

    private Vector3 HeroScale = new Vector3(1f, 1f, 1f);

    private bool showButtons;
    private bool HasHero;
    private bool TrainingAvaliable;

    private int index;

    /// <summary>
    /// Empty-slot kind written by SetState and read by Press: 1 is an owned free slot, 2 is the
    /// next slot for sale, and 0 is any slot beyond that.
    /// </summary>
    public int SlotType;

    private GradientRunner GradientRunner;

    /// <summary>
    /// Each card's Awake overwrites this, so it points to whichever card woke last.
    /// </summary>
    public static HeroCard Instance;

    /// <summary>
    /// CanvasGroup whose alpha VisibleCard sets.
    /// </summary>
    private CanvasGroup MyRenderer;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Cached for ShowGradientFlag. MyRenderer must be fetched before VisibleCard runs, because
        // VisibleCard writes its alpha.
        GradientRunner = StatusFlag.GetComponent<GradientRunner>();

        MyRenderer = gameObject.GetComponent<CanvasGroup>();

        VisibleCard();
    }


    public int Index { get { return index; } set { index = value; } }



    public void SetHero(Hero h)
    {
        CurrentHero = h;

        NameLabel.text = h.FullName.ToUpper();

        LevelLabel.text = h.Level.ToString();

        ProfileObject.SetScale(HeroScale);

        // Chosen heroes get the Static profile and others get Hiden; rare level 4 or higher turns
        // on the profile's rare flag.
        if (CurrentHero.isChoosen)
        {
            ProfileObject.UpdateProfile(CurrentHero.BasicClass, CurrentHero.HeroSubClass, Enums.ProfileType.Static, (CurrentHero.RareLevel >= 4), false);
        }
        else
        {
            ProfileObject.UpdateProfile(CurrentHero.BasicClass, CurrentHero.HeroSubClass, Enums.ProfileType.Hiden, (CurrentHero.RareLevel >= 4), false);
        }
    }

    public void OpenHeroWindow()
    {
        Interface.Instance.OpenHeroWindow(CurrentHero);
    }

    public void OpenClassWindow()
    {
        Interface.Instance.SetCurrentHero(CurrentHero);

        Interface.Instance.OpenClassWindow();
    }


    public void SetState(int state)
    {
        if (state == 1)
        {
            ActiveState.SetActive(true);
            DisabledState.SetActive(false);

            EmptyState.SetActive(false);

            BuySlotState.SetActive(false);
            LockedState.SetActive(false);

            ProfileObject.SetVisible(true);



            GrassImages.material = null;

            HasHero = true;

            StatusFlag.GetComponent<Image>().material = ShineMaterial;
            StatusFlag.GetComponent<GradientRunner>().enabled = true;
        }
        else if (state == 2)
        {
            EmptyState.SetActive(false);
            ActiveState.SetActive(true);
            // State 2 keeps ActiveState on and overlays DisabledState on top of it, with the
            // profile hidden and both grass and flag greyed.
            DisabledState.SetActive(true);
            LockedState.SetActive(false);
            BuySlotState.SetActive(false);

            ProfileObject.SetVisible(false);


            GrassImages.material = GreyMaterial;

            StatusFlag.GetComponent<Image>().material = GreyMaterial;
            StatusFlag.GetComponent<GradientRunner>().enabled = false;

            HasHero = true;


        }
        else
        {
            ActiveState.SetActive(false);
            DisabledState.SetActive(false);

            BuySlotState.SetActive(false);
            LockedState.SetActive(false);

            EmptyState.SetActive(true);

            // Clearing the hero here makes the final flag block below skip empty slots.
            CurrentHero = null;

            HasHero = false;

            GrassImages.material = GreyMaterial;


            // FirstSlotsCount is used as the slot number of the next slot on sale.
            int FirstEmptySlot = Player.Instance.FirstSlotsCount;

            TeamSlot FirstSlot = BalanceController.Instance.GetSlot(FirstEmptySlot);

            int SlotType = 0;

            // Index is 0-based and slot numbers are 1-based. With TeamSlots 3 and FirstSlotsCount
            // 4, indices 0–2 get type 1, index 3 gets type 2, and index 4 and up get type 0.
            if (Index + 1 <= Player.Instance.TeamSlots)
            {
                SlotType = 1;
            }
            else if (Index + 1 == FirstEmptySlot)
            {
                SlotType = 2;
            }

            this.SlotType = SlotType;

            if (SlotType == 1)
            {
                string AddHeroKey = TextController.Instance.getText("Label_AddHero");

                string AddHeroText = TextController.MakeEnter(AddHeroKey);

                CenterLabel.text = AddHeroText;
                CenterLabel.gameObject.SetActive(true);

                UpLabel.gameObject.SetActive(false);
                NeedLevelLabel.gameObject.SetActive(false);

                EmptyGrass.material = null;
                EmptyFlag.material = null;
            }
            else if (SlotType == 2)
            {
                // Without a TeamSlot entry for that number, the card stays in the plain empty
                // state.
                if (FirstSlot != null)
                {
                    // With player level 10 and NeedLevel 12, the locked state shows "12"; at level
                    // 12 or higher, the buy state shows the gold price instead.
                    if (Player.Instance.Level >= FirstSlot.NeedLevel)
                    {
                        string BuySlotKey = Enums.LabelType.Label_BuySlot.ToString();

                        string BuySlotString = TextController.Instance.getText(BuySlotKey);

                        BuySlotText.text = TextController.MakeEnter(BuySlotString);

                        SlotPrice.text = string.Empty + FirstSlot.NeedGold;

                        NeedLevelLabel.gameObject.SetActive(false);

                        CenterLabel.gameObject.SetActive(true);
                        UpLabel.gameObject.SetActive(false);

                        EmptyState.SetActive(false);
                        BuySlotState.SetActive(true);
                    }
                    else
                    {
                        string NeedLevelKey = Enums.LabelType.Label_NeedLevel.ToString();

                        string NeedLevelString = TextController.Instance.getText(NeedLevelKey);

                        NeedLevelText.text = TextController.MakeEnter(NeedLevelString);


                        NeedLevelLabel.text = FirstSlot.NeedLevel.ToString();

                        NeedLevelLabel.gameObject.SetActive(true);
                        EmptyState.SetActive(false);
                        LockedState.SetActive(true);
                    }
                }

            }
            else if (SlotType == 0)
            {
                NeedLevelLabel.gameObject.SetActive(false);
                UpLabel.gameObject.SetActive(false);
                CenterLabel.gameObject.SetActive(false);

                EmptyGrass.material = GreyMaterial;
                EmptyFlag.material = GreyMaterial;

            }

        }

        // Runs after states 1 and 2, since they keep the hero from SetHero. A hero that is not
        // chosen gets a grey, still flag, which overrides the shine state 1 just set.
        if (CurrentHero != null)
        {
            if (CurrentHero.isChoosen)
            {
                ShowGradientFlag(true);
            }
            else
            {
                StatusFlag.GetComponent<Image>().material = GreyMaterial;
                StatusFlag.GetComponent<GradientRunner>().enabled = false;
            }
        }
    }

    public void ShowGradientFlag(bool value)
    {
        if (StatusFlag != null)
        {
            if (value)
            {
                // Uses HeroPanel's shared materials rather than this card's ShineMaterial. The
                // runner it animates was cached in Start.
                StatusFlag.GetComponent<Image>().material = HeroPanel.Instance.ShineMaterial;

                GradientRunner.ShowGradient(true, 0.5f);
            }
            else
            {
                StatusFlag.GetComponent<Image>().material = HeroPanel.Instance.SimpleMaterial;
            }
        }
    }

    public void OpenTraining()
    {
        Interface.Instance.showTrainingWindow(CurrentHero);

        // A tutorial step is finished only when it is the current step.
        if (TutorialController.InProgress)
        {
            if (TutorialController.Step == 16)
            {
                TutorialController.Instance.FinishStep(16);
            }
        }
    }

    public void OpenInventoryWindow()
    {
        Interface.Instance.OpenInventoryWindow();
    }


    public bool Press()
    {
        // The hero is selected before anything else, so windows opened from ManagePanel see this
        // hero even on tutorial taps.
        Interface.Instance.SelectedHero = CurrentHero;

        if (TutorialController.InProgress)
        {
            if (TutorialController.Step == 15)
            {
                TutorialController.Instance.FinishStep(15);
            }

            if (TutorialController.Step == 24)
            {
                TutorialController.Instance.FinishStep(24);
            }

            if (TutorialController.Step == 28)
            {
                TutorialController.Instance.FinishStep(28);
            }

        }

        if (HasHero)
        {
            if (CurrentHero != null)
            {

                // The priority is: subclass needed gives ClassLevel; otherwise rarity allows the
                // current level gives NormalLevel; otherwise RarityLevel. A max-level hero that
                // needs no subclass gets MaxLevel.
                if (!CurrentHero.IsMaxLevel() || CurrentHero.IsNeedSubclass())
                {
                    if (CurrentHero.IsNeedSubclass())
                    {
                        ManagePanel.Instance.ShowButtons(ManagePanel.ButtonState.ClassLevel, this, CurrentHero.isChoosen);
                    }
                    else if (CurrentHero.HasRarityToUpgrade(CurrentHero.Level))
                    {
                        ManagePanel.Instance.ShowButtons(ManagePanel.ButtonState.NormalLevel, this, CurrentHero.isChoosen);
                    }
                    else
                    {
                        ManagePanel.Instance.ShowButtons(ManagePanel.ButtonState.RarityLevel, this, CurrentHero.isChoosen);
                    }
                }
                else
                {
                    ManagePanel.Instance.ShowButtons(ManagePanel.ButtonState.MaxLevel, this, CurrentHero.isChoosen);
                }

            }
        }
        else
        {
            if (SlotType == 1)
            {
                HeroPanel.Instance.ShowAddTeamHint();

            }
            else if (SlotType == 2)
            {
                // A purchase needs room below MaxTeamSize and enough player level. During the
                // tutorial the slot is bought straight through the server; otherwise the buy-slot
                // window opens with the slot's index.
                if (Player.Instance.TeamSlots < BalanceController.MaxTeamSize)
                {
                    int FirstEmptySlot = Player.Instance.FirstSlotsCount;

                    TeamSlot FirstSlot = BalanceController.Instance.GetSlot(FirstEmptySlot);

                    if (FirstSlot != null)
                    {
                        if (Player.Instance.Level >= FirstSlot.NeedLevel)
                        {
                            if (TutorialController.InProgress)
                            {
                                ServerController.Instance.BuyTeamSlot();
                            }
                            else
                            {
                                Interface.Instance.OpenBuySlot((int)FirstSlot.Index);
                            }
                        }
                    }
                }
            }
        }



        // The result is always true.
        return true;
    }

    public void ToTeam()
    {
        Player.Instance.AddToTeam(CurrentHero);

        if (TutorialController.InProgress)
        {
            if (TutorialController.Step == 29)
            {
                TutorialController.Instance.FinishStep(29);
            }
        }
    }

    public void PressAddToTeam()
    {
        ToTeam();
        // The hint is hidden after the hero is added.
        HeroPanel.Instance.HideAddTeamHint();
    }

    public void ShowAddTeamButton()
    {
        AddTeamButton.SetActive(true);
    }

    public void HideAddTeamButton()
    {
        AddTeamButton.SetActive(false);
    }

    public void FromTeam()
    {
        Player.Instance.RemoveFromTeam(CurrentHero);
    }

    public void VisibleCard()
    {
        // Alpha is 1 only when world x is strictly between -10 and 10, so x = 10 hides the card.
        // This runs from Start, so later moves need another call.
        MyRenderer.alpha = (transform.position.x > -10 && transform.position.x < 10) ? 1 : 0;
    }
}
