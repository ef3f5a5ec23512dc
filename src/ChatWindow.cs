/*
 * Runs the chat window: it switches between general, country and clan lists, swaps tab buttons,
 * and sends typed lines to the active channel. CurrentChat is static, so every window instance and
 * every routing branch reads the same selected channel. Each Enable method sets CurrentChat first,
 * then toggles lists, refreshes button states and reloads the active list. Chat updates from
 * OnlineBuffer reload only the list that is currently selected.
 */
using UnityEngine;
using UnityEngine.UI;

public enum ChatType {
	General = 0,
	Locale,
	Clan
};

public class ChatWindow : MonoBehaviour {

	public Button generalChatButton;
	public Button generalChatDisableButton;
	public Button clanChatButton;
	public Button clanChatDisableButton;
	public Button countryChatButton;
	public Button countryChatDisableButton;
	public ChatList clanList;
	public ChatList generalList;
	public ChatList localList;
	public InputField inputText;
	public static ChatType CurrentChat;

	public Image LanguageFlag;
	public Image SupportIcon;
	public Sprite FacebookIcon;
	public Sprite VKIcon;

	string inputMessage = string.Empty;

	void Start() {
		// Subscribed in Start and removed in OnDestroy, so each chat update refreshes the lists for
		// as long as the window exists.
		OnlineBuffer.OnChatUpdate += UpdateLists;
	}

	void OnDestroy() {
		OnlineBuffer.OnChatUpdate -= UpdateLists;
	}

	void Awake () {
	}

	void OnEnable() {
		// Each time the window is shown it resets to country chat before setting the language
		// flag.
		EnableCountryChat();
		if (ChatController.Instance != null) {
			// The flag is looked up by the numeric value of the current language enum. A null
			// result leaves the old sprite in place.
			Sprite currentFlag = ChatController.Instance.GetLanguageFlag ((int)MainController.CurrentLanguage);
			if (currentFlag != null) {
				LanguageFlag.sprite = currentFlag;
				LanguageFlag.SetNativeSize();
			}
		}
	}

	public void EnableGeneralChat() {
		CurrentChat = ChatType.General;
		generalList.gameObject.SetActive (true);
		clanList.gameObject.SetActive (false);
		localList.gameObject.SetActive (false);
		if (generalList != null) {
			generalList.ScrollToEnd ();
		}
		ChangeChatButtonVisibility();
		UpdateLists();
		// RU or UA localization shows the VK support icon, and any other shows Facebook. Any
		// exception here is swallowed, so a failure only leaves the icon unchanged.
		try {
			if (ServerController.Instance.CurrentLocalization == "RU" || ServerController.Instance.CurrentLocalization == "UA") {
				if (SupportIcon != null) {
					SupportIcon.sprite = VKIcon;
					SupportIcon.SetNativeSize();
				}
			} else if (SupportIcon != null) {
				SupportIcon.sprite = FacebookIcon;
				SupportIcon.SetNativeSize();
			}
		} catch (System.Exception e) {

		}



	}

	public void EnableCountryChat() {
		CurrentChat = ChatType.Locale;
		generalList.gameObject.SetActive (false);
		clanList.gameObject.SetActive (false);
		localList.gameObject.SetActive (true);
		if (localList != null) {
			localList.ScrollToEnd ();
		}
		ChangeChatButtonVisibility();
		UpdateLists();
	}

	public void EnableClanChat() {
		CurrentChat = ChatType.Clan;
		generalList.gameObject.SetActive (false);
		clanList.gameObject.SetActive (true);
		localList.gameObject.SetActive (false);
		if (clanList != null) {
			clanList.ScrollToEnd ();
		}
		ChangeChatButtonVisibility();
		UpdateLists();
	}
		
	void ChangeChatButtonVisibility() {
		// The active tab shows its main button and hides its disabled twin. The other two tabs
		// show their disabled buttons instead.
		if (CurrentChat == ChatType.General) {
			generalChatButton.gameObject.SetActive(true);
			clanChatButton.gameObject.SetActive(false);
			countryChatButton.gameObject.SetActive(false);
			
			generalChatDisableButton.gameObject.SetActive(false);
			clanChatDisableButton.gameObject.SetActive(true);
			countryChatDisableButton.gameObject.SetActive(true);

		} else if (CurrentChat == ChatType.Locale) {
			generalChatButton.gameObject.SetActive(false);
			clanChatButton.gameObject.SetActive(false);
			countryChatButton.gameObject.SetActive(true);
			
			generalChatDisableButton.gameObject.SetActive(true);
			clanChatDisableButton.gameObject.SetActive(true);
			countryChatDisableButton.gameObject.SetActive(false);

		} else if (CurrentChat == ChatType.Clan) {
			generalChatButton.gameObject.SetActive(false);
			clanChatButton.gameObject.SetActive(true);
			countryChatButton.gameObject.SetActive(false);
			
			generalChatDisableButton.gameObject.SetActive(true);
			clanChatDisableButton.gameObject.SetActive(false);
			countryChatDisableButton.gameObject.SetActive(true);

		}
	}

	public void UpdateLists() {
		// Only the visible list is reloaded. Hidden lists pick up new messages when they are
		// enabled again.
		if (CurrentChat == ChatType.General) {
			generalList.UpdateMessageCount();
		} else if (CurrentChat == ChatType.Clan) {
			clanList.UpdateMessageCount();
		} else if (CurrentChat == ChatType.Locale) {
			localList.UpdateMessageCount();
		}
	}

	public void ChangeLine(string text) {
		
	}

	public void EnterLine(string text) {
		inputMessage = text;
		// Empty input sends nothing and leaves the field as is. Otherwise the text goes to the
		// channel in CurrentChat and the field is cleared.
		if (inputMessage != string.Empty) {
			if (CurrentChat == ChatType.General) {
				ServerController.Instance.GlobalChatSend(inputMessage);
			} else if (CurrentChat == ChatType.Locale) {
				ServerController.Instance.CountryChatSend(inputMessage);
			} else if (CurrentChat == ChatType.Clan) {
				ServerController.Instance.ClanChatSend(inputMessage);
			}
			inputText.text = string.Empty;
		}

	}
}
