/*
 * Drives a scrollable chat list that shows the general, country or clan channel and handles clicks
 * on its cards. The message count comes from ChatController and is passed to the inherited Load
 * and OnScroll. A click closes the previous card's extra panel, then either runs a named button
 * under the pointer or opens the card's panel. lastCard holds the selected card, and every button
 * handler acts on it. Accept and refuse remove the card and the local request or invite, and tell
 * the server.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;

public class MessageComparer : IComparer<ChatMessage> {
	/// <summary>
	/// The parameters are taken in swapped order, so sorting puts later sendTime first. For
	/// example, sendTime 10 against 20 returns +1, so the 10 message sorts after the 20 one.
	/// </summary>
	public int Compare (ChatMessage m2, ChatMessage m1) {
		if (m1.sendTime > m2.sendTime) {
			return +1;
		} else if (m1.sendTime < m2.sendTime) {
			return -1;
		} else {
			return 0;
		}
	}
}

public class ChatList : ChatMemberList {

	const int RequestMessageType = MessageType.ClanRequest;
	const int InviteMessageType = MessageType.ClanInvite;

	/// <summary>
	/// Starts at 5 and is replaced by the channel's real count in UpdateMessageCount.
	/// </summary>
	int messageCount = 5;
	int visibleMessage = 6;
	public bool isGeneral = true;
	public bool isCountryChat = false;

	Vector3 top = new Vector3 (0f, 185f, 0f);
	float off = 65f;
	ChatCard lastCard;

	string[] activeButtons = {"Accept", "Profile", "Refuse", "ClanProfile", "Invite"};

	void Start() {
		OnSelect += OnMemberSelect;
		// Hands the fixed position, the off value and the six-card visible count to the base list
		// before the first load.
		SetParametersVertical (top, off, visibleMessage);
		UpdateMessageCount();
	}
		
	public void UpdateMessageCount() {
		// isGeneral is checked first, so it wins if both flags are set. Clan chat is used only
		// when both flags are false.
		if (isGeneral) {
			messageCount = getGeneralChatMessageCount();
		} else if (isCountryChat) {
			messageCount = getCountryChatMessageCount();
		} else {
			messageCount = getClanChatMessageCount();
		}
		UpdateThisList();
	}

	int getGeneralChatMessageCount() {
		// With no ChatController the count is 0, so Load(0) shows an empty list.
		if (ChatController.Instance != null) {
			return ChatController.Instance.GetGlobalCount();
		}
		return 0;
	}

	int getClanChatMessageCount() {
		if (ChatController.Instance != null) {
			return ChatController.Instance.GetClanCount();
		}
		return 0;
	}

	int getCountryChatMessageCount() {
		if (ChatController.Instance != null) {
			return ChatController.Instance.GetCountryCount();
		}
		return 0;
	}

	void OnEnable() {
		UpdateThisList();
	}

	void UpdateThisList() {
		Load(messageCount);
	}

	public void OnScroll(Vector2 dir) {
		if (lastCard != null) {
			lastCard.CloseAdditionalPanel();
		}
		OnScroll(dir, messageCount);
	}

	public void OnMemberSelect(ListMember member) {
		ChatCard card = (ChatCard)member;

		// Reselecting the same card keeps its panel open.
		if (lastCard != null && lastCard != card) {
			lastCard.CloseAdditionalPanel();
		}

		// Request and invite cards are made lastCard before buttons are checked, so Accept or
		// Refuse act on the card just clicked.
		CheckClickOnRequestPanel(card);

		if (!CheckClickAdditionalButtons()) {
			// A panel opens for other users' messages, and for invites even if they are the user's
			// own.
			if ((card.CurrentMessage.userID != ServerController.UserID) || card.IsInviteMessage()) {
				card.OpenAdditionalPanel();
			}
		}

		lastCard = card;
	}

	void CheckClickOnRequestPanel(ChatCard card) {
		ChatMessage message;
		if (card.isGeneral) {
			message = ChatController.Instance.GetGlobalMessageAtIndex(card.Index);
		} else if (card.isCountryChat) {
			message = ChatController.Instance.GetCountryMessageAtIndex(card.Index);
		} else {
			message = ChatController.Instance.GetClanMessageAtIndex(card.Index);
		}
		if (message.type == RequestMessageType || message.type == InviteMessageType) {
			lastCard = card;
		}
	}

	bool CheckClickAdditionalButtons() {
		int count = activeButtons.Length;
		// Buttons are tested in array order and only the first hit is handled.
		for (int i = 0; i < count; i ++) {
			if (isObjectSelected(activeButtons[i])) {
				ButtonClick(activeButtons[i]);
				return true;
			}
		}
		return false;
	}

	bool isObjectSelected(string itemName) {
		// Raycasts every UI object under the mouse and matches on exact GameObject name. A button
		// is only seen if its name is one of those in activeButtons.
		PointerEventData pointer = new PointerEventData(EventSystem.current);
		pointer.position = Input.mousePosition;
		List<RaycastResult> raycastResults = new List<RaycastResult>();
		EventSystem.current.RaycastAll(pointer, raycastResults);
		foreach(RaycastResult n in raycastResults)
		{
			if (n.gameObject.name == itemName) {
				return true;
			}
		}
		return false;
	}

	void ButtonClick(string name) {
		switch(name) {
			case "Accept":
				AcceptRequest();
				break;
			case "Profile":
				GetUserProfile();
				break;
			case "Refuse":
				RefuseRequest();
				break;
			case "ClanProfile":
				GetClanProfile();
				break;
			case "Invite":
				InviteRequest();
				break;
		}
	}

	public void GetUserProfile() {
		if (lastCard != null) {
			Player.Instance.OpenMemberProfile(lastCard.CurrentMessage.userID);
		}
	}

	public void GetClanProfile() {
		// A clanID of 0 or less means the author has no clan, so nothing is requested.
		if (lastCard != null && lastCard.CurrentMessage.clanID > 0) {
			// Subscribes before the request so the members update is not missed.
			OnlineBuffer.OnClanMembersUpdate += ClanUpdate;
			ServerController.Instance.GetClanMembers(lastCard.CurrentMessage.clanID);
		}
	}

	void ClanUpdate() {
		// Unsubscribes itself, so each GetClanProfile call opens the clan window once.
		OnlineBuffer.OnClanMembersUpdate -= ClanUpdate;
		ClanController.Instance.SetVievMode(ClanViewType.Preview);
		Interface.Instance.OpenClanWindow();
	}

	public void AcceptRequest() {
		if (lastCard != null) {
			ChatMessage message = lastCard.CurrentMessage;
			if (message is ClanRequest) {
				ClanRequest request = (ClanRequest)message;
				// Here the card and local request are removed before the server call.
				// RefuseRequest calls the server first.
				RemoveCard(lastCard.Index);
				ChatController.Instance.RemoveRequest(message);
				ServerController.Instance.ClanAcceptRequest(request.ID);
			} else if (message is ClanInvite) {
				ClanInvite invite = (ClanInvite)message;
				RemoveCard(lastCard.Index);
				ChatController.Instance.RemoveInvite(invite);
				ServerController.Instance.ClanInviteAccept(invite.ID);
			}
		}
	}

	public void RefuseRequest() {
		if (lastCard != null) {
			ChatMessage message = lastCard.CurrentMessage;
			if (message is ClanRequest) {
				int requestID = ((ClanRequest)message).ID;
				ServerController.Instance.ClanDeclineRequest(requestID);
				RemoveCard(lastCard.Index);
				ChatController.Instance.RemoveRequest(message);
				// Only refused join requests are also passed to ClanController. Refused invites
				// are not.
				ClanController.Instance.DeclineUserRequest(message.userID);
			} else if (message is ClanInvite) {
				int inviteID = ((ClanInvite)message).ID;
				ServerController.Instance.ClanInviteDecline(inviteID);
				RemoveCard(lastCard.Index);
				ChatController.Instance.RemoveInvite(message);
			}
		}
	}

	public void InviteRequest() {
		if (lastCard != null) {
			ChatMessage message = lastCard.CurrentMessage;
			// Invites the author of the selected message, with the current clan's name in the
			// text.
			ServerController.Instance.SendClanInvite(message.userID, "Invite to Clan " + ClanController.Instance.CurrentClan.Name);
		}
	}
}
