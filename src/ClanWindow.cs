/*
 * Redraws the chosen clan and its member list from ClanController once on enable and on every
 * OnMembersUpdate while enabled. SelectMember stores the member that the profile, promote, demote
 * and kick actions then act on, so it must run before them. Each clan action first asks
 * ClanController whether it is allowed and shows the returned text key as a message when not;
 * promote, demote and leave then wait for a confirm window whose Confirm method sends the server
 * request.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Clan window: the own clan, or in preview mode another clan, with its members (rank order).
/// Selecting a member shows the member buttons (profile, promote, demote, kick); promote and
/// demote are confirmed in their own windows. The own clan can be left; a previewed clan can be
/// joined (or asked to join when it takes invitations).
/// </summary>
public class ClanWindow : MonoBehaviour
{
    public Text NameLabel, DescLabel, LevelLabel, GloryLabel, MembersLabel, MemberList;
    public GameObject MemberButtons, JoinButton, LeaveButton;
    public ClanMember SelectedMember;

    void OnEnable()
    {
        ClanController.OnMembersUpdate += UpdateWindow;
        UpdateWindow();
    }

    void OnDisable()
    {
        ClanController.OnMembersUpdate -= UpdateWindow;
    }

    bool Preview
    {
        get { return ClanController.Instance.ViewMode == ClanViewType.Preview; }
    }

    public void UpdateWindow()
    {
        ClanController clans = ClanController.Instance;
        // The member list comes from the controller whichever clan is shown.
        ClanInfo clan = Preview ? clans.PreviewClan : clans.CurrentClan;
        // Buttons are hidden and the list cleared before the null check, so a missing clan leaves
        // an empty list but the old labels.
        HideButtons();
        MemberList.text = string.Empty;
        if (clan == null)
            return;
        NameLabel.text = clan.Name;
        DescLabel.text = clan.Description;
        LevelLabel.text = clan.Level.ToString();
        GloryLabel.text = clan.Glory.ToString();
        MembersLabel.text = clans.GetMemberCount().ToString();
        // Join shows only on a previewed clan while the player has no clan, Leave only on the own
        // clan while in one.
        JoinButton.SetActive(Preview && !ClanController.Joined);
        LeaveButton.SetActive(!Preview && ClanController.Joined);
        for (int i = 0; i < clans.GetMemberCount(); i++)
        {
            ClanMember member = clans.getMember(i);
            MemberList.text += i + ". " + clans.getClanRankName(member.Rank) + " " + member.Name + " " + member.Rating + "\n";
        }
    }

    public void SelectMember(int index)
    {
        SelectedMember = ClanController.Instance.getMember(index);
        // No member buttons in preview or on the player's own line.
        MemberButtons.SetActive(!Preview && SelectedMember.PlayerID != ServerController.UserID);
    }

    public void HideButtons()
    {
        MemberButtons.SetActive(false);
    }

    void ShowResult(string textKey)
    {
        Interface.Instance.ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage, TextController.Instance.getText(textKey));
    }

    public void OpenProfile()
    {
        Player.Instance.OpenMemberProfile(SelectedMember.PlayerID);
    }

    public void Promote()
    {
        string result;
        if (ClanController.Instance.CanPromote(SelectedMember, out result))
            Interface.Instance.OpenPromoteWindow();
        else
            ShowResult(result);
    }

    public void ConfirmPromote()
    {
        ServerController.Instance.PromoteClanMember(SelectedMember.PlayerID);
        Interface.Instance.ClosePromoteWindow();
    }

    public void Demote()
    {
        string result;
        if (ClanController.Instance.CanDemote(SelectedMember, out result))
            Interface.Instance.OpenDemoteWindow();
        else
            ShowResult(result);
    }

    public void ConfirmDemote()
    {
        ServerController.Instance.DemoteClanMember(SelectedMember.PlayerID);
        Interface.Instance.CloseDemoteWindow();
    }

    public void Kick()
    {
        string result;
        if (ClanController.Instance.CanKick(SelectedMember, out result))
            ServerController.Instance.KickClanMember(SelectedMember.PlayerID);
        else
            ShowResult(result);
        // The buttons close whether the kick was sent or refused.
        HideButtons();
    }

    public void Leave()
    {
        string result;
        if (ClanController.Instance.CanLeaveClan(ClanController.Instance.CurrentClan, out result))
            Interface.Instance.OpenClanGetOutWindow();
        else
            ShowResult(result);
    }

    public void ConfirmLeave()
    {
        Interface.Instance.CloseClanGetOutWindow();
        // The window closes right after the leave request, without waiting for the answer.
        ServerController.Instance.ClanLeave();
        Close();
    }

    public void Join()
    {
        ClanInfo clan = ClanController.Instance.PreviewClan;
        string result;
        if (!ClanController.Instance.CanJoinThisClan(clan, out result))
            ShowResult(result);
        else if (clan.JoinType == (int)JoinType.Invitations)
            ServerController.Instance.ClanSendRequest(clan.ClanID);
        else
            ServerController.Instance.ClanJoin(clan.ClanID);
    }

    public void Close()
    {
        Interface.Instance.CloseClanWindow();
    }
}
