/*
 * Profile screen that shows either the local player's data or a fetched online profile, chosen by
 * Player.IsMyProfile, with six hero slots, a clan link and a grid of achievement cards. Start
 * records the slide's starting position, builds the cards two per row in LoadList, lets UpdateList
 * set the scroll limits and fill the cards, and then fills the labels. OnEnable refills the labels
 * each time the window reopens. RowCount, VisibleRows, InitPos, DefaultBottom and MaxBottom link
 * the list setup to the scroll handlers, which keep the slide between its start position and
 * MaxBottom.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class ProfileWindow : MonoBehaviour {   

    /// <summary>
    /// LoadList instantiates this for each index past the cards already in CardList. It needs a
    /// ListMember component, and UpdateList casts every card to AchievementCard.
    /// </summary>
    public GameObject CardPrefab;

    public Image LeagueIcon;
	public Image FactionIcon;

    /// <summary>
    /// After LoadList this is the length of the player's achievement list. UpdateList fills only
    /// that many cards.
    /// </summary>
    int AchievementCount = 0;

    public ScrollRect SlideArea;
    public GameObject SlideObject;
    /// <summary>
    /// Local position of SlideObject, captured in InitWindow. Scrolling snaps back to it at the top
    /// end.
    /// </summary>
    Vector3 InitPos;
    /// <summary>
    /// Local position of the first card. Each new row starts again at this x.
    /// </summary>
    public Vector3 CardsPos;

    /// <summary>
    /// offsetY is the step between card rows and also sizes the scroll range. offsetX is the step
    /// to the second card in a row.
    /// </summary>
    public float offsetY;
    public float offsetX;

    /// <summary>
    /// Upper and lower y limits of SlideObject, both set in UpdateList.
    /// </summary>
    float MaxBottom;
    float DefaultBottom;
    /// <summary>
    /// Extra distance added to MaxBottom beyond the height of the hidden rows.
    /// </summary>
    public float BottomOffset;


    public GameObject NullClanText;

    public Text RatingLabel;
    public Text RushRatingLabel;
    public Text SiegeLabel;
    public Text PowerLabel;
    public Text ClanName;
    public Text StatusLabel;
    public Text LvlLabel;
    public Text ExpLabel;
    public Text IDValue;
    public Text HeroNameGold;    
    public InputField NameInput;
    public Button clanButton;
    public Text RushWeekLabel;

    /// <summary>
    /// LoadList adds cards only for indexes past the current length, so existing cards are reused.
    /// </summary>
    public List<ListMember> CardList = new List<ListMember>();
    /// <summary>
    /// LoadHeroes reads entries 0 to 5, so this list must hold at least six cards.
    /// </summary>
    public List<HeroProfileCard> HeroesList = new List<HeroProfileCard>();

    /// <summary>
    /// Online profile data, copied in UpdateWindow when another player's profile is shown.
    /// </summary>
    Player.PublicData Profile;


    bool AllowPress = true;
    /// <summary>
    /// This class never changes it from 1, so any list of two or more rows can scroll.
    /// </summary>
    int VisibleRows = 1;
    /// <summary>
    /// Number of card rows: half the achievement count, rounded away from zero in LoadList.
    /// </summary>
    int RowCount = 1;

    void Start () 
	{	
		// InitPos must be captured before UpdateList derives the scroll limits from it.
		InitWindow();
        NullClanText.SetActive(false);
        // This value is the number of cards made, at least two; LoadList then sets
        // AchievementCount from the player's achievement list.
        AchievementCount = Math.Max(2, Player.Instance.AchievementList.Count);
        LoadList(AchievementCount);
        // UpdateList needs the RowCount and the cards that LoadList produces, so it runs after
        // LoadList.
        UpdateList();
        UpdateWindow();
	}
    
    void OnEnable()
    {
        UpdateWindow();
    }

    /// <summary>
    /// Fills every label from one of two sources: from Player and its controllers when IsMyProfile
    /// is true, and otherwise from OnlineBuffer's profile and the previewed clan. The clan and
    /// status texts are cleared first, so a branch that does not set them leaves them empty.
    /// </summary>
    public void UpdateWindow()
    {        
        ClanName.text = string.Empty;
        StatusLabel.text = string.Empty;        

        if(Player.IsMyProfile)
        {
            NameInput.interactable = true;
            RatingLabel.text = Player.Instance.Glory.ToString();
            RushRatingLabel.text  = Player.Instance.RushStatistic.ToString();
            SiegeLabel.text  = Player.Instance.SiegesWon.ToString();
            PowerLabel.text  = string.Empty + Player.Instance.TeamPower;
            RushWeekLabel.text = Player.Instance.GetRushWeek.ToString();

            NameInput.text =  Player.Instance.Name;
            HeroNameGold.text = Player.Instance.Name;

            ExpLabel.text =  Player.Instance.Exp.ToString();
            LvlLabel.text = Player.Instance.Level.ToString();
            IDValue.text =  Player.Instance.PlayerID.ToString();


            int lId = LeagueController.CurrentLeague;
            int iconId = Player.Instance.IconID;

            LevelStat current = BalanceController.Instance.GetLevelInfo(Player.Instance.Level);
            // Without a level entry the experience shows without its target, for example 350
            // instead of 350/1000.
            if(current != null)
            {
                ExpLabel.text = string.Empty+ Player.Instance.Exp + "/" + current.TotalExp;
            }
            else
            {
                ExpLabel.text = string.Empty + Player.Instance.Exp;
            }  
            

            if(lId <= 0)
            {
                lId = 1;
            }
            
			Sprite icon = Storage.Instance.GetLeagueIcon(LeagueController.CurrentLeague);
			
			// A null sprite leaves the previous icon in place. SetNativeSize resizes the image to
			// fit the new sprite.
			if(icon != null)
			{	
				LeagueIcon.sprite = icon;
				LeagueIcon.SetNativeSize();	
			}
			
			//* Faction icon *//
			
			icon = Storage.Instance.getProfile(iconId);
			
			if(icon != null)
			{	
				FactionIcon.sprite = icon;
				FactionIcon.SetNativeSize();	
			}

            LoadHeroes();

            // A ClanID above zero means the player is in a clan. In that case the rank, name and
            // clan button are shown; otherwise the no-clan text is shown.
            if(ClanController.Instance.ClanID > 0)
            {
                StatusLabel.text = ClanController.Instance.getClanRankName(ClanController.CurrentRank);
                clanButton.gameObject.SetActive(true);
                ClanName.text = ClanController.Instance.ClanName;
                
                NullClanText.SetActive(false);
            }
            else
            {                
                ClanName.text = string.Empty;
                clanButton.gameObject.SetActive(false);
                NullClanText.SetActive(true);
            }



        }
        else
        {
            NameInput.interactable = false;
            // Another player's data is read from OnlineBuffer's current online profile, which has
            // to be loaded before this runs.
            Profile = OnlineBuffer.Instance.OnlineProfile.data;
            LvlLabel.text = OnlineBuffer.Instance.OnlineProfile.level.ToString();
            ExpLabel.text = Profile.Exp.ToString() ;
            RatingLabel.text = Profile.Rating.ToString() ;
            RushRatingLabel.text = Profile.Wins.ToString() ;
            SiegeLabel.text = Profile.Sieges.ToString();
            PowerLabel.text = string.Empty + Profile.TeamPower;
            RushWeekLabel.text = Profile.RushWeek.ToString();
            NameInput.text =  Profile.Name;
            HeroNameGold.text = Profile.Name;
            IDValue.text = Profile.ID.ToString();

            int iconId = (int)Profile.IconID;
            int lId = (int)OnlineBuffer.Instance.OnlineProfile.league_id;
            // The league is looked up by the profile's league_id, and that league's ID selects the
            // icon.
            LeagueStat league = BalanceController.Instance.GetLeague(lId);
            if(lId <= 0)
            {
                lId = 1;
            }

            Sprite icon = Storage.Instance.GetLeagueIcon((int)league.ID);
            if(icon != null)
            {   
                LeagueIcon.sprite = icon;
                LeagueIcon.SetNativeSize();
            }
            
            icon = Storage.Instance.getProfile(iconId);
            if(icon != null)
            {   
                FactionIcon.sprite = icon;
                FactionIcon.SetNativeSize();    
            }

            LoadHeroes();

            // When no preview clan is loaded, the clan button is hidden and the clan and status
            // labels stay empty from the start of this method.
            if(ClanController.Instance.PreviewClan != null)
            {
                clanButton.gameObject.SetActive(true);
                ClanName.text = ClanController.Instance.PreviewClan.Name;
                StatusLabel.text = ClanController.Instance.getClanRankName((int)OnlineBuffer.Instance.OnlineProfile.rank);
                NullClanText.SetActive(false);

            }
            else
            {
                clanButton.gameObject.SetActive(false);
                NullClanText.SetActive(true);
            }            
        }        
    }    

    /// <summary>
    /// The label argument is ignored and the field's own text is read. Names under four characters
    /// are dropped without a message. Longer ones are trimmed and checked with bounds 4 and 18. For
    /// example, " abc " passes the first test with five characters but trims to three, so the check
    /// can return a warning code.
    /// </summary>
    public void OnNameChange(string label)
    {
        string _name = NameInput.text;
        if( _name.Length >= 4)
        {
            int code = 0;
            _name = _name.Trim();
            if( TextController.checkValidInput(_name,4,18,out code ) )
            {
                ServerController.Instance.SetUserName(_name);
            }
            else
            {
                ShowWarning(code);
            }
        }
    }

    /// <summary>
    /// Only the TooShort and TooLong codes show a message; any other code shows nothing.
    /// </summary>
    public void ShowWarning(int code)
    {
        if(code == (int)TextController.InputWarning.TooShort )
        {
            string msg = TextController.Instance.getText("msg.edit.1");          
            Interface.Instance.ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage, msg);
        }
        else if( code == (int)TextController.InputWarning.TooLong )
        {
            string msg = TextController.Instance.getText("msg.edit.2");                
            Interface.Instance.ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage, msg);
        }
    }

    /// <summary>
    /// Closes this window before the local player's profile opens.
    /// </summary>
    public void OpenMyProfile()
    {
        CloseWindow();
        Interface.Instance.OpenMyProfile();
    }

    /// <summary>
    /// Fills the six hero slots in order: the first count slots get a hero and the rest are hidden.
    /// For the local player, count is the team size and heroes come from getBattleHero. For an
    /// online profile they come from its HeroesList, and a null entry leaves that slot's previous
    /// content as it was instead of hiding it.
    /// </summary>
    void LoadHeroes()
    {
        int count = 0;
        List<Hero> heroes = new List<Hero>();
        if(Player.IsMyProfile)
        {
            count = Player.Instance.getTeamCount();

        }
        else
        {
            heroes = OnlineBuffer.Instance.OnlineProfile.HeroesList;
            count = heroes.Count;
        }

        for(int i = 0;i < 6; i++)
        {
            HeroProfileCard card = HeroesList[i];
            if(i < count)
            {
                if( Player.IsMyProfile)
                {
                    // local hero

                    Hero hero = Player.Instance.getBattleHero(i);
                    card.SetProfile(hero);
                }
                else
                {
                    //OnlineHero
                    Hero hero = heroes[i];
                    if(hero != null)
                    {
                        card.SetProfile(hero);
                    }
                }
                
            }
            else
            {
                card.Hide();
            }
        }


    }

    void InitWindow()
    {
        InitPos = SlideObject.transform.localPosition;
    }

    /// <summary>
    /// Builds the achievement grid two cards per row, starting at CardsPos, moving offsetX to the
    /// right and then offsetY down. The position advances for every index, so a card added later
    /// lands in its correct cell even when the earlier cards already exist.
    /// </summary>
    void LoadList(int memberCount)
    {
        // memberCount decides how many cards exist, while AchievementCount and RowCount come from
        // the achievement list. With five achievements, 5/2 = 2.5 rounds away from zero to 3 rows.
        AchievementCount = Player.Instance.AchievementList.Count;
		int listSize = CardList.Count;
		
        Vector3 pos;

        float result = AchievementCount/2f;
        int r = (int)Math.Round(result, MidpointRounding.AwayFromZero);
        RowCount = r;
        pos = CardsPos;
		for(int i=0;i<memberCount;i++)
		{
			
			if(i+1 > listSize)
			{				
				GameObject obj = Instantiate(CardPrefab, pos, Quaternion.identity);	
				obj.transform.SetParent(SlideObject.transform);
				// After reparenting, the scale and local position are set again so the card sits
				// at the grid coordinates inside SlideObject.
				obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = pos;
				ListMember card = obj.GetComponent<ListMember>();
				CardList.Add(card);
				CardList[i].gameObject.SetActive(true);				
			}
            // After every second card (i = 1, 3, ...) the position moves down one row and back to
            // the first column.
            if((i + 1) % 2 ==0)
            {
                pos.y -= offsetY;
                pos.x = CardsPos.x;
            }
            else
            {
                pos.x += offsetX;
            }
		}
    }


    /// <summary>
    /// Raycasts the UI at the mouse position. Any hit tagged clanButton closes this window and
    /// opens either the player's own clan or a preview of the viewed player's clan.
    /// </summary>
    public void OnPress()
    {
        PointerEventData pointerData = new PointerEventData(EventSystem.current);
        pointerData.position = Input.mousePosition;
        
        List<RaycastResult> list = new List<RaycastResult>();

        EventSystem.current.RaycastAll(pointerData,list);
        foreach(RaycastResult item in list)
        {   
            if(item.gameObject.tag == "clanButton")
            {
                CloseWindow();
                if(Player.IsMyProfile)
                {
                    Interface.Instance.OpenMyClan();
                }
                else
                {                    
                    // The member list is requested and preview mode is set before the clan window
                    // opens.
                    ServerController.Instance.GetClanMembers((int)ClanController.Instance.PreviewClan.ClanID);
                    ClanController.Instance.SetVievMode(ClanViewType.Preview);
                    Interface.Instance.OpenClanWindow();
                }                
            }           
        }
    }

    /// <summary>
    /// When no rows are hidden, the slide is stopped and pinned to its start position; otherwise
    /// the vertical limits are applied.
    /// </summary>
    public void OnScroll(Vector2 dir)
    {        
        AllowPress = false;
        if(RowCount <= VisibleRows)
        {   
            SlideArea.StopMovement();
            SlideObject.transform.localPosition = InitPos;
            return;
        }
        VerticalScroll(dir);
    }

     
    /// <summary>
    /// Ignores the direction passed in and uses the scroll rect's current velocity. With a positive
    /// y velocity the slide is held at MaxBottom once it reaches that point. With a negative y
    /// velocity it snaps back to InitPos once it reaches DefaultBottom.
    /// </summary>
    void VerticalScroll(Vector2 dir)
    {
        dir = SlideArea.velocity;

        if(RowCount > VisibleRows)
        {
            if(dir.y > 0)
            {
                if(SlideObject.transform.localPosition.y >= MaxBottom)
                {   
                    SlideArea.StopMovement();
                    Vector3 fixPos = SlideObject.transform.localPosition;
                    fixPos.y = MaxBottom;
                    SlideObject.transform.localPosition = fixPos;
                }
            }   
            else if(dir.y < 0 )
            {
                if(SlideObject.transform.localPosition.y <= DefaultBottom)
                {
                    SlideArea.StopMovement();
                    SlideObject.transform.localPosition = InitPos;
                }
            }
        }
    }
	

	
	public void CloseWindow()
	{
		Interface.Instance.ClosePlayerWindow();
	}

    /// <summary>
    /// Example of the scroll range: with 3 rows and 1 visible, 2 rows are hidden, so MaxBottom =
    /// InitPos.y + 2*offsetY + BottomOffset.
    /// </summary>
    void UpdateList()
    {      
        int hideRows = RowCount - VisibleRows;
        if(hideRows < 0)
        {
            hideRows = 0;
        }
        DefaultBottom = InitPos.y;      
        MaxBottom = DefaultBottom + (hideRows*offsetY) + BottomOffset;

        int pos = 0;

        // Every card is cast to AchievementCard. Cards with an index at or past AchievementCount
        // keep their old content.
        foreach(AchievementCard card in CardList)
        {
            if(pos < AchievementCount)
            {
                card.SetData(pos);
            }
            pos++;
        }
    }
	
	
}
