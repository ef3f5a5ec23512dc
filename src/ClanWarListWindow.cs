using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Clan-war list: the score, the player's battles and both clans' members with their war wins and
/// losses. Fight looks for the next enemy (then the battle panel opens); Map shows the war map.
/// </summary>
public class ClanWarListWindow : MonoBehaviour
{
    public Text ScoreLabel, BattlesLabel, MemberList;

    void OnEnable()
    {
        ClanWarController.OnDataUpdate += UpdateWindow;
        ServerController.Instance.UpdateClanWar();
        UpdateWindow();
    }

    void OnDisable()
    {
        ClanWarController.OnDataUpdate -= UpdateWindow;
    }

    public void UpdateWindow()
    {
        ClanWarController war = ClanWarController.Instance;
        if (war.Clan1 == null || war.Clan2 == null)
            return;
        ScoreLabel.text = war.Clan1.Name + " " + war.Clan1Score + ":" + war.Clan2Score + " " + war.Clan2.Name;
        BattlesLabel.text = war.PlayerBattlesCount + "/" + war.GetPlayerBattlesMax();
        MemberList.text = string.Empty;
        for (int i = 0; i < war.GetMemberCount(); i++)
        {
            ClanMember member = war.getMember(i);
            MemberList.text += i + ". " + member.Name + " " + member.ClanWarWins + "/" + member.ClanWarLooses + "\n";
        }
    }

    public void Fight()
    {
        ServerController.Instance.SearchClanWarFight();
    }

    public void OpenMap()
    {
        Interface.Instance.CloseClanWarList();
        Interface.Instance.OpenClanWarMap();
    }

    public void Close()
    {
        Interface.Instance.CloseClanWarList();
    }
}
