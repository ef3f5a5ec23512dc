using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Tournament state. TournamentState: 0 not joined, 1 preparation, 2 running, 3 finished with a
/// reward to collect. OnlineBuffer hands the "tournament" node to ParseTournament:
/// {"state","league_id","battles_left","end_time" (server time the current phase ends),
/// "reward_collected" (0/1), "members":[{"user_id","name","rating"}],
/// "fights":[{"attacker_id","defender_id","is_win","time"}]}.
/// </summary>
public class LeagueController : MonoBehaviour
{
    public static LeagueController Instance;

    public static int CurrentLeague = 0;
    public static int TournamentState = 0;
    public static int BattlesLeft = 0;
    public static bool RewardCollected = false;
    public static int LastLeagueID = 0;
    public static int LastLeaguePlace = 0;

    public int EndTime = 0;
    public List<FightInfo> FightHistory = new List<FightInfo>();
    public List<int> MemberRanking = new List<int>();

    void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    public bool Finished
    {
        get { return TournamentState == 3; }
    }

    public bool isJoined()
    {
        return TournamentState > 0;
    }

    public void ParseTournament(JSONNode node)
    {
        TournamentState = node["state"].AsInt;
        if (node["league_id"].AsInt > 0)
            CurrentLeague = node["league_id"].AsInt;
        BattlesLeft = node["battles_left"].AsInt;
        EndTime = node["end_time"].AsInt;
        RewardCollected = node["reward_collected"].AsInt > 0;

        List<JSONNode> members = new List<JSONNode>();
        for (int i = 0; i < node["members"].Count; i++)
            members.Add(node["members"][i]);
        members.Sort((a, b) => b["rating"].AsInt != a["rating"].AsInt ? b["rating"].AsInt.CompareTo(a["rating"].AsInt) : a["user_id"].AsInt.CompareTo(b["user_id"].AsInt));
        MemberRanking.Clear();
        foreach (JSONNode m in members)
            MemberRanking.Add(m["user_id"].AsInt);

        FightHistory.Clear();
        for (int i = 0; i < node["fights"].Count; i++)
        {
            JSONNode f = node["fights"][i];
            FightInfo info = new FightInfo();
            info.attacker_id = f["attacker_id"].AsInt;
            info.defender_id = f["defender_id"].AsInt;
            info.isWin = f["is_win"].AsInt;
            info.time = f["time"].AsInt;
            FightHistory.Add(info);
        }
        FightHistory.Sort(new FightComparer());
    }

    /// <summary>
    /// Seconds left in the current tournament phase.
    /// </summary>
    public int GetLeagueTimer()
    {
        int left = EndTime - OnlineBuffer.ServerTime;
        return left > 0 ? left : 0;
    }

    public LeagueStat CurrentLeagueInfo
    {
        get { return BalanceController.Instance.GetLeague(CurrentLeague > 0 ? CurrentLeague : 1); }
    }

    /// <summary>
    /// Places 1 to 3 have their own rewards; every other place gets RewardOther.
    /// </summary>
    public LeagueReward getRewardInfo(int leagueID, int place)
    {
        LeagueStat stat = BalanceController.Instance.GetLeague(leagueID > 0 ? leagueID : 1);
        if (stat == null)
            return new LeagueReward(0, 0);
        switch (place)
        {
            case 1: return stat.Reward1;
            case 2: return stat.Reward2;
            case 3: return stat.Reward3;
            default: return stat.RewardOther;
        }
    }

    /// <summary>
    /// 1-based place by rating; 0 when the player is not in the tournament.
    /// </summary>
    public int GetPlayerPlace(int userID)
    {
        return MemberRanking.IndexOf(userID) + 1;
    }

    public void JoinOk()
    {
        RewardCollected = false;
        Interface.Instance.CloseLeagueJoin();
        Interface.Instance.ShowLeagueList();
    }

    /// <summary>
    /// The reward has been collected: the player is out of the tournament until joining again.
    /// </summary>
    public void FinishTournament()
    {
        RewardCollected = true;
        TournamentState = 0;
        BattlesLeft = 0;
        FightHistory.Clear();
        MemberRanking.Clear();
        Interface.Instance.CloseLeagueReward();
    }
}
