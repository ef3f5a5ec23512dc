/*
 * Tracks one clan war between two clans: its phase, scores and fight history. RefreshUnitedList
 * runs on ServerController's clan war event. It merges Clan1MemberList and Clan2MemberList into
 * MemberList and MemberHash, recounts every member's wins and losses from FightHistory, sorts, and
 * raises OnDataUpdate. Both member lists and FightHistory must be filled before the refresh, since
 * the recount only credits fights whose attacker and defender are both in MemberHash.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ClanWarController : MonoBehaviour
{
    public static ClanWarController Instance = null;

    public int ClanID1;
    public int ClanID2;

    public int Glory;
    /// <summary>
    /// A Phase above 0 means a war exists; 2 or more means it has started, provided both clan IDs
    /// are set; 3 or more means it is finished.
    /// </summary>
    public int Phase;
    public int ClanWarStartTime;  
    public ClanInfo Clan1;
    public ClanInfo Clan2;
    public int Clan1Score;
    public int Clan2Score;
    public int Clan1Fights;
    public int Clan2Fights;
    public int PlayerBattlesCount;

    public static bool HasWar=false;

    public static System.Action OnDataUpdate = null;

    void Awake()
    {

        if (Instance == null)
        {
            Instance = this;
        }
    }

    void Start()
    {
        ServerController.OnClanWarUpdate += RefreshUnitedList;
    }

    void OnDestroy()
    {
        ServerController.OnClanWarUpdate -= RefreshUnitedList;
    }

    FightComparer ComparerFights = new FightComparer();
	public List<ClanMember> MemberList = new List<ClanMember>();
    ClanWarComparer ComparerWar = new ClanWarComparer();
    public List<FightInfo> FightHistory = new List<FightInfo>();
    public List<FightInfo> MyFightStory = new List<FightInfo>();
    public List<ClanMember> Clan1MemberList = new List<ClanMember>();
    public List<ClanMember> Clan2MemberList = new List<ClanMember>();
    public Dictionary<int, ClanMember> MemberHash = new Dictionary<int, ClanMember>();

    public void RefreshUnitedList()
    {
        MemberList.Clear();
        MemberHash.Clear();

        foreach (var item in Clan1MemberList)
        {
            item.ClanWarLooses = 0;
            item.ClanWarWins = 0;
            MemberList.Add(item);
            // A player listed in both clans appears twice in MemberList, but MemberHash keeps only
            // the first entry, so fights are counted on that one.
            if (!MemberHash.ContainsKey(item.PlayerID))
            {
                MemberHash.Add(item.PlayerID, item);
            }
        }

        foreach (var item in Clan2MemberList)
        {
            item.ClanWarLooses = 0;
            item.ClanWarWins = 0;
            MemberList.Add(item);
            if (!MemberHash.ContainsKey(item.PlayerID))
            {
                MemberHash.Add(item.PlayerID, item);
            }
        }
        UpdateFightCount();
        MemberList.Sort(ComparerWar);
        if (OnDataUpdate != null)
        {
            OnDataUpdate();
        }
     
    }


    

    public bool IsHasClanWarNow()
    {
        if (Phase > 0)
        {
            return true;
        }
        return false;
    }

    public int GetPhase()
    {
        return this.Phase;
    }

    public ClanMember getMember(int index)
    {
        if (index >= 0 && index < this.MemberList.Count)
        {
            return this.MemberList[index];
        }
        else
        {
            return null;
        }
    }

    public int GetMemberCount()
    {
        return this.MemberList.Count;
    }

    public void AddFightInfo(FightInfo info)
    {
        FightHistory.Add(info);
        if (info.attacker_id == ServerController.UserID)
        {
            // Fights the current user attacked are also kept in MyFightStory; CleanFightStory
            // empties both lists.
            MyFightStory.Add(info);
        }
    }

    public void CleanFightStory()
    {
        FightHistory.Clear();
        MyFightStory.Clear();
    }

    public void SortFights()
    {       
        FightHistory.Sort(ComparerFights);
    }

    public bool isWarFinished()
    {
        if (Phase >= 3)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool isWarStarted()
    {
        if (Phase >= 2)
        {
            if (ClanID1 > 0 && ClanID2 > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }


    /// <summary>
    /// The per-player maximum is the sizes of both clans minus one: with 10 and 8 members, 10 + 8 -
    /// 1 = 17. The clan maximum is 17 × 10 = 170, using only Clan1MemberList's size.
    /// </summary>
    public int GetClanBattleMax()
    {
        int player_fights = GetPlayerBattlesMax();
        int result = player_fights*Clan1MemberList.Count;
        return result;
    }

    public int GetPlayerBattlesMax()
    {
        int c1 = Clan1MemberList.Count;
        int c2 = Clan2MemberList.Count;
        int playerfights = c1 + c2 - 1;
        return playerfights;
    }

    /// <summary>
    /// Recounts on every call; UpdateFightCount resets the win and loss counts first.
    /// </summary>
    public int GetBattlesPlayed()
    {
        UpdateFightCount();
        return this.PlayerBattlesCount;
    }

    public void SetResult(ClanMember member,int isWin)
    {
        // isWin 1 counts a win and any other value a loss, the same rule UpdateFightCount applies.
        if (isWin == 1)
        {
            member.ClanWarWins++;
        }
        else
        {
            member.ClanWarLooses++;
        }
    }
   

    /// <summary>
    /// Resets the members' win and loss counters and counts them again from FightHistory, so
    /// calling it again counts no fight twice.
    /// </summary>
    public void UpdateFightCount()
    {
        int fights1 = 0;
        int fights2 = 0;
        PlayerBattlesCount = 0;
        foreach (var member in MemberList)
        {
            member.ClanWarWins = 0;
            member.ClanWarLooses = 0;
        }

        for (int i = 0; i < FightHistory.Count; i++)
        {
            var item = FightHistory[i];
			// Fights naming a player missing from MemberHash are skipped entirely, including from
			// the clan totals.
			if (MemberHash.ContainsKey(item.attacker_id) && MemberHash.ContainsKey(item.defender_id))
			{
				ClanMember attacker = MemberHash[item.attacker_id];
				ClanMember defender = MemberHash[item.defender_id];
				
				// A fight counts for the attacker's clan; an attacker whose ClanID matches neither
				// clan adds to neither total.
				if (attacker.ClanID == ClanID1) { fights1++; }
				else if (attacker.ClanID == ClanID2) { fights2++; }
				
				// isWin 1 is the attacker's win and gives the defender a loss; any other value
				// reverses it.
				if (item.isWin == 1)
				{
					attacker.ClanWarWins++;
					defender.ClanWarLooses++;
				}
				else
				{
					attacker.ClanWarLooses++;
					defender.ClanWarWins++;
				}
				// PlayerBattlesCount ends up as the number of counted fights the current user
				// started.
				if (attacker.PlayerID == ServerController.UserID)
				{
					PlayerBattlesCount++;
				}
			}
			

        }

        // The totals are stored after the loop, replacing earlier values rather than adding to
        // them.
        Clan1Fights = fights1;
        Clan2Fights = fights2;
    }




}
