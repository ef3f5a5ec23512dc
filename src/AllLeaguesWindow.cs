/*
 * Shows the player's current league: its name, its reward in gold for the value 1, the player's
 * glory rating, its icon, and a marker set to the current division. It fills everything each time
 * the window is enabled, reading from the league controller, the text controller, the player and
 * storage. The two buttons close the window, and Back also reopens the league list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AllLeaguesWindow : MonoBehaviour {


    public Image LeagueIcon;
    public Text LeagueName;
    public Text LeagueReward;
    public Text Rating;
    /// <summary>
    /// Marker panel that SetDivisions slides sideways under the league mark of the current league.
    /// </summary>
    public DivisionSelect DivisionPanel;

	// Use this for initialization
	void Start () {
	
	}

    /// <summary>
    /// League marks in inspector order, indexed by league type minus one, so the first mark stands
    /// for type 1.
    /// </summary>
    public List<LeagueMark> MarkList = new List<LeagueMark>();

    int CurrentLeague = 0;
    void OnEnable()
    {
        // Takes a copy of the static league index so the reward lookup and the icon refer to the
        // same league.
        CurrentLeague = LeagueController.CurrentLeague;
        foreach (LeagueMark mark in MarkList)
        {
            mark.UpdateInfo();
        }
        LeagueReward rew = LeagueController.Instance.getRewardInfo(CurrentLeague, 1);
        LeagueReward.text = "" + rew.Gold;
        string name = TextController.Instance.getText(LeagueController.Instance.CurrentLeagueInfo.Description);

        LeagueName.text = name.ToUpper();
        Rating.text = "" + Player.Instance.Glory;
        LeagueStat stat = LeagueController.Instance.CurrentLeagueInfo;
        // BasicID and Division are cast to int because SetDivisions works with plain ints.
        SetDivisions((int)stat.BasicID, (int)stat.Division);
        LeagueIcon.sprite = Storage.Instance.GetLeagueIcon(LeagueController.CurrentLeague);
        LeagueIcon.SetNativeSize();
    }

    /// <summary>
    /// type is 1-based. For type 3 the panel takes the x of MarkList[2] and keeps its own y and z,
    /// then selects division div.
    /// </summary>
    public void SetDivisions(int type, int div)
    {
        int cur = type - 1;
        // MarkList has to hold at least type entries, otherwise this index is out of range.
        LeagueMark curMark = MarkList[cur];

        if (curMark != null)
        {
            Vector3 tmp = DivisionPanel.transform.position;
            tmp.x = curMark.transform.position.x;
            DivisionPanel.transform.position = tmp;
        }
        DivisionPanel.SetDivision(div);
    }

    public void Close()
    {
        Interface.Instance.CloseLeagueAll();
    }

    public void Back()
    {
        Interface.Instance.CloseLeagueAll();
        Interface.Instance.ShowLeagueList();
    }
}
