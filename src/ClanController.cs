/*
 * Keeps the player's clan state and mirrors clan data from OnlineBuffer into sorted lists with ID
 * dictionaries. ServerController's static clan events drive the reloads of members, top list and
 * search results. Each reload rebuilds its collections and then raises a static event of its own
 * for listeners. The Can* methods compare the static CurrentRank with a member's rank (1 Member, 2
 * Elder, 3 Co-leader, 4 Leader, as getClanRankName maps them) and report refusals as text keys
 * such as msg.clan.5, or "0" on success. Invites and join requests are collected separately,
 * filtered against duplicates and already-read messages.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClanController : MonoBehaviour
{

    public static ClanController Instance = null;
    /// <summary>
    /// The local player's rank on the 1 to 4 scale; every permission check compares against it.
    /// </summary>
    public static int CurrentRank = 1;
    public static int JoinTypesCount = 3;

    private int points = 0;
    private int next_points = 0;
    private int clan_id = 0;
    private int join_type = 0;
    private int countryID = 1;
    private int minGlory = 0;
    private int level = 0;
    private int exp = 0;
    private int total_glory = 0;

    public int IncomeHourGold;
    public int IncomeHourCrystal;
    public int RegionsCount;

    /// <summary>
    /// True whenever the last UpdateMyClanInfo got a ClanID above 0; it is static, so it is read as
    /// ClanController.Joined without the instance.
    /// </summary>
    public static bool Joined = false;
    public ClanInfo CurrentClan;
    public ClanInfo PreviewClan;

    public ClanViewType ViewMode;

    string clan_name = string.Empty;
    string ClanDescription = string.Empty;
    int max_members = 50;
    string status = string.Empty;

    public List<ClanMember> MemberList = new List<ClanMember>();
    public Dictionary<int, ClanMember> MemberHash = new Dictionary<int, ClanMember>();

    public List<ClanInfo> SearchResult = new List<ClanInfo>();
    public Dictionary<int, ClanInfo> SearchResultHash = new Dictionary<int, ClanInfo>();

    public List<ClanInfo> StatisticsResult = new List<ClanInfo>();
    public Dictionary<int, ClanInfo> ClanListHash = new Dictionary<int, ClanInfo>();

    public List<ClanInvite> InviteList = new List<ClanInvite>();
    public Dictionary<int, ClanInvite> InviteHash = new Dictionary<int, ClanInvite>();

    public List<ClanRequest> RequestList = new List<ClanRequest>();
    public Dictionary<int, ClanRequest> RequestHash = new Dictionary<int, ClanRequest>();

    /// <summary>
    /// User IDs that already have a request in RequestList; AddRequest uses it to keep one pending
    /// request per user.
    /// </summary>
    public List<int> RequestUserStory = new List<int>();

    /// <summary>
    /// User IDs whose requests were declined; CleanRequests leaves this list untouched, so those
    /// users stay filtered out.
    /// </summary>
    public List<int> DeclineList = new List<int>();

    ClanMemberComparer CompareClanMember = new ClanMemberComparer();
    ClanComparer CompareClan = new ClanComparer();

    public static System.Action OnMembersUpdate;
    public static System.Action OnTopListUpdate;
    public static System.Action OnSearchUpdate;

    void Awake()
    {

        if (Instance == null)
        {
            Instance = this;         
            // Fills the fields from a newly made ClanInfo so CurrentClan is set before any update
            // arrives.
            UpdateMyClanInfo(new ClanInfo());        
        }
    }

    /// <summary>
    /// Subscribed here and removed in OnDestroy, so the static server events drop this instance with
    /// its scene.
    /// </summary>
    void Start()
    {
        // Loads whatever members OnlineBuffer already holds before the first update event.
        LoadMembers();
        ServerController.OnClanUpdate += OnServerUpdate;
        ServerController.OnClanListUpdate += UpdateClanList;
        ServerController.OnClanSearchUpdate += UpdateSearchResult;
    }

    void OnDestroy()
    {
        ServerController.OnClanUpdate -= OnServerUpdate;
        ServerController.OnClanListUpdate -= UpdateClanList;
        ServerController.OnClanSearchUpdate -= UpdateSearchResult;
    }

    public ClanInfo getCurrentClan()
    {
        return CurrentClan;
    }

    public void SetPreviewClan(ClanInfo clan)
    {
        this.PreviewClan = clan;
    }

    public int getMyClanRegions()
    {
        // Returns 0 rather than reading CurrentClan when the player isn't in a clan.
        if (Joined == true)
        {
            return CurrentClan.Regions;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Public entry to the same member reload and OnMembersUpdate that the server clan event
    /// triggers.
    /// </summary>
    public void UpdateClan()
    {
        OnServerUpdate();
    }

    void UpdateSearchResult()
    {
        var list = OnlineBuffer.Instance.ClanSearchList;

        // Fresh collections are built on each refresh, so references taken earlier to SearchResult
        // keep the old results.
        SearchResult = new List<ClanInfo>();
        SearchResultHash = new Dictionary<int, ClanInfo>();

        foreach (var item in list)
        {
            SearchResult.Add(item.Value);
            SearchResultHash.Add(item.Key, item.Value);
        }

        // Sorted before OnSearchUpdate fires, so listeners reading by index see ClanComparer's
        // order.
        SearchResult.Sort(CompareClan);

        if (OnSearchUpdate != null)
        {
            OnSearchUpdate();
        }
    }

    public void SetVievMode(ClanViewType type)
    {
        this.ViewMode=type;
    }

    public void UpdateMyClanInfo(ClanInfo info)
    {
        CurrentClan = info;

        // Copies the clan's fields into this controller's properties, which the rest of the code
        // reads instead of CurrentClan.
        ClanName = CurrentClan.Name;
        Description = CurrentClan.Description;
        ClanID = CurrentClan.ClanID;
        CountryID = CurrentClan.Country;
        JoinType = CurrentClan.JoinType;
        MinGlory = CurrentClan.MinGlory;
        Level = CurrentClan.Level;
        TotalGlory = CurrentClan.Glory;
        // RegionsCount is read from info directly, while getMyClanRegions reads
        // CurrentClan.Regions.
        RegionsCount = info.Regions;
        // An ID of 0 or below means no clan; ClanID 0, for example, sets Joined to false.
        if (ClanID > 0)
        {
            Joined = true;
        }
        else
        {
            Joined = false;
        }
    }

    void OnServerUpdate()
    {
        LoadMembers();
        if (OnMembersUpdate != null)
        {
            OnMembersUpdate();
        }   
    }

    public void UpdateClanList()
    {
        StatisticsResult = new List<ClanInfo>();
        ClanListHash = new Dictionary<int, ClanInfo>();

        var list = OnlineBuffer.Instance.ClanList;
        // A null ClanList leaves StatisticsResult empty, and OnTopListUpdate still fires.
        if (list != null)
        {
            foreach (var item in list)
            {
                StatisticsResult.Add(item.Value);
                ClanListHash.Add(item.Key, item.Value);
            }
        }
        // Sorts before the event so listeners index StatisticsResult in ClanComparer's order;
        // getClanStatistics returns null outside its range.
        StatisticsResult.Sort(CompareClan);

        if (OnTopListUpdate != null)
        {
            OnTopListUpdate();
        }
    }


    /* PROPERTIES */

    public int ClanID
    {
        get
        {
            return clan_id;
        }
        set
        {
            clan_id = value;
        }
    }

    public int CountryID
    {
        get
        {
            return countryID;
        }
        set
        {
            countryID = value;
        }
    }

    public string ClanName
    {
        get
        {
            return clan_name;
        }
        set
        {
            clan_name = value;
        }
    }

    public string Status
    {
        get
        {
            return status;
        }
        set
        {
            status = value;
        }
    }

    public int NextPoints
    {
        get
        {
            return next_points;
        }
        set
        {
            next_points = value;
        }
    }

    public int MaxMembers
    {
        get
        {
            return max_members;
        }
        set
        {
            max_members = value;
        }
    }

    public string Description
    {
        get
        {
            return ClanDescription;
        }
        set
        {
            ClanDescription = value;
        }
    }

    public int MinGlory
    {
        get
        {
            return minGlory;
        }
        set
        {
            minGlory = value;
        }
    }

    public int Points
    {
        get
        {
            return points;
        }
        set
        {
            points = value;
        }
    }

    public int Level
    {
        get
        {
            return level;
        }
        set
        {
            level = value;
        }
    }

    public int Experience
    {
        get
        {
            return exp;
        }
        set
        {
            exp = value;
        }
    }

    public int TotalGlory
    {
        get
        {
            return total_glory;
        }
        set
        {
            total_glory = value;
        }
    }

    public int JoinType
    {
        get
        {
            return join_type;
        }
        set
        {
            join_type = value;
        }
    }

    public int GetMemberCount()
    {
        return this.MemberList.Count;
    }
   
    public ClanMember getMember(int index)
    {
        // Index order is the sorted order built by LoadMembers; an out-of-range index gives null.
        if (index >= 0 && index < this.MemberList.Count)
        {
            return this.MemberList[index];
        }
        else
        {
            return null;
        }
    }

    public ClanInfo getClanInfo(int index)
    {

        if (index >= 0 && index < SearchResult.Count)
        {
            return SearchResult[index];
        }
        else
        {
            return null;
        }
    }

    public ClanInfo getClanStatistics(int index)
    {

        if (index >= 0 && index < StatisticsResult.Count)
        {
            return StatisticsResult[index];
        }
        else
        {
            return null;
        }
    }

    public int getStatisticCount()
    {
        return StatisticsResult.Count;
    }

    public ClanMember getMemberWithID(int id)
    {
        if (MemberHash.ContainsKey(id))
        {
            return MemberHash[id];
        }
        else
        {
            return null;
        }
    }

    public bool HasMemberInClan(int id)
    {
        if (MemberHash.ContainsKey(id))
        {
            return true;
        }
        else
        {
            return false;
        }
    }



    public string GetTypeText(JoinType t)
    {
        string result = string.Empty;
        // global:: is needed because this class's JoinType property hides the JoinType type inside
        // its members.
        if (t == global::JoinType.Open)
        {
            return TextController.Instance.getText(Enums.LabelType.Label_JoinType1.ToString());
        }
        else if (t == global::JoinType.Invitations)
        {
            return TextController.Instance.getText(Enums.LabelType.Label_JoinType2.ToString());
        }
        else if(t==global::JoinType.Closed)
        {
            return TextController.Instance.getText(Enums.LabelType.Label_JoinType3.ToString());
        }
        // Any other JoinType value gives an empty string.
        return result;
    }

    public int GetCoLeaderCount()
    {
        int result = 0;
        foreach (var item in this.MemberList)
        {
            // Rank 3 is the Co-leader rank in getClanRankName.
            if (item.Rank == 3)
            {
                result++;
            }
        }
        return result;
    }

    /// <summary>
    /// Maps ranks 1 to 4 to localized labels; any other number gives an empty string.
    /// </summary>
    public string getClanRankName(int id)
    {
        if (id == 1)
        {
            return TextController.Instance.getText(Enums.LabelType.Label_Member.ToString());
        }
        else if (id == 2)
        {
            return TextController.Instance.getText(Enums.LabelType.Label_Elder.ToString());
        }
        else if (id == 3)
        {
            return TextController.Instance.getText(Enums.LabelType.Label_CoLeader.ToString());
        }
        else if (id == 4)
        {
            return TextController.Instance.getText(Enums.LabelType.Label_Leader.ToString());
        }
        return string.Empty;
    }

    public int getSearchCount()
    {
        return SearchResult.Count;
    }

    /// <summary>
    /// Promoting an Elder (rank 2) to Co-leader first checks the co-leader cap from the clan level;
    /// with a cap of 0, or when the cap would be exceeded, it fails with msg.clan.6. In every case
    /// the promoter must outrank the member.
    /// </summary>
    public bool CanPromote(ClanMember member, out string result)
    {
        result = "0";
        if (member.Rank == 2)
        {
            // The cap comes from the current clan's level data; with a cap of 2 and two Co-leaders
            // already, 2 + 1 > 2 refuses the promotion.
            var lvl = Storage.Instance.GetClanLevel(CurrentClan.Level);

            int coleader_max = lvl.coleader_count;
            if (coleader_max < 1)
            {
                result = "msg.clan.6";
                return false;
            }
            int cur_coleader_count = GetCoLeaderCount();
            if (cur_coleader_count + 1 > coleader_max)
            {
                result = "msg.clan.6";
                return false;
            }
        }

        // Strictly greater: a Co-leader (3) may promote an Elder (2), but an Elder can't promote
        // another Elder.
        if (CurrentRank > member.Rank)
        {
            result = "0";
            return true;
        }
        else
        {
            result = "msg.clan.5";
            return false;
        }
    }

    public bool CanDemote(ClanMember member, out string result)
    {
        result = "0";

        // An equal rank fails, so members can only demote those below them.
        if (CurrentRank > member.Rank)
        {
            result = "0";
            return true;
        }
        else
        {
            result = "msg.clan.6";
            return false;
        }
    }

    public bool CanUpDown(ClanMember member, out string result)
    {
        result = "0";

        // Passes only for an Elder (2) acting on a Member (1); every other combination, a Leader's
        // included, returns msg.clan.6.
        if (CurrentRank == 2)
        {
            if (CurrentRank > member.Rank)
            {
                result = "0";
                return true;
            }

        }
        result = "msg.clan.6";
        return false;


    }

    public bool CanKick(ClanMember member, out string result)
    {
        result = "0";
        // Same strict comparison as demotion, but refusals use msg.clan.7.
        if (CurrentRank > member.Rank)
        {
            result = "0";
            return true;
        }
        else
        {
            result = "msg.clan.7";
            return false;
        }
    }

    public bool CanLeaveClan(ClanInfo clan, out string result)
    {
        result = "0";
        // A Leader (4) may leave only when MemberList holds at most one entry; members of any
        // other rank can always leave.
        if (CurrentRank == 4)
        {
            if (this.MemberList.Count <= 1)
            {                
                return true;
            }
            else
            {
                result = "msg.clan.8";
                return false;
            }
        }
        return true;
    }

    public bool CanJoinThisClan(ClanInfo clan, out string result_id)
    {
        result_id = string.Empty;

        // With no level data for the clan's level, the method returns false and result_id stays
        // empty.
        var lvl = Storage.Instance.GetClanLevel(clan.Level);
        if (lvl != null)
        {
            // Checks run in order: closed clan (msg.clan.3), already in a clan (msg.clan.4), full
            // (msg.clan.1), then too little glory (msg.clan.2); the first failure decides.
            if (clan.JoinType == (int)global::JoinType.Closed)
            {
                result_id = "msg.clan.3";
                return false;
            }
            if (ClanController.Joined == true)
            {
                result_id = "msg.clan.4";
                return false;
            }
            // A level with max_members 50 and a clan with 50 members counts as full; glory equal
            // to MinGlory is enough to join.
            if (clan.MembersCount < lvl.max_members)
            {
                if (clan.MinGlory <= Player.Instance.Glory)
                {
                    result_id = "0";
                    return true;
                }
                else
                {
                    result_id = "msg.clan.2";
                    return false;
                }
            }
            else
            {
                result_id = "msg.clan.1";
            }
        }
        return false;
    }

    void LoadMembers()
    {
        MemberList = new List<ClanMember>();
        MemberHash = new Dictionary<int, ClanMember>();

        // The member source is read from OnlineBuffer at call time; a null source leaves both
        // collections empty.
        var members = OnlineBuffer.Instance.ClanMembers;
        // Preview mode, set by SetVievMode, lists another clan's members instead of the player's
        // own.
        if (ViewMode == ClanViewType.Preview)
        {
            members = OnlineBuffer.Instance.OtherClanMembers;
        }

        if (members != null)
        {

            foreach (var item in members)
            {
                MemberList.Add(item.Value);
                // MemberHash is keyed by the source's keys, so getMemberWithID and HasMemberInClan
                // look members up by those IDs.
                MemberHash.Add(item.Key, item.Value);

            }
        }

        // Sorted with ClanMemberComparer so getMember's indices follow that order.
        if (MemberList.Count > 0)
        {
            MemberList.Sort(CompareClanMember);
        }

    }

    public void AddInvite(ClanInvite invite)
    {
        // An invite is skipped if its ID is already held or ChatController reports it as read.
        if (InviteHash.ContainsKey(invite.ID) == false && ChatController.Instance.IsReaded(invite) == false)
        {
            InviteList.Add(invite);
            InviteHash.Add(invite.ID, invite);
        }
    }

    public void AddRequest(ClanRequest req)
    {
        // A request is kept only if its ID is new, the user isn't a member, the user wasn't
        // declined, the user has no pending request here and the message is unread. A second
        // request from the same user with a new ID is dropped until CleanRequests.
        if (RequestHash.ContainsKey(req.ID) == false && HasMemberInClan(req.userID) == false && DeclineList.Contains(req.userID) == false && RequestUserStory.Contains(req.userID) == false && ChatController.Instance.IsReaded(req) == false)
        {
            RequestList.Add(req);
            RequestHash.Add(req.ID, req);
            RequestUserStory.Add(req.userID);
        }

    }

    public void CleanInvites()
    {
        InviteList.Clear();
        InviteHash.Clear();

    }

    public void CleanRequests()
    {
        RequestList.Clear();
        RequestHash.Clear();
        // Clearing the story lets users who had a pending request send a new one.
        RequestUserStory.Clear();
    }

    public ClanInvite GetInvite(int ID)
    {

        if (InviteHash.ContainsKey(ID))
        {
            return InviteHash[ID];
        }
        else
        {
            return null;
        }

    }

    public ClanRequest GetRequest(int ID)
    {

        if (RequestHash.ContainsKey(ID))
        {
            return RequestHash[ID];
        }
        else
        {
            return null;
        }
    }

    public void DeclineUserRequest(int user_id)
    {
        // Duplicates may be added; AddRequest only checks Contains, so they change nothing.
        this.DeclineList.Add(user_id);
    }
}
