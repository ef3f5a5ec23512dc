/*
 * Sets up the shared chat action panel for one kind of chat message by turning its five buttons on
 * and off. Each SwitchView method decides which of the accept, refuse, profile, clan profile and
 * invite buttons show. Some of these methods also move the clan profile button sideways to the
 * accept or profile slot. ChatCard chooses the method from the message type.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Purchasing;
using CodeStage.AntiCheat.Storage;
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.Examples;

public class ChatAdditionalPanel : MonoBehaviour
{
    public Button acceptButton;
    public Button profileButton;
    public Button refuseButton;
    public Button clanProfileButton;
    public Button inviteButton;

    void Awake()
    {

    }

    /// <summary>
    /// For a general message, isHasClan means the sender has a clan: then the clan profile button
    /// shows and invite hides, and without a clan the reverse happens.
    /// </summary>
    public void SwitchViewToMessagePanel(bool isHasClan)
    {
        acceptButton.gameObject.SetActive(false);
        refuseButton.gameObject.SetActive(false);
        profileButton.gameObject.SetActive(true);
        clanProfileButton.gameObject.SetActive(isHasClan);
        MoveButtonToAccept();
        inviteButton.gameObject.SetActive(!isHasClan);
    }

    /// <summary>
    /// Same layout as SwitchViewToMessagePanel, except the invite button always stays hidden.
    /// </summary>
    public void SwitchViewToMessagePanelSimple(bool isHasClan)
    {
        acceptButton.gameObject.SetActive(false);
        refuseButton.gameObject.SetActive(false);
        profileButton.gameObject.SetActive(true);
        clanProfileButton.gameObject.SetActive(isHasClan);
        MoveButtonToAccept();
        inviteButton.gameObject.SetActive(false);
    }

    public void SwitchViewToRequestPanel()
    {
        profileButton.gameObject.SetActive(true);
        acceptButton.gameObject.SetActive(true);
        refuseButton.gameObject.SetActive(true);
        clanProfileButton.gameObject.SetActive(false);
        inviteButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// The profile button is hidden here, so the clan profile button moves into its slot.
    /// </summary>
    public void SwitchViewToInvitePanel()
    {
        profileButton.gameObject.SetActive(false);
        acceptButton.gameObject.SetActive(true);
        refuseButton.gameObject.SetActive(true);
        clanProfileButton.gameObject.SetActive(true);
        MoveButtonToProfile();
        inviteButton.gameObject.SetActive(false);
    }
            
    public void SwitchViewToClanInvitePanel()
    {
        profileButton.gameObject.SetActive(true);
        acceptButton.gameObject.SetActive(true);
        refuseButton.gameObject.SetActive(true);
        clanProfileButton.gameObject.SetActive(false);
        MoveButtonToProfile();
        inviteButton.gameObject.SetActive(false);
    }

    public void SwitchViewToRequestMemberPanel()
    {
        profileButton.gameObject.SetActive(true);
        acceptButton.gameObject.SetActive(false);
        refuseButton.gameObject.SetActive(false);
        clanProfileButton.gameObject.SetActive(false);
        inviteButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Keeps the clan profile button's own y and takes the accept button's world x.
    /// </summary>
    void MoveButtonToAccept()
    {
        Vector3 newPos = new Vector3(acceptButton.transform.position.x, clanProfileButton.transform.position.y);
        clanProfileButton.transform.position = newPos;
    }

    void MoveButtonToProfile()
    {
        Vector3 newPos = new Vector3(profileButton.transform.position.x, clanProfileButton.transform.position.y);
        clanProfileButton.transform.position = newPos;
    }
}
