using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The league window of a joined player (Interface.ShowLeagueList): the league and division, the
/// player's place in the tournament, the battles and time left, kept current by each tournament
/// answer; Search looks for the next fight.
/// </summary>
public class LeagueListWindow : MonoBehaviour
{
    public Text LeagueLabel, DivisionLabel, PlaceLabel, BattlesLabel, TimeLabel;

    void OnEnable()
    {
        ServerController.OnLeagueUpdate += UpdateWindow;
        UpdateWindow();
    }

    void OnDisable()
    {
        ServerController.OnLeagueUpdate -= UpdateWindow;
    }

    void UpdateWindow()
    {
        LeagueStat stat = LeagueController.Instance.CurrentLeagueInfo;
        LeagueLabel.text = TextController.Instance.getText(stat.Description);
        DivisionLabel.text = stat.Division.ToString();
        PlaceLabel.text = LeagueController.Instance.GetPlayerPlace(ServerController.UserID).ToString();
        BattlesLabel.text = LeagueController.BattlesLeft.ToString();
        TimeLabel.text = Interface.GetTimeSpan(LeagueController.Instance.GetLeagueTimer()).ToString();
    }

    public void Search()
    {
        ServerController.Instance.SearchLeagueFight();
    }
}
