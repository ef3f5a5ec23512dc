using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Clan search (Interface.ClanSearchWindow) or, with TopList set, the clan top list
/// (Interface.ClanStatsWindow, filled through clan_list): one line a clan. Search sends the name
/// typed with the filters set (0 takes any value); Open shows a listed clan's members in the clan
/// window, where it can be joined; one's own clan opens as Interface.OpenMyClan does.
/// </summary>
public class ClanListWindow : MonoBehaviour
{
    public bool TopList;
    public Text ClanList;
    public int MinLevel, MaxLevel, MinGlory, MaxGlory, MinMembers, MaxMembers, JoinType, MinJoinGlory, Country;

    void OnEnable()
    {
        ClanController.OnSearchUpdate += UpdateList;
        ClanController.OnTopListUpdate += UpdateList;
        UpdateList();
    }

    void OnDisable()
    {
        ClanController.OnSearchUpdate -= UpdateList;
        ClanController.OnTopListUpdate -= UpdateList;
    }

    ClanInfo GetClan(int index)
    {
        return TopList ? ClanController.Instance.getClanStatistics(index) : ClanController.Instance.getClanInfo(index);
    }

    public void UpdateList()
    {
        ClanController clans = ClanController.Instance;
        ClanList.text = string.Empty;
        for (int i = 0; GetClan(i) != null; i++)
        {
            ClanInfo clan = GetClan(i);
            ClanList.text += i + ". " + clan.Name + " lvl " + clan.Level + " glory " + clan.Glory + " members " + clan.MembersCount + " " + clans.GetTypeText((global::JoinType)clan.JoinType) + "\n";
        }
    }

    public void SetLevel(int min, int max)
    {
        MinLevel = min;
        MaxLevel = max;
    }
    public void SetGlory(int min, int max)
    {
        MinGlory = min;
        MaxGlory = max;
    }
    public void SetMembers(int min, int max)
    {
        MinMembers = min;
        MaxMembers = max;
    }
    public void SetJoinType(int type) { JoinType = type; }
    public void SetJoinGlory(int glory) { MinJoinGlory = glory; }
    public void SetCountry(int country) { Country = country; }

    public void Search(string name)
    {
        ServerController.Instance.ClanSearch(name, MinLevel, MaxLevel, MinGlory, MaxGlory, MinMembers, MaxMembers, JoinType, MinJoinGlory, Country);
    }

    public void Open(int index)
    {
        ClanInfo clan = GetClan(index);
        if (clan.ClanID == ClanController.Instance.ClanID)
        {
            Interface.Instance.OpenMyClan();
            return;
        }
        ClanController.Instance.SetPreviewClan(clan);
        ClanController.Instance.SetVievMode(ClanViewType.Preview);
        ServerController.Instance.GetClanMembers(clan.ClanID);
        Interface.Instance.OpenClanWindow();
    }

    public void Close()
    {
        if (TopList)
            Interface.Instance.CloseClanStats();
        else
            Interface.Instance.CloseClanSearch();
    }
}
