using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Clans, clan war and chat: the player through the game's windows, other users through the server's commands.
public class SocialTests
{
    internal static JObject Send(int user, string cmd, params object[] fields)
    {
        Dictionary<string, string> form = new Dictionary<string, string> { ["cmd_id"] = cmd, ["user_id"] = user.ToString() };
        for (int i = 0; i < fields.Length; i += 2)
            form[(string)fields[i]] = fields[i + 1].ToString();
        using (HttpClient http = new HttpClient())
            return JObject.Parse(http.PostAsync(GameRun.Server.Url, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result);
    }

    // Another user; with a join type he founds the clan "C<id>x" of that type.
    static int Other(int joinType = 0)
    {
        int id = (int)Send(0, "register")["user_id"];
        if (joinType > 0)
            Send(id, "clan_create", "name", "C" + id + "x", "join_type", joinType);
        return id;
    }

    static JToken Model(int user) { return GameRun.Server.FindUser(user).State["user_model"]; }
    static T Window<T>() where T : Component { return (T)EngineHost.ActiveObjects(typeof(T))[0]; }
    static bool Wait(Func<bool> done) { return EngineHost.RunUntil(done, 20f); }
    static bool Answered(string cmd) { return Wait(() => ServerController.Instance.IsCommandReady(cmd)); }
    static string Shown { get { return Window<WarningWindow>().userInfoLabel.text; } }

    // A card pressed once its list has shown it.
    static void Press(ChatList list, ListMember card)
    {
        EngineHost.Step(0.05f);
        list.Select(card);
    }

    static ClanWindow Found(string name, int joinType)
    {
        Interface.Instance.OpenMyClan();
        Interface.Instance.ShowClanEditor();
        ClanEditWindow editor = Window<ClanEditWindow>();
        editor.SetName(name);
        editor.SetJoinType(joinType);
        editor.Save();
        Assert.True(Wait(() => ClanController.Joined));
        return Window<ClanWindow>();
    }

    // The clan window of another user's clan, found by the clan search.
    static ClanWindow Preview(int leader)
    {
        Interface.Instance.OpenMyClan();
        ClanListWindow search = Window<ClanListWindow>();
        search.Search("c" + leader + "X");
        Assert.True(Wait(() => search.ClanList.text.StartsWith("0. C" + leader + "x ")));
        search.Open(0);
        ClanWindow clan = Window<ClanWindow>();
        Assert.True(Wait(() => clan.NameLabel.text == "C" + leader + "x" && clan.MemberList.text.Contains("Leader")));
        return clan;
    }

    [Fact]
    public void FoundAndEditAClan()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            int me = ServerController.UserID;
            ClanWindow clan = Found("Wolves " + me, 2);
            Assert.Equal("Wolves " + me, clan.NameLabel.text);
            Assert.Equal("0. Leader Player 0\n", clan.MemberList.text);
            Assert.Equal("30", StatusPanel.Instance.CrystalsLabel.text);
            Assert.Equal(30, (int)Model(me)["crystals"]);
            Interface.Instance.ShowClanEditor();
            Window<ClanEditWindow>().SetDescription("We fight");
            Window<ClanEditWindow>().Save();
            Assert.True(Wait(() => clan.DescLabel.text == "We fight"));
            Assert.Equal(2, (int)GameRun.Server.FindUser(me).State["clan_model"]["join_type"]);

            // The player's own clan, opened from the top list, shows its members.
            Interface.Instance.OpenClanStats();
            ClanListWindow top = Interface.Instance.ClanStatsWindow.GetComponent<ClanListWindow>();
            Assert.True(Wait(() => top.ClanList.text.Contains(" Wolves " + me + " ")));
            top.Open(top.ClanList.text.Split('\n').ToList().FindIndex(line => line.Contains(" Wolves " + me + " ")));
            EngineHost.Settle();
            Assert.Equal(ClanViewType.MyClan, ClanController.Instance.ViewMode);
            Assert.Equal("0. Leader Player 0\n", clan.MemberList.text);
        }
    }

    // Another user's open clan is searched, shown, joined and left; entering again waits out the cooldown.
    [Fact]
    public void SearchJoinAndLeaveAClan()
    {
        int leader = Other(1);
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            ClanWindow clan = Preview(leader);
            clan.Join();
            Assert.True(Wait(() => clan.MemberList.text.Contains("1. Member")));
            Assert.Equal("C" + leader + "x", ClanController.Instance.ClanName);
            clan.Leave();
            clan.ConfirmLeave();
            Assert.True(Wait(() => !ClanController.Joined));
            Assert.Equal(0, (int)Model(ServerController.UserID)["clan_id"]);
            Preview(leader).Join();
            Assert.True(Answered("clan_join"));
            Assert.StartsWith("You can join a clan again in", Shown);
            Assert.False(ClanController.Joined);
        }
    }

    // Open clans are entered at once, clans by request get a request that the leader answers, closed clans refuse.
    [Fact]
    public void JoinTypesOpenByRequestClosed()
    {
        int byRequest = Other(2), closed = Other(3);
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            int me = ServerController.UserID;
            Preview(closed).Join();
            Assert.Equal("This clan is closed.", Shown);
            Preview(byRequest).Join();
            Assert.True(Answered("clan_request_send"));
            JToken request = Send(byRequest, "clan_request_get")["clan_requests"].Single();
            Assert.Equal(me, (int)request["user_id"]);
            Send(byRequest, "clan_request_accept", "clan_request_id", request["id"]);
            Assert.Equal((int)Model(byRequest)["clan_id"], (int)Model(me)["clan_id"]);
        }
    }

    // A rank acts on lower ranks only: the leader promotes, demotes and kicks a member, never himself; an elder
    // may not touch the leader.
    [Fact]
    public void RanksDecidePromoteDemoteAndKick()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            int me = ServerController.UserID, other = Other();
            ClanWindow clan = Found("Lions " + me, 1);
            Send(other, "clan_join", "clan_id", ClanController.Instance.ClanID);
            ServerController.Instance.GetClanMembers(ClanController.Instance.ClanID);
            Assert.True(Wait(() => clan.MemberList.text.Contains("1. Member")));
            clan.SelectMember(1);
            clan.Promote();
            clan.ConfirmPromote();
            Assert.True(Wait(() => clan.MemberList.text.Contains("1. Elder")));
            clan.SelectMember(1);
            clan.Demote();
            clan.ConfirmDemote();
            Assert.True(Wait(() => clan.MemberList.text.Contains("1. Member")));
            clan.SelectMember(0);
            Assert.False(clan.MemberButtons.activeSelf);
            clan.Kick();
            Assert.Equal("Only a higher rank can expel this member.", Shown);
            clan.Promote();
            Assert.Equal("Only a higher rank can promote this member.", Shown);
            clan.SelectMember(1);
            clan.Kick();
            Assert.True(Wait(() => clan.MembersLabel.text == "1"));
            Assert.Equal(0, (int)Model(other)["clan_id"]);

            // The level 1 clan's one co-leader place taken, an elder is not made co-leader.
            Send(Other(), "clan_join", "clan_id", ClanController.Instance.ClanID);
            Send(Other(), "clan_join", "clan_id", ClanController.Instance.ClanID);
            ServerController.Instance.GetClanMembers(ClanController.Instance.ClanID);
            Assert.True(Wait(() => clan.MemberList.text.Contains("2. Member")));
            foreach (var (member, shown) in new[] { (1, "1. Elder"), (1, "1. Co-leader"), (2, "2. Elder") })
            {
                clan.SelectMember(member);
                clan.Promote();
                clan.ConfirmPromote();
                Assert.True(Wait(() => clan.MemberList.text.Contains(shown)));
            }
            clan.SelectMember(2);
            clan.Promote();
            Assert.Equal("Not allowed: rank too low or no co-leader place left.", Shown);
        }
    }

    // A leader's invite reaches the player's clan chat, where its card accepts it; the player, made an elder,
    // accepts a request on its card and invites a user from his general chat line.
    [Fact]
    public void InvitesAndRequestsAnsweredOnChatCards()
    {
        int leader = Other(1), asker = Other(), guest = Other();
        Send(guest, "chat_global_send", "message", "guest " + guest);
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            int me = ServerController.UserID;
            Send(leader, "clan_invite_send", "target_user_id", me, "message", "Come");
            ChatMover.Instance.Toggle();
            ChatWindow chat = Window<ChatWindow>();
            chat.EnableClanChat();
            Assert.True(Wait(() => ClanController.Instance.InviteList.Count == 1));
            chat.EnableClanChat();
            ChatCard card = (ChatCard)chat.clanList.CardList[0];
            Assert.Equal("Come", card.message.text);
            Press(chat.clanList, card);
            chat.clanList.AcceptRequest();
            Assert.True(Wait(() => ClanController.Joined));

            Send(leader, "clan_member_promote", "clan_member_id", me);
            Send(asker, "clan_request_send", "target_clan_id", ClanController.Instance.ClanID, "message", "Let me in");
            Assert.True(Wait(() => ClanController.Instance.RequestList.Count == 1));
            chat.EnableClanChat();
            card = (ChatCard)chat.clanList.CardList.Last(c => c.gameObject.activeSelf);
            Assert.Equal("Let me in", card.message.text);
            Press(chat.clanList, card);
            chat.clanList.AcceptRequest();
            Assert.True(Answered("clan_request_accept"));
            Assert.Equal(ClanController.Instance.ClanID, (int)Model(asker)["clan_id"]);

            chat.EnableGeneralChat();
            Press(chat.generalList, chat.generalList.CardList.First(c => ((ChatCard)c).message.text == "guest " + guest));
            chat.generalList.InviteRequest();
            Assert.True(Answered("clan_invite_send"));
            Assert.Equal(ClanController.Instance.ClanID, (int)Send(guest, "clan_invite_get")["clan_invites"][0]["clan_id"]);
        }
    }

    // The general, country and clan lists show every user's lines; a line goes to the list shown.
    [Fact]
    public void ChatListsShowEveryUsersMessages()
    {
        int other = Other(1);
        Send(other, "chat_global_send", "message", "hello from " + other);
        Send(other, "chat_locale_send", "locale", "en", "message", "hallo " + other);
        Send(other, "chat_clan_send", "message", "clan line " + other);
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            ChatMover.Instance.Toggle();
            ChatWindow chat = Window<ChatWindow>();
            Func<ChatList, IEnumerable<string>> lines = list => list.CardList.Where(c => c.gameObject.activeSelf).Select(c => ((ChatCard)c).message.text);
            Assert.True(Wait(() => lines(chat.localList).Contains("hallo " + other)));
            chat.EnableGeneralChat();
            Assert.False(chat.localList.gameObject.activeSelf);
            Assert.True(Wait(() => lines(chat.generalList).Contains("hello from " + other)));
            chat.EnterLine("hi " + other);
            Assert.True(Wait(() => lines(chat.generalList).Contains("hi " + other)));
            Preview(other).Join();
            Assert.True(Wait(() => ClanController.Joined));
            Interface.Instance.CloseClanWindow();
            TextWriter stderr = Console.Error, errors = new StringWriter();
            Console.SetError(errors);
            chat.EnableClanChat();
            Console.SetError(stderr);
            Assert.Equal("", errors.ToString());
            chat.EnterLine("me too");
            Assert.True(Wait(() => lines(chat.clanList).SequenceEqual(new[] { "clan line " + other, "me too" })));
        }
    }

    // The leader starts a war and collects the clan's income; another clan's leader starts one and they meet;
    // the war list finds the enemy, the battle is fought and scored.
    [Fact]
    public void ClanWarMeetsAnotherClanAndPaysIncome()
    {
        // As an earlier start leaves it: the new island still builds its own map.
        ClanWarIsland.MapLoaded = true;
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            int me = ServerController.UserID, enemy = Other(1);
            Found("Hawks " + me, 1);
            Interface.Instance.PressClanWar();
            ClanWarMap map = Window<ClanWarMap>();
            Assert.True(Answered("clan_war_update"));
            Assert.Equal("Waiting for the clan war", map.ClanWarStatus.text);
            Assert.Equal("110/day", map.IncomeGoldDay.text);
            map.Collect();
            Assert.True(Wait(() => StatusPanel.Instance.GoldLabel.text == "1110"));
            map.Collect();
            Assert.True(ServerController.Instance.IsCommandReady("clan_war_tax"));
            map.StartWar();
            Assert.True(Wait(() => map.ClanWarStatus.text == "Waiting for the clan"));
            Send(enemy, "clan_war_join");
            Assert.True(Wait(() => map.CountLabel.text == "0:0" && map.Clan2Name.text == "C" + enemy + "x"));
            Assert.Equal(CastleStatus.UnderAttack, EngineHost.ActiveObjects(typeof(ClanBuilding)).Cast<ClanBuilding>().Single(b => b.CityID == 2).getStatus());
            Interface.Instance.PressClanWar();
            ClanWarListWindow list = Window<ClanWarListWindow>();
            Assert.Equal("Hawks " + me + " 0:0 C" + enemy + "x", list.ScoreLabel.text);
            list.Fight();
            Assert.True(Wait(() => Interface.Instance.BattlePanel.activeSelf));
            Assert.Equal(enemy, (int)OnlineBuffer.Instance.CurrentEnemy.UserID);
            Interface.Instance.BattlePanel.GetComponent<BattlePanel>().ToBattle();
            Assert.True(GameRun.FightToEnd());
            EngineHost.Settle();
            bool won = MainController.BattleResult == 1;
            Assert.Equal(won ? 1 : 0, ClanWarController.Instance.Clan1Score);
            Assert.Equal(won ? 0 : 1, ClanWarController.Instance.Clan2Score);
            Assert.Equal(1, ClanWarController.Instance.PlayerBattlesCount);
            Assert.Equal(won ? 1160 : 1110, (int)Model(me)["gold"]);
        }
    }

    // Only the leader ranks start a war; a member's income has the member's rank bonus of 2%.
    [Fact]
    public void WarRanksAndIncome()
    {
        ClanWarIsland.MapLoaded = false;
        int leader = Other(1);
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Preview(leader).Join();
            Assert.True(Wait(() => ClanController.Joined));
            Interface.Instance.PressClanWar();
            ClanWarMap map = Window<ClanWarMap>();
            map.StartWar();
            Assert.Equal("Only the leader and co-leaders can start a clan war.", Shown);
            map.Collect();
            Assert.True(Wait(() => StatusPanel.Instance.GoldLabel.text == "1102"));
        }
    }
}
