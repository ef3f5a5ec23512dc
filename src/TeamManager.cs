/*
 * Shows the player's heroes as pages of six cards, with the team's total health, a team-slot bar
 * and one dot per page. A card reports itself through SetCurrentCard and SetCurrentHero, and
 * ShowButtons then puts the manage panel over it. From there the hero can join or leave the team,
 * be sold after a confirm window, or be consumed into another hero. UseHero starts a pick mode,
 * the next card goes through UseCurrentHero, and ConfirmUse sends both IDs to the server.
 * UpdateWindow redraws everything and also runs on every profile change.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class TeamManager : MonoBehaviour {

    public GameObject ManageButtons, FromTeamButton, ToTeamButton;
    /// <summary>
    /// Hero of the card whose manage buttons are open; CloseButtons sets it back to null, so read
    /// it before calling that.
    /// </summary>
    public Hero CurrrentHero;
    CardHeroTeam CurrentCard = null;
    public static TeamManager Instance;
    public Sprite SpriteNormal, SpriteSelected;
    /// <summary>
    /// Zero-based page shown; UpdateWindow turns it into the first hero index as PageNumber *
    /// VisibleCount.
    /// </summary>
    int PageNumber = 0;
    public ColorBar Bar;
    public Text CountLabel;
    public Text HealthPoints;
    /// <summary>
    /// Card and hero chosen as the one to be used up; they stay set through the target pick and the
    /// confirm window.
    /// </summary>
    CardHeroTeam PickedCard = null;
    int PickedHeroID, TargetHeroID;
    Hero PickedHero;
    /// <summary>
    /// True while waiting for the player to tap the target card after UseHero; UseCurrentHero does
    /// nothing while it is false.
    /// </summary>
    public bool StartHeroUse;
    public Color UseSelectColor;
    public Color UpgradedColor;

    private int TotalHP;

    public List<CardHeroTeam> TeamList = new List<CardHeroTeam>();
    public List<Image> BottomDots = new List<Image>();

    /// <summary>
    /// Kept at least 1 by UpdateWindow, so the page arithmetic in Next and Prev always has a valid
    /// last page.
    /// </summary>
    int PageCount = 1;
    int VisibleCount = 6;    

	// Use this for initialization
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

	void Start () {
        // Removed again in OnDestroy; UpdateWindow still skips a hidden window.
        MainController.OnProfileChanged += UpdateWindow;
	}

    void OnDestroy()
    {
        MainController.OnProfileChanged -= UpdateWindow;
    }

    void OnEnable()
    {
        Player.Instance.UpdateHeroParameters();
        StartHeroUse = false;
        ManageButtons.SetActive(false);
        PickedHeroID = 0;
        TargetHeroID = 0;
        UpdateWindow();
        // Setting -1 and calling Next lands on page 0.
        PageNumber = -1;
        Next();
    }

    public void UpdateWindow()
    {
        if (this != null)
        {
            if (this.gameObject.activeInHierarchy)
            {          
                if ((Player.Instance != null))
                {
                    // Rounds up: 13 heroes at 6 per page gives 13 / 6 = 2, the remainder 1 adds a
                    // page, so 3 pages; 0 heroes gives 0, forced to 1 below.
                    PageCount = Player.Instance.getHeroesCount() / VisibleCount;
                    if (Player.Instance.getHeroesCount() % VisibleCount > 0)
                    {
                        PageCount++;
                    }
                    if (PageCount == 0)
                    {
                        PageCount = 1;
                    }
                    int teamHP = 0;
                    foreach (Hero teamHero in Player.Instance.GetBattleHeroes())
                    {
                        teamHP += teamHero.Health;
                    }
                    // Page 1 starts at hero index 6, so the six cards show heroes 6 to 11; a card
                    // is hidden when getHeroAtIndex gives null for its index.
                    int j = PageNumber * VisibleCount;
                    foreach (CardHeroTeam card in TeamList)
                    {
                        Hero hero = Player.Instance.getHeroAtIndex(j);
                        if (hero != null)
                        {
                            if (hero.ID != PickedHeroID)
                                card.SetNormal();
                            card.ShowCard();
                            card.SetHero(hero);
							card.UpdateWindow();
                        }
                        else
                        {
                            card.HideCard();
                        }
                        j++;
                    }
                    // The label counts every team hero, on whichever page they are shown.
                    TotalHP = teamHP;
                    HealthPoints.text = TotalHP.ToString();

                    int currentTeamCount = Player.Instance.getTeamCount();
                    // Fraction of slots filled, for example 3 team heroes in 5 slots gives 0.6 and
                    // the label "3/5".
                    float barProgress = (float)currentTeamCount / (float)Player.Instance.TeamSlots;
                    Bar.SetProgress(barProgress);
                    CountLabel.text = "" + currentTeamCount + "/" + Player.Instance.TeamSlots;
                    int i = 0;
                    // Dots past PageCount are hidden; the dot of the current page is white and the
                    // rest are grey.
                    foreach (Image img in BottomDots)
                    {
                        if (i < PageCount)
                        {
                            if (i == PageNumber)
                            {
                                img.color = Color.white;
                            }
                            else
                            {
                                img.color = Color.grey;
                            }
                            img.gameObject.SetActive(true);
                        }
                        else
                        {
                            img.gameObject.SetActive(false);
                        }
                        i++;
                    }
                }
            }
        }
    }

    public void ShowButtons()
    {
        if (CurrentCard != null)
        {
            // Places the panel at the card. If no hero is set, the To and From buttons keep
            // whatever state they last had.
            Vector3 position = CurrentCard.transform.position;
            ManageButtons.transform.position = position;
            if (CurrrentHero != null)
            {
                if (!CurrrentHero.isChoosen)
                {
                    ToTeamButton.SetActive(true);
                    FromTeamButton.SetActive(false);
                }
                else
                {
                    ToTeamButton.SetActive(false);
                    FromTeamButton.SetActive(true);
                }
            }
            ManageButtons.SetActive(true);
        }
    }

    public void CloseButtons()
    {
        CurrrentHero = null;
        ManageButtons.SetActive(false);
    }

    public void SetCurrentCard(CardHeroTeam card)
    {
        CurrentCard = card;
    }

    public void ConfirmSell()
    {
        // Reads CurrrentHero before CloseButtons clears it, so this order must stay.
        ServerController.Instance.SellHero(CurrrentHero.ID);
        CloseButtons();
        Interface.Instance.CloseMessageWindow(MessageType.PurchaseConfirm);        
    }

    public void CancelSell()
    {
        Interface.Instance.CloseMessageWindow(MessageType.PurchaseConfirm);
        CloseButtons();
    }

    public void ShowConfirmUse(Hero targetHero)
    {
        // Window 4 is the use-confirm window, also closed by number in CancelUse, ConfirmUse and
        // CloseWindow.
        UseConfirm useConfirm = (UseConfirm)Interface.Instance.GetMessageWindow(4);
        string message = TextController.Instance.getText("msg.use_text");
        // Fills the text template: <x> is the hero used up, <y> the target, and <n> a line break.
        message = message.Replace("<x>", PickedHero.FullName);
        message = message.Replace("<y>", targetHero.FullName);
        message = message.Replace("<n>", "\n");
        float consumeAdd = BalanceController.Instance.GetConsumeEfficiency(PickedHero);
        float stat = PickedHero.GetParameter(PickedHero.PrimaryStatID);       
        float calcParam = consumeAdd*stat;
        // Shown gain is the picked hero's efficiency times its primary stat, cut to an int: 0.5 *
        // 37 = 18.5 shows as 18. It is shown under the target's primary stat.
        int showParam = (int)calcParam;

        useConfirm.SetInfo(message, targetHero.PrimaryStatID, showParam);
        Interface.Instance.ShowMessageWindow(useConfirm);
    }

    public void CancelUse()
    {
        Interface.Instance.CloseMessageWindow(4);
        CloseButtons();
    }

    public void ConfirmUse()
    {
        ServerController.Instance.UseHero(PickedHeroID, TargetHeroID);
        Interface.Instance.CloseMessageWindow(4);
        CloseButtons();
        ResetAllColors();
    }

    public void ShowConfirmSell(Hero hero)
    {
        PurchaseConfirm confirm = (PurchaseConfirm)Interface.Instance.GetMessageWindow(MessageType.PurchaseConfirm);
        int price = BalanceController.Instance.GetHeroSellPrice(hero);
        confirm.SetInfo(hero.FullName, price);
        Interface.Instance.ShowMessageWindow(confirm);
    }

    public void UseCurrentHero(Hero hero)
    {
        // Outside pick mode a card tap does nothing here.
        if (StartHeroUse)
        {
            if (hero.ID != PickedHeroID)
            {
                // A target already marked ConsumeUpgraded only gets an info message; pick mode
                // stays on, so another target can be tapped.
                if (!hero.ConsumeUpgraded)
                {
                    if (hero.ID != PickedHeroID)
                    {
                        TargetHeroID = hero.ID;
                        PickedCard.SetNormal();                       
                        ShowConfirmUse(hero);
                        StartHeroUse = false;
                    }
                }
                else
                {
                    string message = TextController.Instance.getText("msg.consume.1");
                    message = TextController.MakeEnterByTag(message);
                    Interface.Instance.ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage, message);
                }
            }
            else
            {
                // Tapping the picked hero again cancels pick mode and clears every highlight.
                TargetHeroID = 0;
                PickedHeroID = 0;
                StartHeroUse = false;
                UpdateWindow();
                ResetAllColors();
            }
        }
    }

    public void SetCurrentHero(Hero hero)
    {
        CurrrentHero = hero;
    }

    public void OpenProfile()
    {
        Interface.Instance.CloseTeamWindow();
        Interface.Instance.OpenHeroWindow(CurrrentHero);
    }

    public void SellHero()
    {
        if (CurrrentHero != null)
        {
            bool canSell = true;

            // Selling is refused if the hero is the last one in the team, or the last hero the
            // player owns.
            if ((CurrrentHero.isChoosen) && (Player.Instance.getTeamCount() <= 1))
            {
                canSell = false;
            }
            if (Player.Instance.getHeroesCount() <= 1)
            {
                canSell = false;
            }

            if (canSell)
            {
                ShowConfirmSell(CurrrentHero);
            }
            else
            {
                Debug.Log("You can't sell last hero");
                string message = TextController.Instance.getText("msg.team.2");
                Interface.Instance.ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage, message);
                CloseButtons();
            }         
        }
    }

    public void UseHero()
    {
        if (Player.Instance.getHeroesCount() <= 1)
        {
            string message = TextController.Instance.getText("msg.team.3");
            Interface.Instance.ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage, message);
            CloseButtons();
        }
        else
        {
            // Copies the hero before CloseButtons nulls CurrrentHero.
            PickedHeroID = this.CurrrentHero.ID;
            PickedHero = CurrrentHero;
            StartHeroUse = true;
            CloseButtons();
            PickedCard = CurrentCard;
            CurrentCard.SetUseSelect();
            // Each card checks whether it can take the picked hero.
            CheckPossibleUse();
        }
    }

    public void CheckPossibleUse()
    {
        foreach(CardHeroTeam  card in TeamList)
        {
            card.CheckUsability(PickedHeroID);
        }
    }

    public void ResetAllColors()
    {
        foreach (CardHeroTeam card in TeamList)
        {
            card.SetNormal();
        }
    }

    public void ToTeam()
    {
        if (CurrrentHero != null)
        {
            // Toggles team membership, then redraws so the bar, the count and the HP total follow.
            if (!CurrrentHero.isChoosen)
            {
                Player.Instance.AddToTeam(CurrrentHero);
            }
            else
            {
                Player.Instance.RemoveFromTeam(CurrrentHero);
            }
            CloseButtons();
            UpdateWindow();
        }
    }

    public void Next()
    {
        CloseButtons();
        int size = Player.Instance.getHeroesCount();
        // With one page, Next only leaves the -1 set by OnEnable for page 0.
        if (PageCount > 1 || PageNumber < 0)
        {
            if (PageNumber + 1 < PageCount)
            {
                PageNumber++;
            }
            else
            {
                PageNumber = 0;
            }
            UpdateWindow();
        }
    }

    public void Prev()
    {
        CloseButtons();
        if (PageNumber > 0)
        {
            PageNumber--;
        }
        else
        {
            // Going back from page 0 wraps to the last page, for example page 2 of 3.
            PageNumber = PageCount -1;
        }
        UpdateWindow();
    }

    public void CloseWindow()
    {
        CloseButtons();
        Interface.Instance.CloseTeamWindow();
        Interface.Instance.CloseMessageWindow(MessageType.PurchaseConfirm);
        Interface.Instance.CloseMessageWindow(4);
    }
}
