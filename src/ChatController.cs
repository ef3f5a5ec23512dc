/*
 * Starts polling the chat once login finishes, and each answer replaces a whole channel list. The
 * clan view reads one index range that covers the clan messages first, then ClanController's
 * invites, then its requests. Removing an invite or request records its key in Handled and deletes
 * it from ClanController's list and hash.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Holds the global, country and clan chat. Once logged in it polls the server every PollPeriod
/// seconds. A "messages" answer is the channel's latest messages, oldest first:
/// [{"type","user_id","user_name","clan_id","clan_name","clan_role","message","timestamp",
/// "trophies","level","league_id"}]; it replaces the channel. The clan channel also lists the
/// clan invites and join requests held by ClanController, after the messages. Handled invites and
/// requests are remembered, so a later refresh does not bring them back.
/// </summary>
public class ChatController : MonoBehaviour
{
    public static ChatController Instance;

    public Sprite ClanIcon;
    public List<Sprite> LanguageFlags = new List<Sprite>();
    /// <summary>
    /// Read when polling starts, so a change takes effect only at the next login.
    /// </summary>
    public float PollPeriod = 15f;

    List<ChatMessage> GlobalMessages = new List<ChatMessage>();
    List<ChatMessage> CountryMessages = new List<ChatMessage>();
    List<ChatMessage> ClanMessages = new List<ChatMessage>();
    /// <summary>
    /// Keys are "invite" or "request" plus the id; the separate prefixes keep an invite and a
    /// request with the same id apart.
    /// </summary>
    HashSet<string> Handled = new HashSet<string>();

    void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    void Start()
    {
        // Subscribes in Start, so each finished login restarts the polling.
        ServerController.OnLoginFinished += StartPolling;
    }

    void StartPolling()
    {
        // Cancelling first keeps a repeated login from running two polls at once.
        CancelInvoke("Poll");
        InvokeRepeating("Poll", 0f, PollPeriod);
    }

    void Poll()
    {
        // No request is sent before loading completes or during a battle.
        if (ServerController.Instance.getLoginStatus() == ServerController.LoginState.Loaded && !MainController.InBattle)
            ServerController.Instance.UpdateChat();
    }

    /// <summary>
    /// Each answer replaces the channel instead of merging into it.
    /// </summary>
    public void UpdateGlobalMessage(JSONNode messages) { GlobalMessages = ParseMessages(messages); }
    public void UpdateClanMessage(JSONNode messages) { ClanMessages = ParseMessages(messages); }
    public void UpdateCountryMessage(JSONNode messages) { CountryMessages = ParseMessages(messages); }

    public void clearCountryChat()
    {
        // Clears the list and asks OnlineBuffer to refresh the chat view.
        CountryMessages.Clear();
        OnlineBuffer.Instance.InvokeUpdateChat();
    }

    /// <summary>
    /// The card shows sendTime as a time of day, so the timestamp is kept modulo one day.
    /// </summary>
    List<ChatMessage> ParseMessages(JSONNode node)
    {
        List<ChatMessage> list = new List<ChatMessage>();
        for (int i = 0; i < node.Count; i++)
        {
            JSONNode n = node[i];
            ChatMessage m = new ChatMessage();
            OnlineBuffer.ReadMessage(m, n, n["type"].AsInt);
            m.ClanRank = n["clan_role"].AsInt;
            // A league id of 0 or below leaves the message's league unset.
            if (n["league_id"].AsInt > 0)
                m.leadgueID = n["league_id"].AsInt;
            list.Add(m);
        }
        return list;
    }

    public int GetGlobalCount() { return GlobalMessages.Count; }
    public int GetCountryCount() { return CountryMessages.Count; }

    public int GetClanCount()
    {
        ClanController clan = ClanController.Instance;
        return ClanMessages.Count + clan.InviteList.Count + clan.RequestList.Count;
    }

    public ChatMessage GetGlobalMessageAtIndex(int index) { return At(GlobalMessages, index); }
    public ChatMessage GetCountryMessageAtIndex(int index) { return At(CountryMessages, index); }

    public ChatMessage GetClanMessageAtIndex(int index)
    {
        // With 3 messages, 2 invites and 1 request, index 4 maps to invite 1 and index 5 to
        // request 0.
        if (index < ClanMessages.Count)
            return At(ClanMessages, index);
        ClanController clan = ClanController.Instance;
        index -= ClanMessages.Count;
        if (index < clan.InviteList.Count)
            return At(clan.InviteList, index);
        return At(clan.RequestList, index - clan.InviteList.Count);
    }

    static ChatMessage At<T>(List<T> list, int index) where T : ChatMessage
    {
        // Returns null for an index outside the list.
        return index >= 0 && index < list.Count ? list[index] : null;
    }

    public Sprite GetLanguageFlag(int languageCode)
    {
        // Language codes are 1-based; an unknown code returns null.
        int i = languageCode - 1;
        return i >= 0 && i < LanguageFlags.Count ? LanguageFlags[i] : null;
    }

    static string Key(ChatMessage message)
    {
        if (message is ClanInvite)
            return "invite" + ((ClanInvite)message).ID;
        if (message is ClanRequest)
            return "request" + ((ClanRequest)message).ID;
        // Plain messages have no key, so IsReaded is false for them.
        return null;
    }

    public bool IsReaded(ChatMessage message)
    {
        string key = Key(message);
        return key != null && Handled.Contains(key);
    }

    public void RemoveRequest(ChatMessage message)
    {
        // A message that is not a ClanRequest makes this cast throw.
        ClanRequest request = (ClanRequest)message;
        Handled.Add(Key(request));
        ClanController.Instance.RequestList.Remove(request);
        ClanController.Instance.RequestHash.Remove(request.ID);
    }

    public void RemoveInvite(ChatMessage message)
    {
        // A message that is not a ClanInvite makes this cast throw.
        ClanInvite invite = (ClanInvite)message;
        Handled.Add(Key(invite));
        ClanController.Instance.InviteList.Remove(invite);
        ClanController.Instance.InviteHash.Remove(invite.ID);
    }
}
