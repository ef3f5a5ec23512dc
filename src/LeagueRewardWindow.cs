using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The window of a tournament that is over (Interface.ShowLeagueReward): the player's place and the
/// league's reward for it; Collect takes it.
/// </summary>
public class LeagueRewardWindow : MonoBehaviour
{
    public Text PlaceLabel, GoldLabel, CrystalsLabel;

    void OnEnable()
    {
        int place = LeagueController.Instance.GetPlayerPlace(ServerController.UserID);
        LeagueReward reward = LeagueController.Instance.getRewardInfo(LeagueController.CurrentLeague, place);
        PlaceLabel.text = place.ToString();
        GoldLabel.text = reward.Gold.ToString();
        CrystalsLabel.text = reward.Crystal.ToString();
    }

    public void Collect()
    {
        ServerController.Instance.FinishTournament();
    }
}
