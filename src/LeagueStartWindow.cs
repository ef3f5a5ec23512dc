using UnityEngine;

/// <summary>
/// The league window of a player out of the tournament (Interface.OpenLeagueJoin): joining enters it.
/// </summary>
public class LeagueStartWindow : MonoBehaviour
{
    public void Join()
    {
        ServerController.Instance.JoinTournament();
    }
}
