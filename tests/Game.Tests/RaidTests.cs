using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// J24: raids registered for through the raid window, started with the registered players, finished for a reward;
// registration limits and the opening time.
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

    // The players these tests registered for raids.
    static readonly List<int> players = new List<int>();

    // Another player registered for the personal raid of this difficulty; his answer.
    static JObject OtherPlayerRegisters(int difficulty)
    {
        int id = (int)Post("cmd_id", "register")["user_id"];
        players.Add(id);
        Post("cmd_id", "login", "user_id", id);
        return Post("cmd_id", "raid_personal_register", "user_id", id, "difficulty", difficulty);
    }

    // Starts the game with no one registered for a raid.
    static GameRun Start()
    {
        foreach (int id in players)
            GameRun.Server.FindUser(id).State["raid_personal"]["id"] = 0;
        GameRun run = new GameRun();
        Assert.True(run.LoggedIn());
        players.Add(ServerController.UserID);
        return run;
    }

    static void OpenRaids() => Assert.True(ScienceTests.Press(() => EngineHost.ActiveObjects(typeof(RaidCard)).Count > 0, "Interface.OpenRaidsWindow"));

    static int Refused(GameRun run, string code) => run.Log.Split("\"id\":\"" + code + "\"").Length - 1;

    static JObject Raid => (JObject)GameRun.Server.FindUser(ServerController.UserID).State["raid_personal"];

    [Fact]
    public void RegisteredPlayersRaidTogetherForAReward()
    {
        using (GameRun run = Start())
        {
            Assert.Equal("ok", (string)OtherPlayerRegisters(1)["status"]);
            OpenRaids();
            Assert.True(ScienceTests.Press(() => OnlineBuffer.Instance.CurrentPersonalRaid.RaidID == 1, "RaidCard[0].registerToRaid False"));
            Assert.True(ScienceTests.Press(() => OnlineBuffer.Instance.RaidsPersonalMembers.Count == 2, "RaidController.closeWindow", "Interface.OpenRaidsWindow"));
            Assert.Equal("RaidMemberCard[0].playerLevel = \"" + ServerController.UserID + "\"", Presses.Run("RaidMemberCard[0].playerLevel"));
            Raid["timestamp"] = OnlineBuffer.ServerTime;
            OnlineBuffer.Instance.CurrentPersonalRaid = OnlineBuffer.Instance.CurrentPersonalRaid.setTimestamp(OnlineBuffer.ServerTime);
            Assert.True(ScienceTests.Press(() => Presses.Run("RaidCard[0].startRaidButton.gameObject").EndsWith(" active"), "RaidController.closeWindow", "Interface.OpenRaidsWindow"));
            Assert.True(ScienceTests.Press(() => OnlineBuffer.Instance.RaidNPCList.Count == 10, "RaidCard[0].strartRaid False"));
            Assert.Equal(10, OnlineBuffer.Instance.EnemyTeam.Count);
            Assert.Equal(2, (int)Player.Instance.MyData.personalRaidPoints);

            // The fight: both players' units against the NPC waves, each wave announced; the damage dealt is paid.
            int gold = Player.Instance.Gold, dust = Player.Instance.MagicDust;
            Presses.Run("RaidController.ToFight");
            Assert.True(EngineHost.RunUntil(() => FightController.FightStarted, 20f));
            Assert.Equal(6, FightController.Instance.PlayerHeroes.Count + FightController.Instance.MyReserveHeroes.Count);
            Assert.True(GameRun.FightToEnd());
            Assert.Equal("1/2", BattleInterface.Instance.RaidController.EnemyCard.Wave.text);
            Assert.True(EngineHost.RunUntil(() => OnlineBuffer.Instance.CurrentPersonalRaid.RaidID == 0, 10f));
            int packages = (Player.Instance.MagicDust - dust) / 2;
            Assert.True(packages > 0);
            Assert.Equal(gold + (int)(packages * 0.1f * Storage.Instance.GetTotalIncome()), Player.Instance.Gold);
            Assert.Equal(0, (int)Raid["id"]);
        }
    }

    [Fact]
    public void RaidsRefuseAFullRaidAWrongLevelAndAnEarlyStart()
    {
        using (GameRun run = Start())
        {
            // The second raid is for levels 10 to 30.
            OpenRaids();
            Assert.True(ScienceTests.Press(() => Refused(run, "206") == 1, "RaidController.RegisterToRaid 1 False"));
            Assert.Equal(0, (int)Raid["id"]);
            Assert.True(ScienceTests.Press(() => OnlineBuffer.Instance.CurrentPersonalRaid.RaidID == 1, "RaidCard[0].registerToRaid False"));
            int opens = (int)Raid["timestamp"];
            Assert.InRange(opens - OnlineBuffer.ServerTime, 15, 20);
            Assert.True(ScienceTests.Press(() => Refused(run, "303") == 1, "RaidCard[0].strartRaid False"));
            Assert.Equal(opens, (int)OtherPlayerRegisters(1)["raid_model"]["timestamp"]);
            Assert.Equal("302", (string)OtherPlayerRegisters(1)["id"]);
            // Full now, but not yet open.
            Assert.True(ScienceTests.Press(() => Refused(run, "303") == 2, "RaidCard[0].strartRaid False"));
            Assert.Equal(3, (int)Player.Instance.MyData.personalRaidPoints);
            Assert.True(ScienceTests.Press(() => run.Log.Contains("\"id\":\"306\""), "RaidCard[0].registerToRaid True"));
        }
    }
}
