/*
 * Exercises the world map through the Presses script runner: each string names an object and a
 * member to press or read, and a read returns text such as 'Name = "value"', 'X = active' or 'no
 * active X'. Server state is read and edited through the test server's live JObjects, and Restart
 * starts the game again on the same data, so edited cities, gold or timers are loaded at start.
 * Gold checks are traced from values the tests read, such as 1000 gold less a 200 attack leaving
 * 800.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// Taxes, map and islands, city capture, buildings, map events.
public class WorldTests
{
    /// <summary>
    /// Returns the text Presses.Run gives for the line, or null when a press returns nothing, as
    /// for MapTrigger[1].OnPress.
    /// </summary>
    static string Press(string line) => Presses.Run(line);
    static bool Until(Func<bool> done) => EngineHost.RunUntil(done, 10f);
    /// <summary>
    /// The server's live state for the current user; changes made to it, to Model or to Cities are
    /// what the server uses from then on.
    /// </summary>
    static JObject State => GameRun.Server.FindUser(ServerController.UserID).State;
    static JObject Model => (JObject)State["user_model"];
    static JArray Cities => (JArray)State["cities"];
    static int Now => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    /// <summary>
    /// A city record as the server stores it, with id and city_id both set to id, and no attack or
    /// revolt.
    /// </summary>
    static JObject City(int id, int captured) => new JObject { ["id"] = id, ["city_id"] = id, ["captured"] = captured, ["under_attack"] = 0, ["revolt_time"] = 0 };
    static void Frames(int n) { for (int i = 0; i < n; i++) EngineHost.Step(0.05f); }

    // The same player starts the game again on the same data, with the server state changed in between.
    static void Restart(ref GameRun run)
    {
        // DataPath is read from the run just disposed, so the new run starts on its stored data.
        run.Dispose();
        run = new GameRun(run.DataPath);
        Assert.True(run.LoggedIn());
    }

    [Fact]
    public void MapPressesOpenCityBuildingsAndEventWindowsAndZoom()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Assert.Null(Press("MapTrigger[1].OnPress"));
            Assert.Equal("CityBattleWindow.CityName = \"MILLBROOK\"", Press("CityBattleWindow.CityName"));
            Press("CityBattleWindow.Close");
            Press("Building[0].OnPress");
            Assert.Equal("BuildingsWindow.CityName = \"Oakford\"", Press("BuildingsWindow.CityName"));
            Press("BuildingsWindow.CloseThisWindow");
            Assert.True(Until(() => EngineHost.ActiveObjects(typeof(EventObject)).Count == 2));
            Press("EventObject[0].OnPress");
            Assert.Equal("TradingWindow.gameObject = active", Press("TradingWindow.gameObject"));
            Press("TradingWindow.CloseWindow");
            Press("MapScale.ToSuperMiniMap");
            Frames(20);
            Assert.Equal(0.3f, MapController.Scale);
            Assert.Equal("MapScale.MapObject.transform.localScale.x = 0.3", Press("MapScale.MapObject.transform.localScale.x"));
        }
    }

    [Fact]
    public void HoldingEveryCityOpensTheNextIsland()
    {
        // A plain variable with try/finally is used because Restart takes the run by ref, which a
        // using variable cannot be passed as.
        GameRun run = new GameRun();
        try
        {
            Assert.True(run.LoggedIn());
            // Holding cities 1 to 4 in server state before the restart completes the first island.
            Cities.Clear();
            for (int id = 1; id <= 4; id++) Cities.Add(City(id, 1));
            Restart(ref run);
            Assert.True(Until(() => Press("NextIslandMessage.gameObject").EndsWith(" active")));
            Press("NextIslandMessage.Go");
            Assert.True(Until(() => WorldController.IslandID == 2));
            Assert.Equal(2, (int)Model["island_id"]);
            // On island 2 the map root shows cities 5, 6 and 7, in that order.
            Assert.Equal(new[] { "City5", "City6", "City7" }, MapController.Instance.MapRootObject.Cast<Transform>().Select(t => t.name).Where(n => n.StartsWith("City")));
            Press("Building[0].OnPress");
            Assert.Equal("CityBattleWindow.SiegeButton = active", Press("CityBattleWindow.SiegeButton"));
        }
        finally { run.Dispose(); }
    }

    [Fact]
    public void CityAttackIsPaidAndAnUnfinishedOneIsLostAtTheNextStart()
    {
        GameRun run = new GameRun();
        try
        {
            Assert.True(run.LoggedIn());
            Press("Building[1].OnPress");
            // The attack costs 200, leaving 800 of the 1000 gold, and marks city index 1 as under
            // attack.
            Assert.Equal("CityBattleWindow.AttackPriceLabel = \"200\"", Press("CityBattleWindow.AttackPriceLabel"));
            Press("CityBattleWindow.Attack");
            Assert.True(Until(() => MainController.CurrentBattle == BattleType.Siege));
            Assert.Equal(800, (int)Model["gold"]);
            Assert.Equal(1, (int)Cities[1]["under_attack"]);
            // A new process: no battle is running; the player now lacks gold for another attack.
            MainController.CurrentBattle = BattleType.None;
            Model["gold"] = 150;
            Restart(ref run);
            // At the restart the unfinished attack is dropped: under_attack returns to 0 and the
            // city is not captured.
            Assert.True(Until(() => (int)Cities[1]["under_attack"] == 0));
            Assert.Equal(0, (int)Cities[1]["captured"]);
            Press("Building[1].OnPress");
            Press("CityBattleWindow.Attack");
            // With 150 gold against the price of 200, the window asks for the 50 missing; after
            // ten frames nothing has been charged or started.
            Assert.Equal("NeedResourceWindow.CountLabel = \"50\"", Press("NeedResourceWindow.CountLabel"));
            Frames(10);
            Assert.Equal(150, (int)Model["gold"]);
            Assert.Equal(0, (int)Cities[1]["under_attack"]);
        }
        finally { run.Dispose(); }
    }

    [Fact]
    public void WonSiegeMakesTheCityThePlayersAndALostOneLeavesIt()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Press("Building[1].OnPress");
            Press("CityBattleWindow.Attack");
            Assert.True(GameRun.FightToEnd());
            EngineHost.Settle();
            Assert.Equal(1, (int)MainController.BattleResult);
            // The win captures the city; 1100 gold is 1000 less the 200 attack plus the 300 the
            // result window shows.
            Assert.Equal(new[] { 1, 0 }, new[] { (int)Cities[1]["captured"], (int)Cities[1]["under_attack"] });
            Assert.Equal(new[] { 1100, 52, 40 }, new[] { "gold", "crystals", "exp" }.Select(k => (int)Model[k]));
            Assert.Equal("CityResultWindow.GoldLabel = \"300\"", Press("CityResultWindow.GoldLabel"));
            Press("CityResultWindow.Close");
            Assert.Equal(200, Storage.Instance.GetTotalIncome());
            Press("Building[1].OnPress");
            Assert.Equal("BuildingsWindow.CityName = \"Millbrook\"", Press("BuildingsWindow.CityName"));
            Press("BuildingsWindow.CloseThisWindow");
            // City 3 is given city 7's defenders, and the test then expects this siege to be lost.
            Storage.Instance.GetWorldCity(3).NPCList = Storage.Instance.GetWorldCity(7).NPCList;
            Press("Building[2].OnPress");
            Press("CityBattleWindow.Attack");
            Assert.True(GameRun.FightToEnd());
            EngineHost.Settle();
            Assert.Equal(0, (int)MainController.BattleResult);
            Assert.Equal(new[] { 0, 0 }, new[] { (int)Cities[2]["captured"], (int)Cities[2]["under_attack"] });
            // The lost attack cost 300, taking gold from 1100 to 800, and paid nothing.
            Assert.Equal(800, (int)Model["gold"]);
            Assert.Equal("CityResultWindow.GoldLabel = \"0\"", Press("CityResultWindow.GoldLabel"));
        }
    }

    [Fact]
    public void TaxesAccrueAndAreCollectedAfterTheCooldown()
    {
        GameRun run = new GameRun();
        try
        {
            Assert.True(run.LoggedIn());
            Press("Interface.OpenTaxesWindow");
            Press("TaxesWindow.Collect");
            // Collecting straight after the start is refused with the msg.taxes.wait text.
            Assert.Equal("WarningWindow.userInfoLabel = \"" + TextController.Instance.getText("msg.taxes.wait") + "\"", Press("WarningWindow.userInfoLabel"));
            // Moving tax_time an hour back makes 120 gold due at the next start.
            Model["tax_time"] = Now - 3600;
            Restart(ref run);
            Assert.True(Until(() => Press("MainStatusPanel.TaxesLabel") == "MainStatusPanel.TaxesLabel = \"120\""));
            Press("Building[0].OnPress");
            Press("BuildingsWindow.Collect");
            Press("TaxesWindow.Collect");
            // Collecting the 120 brings gold to 1120 and sets tax_time to the present.
            Assert.True(Until(() => Player.Instance.Gold == 1120));
            Assert.Equal("TaxesWindow.AmountLabel = \"0\"", Press("TaxesWindow.AmountLabel"));
            Assert.InRange(Now - (int)Model["tax_time"], 0, 5);
        }
        finally { run.Dispose(); }
    }

    [Fact]
    public void BuildingIsPaidAppearsAndRaisesTheIncome()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Press("Building[0].OnPress");
            Press("BuildingCard[0].Build");
            // Card 0 costs 300 gold, leaving 700.
            Assert.Equal("BuildingConfirm.GoldLabel = \"300\"", Press("BuildingConfirm.GoldLabel"));
            Press("BuildingConfirm.Confirm");
            Assert.True(Until(() => BuildingsWindow.Instance.collectedText.text == "1/1"));
            Assert.Equal(700, (int)Model["gold"]);
            Assert.Equal("BuildingCard[0].bottomConstructed = active", Press("BuildingCard[0].bottomConstructed"));
            MainController.Instance.UpdateTaxes();
            // UpdateTaxes recomputes the hourly rate with the new building included, giving 170.
            Assert.Equal(170f, (float)MainController.TaxesPerHour);
            Press("BuildingCard[1].Build");
            // Card 1's Build opens no confirm window.
            Assert.Equal("no active BuildingConfirm", Press("BuildingConfirm.gameObject"));
        }
    }

    // A building costs its gold or crystals, gives its one-off rewards; too little is refused before sending;
    // Next and Prev walk the held cities that have room.
    [Fact]
    public void BuildingPricesRewardsAndCityWalk()
    {
        GameRun run = new GameRun();
        try
        {
            Assert.True(run.LoggedIn());
            // Cities 2 and 3 are added as held, and gold is cut to 100 before the restart.
            Cities.Add(City(2, 1));
            Cities.Add(City(3, 1));
            Model["gold"] = 100;
            Restart(ref run);
            Press("Building[2].OnPress");
            // Prev from Building[2] goes to Millbrook, and Next then shows a city with none of its
            // 2 places built.
            Press("BuildingsWindow.Prev");
            Assert.Equal("BuildingsWindow.CityName = \"Millbrook\"", Press("BuildingsWindow.CityName"));
            Press("BuildingsWindow.Next");
            Assert.Equal("BuildingsWindow.collectedText = \"0/2\"", Press("BuildingsWindow.collectedText"));
            Press("BuildingCard[0].Build");
            Press("BuildingConfirm.Confirm");
            // Card 0's price is 200 more than the 100 gold held, so the window shows that count.
            Assert.Equal("NeedResourceWindow.CountLabel = \"200\"", Press("NeedResourceWindow.CountLabel"));
            Press("BuildingCard[2].Build");
            Press("BuildingConfirm.Confirm");
            Assert.True(Until(() => BuildingsWindow.Instance.collectedText.text == "1/2"));
            // Card 2 is paid without gold, which stays at 100, and its rewards show in the other
            // resources.
            Assert.Equal(new[] { 100, 31, 105, 12, 10 }, new[] { "gold", "crystals", "magic_dust", "quest_points", "exp" }.Select(k => (int)Model[k]));
        }
        finally { run.Dispose(); }
    }

    [Fact]
    public void TraderSwapsGoldForCrystalsWithinItsLimitOnce()
    {
        GameRun run = new GameRun();
        try
        {
            Assert.True(run.LoggedIn());
            Model["gold"] = 9000;
            Restart(ref run);
            Assert.True(Until(() => EngineHost.ActiveObjects(typeof(EventObject)).Count == 2));
            Press("EventObject[0].OnPress");
            Assert.Equal("TradingWindow.SourceMax = \"5000\"", Press("TradingWindow.SourceMax"));
            // The slider is set past the limit, and the result stops at 5 crystals for SourceMax's
            // 5000 gold, leaving 4000 of the 9000.
            Press("TradingWindow.ExchangeSlider.set_value 9");
            Press("TradingWindow.OnSliderChange");
            Assert.Equal("TradingWindow.ResultLabel = \"5\"", Press("TradingWindow.ResultLabel"));
            Press("TradingWindow.PressExchange");
            Assert.True(Until(() => Player.Instance.Crystals == 55));
            Assert.Equal(4000, (int)Model["gold"]);
            Assert.Equal("no active TradingWindow", Press("TradingWindow.gameObject"));
        }
        finally { run.Dispose(); }
    }

    [Fact]
    public void SiegeEventFightsItsArmyForTheReward()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Assert.True(Until(() => EngineHost.ActiveObjects(typeof(EventObject)).Count == 2));
            Press("EventObject[1].OnPress");
            // The event's army has loaded once the event NPC list exists and the enemy team has
            // two members.
            Assert.True(Until(() => OnlineBuffer.Instance.EventNPCList != null && OnlineBuffer.Instance.EnemyTeam.Count == 2));
            Assert.Equal("EventWindow.RewardGold = \"300\"", Press("EventWindow.RewardGold"));
            Press("EventWindow.Attack");
            Assert.True(GameRun.FightToEnd());
            EngineHost.Settle();
            Assert.Equal(1, (int)MainController.BattleResult);
            // The win pays the 300 reward, for 1300 gold.
            Assert.Equal(new[] { 1300, 52 }, new[] { "gold", "crystals" }.Select(k => (int)Model[k]));
            Assert.Equal(1, (int)State["events"][1]["performed"]);
            // The performed siege event is no longer on the map.
            Assert.Equal(0, EngineHost.ActiveObjects(typeof(EventObject)).Count(e => ((EventObject)e).Type == TypeOfEvent.Siege));
        }
    }

    // A revolt rises in the last city held but the first when its event comes back; put down in battle, the city is
    // held again and the result shows the city's income that the battle paid.
    [Fact]
    public void RevoltIsPutDownInBattleForTheCitysIncome()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Assert.True(Until(() => WorldController.Instance.EventList.Count == 3));
            Cities.Add(City(2, 1));
            // UpdateEvent makes the client read the added city 2, which then shows as captured.
            ServerController.Instance.UpdateEvent();
            City millbrook = Storage.Instance.GetWorldCity(2);
            Assert.True(Until(() => millbrook.Status == BuildingStatus.Captured));
            Frames(60);
            // Moving event 2's start two minutes back makes it due, and the next update turns
            // Millbrook to a riot.
            State["events"][2]["start_time"] = Now - 120;
            ServerController.Instance.UpdateEvent();
            Assert.True(Until(() => millbrook.Status == BuildingStatus.Riot));
            Press("Building[1].OnPress");
            Assert.Equal("CityBattleWindow.SiegeButton = active", Press("CityBattleWindow.SiegeButton"));
            Press("CityBattleWindow.Attack");
            Assert.True(GameRun.FightToEnd());
            Assert.True(Until(() => millbrook.Status == BuildingStatus.Captured));
            // Its ring fades to the captured colour again.
            Frames(60);
            // Building index 1 is Millbrook's ring on the map.
            Building ring = (Building)EngineHost.ActiveObjects(typeof(Building))[1];
            Assert.True(ring.RootObject.GetComponent<SpriteRenderer>().material.color == MapController.Instance.CapturedColor);
            // The battle paid 80 gold, taking 1000 to 1080, as the result window shows.
            Assert.Equal(1080, Player.Instance.Gold);
            Assert.Equal("CityResultWindow.GoldLabel = \"80\"", Press("CityResultWindow.GoldLabel"));
            Assert.Equal("CityResultWindow.CrystalsLabel = \"0\"", Press("CityResultWindow.CrystalsLabel"));
        }
    }
}
