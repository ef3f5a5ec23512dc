/*
 * Training screen for Interface.SelectedHero: stats, training points bar, four tabs of trainings,
 * and the cost, description and stat bonuses of Interface.selectedTraining. A tab sets the ID
 * range, 1 to 6, 7 to 12, 13 to 18 or 19 to 24, then RefreshButtons updates only the buttons in
 * that range. A pressed TrainingButton passes its hash code to RefreshButtons, which stores it in
 * pressedButton. When the profile changes, that button keeps its highlight and the selected
 * training stays set.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TrainingWindow : MonoBehaviour {
    public static TrainingWindow Instance = null;
    public List<TrainingButton> ButtonList = new List<TrainingButton>();
    public ColorBar Bar;
    public Text StrLabel, AgLabel, IntLabel, SpeedLabel;
    public Text Bonus1Label, Bonus2Label, Bonus3Label, Bonus4Label;
    public GameObject EasyTrainings, MediumTrainings, HardTrainings, UltraTrainings;
    public Button EasyButton, MediumButton, HardButton, UltraButton;
    public Sprite NormalButton, SelectedButton, DisabledButton;
    public Text TrainPointsLabel, LevelLabel, NameLabel;
    public Text TPCostLabel;
    public Text CrystalsCost;
    public Text TrainingLabel;
    public HeroProfile ProfileObject;
    public Text GoldLabel;
    public GameObject CostPanel;

    /// <summary>
    /// Hash code of the TrainingButton last pressed, or 0 when none is.
    /// </summary>
    int pressedButton = 0;

    Vector3 HeroScale = new Vector3(0.7f, 0.7f, 1);
    int TabIndex = 1;
    /// <summary>
    /// Covers all 24 IDs until SetTab narrows the range.
    /// </summary>
    int MinID=1, MaxID=24;
    public Text DescLabel;
    public GameObject TrainingButton, PaidPanel;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

	// Use this for initialization
	void Start () {
        // Removed in OnDestroy; OnTrainFinish still checks that the window is shown.
        MainController.OnProfileChanged += OnTrainFinish;
        ResetBonusLabels();
	}

    void OnDestroy()
    {
        MainController.OnProfileChanged -= OnTrainFinish;
    }

    void ResetBonusLabels()
    {
        Bonus1Label.text = string.Empty;
        Bonus2Label.text = string.Empty;
        Bonus3Label.text = string.Empty;
        Bonus4Label.text = string.Empty;     
    }

    void OnEnable()
    {
        // SetEasy at the end of OnEnable calls RefreshButtons(0), which sets this back to 0.
        pressedButton = 1;
        Player.Instance.UpdateHeroParameters();
        ResetBonusLabels();
        UpdateProfile(0);
        SetEasy();
    }

    void OnTrainFinish()
    {
        if (this != null)
        {
            if (this.gameObject.activeInHierarchy)
            {
                UpdateProfile(pressedButton);
                RefreshButtons(pressedButton);
            }
        }
    }

    public void BuyTrainingPoints()
    {
        Interface.Instance.OpenTrainingShop();
    }

    /// <summary>
    /// An id outside 1 to 4 changes TabIndex but keeps the old ID range.
    /// </summary>
    void SetTab(int id)
    {
        TabIndex = id;
        if (id == 1)
        {
            MinID = 1;
            MaxID = 6;
        }
        else if (id == 2)
        {
            MinID = 7;
            MaxID = 12;
        }
        else if (id == 3)
        {
            MinID = 13;
            MaxID = 18;
        }
        else if (id == 4)
        {
            MinID = 19;
            MaxID = 24;
        }
    }

    void UpdateProfile(int selected)
    {
        if (Interface.Instance.SelectedHero != null)
        {
            Hero hero = Interface.Instance.SelectedHero;
            if (hero != null)
            {
                ProfileObject.SetScale(HeroScale);
                ProfileObject.UpdateProfile(hero, Enums.ProfileType.Dynamic, (hero.RareLevel >= 4));
                StrLabel.text = hero.Strength.ToString();
                AgLabel.text = hero.Agility.ToString();
                IntLabel.text = hero.Intellect.ToString();
                SpeedLabel.text = hero.Speed.ToString();
                LevelLabel.text = hero.Level.ToString();
                NameLabel.text = hero.FullName.ToUpper();
                TrainPointsLabel.text = Player.Instance.TrainingPoints.ToString() + "/" + Player.Instance.MaxTrainPoints;
                // The int casts drop fractions first, so 30.7 of 100 points gives 30 / 100 = 0.3.
                float barProgress = (float)(int)Player.Instance.TrainingPoints / (float)(int)Player.Instance.MaxTrainPoints;
                Bar.SetProgress(barProgress);
                // With 0 the selected training is cleared; OnTrainFinish passes the pressed
                // button, so the choice survives a refresh.
                if (selected == 0)
                {
                    TrainingLabel.text = string.Empty;
                    Interface.Instance.selectedTraining = 0;
                }
            }
        }
    }

    public void LoadBonusLabels()
    {
        // Runs only from RefreshButtons when a training is selected; a stat of 0 or less leaves
        // its label empty.
        TrainingStats stat = BalanceController.Instance.GetTrainingStats(Interface.Instance.selectedTraining);
        if (stat.StatList.STR > 0)
        {
            Bonus1Label.text = "+" + stat.StatList.STR;
        }
        else
        { Bonus1Label.text = string.Empty; }
        if (stat.StatList.AGIL > 0)
        {
            Bonus2Label.text = "+" + stat.StatList.AGIL;
        }
        else
        { Bonus2Label.text = string.Empty; }
        if (stat.StatList.INT > 0)
        {
            Bonus3Label.text = "+" + stat.StatList.INT;
        }
        else
        { Bonus3Label.text = string.Empty; }
        if (stat.StatList.SPEED > 0)
        {
            Bonus4Label.text = "+" + stat.StatList.SPEED;
        }
        else
        { Bonus4Label.text = string.Empty; }      
    }

    public void RefreshButtons(int pressed)
    {
        if (Interface.Instance.selectedTraining != 0)
        {
            TrainingStats stat = BalanceController.Instance.GetTrainingStats(Interface.Instance.selectedTraining);
            TPCostLabel.text = "" + stat.TrainingPoints;

            GoldLabel.text = "" + stat.GoldPrice;
            CrystalsCost.text = "" + stat.CrystalPrice;
            TrainingLabel.text = TextController.Instance.getText(stat.Name);
            CostPanel.SetActive(true);
            // The price panel is hidden while free trainings remain.
            if (BalanceController.FreeTrainCount > 0)
            {
                PaidPanel.SetActive(false);
            }
            else
            {
                PaidPanel.SetActive(true);
            }
            int trainingID = (int)stat.TrainingID;
            Hero hero = Interface.Instance.SelectedHero;
            if (hero != null)
            {
                int descNumber = 1;
                // Text key by hero type: Warrior or Tanker use 1, Healer or Additional use 2, any
                // other type 3. Training 5 for a healer reads "Training5.Description2".
                if ((int)hero.BasicType == (int)Enums.BasicTypes.Warrior || (int)hero.BasicType == (int)Enums.BasicTypes.Tanker)
                {
                    descNumber = 1;
                }
                else if ((int)hero.BasicType == (int)Enums.BasicTypes.Healer || (int)hero.BasicType == (int)Enums.BasicTypes.Additional)
                {
                    descNumber = 2;
                }
                else
                {
                    descNumber = 3;
                }
                string idstring = "Training" + trainingID + ".Description" + descNumber;
                string textPart = TextController.Instance.getText("Label_Training");
                string baseString = TextController.Instance.getText(idstring);
                DescLabel.text = textPart + " " + baseString;
                bool unlocked = TrainingController.Instance.IsTrainingUnlocked((int)stat.TrainingID);
                if (unlocked)
                {
                    // A null material gives the apply button its normal look; a locked training
                    // gets Interface's disabled material.
                    TrainingButton.GetComponent<Image>().material = null;
                }
                else
                {
                    TrainingButton.GetComponent<Image>().material = Interface.Instance.DisabledMaterial;
                }
            }  
        }
        else
        {
            TPCostLabel.text = string.Empty;
            TrainingLabel.text = string.Empty;
            GoldLabel.text = string.Empty;
            DescLabel.text = string.Empty;
            CostPanel.SetActive(false);
        }
        foreach (TrainingButton button in ButtonList)
        {
            // Buttons outside the current tab's range are left as they are.
            if (button.TrainingID >= MinID && button.TrainingID <= MaxID)
            {
                bool unlocked = TrainingController.Instance.IsTrainingUnlocked(button.TrainingID);
                if (!unlocked)
                {
                    button.SetAvaliable(false);
                    button.SetDisabled();
                }
                else
                {
                    button.SetAvaliable(true);
                    // The pressed button is skipped, so it keeps the selected sprite that Select
                    // gave it.
                    if (button.GetHashCode() != pressed)
                    {
                        button.Deselect();
                    }
                }
            }         
        }
        pressedButton = pressed;
        if (Interface.Instance.selectedTraining != 0)
        {
            LoadBonusLabels();
        }
        else
        {
            ResetBonusLabels();
        }
    }

    public void ApplyTraining()
    {
        Interface.Instance.ApplyTraining();
        // Applying a training during tutorial step 18 closes all windows and ends that step.
        if (TutorialController.InProgress && TutorialController.Step == 18)
        {
            Interface.Instance.CloseAllWindows();
            Interface.Instance.SetStatusMode(0);
            TutorialController.Instance.FinishStep(18);
        }
    }

    public void NextHero()
    {
        Hero hero = Player.Instance.getNextHero(Interface.Instance.SelectedHero);
        if (hero != null)
        {
            setHero(hero);
        }
    }

    public void PrevHero()
    {
        Hero hero = Player.Instance.getPrevHero(Interface.Instance.SelectedHero);
        if (hero != null)
        {
            setHero(hero);
        }
    }

    /// <summary>
    /// Changing hero clears the selected training through UpdateProfile(0) and resets the buttons.
    /// </summary>
    public void setHero(Hero h)
    {
        Interface.Instance.SelectedHero = h;
        UpdateProfile(0);
        RefreshButtons(0);
    }

    void SelecteButton(Button but)
    {
        // Resets every other tab button to its normal sprite, then marks this one.
        CleanButtons(but.GetHashCode());
        but.image.sprite = but.GetComponent<ButtonState>().selectedSprite;
    }

    public void CleanButtons(int code)
    {
        if (HardButton.GetHashCode() != code)
        {
            HardButton.image.sprite = HardButton.GetComponent<ButtonState>().normalSprite;
        }
        if (MediumButton.GetHashCode() != code)
        {
            MediumButton.image.sprite = MediumButton.GetComponent<ButtonState>().normalSprite;
        }
        if (EasyButton.GetHashCode() != code)
        {
            EasyButton.image.sprite = EasyButton.GetComponent<ButtonState>().normalSprite;
        }
        if (UltraButton.GetHashCode() != code)
        {
            UltraButton.image.sprite = UltraButton.GetComponent<ButtonState>().normalSprite;
        }
    }

    public void SetEasy()
    {
        // The range must be set before RefreshButtons, which filters buttons by MinID and MaxID.
        SetTab(1);       
        RefreshButtons(0);
        EasyTrainings.SetActive(true);
        MediumTrainings.SetActive(false);
        HardTrainings.SetActive(false);
        UltraTrainings.SetActive(false);
        SelecteButton(EasyButton);
    }

    public void SetMedium()
    {
        SetTab(2);
        
        RefreshButtons(0);
        EasyTrainings.SetActive(false);
        MediumTrainings.SetActive(true);
        HardTrainings.SetActive(false);
        UltraTrainings.SetActive(false);
        SelecteButton(MediumButton);
    }

    public void SetHard()
    {
        SetTab(3);
        
        RefreshButtons(0);
        EasyTrainings.SetActive(false);
        MediumTrainings.SetActive(false);
        HardTrainings.SetActive(true);
        UltraTrainings.SetActive(false);
        SelecteButton(HardButton);
    }

    public void SetUltra()
    {
        SetTab(4);
        
        RefreshButtons(0);
        EasyTrainings.SetActive(false);
        MediumTrainings.SetActive(false);
        HardTrainings.SetActive(false);
        UltraTrainings.SetActive(true);
        SelecteButton(UltraButton);
    }

  
}
