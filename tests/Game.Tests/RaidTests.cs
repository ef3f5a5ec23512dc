using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Raids registered for through the raid window, started with the registered players, fought and finished for a
// reward: the personal raid, then the clan raid.
public class RaidTests
{
    // A command of another player, sent to the server as his client would.
    static JObject Post(params object[] pairs)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        for (int i = 0; i < pairs.Length; i += 2)
            form[(string)pairs[i]] = pairs[i + 1].ToString();
        using (HttpClient http = new HttpClient())
            return JObject.Parse(http.PostAsync(GameRun.Server.Url + "/", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result);
    }

    static int OtherPlayer()
    {
        int id = (int)Post("cmd_id", "register")["user_id"];
        Post("cmd_id", "login", "user_id", id);
        return id;
    }

    static JObject State => GameRun.Server.FindUser(ServerController.UserID).State;

    static UserRaidsInfo Current(bool clan) => clan ? OnlineBuffer.Instance.CurrentClanRaid : OnlineBuffer.Instance.CurrentPersonalRaid;

    // The raid card of the personal or the clan panel, as a press names it.
    static string Card(bool clan)
    {
        Transform root = (clan ? RaidController.Instance.clanRaid : RaidController.Instance.personalRaid).RaidRoot;
        return "RaidCard[" + EngineHost.ActiveObjects(typeof(RaidCard)).FindIndex(c => c.transform.parent == root) + "]";
    }

    // The player registers on the raid's card beside the other member already there, starts the raid once it is open
    // and fights both members' heroes against its NPC waves to the end.
    static void RaidBesideAnother(bool clan)
    {
        string kind = clan ? "raid_clan" : "raid_personal";
        Assert.True(ScienceTests.Press(() => Card(clan) != "RaidCard[-1]", "Interface.OpenRaidsWindow"));
        Assert.True(ScienceTests.Press(() => Current(clan).RaidID == 1, Card(clan) + ".registerToRaid " + clan));
        Assert.True(ScienceTests.Press(() => (clan ? OnlineBuffer.Instance.RaidsClanMembers : OnlineBuffer.Instance.RaidsPersonalMembers).Count == 2,
            "RaidController.closeWindow", "Interface.OpenRaidsWindow"));
        // Each member's card shows his level.
        Assert.Equal((clan ? OnlineBuffer.Instance.RaidsClanMembers : OnlineBuffer.Instance.RaidsPersonalMembers).Values.Select(m => m.User.Level.ToString()),
            EngineHost.ActiveObjects(typeof(RaidMemberCard)).Select(c => ((RaidMemberCard)c).playerLevel.text));
        // The wait before the raid opens is over.
        State[kind]["timestamp"] = 0;
        if (clan)
            OnlineBuffer.Instance.CurrentClanRaid = OnlineBuffer.Instance.CurrentClanRaid.setTimestamp(0);
        else
            OnlineBuffer.Instance.CurrentPersonalRaid = OnlineBuffer.Instance.CurrentPersonalRaid.setTimestamp(0);
        Assert.True(ScienceTests.Press(() => Presses.Run(Card(clan) + ".startRaidButton.gameObject").EndsWith(" active"), "RaidController.closeWindow", "Interface.OpenRaidsWindow"));
        // A start takes one of the three raid points and brings the NPC waves.
        Assert.True(ScienceTests.Press(() => (clan ? Player.Instance.MyData.clanRaidPoints : Player.Instance.MyData.personalRaidPoints) == 2, Card(clan) + ".strartRaid " + clan));
        Assert.Equal(10, OnlineBuffer.Instance.RaidNPCList.Count);
        Presses.Run("RaidController.ToFight");
        Assert.True(EngineHost.RunUntil(() => FightController.FightStarted, 20f));
        FightController fc = FightController.Instance;
        Assert.Equal(6, fc.PlayerHeroes.Count + fc.MyReserveHeroes.Count);
        // Rating the heroes' stars leaves the raid's roster whole.
        Assert.Equal(OnlineBuffer.Instance.RaidMembers.Values.SelectMany(m => m.GetAllUnits()), fc.RaidHeroes);
        // The first wave falls at once: the next comes in and the fight goes on.
        foreach (HeroAI npc in fc.EnemyPool)
            npc.SpellDamage(100000f, 0);
        Assert.True(EngineHost.RunUntil(() => fc.ReserveHeroes.Count < 5, 3f));
        Assert.False(fc.IsFinished());
        Assert.True(GameRun.FightToEnd());
        Assert.Equal("1/2", BattleInterface.Instance.RaidController.EnemyCard.Wave.text);
        Assert.True(EngineHost.RunUntil(() => Current(clan).RaidID == 0, 10f));
    }

    [Fact]
    public void RegisteredPlayersRaidTogetherForAReward()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Post("cmd_id", "raid_personal_register", "user_id", OtherPlayer(), "difficulty", 1);
            int gold = Player.Instance.Gold, dust = Player.Instance.MagicDust;
            RaidBesideAnother(false);
            int packages = (Player.Instance.MagicDust - dust) / 2;
            Assert.True(packages > 0);
            Assert.Equal(gold + (int)(packages * 0.1f * Storage.Instance.GetTotalIncome()), Player.Instance.Gold);

            // The clan raid, beside a member of the player's clan, pays items.
            int other = OtherPlayer();
            int clan = (int)Post("cmd_id", "clan_create", "user_id", other, "name", "Raiders " + other, "join_type", 1)["clan_model"]["id"];
            Post("cmd_id", "clan_join", "user_id", ServerController.UserID, "clan_id", clan);
            Post("cmd_id", "raid_clan_register", "user_id", other, "difficulty", 1);
            int items = State["items"].Count();
            RaidBesideAnother(true);
            Assert.True(State["items"].Count() > items);
        }
    }
}
