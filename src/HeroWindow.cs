/*
 * Detail window for the hero held in Interface.SelectedHero. UpdateWindow fills its stats, rarity,
 * basic and class names, and shows one of three buttons: class, level or rarity. Start subscribes
 * to the profile-changed and hero-upgrade events, and OnDestroy removes both. Next and Prev move
 * SelectedHero and refresh the window. LevelUp snapshots the stats so ShowLevelUpResult can show
 * the gains for one second. RarityUp opens the rarity upgrade message.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class HeroWindow : MonoBehaviour
{
    public GameObject LevelButton;
    public GameObject ClassButton;
    public GameObject RarityButton;

    public Text LevelLabel;
    public Text NameLabel1;
    public Text BasicLabel;
    public Text ClassLabel;
    public Text RarityLabel;
    public Text MightLabel;
    public Text AgilLabel;
    public Text IntLabel;
    public Text MightAddLabel;
    public Text AgilAddLabel;
    public Text IntAddLabel;
    public Text Speedlabel;
    public Text HpLabel;
    public Text ATKLabel;
    public Text LevelCost;
    public Text MaxRarityLabel;
    public Text NormalRarityLabel;

    public static HeroWindow Instance;

    public Hero CurrentHero;

    public HeroProfile ProfileObject;

    public ImageSwitcher EffectSwitcher;

    private Vector3 HeroScale = new Vector3(0.8f, 0.8f, 1f);




    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Subscribed here and removed in OnDestroy.
        MainController.OnProfileChanged += UpdateWindow;

        ServerController.OnHeroUpgrade += LevelAnimation;

    }

    void OnDestroy()
    {
        MainController.OnProfileChanged -= UpdateWindow;
        ServerController.OnHeroUpgrade -= LevelAnimation;
    }

    public void UpdateHero()
    {
        Debug.Log("hi");
        ProfileObject.UpdateProfile(CurrentHero.BasicClass, CurrentHero.HeroSubClass, Enums.ProfileType.Dynamic, CurrentHero.RareLevel >= 4, false);


    }

    public void LevelAnimation()
    {
        // Heroes of the Additional basic type use the second level-up animation.
        if (CurrentHero.BasicType != (int)Enums.BasicTypes.Additional)
        {
            ProfileObject.LevelUpAnimation();
        }
        else
        {
            ProfileObject.LevelUpAnimation2();
        }
    }

    void OnEnable()
    {

        // Hero parameters are recalculated before the window reads them.
        Player.Instance.UpdateHeroParameters();

        UpdateWindow();
    }

    public void UpdateWindow()
    {
        CurrentHero = Interface.Instance.SelectedHero;

        // Unity's overloaded equality makes a destroyed component equal null. Together with the
        // active check, event callbacks are skipped on a destroyed or hidden window.
        if (this != null)
        {
            if (gameObject.activeInHierarchy)
            {

                if (CurrentHero != null)
                {

                    // BasicClass is 1-based and switcher states are 0-based, so class 3 selects
                    // state 2.
                    int activeState = CurrentHero.BasicClass - 1;

                    EffectSwitcher.SetState(activeState);

                    ProfileObject.SetScale(HeroScale);

                    ProfileObject.UpdateProfile(CurrentHero.BasicClass, CurrentHero.HeroSubClass, Enums.ProfileType.Dynamic, CurrentHero.RareLevel >= 4, false);

                    LevelLabel.text = CurrentHero.Level.ToString();
                    NameLabel1.text = CurrentHero.FullName.ToUpper();

                    MightLabel.text = CurrentHero.Strength.ToString();
                    AgilLabel.text = CurrentHero.Agility.ToString();
                    IntLabel.text = CurrentHero.Intellect.ToString();
                    Speedlabel.text = CurrentHero.Speed.ToString();
                    HpLabel.text = CurrentHero.Health.ToString();
                    ATKLabel.text = CurrentHero.AttackPower.ToString();

                    RarityLabel.text = TextController.Instance.getRarityText(CurrentHero.RareLevel).ToUpper();
                    RarityLabel.color = Interface.Instance.GetColor(CurrentHero.RareLevel);

                    SubClass Sub = BalanceController.Instance.getSubClass(CurrentHero.BasicClass, CurrentHero.HeroSubClass);

                    string BasicText = TextController.Instance.getText(Sub.BasicName);

                    BasicLabel.text = BasicText.ToUpper();

                    string ClassText = TextController.Instance.getText(Sub.ClassName);

                    ClassLabel.text = ClassText.ToUpper();

                    // The same priority as HeroCard.Press: subclass first, then a level within the
                    // current rarity, then rarity.
                    if (CurrentHero.IsNeedSubclass())
                    {
                        ClassButton.SetActive(true);
                        LevelButton.SetActive(false);
                        RarityButton.SetActive(false);
                    }
                    else if (CurrentHero.HasRarityToUpgrade(CurrentHero.Level))
                    {
                        ClassButton.SetActive(false);
                        RarityButton.SetActive(false);
                        LevelButton.SetActive(true);

                        // The cost is for the next level, so a level 5 hero shows the level 6
                        // price.
                        int Price = BalanceController.Instance.GetLevelPrice(CurrentHero.BasicClass, CurrentHero.Level + 1);

                        this.LevelCost.text = Price.ToString();
                    }
                    else
                    {
                        ClassButton.SetActive(false);
                        LevelButton.SetActive(false);
                        // At max rarity, MaxRarityLabel replaces the normal label; the rarity
                        // button shows in both cases.
                        if (!CurrentHero.RarityStats.MaxRarity)
                        {
                            RareBonus Rare = CurrentHero.GetNextRarity();

                            NormalRarityLabel.gameObject.SetActive(true);
                            MaxRarityLabel.gameObject.SetActive(false);
                        }
                        else
                        {
                            MaxRarityLabel.gameObject.SetActive(true);
                            NormalRarityLabel.gameObject.SetActive(false);
                        }
                        RarityButton.SetActive(true);
                    }


                }
            }
        }
    }

    public void ToSubclass()
    {
        Interface.Instance.CloseHeroWindow();
        Interface.Instance.OpenClassWindow();
    }

    public void CloseWindow()
    {
        Interface.Instance.CloseHeroWindow();
    }

    public void OpenTraining()
    {
        Interface.Instance.CloseHeroWindow();

        Interface.Instance.showTrainingWindow(CurrentHero);
    }

    public void Next()
    {
        Hero nextHero = Player.Instance.getNextHero(CurrentHero);

        if (nextHero != null)
        {
            Interface.Instance.SelectedHero = nextHero;

            UpdateWindow();
        }
    }

    public void Prev()
    {
        Hero prevHero = Player.Instance.getPrevHero(CurrentHero);

        if (prevHero != null)
        {
            Interface.Instance.SelectedHero = prevHero;

            UpdateWindow();
        }
    }

    /// <summary>
    /// Stats captured by LevelUp before buying, which ShowLevelUpResult subtracts from the new
    /// values.
    /// </summary>
    int OldStr;
    int OldAgil;
    int OldInt;


    public void LevelUp()
    {
        OldStr = CurrentHero.Strength;
        OldAgil = CurrentHero.Agility;
        OldInt = CurrentHero.Intellect;

        int Price = BalanceController.Instance.GetLevelPrice(CurrentHero.BasicClass, CurrentHero.Level + 1);





        // With a price of 500 and 320 gold, the need window asks for 180; an exact match buys the
        // level and refreshes the window.
        if (Price <= Player.Instance.Gold)
        {
            CurrentHero.BuyLevel();

            UpdateWindow();

            var Args = new System.Collections.Generic.Dictionary<string, string>();

            Args.Add("HeroType", "" + CurrentHero.BasicClass);
            Args.Add("HeroClass", "" + CurrentHero.Level);
        }
        else
        {
            int NeedGold = Price - Player.Instance.Gold;

            Interface.Instance.ShowNeedResource(NeedGold, ResourceType.Gold);
        }

    }

    public void ShowLevelUpResult(int Strength, int Agil, int Intellect)
    {


        // Invoke looks the method up by name, so renaming LabelUpResultOff breaks the one-second
        // hide.
        Invoke("LabelUpResultOff", 1f);

        MightAddLabel.gameObject.SetActive(true);
        AgilAddLabel.gameObject.SetActive(true);
        IntAddLabel.gameObject.SetActive(true);

        // With OldStr 20 and new Strength 23, the label shows "+3".
        MightAddLabel.text = "+" + (Strength - OldStr);
        AgilAddLabel.text = "+" + (Agil - OldAgil);
        IntAddLabel.text = "+" + (Intellect - OldInt);
    }

    private void LabelUpResultOff()
    {
        MightAddLabel.gameObject.SetActive(false);
        AgilAddLabel.gameObject.SetActive(false);
        IntAddLabel.gameObject.SetActive(false);
    }

    public void RarityUp()
    {
        RareBonus rare = CurrentHero.GetNextRarity();

        // No next rarity means nothing opens.
        if (rare != null)
        {
            UpRarityMessage Message = (UpRarityMessage)Interface.Instance.GetMessageWindow((int)Enums.WindowCode.UpRarityMessage);

            string NewRarity = TextController.Instance.getText(rare.RarityName);

            // Only the rarity name goes through TextController; the rest of the sentence is fixed
            // text.
            string UpRareText = "Rarity upgrade to " + NewRarity + " allows you to upgrade hero to " + rare.MaxLevel + " level";



            Message.SetInfo(CurrentHero, UpRareText, rare.Price);

            Interface.Instance.ShowMessageWindow(Message);
        }
    }

}
