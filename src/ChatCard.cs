/*
 * Fills one chat list row from ChatController. UpdateInfo picks the message at Index from the
 * global, country or clan list, depending on the card's flags. It writes the message text, sender
 * and send time, sets the league or clan icon, and resizes the card to fit the text.
 * OpenAdditionalPanel moves the single shared ChatAdditionalPanel under this card's bottom object
 * and sets it to the view for the message type. That panel comes from ChatAdditionalSystem in
 * Start. ScaleSize does nothing until Start has set ThisTransform.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Purchasing;
using CodeStage.AntiCheat.Storage;
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.Examples;
using System;

public class ChatCard : ListMember
{
    public bool isGeneral;
    public bool isCountryChat;
    ChatAdditionalPanel additionalPanel;
    public Transform additionalPoint;
    public Image leagueIcon;
    public Text clanPosition;
    public Text message;
    public Text time;
    public Text userName;
    public GameObject bottom;
    Transform originalTransform;
    Vector2 originalSize;
    RectTransform AdditionalPanelTransform;
    ChatMessage currentMessage;

    bool Loaded = false;

    ButtonState Button_State;
    Image BackgroundImage;
    RectTransform ThisTransform;
    TimeSpan messageTime;
    string minutesTxt = "00";
    void Start()
    {
        additionalPanel = ChatAdditionalSystem.Instance.panel;
        ThisTransform = gameObject.GetComponent<RectTransform>();
        AdditionalPanelTransform = additionalPanel.GetComponent<RectTransform>();
        // The width is recorded once here, and ScaleSize restores it after each content change.
        originalSize = new Vector2(ThisTransform.GetWidth(), ThisTransform.GetHeight());
        originalTransform = additionalPanel.transform;
    }

    void OnEnable()
    {
        if (!Loaded)
        {
            Button_State = GetComponent<ButtonState>();
            BackgroundImage = gameObject.GetComponent<Image>();
            // Each card starts on the alternative sprite; ChangeColor switches it to the normal
            // sprite for the user's own messages.
            BackgroundImage.sprite = Button_State.normalAlternative;
        }
    }

    void ChangeColor()
    {
        // Does nothing before OnEnable has found the background image.
        if (BackgroundImage != null)
            BackgroundImage.sprite = Button_State.normalSprite;
    }

    public override void SetType(int i)
    {

    }
    public override void MakeSelected()
    {

    }
    public override void MakeReset()
    {

    }
    /// <summary>
    /// Index picks the message from the global, country or clan list. If the lookup returns null,
    /// the card is left as it was.
    /// </summary>
    public override void UpdateInfo()
    {
        if (ChatController.Instance == null) return;
        if (isGeneral)
        {
            currentMessage = ChatController.Instance.GetGlobalMessageAtIndex(Index);
            if (currentMessage != null)
            {
                message.text = currentMessage.message;
                clanPosition.text = currentMessage.ClanName;
                userName.text = currentMessage.userName;
                messageTime = Interface.GetTimeSpan((int)currentMessage.sendTime);
                // Minutes are padded to two digits but hours are not, so 9 hours and 5 minutes
                // gives "9:05".
                if (messageTime.Minutes < 10)
                    minutesTxt = "0" + messageTime.Minutes;
                else
                    minutesTxt = string.Empty + messageTime.Minutes;
                time.text = string.Empty + messageTime.Hours + ":" +
                minutesTxt;
            }
        }
        else if (isCountryChat)
        {
            currentMessage = ChatController.Instance.GetCountryMessageAtIndex(Index);
            if (currentMessage != null)
            {
                message.text = currentMessage.message;
                clanPosition.text = currentMessage.ClanName;
                userName.text = currentMessage.userName;
                messageTime = Interface.GetTimeSpan((int)currentMessage.sendTime);
                if (messageTime.Minutes < 10)
                    minutesTxt = "0" + messageTime.Minutes;
                else
                    minutesTxt = string.Empty + messageTime.Minutes;
                time.text = string.Empty + messageTime.Hours + ":" +
                minutesTxt;
            }
        }
        else
        {
            currentMessage = ChatController.Instance.GetClanMessageAtIndex(Index);
            if (currentMessage != null)
            {
                message.text = currentMessage.message;
                // Invites show the clan's name, level and glory. Join and member requests show the
                // requester's name, level and glory in place of the sender name.
                if (currentMessage.type == MessageType.ClanInvite)
                {
                    ClanInvite invite = (ClanInvite)currentMessage;
                    string dataString = invite.ClanName + "    lvl " + invite.ClanLevel + "    glory " + invite.ClanGlory;
                    userName.text = dataString;
                }
                else if (currentMessage.type == MessageType.ClanRequest || currentMessage.type == MessageType.MemberRequest)
                {
                    ClanRequest request = (ClanRequest)currentMessage;
                    string dataString = request.userName + "    lvl " + request.Level + "    glory " + request.Glory;
                    userName.text = dataString;
                }
                else
                    userName.text = currentMessage.userName;
                // Clan rows show the sender's clan rank name, where the other chats show the clan
                // name.
                clanPosition.text = ClanController.Instance.getClanRankName(currentMessage.ClanRank);
                messageTime = Interface.GetTimeSpan((int)currentMessage.sendTime);
                if (messageTime.Minutes < 10)
                    minutesTxt = "0" + messageTime.Minutes;
                else
                    minutesTxt = string.Empty + messageTime.Minutes;
                time.text = string.Empty + messageTime.Hours + ":" +
                minutesTxt;
            }
        }
        // A failed lookup stops here and leaves the icon and the size as they were.
        if (currentMessage == null)
            return;
        // Ordinary messages get the sender's league icon; clan invites and member requests get the
        // clan icon instead.
        if (!IsInviteMessage() && !IsMyInviteMessage())
        {
            if (currentMessage.userID == ServerController.UserID)
                ChangeColor();
            leagueIcon.sprite = Storage.Instance.GetLeagueIcon(currentMessage.leadgueID);
            // Global, country and general clan messages use a fixed 40 by 50 icon; clan join
            // requests use the sprite's native size scaled to 0.3.
            if (isGeneral || isCountryChat || IsMessage())
                leagueIcon.rectTransform.sizeDelta = new Vector2(40, 50);
            else
            {
                leagueIcon.SetNativeSize();
                leagueIcon.transform.localScale = new Vector3(0.3f, 0.3f, 1);
            }
        }
        else
        {
            leagueIcon.sprite = ChatController.Instance.ClanIcon;
            leagueIcon.SetNativeSize();
            leagueIcon.transform.localScale = new Vector3(0.8f, 0.8f, 1);
        }

        ScaleSize();
    }

    public void ScaleSize()
    {
        if (ThisTransform != null)
        {
            // The height follows the message text's preferred height plus 35 units of padding.
            // Clan join requests then open the action panel automatically.
            ThisTransform.SetHeight(message.preferredHeight + 35f);
            ThisTransform.SetWidth(originalSize.x);
            if (IsRequestMessage())
                OpenAdditionalPanel();
        }
    }

    public void CloseAdditionalPanel()
    {
        additionalPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// For request, invite and member-request messages, and for any country card, the panel always
    /// moves under this card and shows. For other messages the call toggles the panel and hides it
    /// if it is already visible.
    /// </summary>
    public void OpenAdditionalPanel()
    {
        if (IsRequestMessage() || IsInviteMessage() || IsMyInviteMessage() || isCountryChat)
        {
            additionalPanel.transform.position = additionalPoint.position;
            // The panel is placed at additionalPoint, then reparented under bottom, then snapped
            // to bottom's world position.
            additionalPanel.transform.parent = this.bottom.transform;
            additionalPanel.gameObject.SetActive(true);
            additionalPanel.transform.position = bottom.transform.position;
        }
        else if (additionalPanel.gameObject.activeSelf)
        {
            additionalPanel.gameObject.SetActive(false);
        }
        else
        {
            additionalPanel.gameObject.SetActive(true);
            additionalPanel.transform.parent = this.bottom.transform;
            additionalPanel.transform.position = bottom.transform.position;
        }
        // This runs even when the toggle has just hidden the panel, so the buttons are already set
        // for its next showing.
        switch (currentMessage.type)
        {
            case MessageType.General:
                if (ClanController.Instance.CurrentClan != null && ClanController.Instance.CurrentClan.ClanID > 0)
                    additionalPanel.SwitchViewToMessagePanel(currentMessage.clanID > 0);
                else
                    additionalPanel.SwitchViewToMessagePanelSimple(currentMessage.clanID > 0);
                break;
            case MessageType.ClanRequest:
                // Ranks above 1 get accept and refuse on join requests; lower ranks only see the
                // profile button.
                if (ClanController.CurrentRank > 1)
                    additionalPanel.SwitchViewToRequestPanel();
                else
                    additionalPanel.SwitchViewToRequestMemberPanel();
                break;
            case MessageType.ClanInvite:
                additionalPanel.SwitchViewToInvitePanel();
                break;
            case MessageType.MemberRequest:
                additionalPanel.SwitchViewToClanInvitePanel();
                break;
        }
        // The panel takes the card's size as ScaleSize left it.
        AdditionalPanelTransform.sizeDelta = ThisTransform.sizeDelta;
    }

    void MovePanelToBottom()
    {
        // Moves the panel to bottom's world y and keeps the panel's own x.
        Vector3 pos = new Vector3(additionalPanel.transform.position.x, bottom.transform.position.y);
        additionalPanel.transform.position = pos;
        pos.x = time.transform.localPosition.x;
        pos.y = userName.transform.localPosition.y;
    }

    bool IsRequestMessage()
    {
        // These type checks read currentMessage, so they need a message already set by UpdateInfo.
        return currentMessage.type == MessageType.ClanRequest;
    }

    public bool IsInviteMessage()
    {
        return currentMessage.type == MessageType.ClanInvite;
    }

    public bool IsMyInviteMessage()
    {
        return currentMessage.type == MessageType.MemberRequest;
    }

    public bool IsMessage()
    {
        return currentMessage.type == MessageType.General;
    }

    public ChatMessage CurrentMessage
    {
        get
        {
            return currentMessage;
        }
    }
}
