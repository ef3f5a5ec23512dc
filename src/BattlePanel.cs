/*
 * Pre-battle screen that compares the player with the buffered online enemy for a league, rush or
 * clan battle. On enable it labels the header and record line according to the battle type, then
 * fills in icons, level and glory for both sides. SetButtons and ShowHint both read the same fight
 * history, either the league history or the clan history, and show at most five entries. ToBattle
 * starts the matching server battle, and Back returns to whichever list opened the window.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class BattlePanel : MonoBehaviour {

    /// <summary>
    /// Tells Back which screen to reopen: the clan war list or the league list.
    /// </summary>
    public enum WindowFromID
    {
        CLAN_WARS,
        LEAGUE
    }

    public Image HeroIcon;
    public Image EnemyIcon;
    public Image LeagueIcon;
    public Text LeagueLabel;
    public Text HeroName;
    public Text HeroRank;
    public Text HeroRating;
    public Text EnemyName;
    public Text EnemyRank;
    public Text EnemyRating;
    public Text RecordSeries;

    /// <summary>
    /// Assigned from outside. Nothing shown here reads it.
    /// </summary>
    public int RecordState;

    int LeagueType;

    public GameObject BattleHint;
    public Text HintLabel;
    public Text HeadLabel;
    public WindowFromID windowFrom;

    /// <summary>
    /// Five result marks are expected, because ShowHint indexes MarkList[0] to MarkList[4].
    /// </summary>
    public List<ImageSwitcher> MarkList = new List<ImageSwitcher>();

    void OnEnable()
    {
        UpdateWindow();
    }

    void UpdateWindow()
    {
        SetButtons();
        ShowHint();
        string league = TextController.Instance.getText(LeagueController.Instance.CurrentLeagueInfo.Description).ToUpper();
        LeagueLabel.text = league;
        if(MainController.CurrentBattle == BattleType.PVPClan)
        {
            string clans = TextController.Instance.getText("Label_ClanBattle");
            HeadLabel.text = clans;
            string storyMes = TextController.Instance.getText("Label_BattleStory");
            RecordSeries.text = storyMes;
        }
        else
        {
            string toBattle = TextController.Instance.getText("Label_ToBattle");
            HeadLabel.text = toBattle;
            string record = TextController.Instance.getText("Label_LeagueRecord");
            RecordSeries.text = record;
        }        



        Sprite profileIcon = Storage.Instance.getProfile((int)Player.Instance.IconID);
        if (profileIcon != null)
            HeroIcon.sprite = profileIcon;
        HeroRank.text = "" + Player.Instance.Level;
        HeroRating.text = "" + Player.Instance.Glory;

        PublicUser enemy = OnlineBuffer.Instance.CurrentEnemy;
        if (enemy != null)
        {
            EnemyRank.text = "" + enemy.Level;
            EnemyName.text = enemy.UserName;
            EnemyRating.text = "" + enemy.Glory;

            // The enemy portrait is looked up by the enemy's FactionID, while the hero's portrait
            // uses IconID.
            Sprite enemyIcon = Storage.Instance.getProfile((int)enemy.FactionID);
            if (enemyIcon != null)
                EnemyIcon.sprite = enemyIcon;
        }
        else
        {
            Debug.Log("Enemy null");
        }
    }

    
    /// <summary>
    /// League and rush battles share the league start request. Other battle types start nothing.
    /// </summary>
    public void ToBattle()
    {
        if (MainController.CurrentBattle == BattleType.PVPLeague || MainController.CurrentBattle == BattleType.Rush)
            ServerController.Instance.StartLeagueBattle();
        else if (MainController.CurrentBattle == BattleType.PVPClan)
            ServerController.Instance.StartClanBattle();

    }
    public void Back()
    {
        Interface.Instance.CloseBattleStart();
        if (windowFrom == WindowFromID.LEAGUE)
        {
            Interface.Instance.ShowLeagueList();
        }
        else if (windowFrom == WindowFromID.CLAN_WARS)
        {
            Interface.Instance.OpenClanWarList();
        }

    }


   
    /// <summary>
    /// Counts down through at most five history entries, one per mark: a win gives state 0, a loss
    /// gives 1, and no entry gives -1. With 3 entries, marks 0, 1 and 2 show entries 2, 1 and 0,
    /// and marks 3 and 4 are blank.
    /// </summary>
    void SetButtons()
    {
        // Stays empty for any other battle type, so every mark then gets state -1.
        List<FightInfo> currentHistory = new List<FightInfo>();
        if (MainController.CurrentBattle == BattleType.PVPLeague || MainController.CurrentBattle == BattleType.Rush)
        {
            currentHistory = LeagueController.Instance.FightHistory;
        }
        else if (MainController.CurrentBattle == BattleType.PVPClan)
        {
            currentHistory = ClanWarController.Instance.MyFightStory;
        }

        int battles = currentHistory.Count;

        // Only the first five history entries are considered.
        if (battles > 5)
            battles = 5;

        for (int i=0;i<MarkList.Count;i++)
        {
            ImageSwitcher mark = MarkList[i];
            if (battles - 1 >= 0)
            {
                FightInfo info = currentHistory[battles-1];                
                if (info.isWin > 0)
                {
                    mark.SetState(0);
                }
                else
                {
                    mark.SetState(1);
                }

                
            }
            else
            {
                
                mark.SetState(-1);
            }

            // Decrements even after it reaches zero. That is why the remaining marks fall into the
            // blank branch.
            battles--;
        }
    }


    /// <summary>
    /// Points the hint at the slot of the next battle, which is the history count plus one, capped
    /// at 5. With 2 entries it sits over MarkList[2] and reads "3RD BATTLE". With 4 or more entries
    /// it stays on the fifth slot.
    /// </summary>
    public void ShowHint()
    {
        List<FightInfo> currentHistory = new List<FightInfo>();
        if (MainController.CurrentBattle == BattleType.PVPLeague || MainController.CurrentBattle == BattleType.Rush)
        {
            currentHistory = LeagueController.Instance.FightHistory;
        }
        else if (MainController.CurrentBattle == BattleType.PVPClan)
        {
            currentHistory = ClanWarController.Instance.MyFightStory;
        }

        // The +1 counts the battle about to start, so an empty history gives 1.
        int battles = currentHistory.Count + 1;

        if (battles > 5)
            battles = 5;
        Vector3 hintPos = BattleHint.transform.localPosition;
        if (battles == 1)
        {
            hintPos.x = MarkList[0].transform.localPosition.x;
            HintLabel.text = "1ST BATTLE";
        }
        else if (battles == 2)
        {
            hintPos.x = MarkList[1].transform.localPosition.x;
            HintLabel.text = "2ND BATTLE";
        }
        else if (battles == 3)
        {
            hintPos.x = MarkList[2].transform.localPosition.x;
            HintLabel.text = "3RD BATTLE";
        }
        else if (battles == 4)
        {
            hintPos.x = MarkList[3].transform.localPosition.x;
            HintLabel.text = "4TH BATTLE";
        }
        else if (battles == 5)
        {
            hintPos.x = MarkList[4].transform.localPosition.x;
            HintLabel.text = "5TH BATTLE";
        }
        
        // Only x changes. The hint keeps its own y and z.
        BattleHint.transform.localPosition = hintPos;
    }
}
