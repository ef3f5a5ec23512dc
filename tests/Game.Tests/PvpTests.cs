/*
 * Drives a logged-in client through league, tournament, rush and rating flows against the test
 * server. It asserts both the window labels and the server-side JSON that each action leaves. Each
 * test opens a GameRun, calls interface methods, lets the engine settle, then reads the server's
 * record through the State, Model and Tournament accessors. Those accessors look up the user by
 * ServerController.UserID on every access, so after a later GameRun logs in they read the new
 * player. Several tests write into that JSON directly to force a case, such as one battle left or
 * an overdue end time, before the next press.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// League, rush, ratings: other players' teams, the tournament, raids and leaderboards.
public class PvpTests
{
    /// <summary>
    /// Evaluated on each access rather than cached, so it follows whichever user the current run is
    /// logged in as.
    /// </summary>
    static JObject State { get { return GameRun.Server.FindUser(ServerController.UserID).State; } }
    static JObject Model { get { return (JObject)State["user_model"]; } }
    /// <summary>
    /// Gold is read from the server's JSON, not from the client's Player, so the comparisons check
    /// what the server recorded.
    /// </summary>
    static int Gold { get { return Model["gold"].Value<int>(); } }
    static JObject Tournament { get { return (JObject)State["tournament"]; } }
    /// <summary>
    /// Returns the label text only while the window with that code is active, else null, so
    /// asserting a text also proves the window is showing.
    /// </summary>
    static string Message(int code) { return Interface.Instance.GetMessageWindow(code).gameObject.activeSelf ? Interface.Instance.GetMessageWindow(code).userInfoLabel.text : null; }
    // Every player the server holds: those it created and the data players.
    static IEnumerable<int> Players() { return Enumerable.Range(1, 9999).Where(id => GameRun.Server.FindUser(id) != null); }

    /// <summary>
    /// Joins the league, fights the one remaining battle and collects the end-of-tournament reward
    /// for a lower place.
    /// </summary>
    [Fact]
    public void LeagueJoinFightAndReward()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Interface.Instance.PressLeague();
            Interface.Instance.LeagueStartWindow.GetComponent<LeagueStartWindow>().Join();
            EngineHost.Settle();
            LeagueListWindow list = Interface.Instance.LeagueListWindow.GetComponent<LeagueListWindow>();
            Assert.True(list.gameObject.activeSelf);
            Assert.Equal("3", list.BattlesLabel.text);
            // The place is 1-based: IndexOf gives 0 for the first member of MemberRanking, which
            // the label shows as "1".
            Assert.Equal((LeagueController.Instance.MemberRanking.IndexOf(ServerController.UserID) + 1).ToString(), list.PlaceLabel.text);
            Assert.Equal("3", list.DivisionLabel.text);

            // Setting battles_left to 1 in the server state makes the coming fight the last one,
            // so its end moves the tournament to state 3 without playing the other battles.
            Tournament["battles_left"] = 1;
            list.Search();
            EngineHost.Settle();
            BattlePanel panel = Interface.Instance.BattlePanel.GetComponent<BattlePanel>();
            // The search must pick the opponent that the server recorded in opponent_id.
            Assert.Equal((int)Tournament["opponent_id"], (int)OnlineBuffer.Instance.CurrentEnemy.UserID);
            Assert.Equal(OnlineBuffer.Instance.CurrentEnemy.UserName, panel.EnemyName.text);
            int gold = Gold;
            panel.ToBattle();
            Assert.True(GameRun.FightToEnd());
            EngineHost.Settle();
            LeagueStat league = BalanceController.Instance.GetLeague(1);
            // The change depends on the outcome: a BattleResult of 1 is a win paying league 1's
            // FightWin gold, and any other value pays FightLoose gold. For example, 1000 gold and
            // a FightWin of 50 expect 1050.
            Assert.Equal(gold + (MainController.BattleResult == 1 ? league.FightWin.Gold : league.FightLoose.Gold), Gold);
            // A win gives 10 trophies starting from zero, and a loss gives none.
            Assert.Equal(MainController.BattleResult == 1 ? 10 : 0, Model["trophies"].Value<int>());
            Assert.True(Interface.Instance.ResultWindow.activeSelf);
            Assert.Equal(3, LeagueController.TournamentState);

            // The last battle ends the tournament: the reward of the place.
            Interface.Instance.PressLeague();
            LeagueRewardWindow reward = Interface.Instance.LeagueRewardWindow.GetComponent<LeagueRewardWindow>();
            Assert.True(reward.gameObject.activeSelf);
            int place = LeagueController.Instance.GetPlayerPlace(ServerController.UserID);
            // A place below the top three pays the 100 gold checked on the label and again after
            // Collect.
            Assert.True(place > 3);
            Assert.Equal(place.ToString(), reward.PlaceLabel.text);
            Assert.Equal("100", reward.GoldLabel.text);
            gold = Gold;
            reward.Collect();
            EngineHost.Settle();
            Assert.Equal(gold + 100, Gold);
            Assert.False(reward.gameObject.activeSelf);
            // Collecting resets the server's tournament state to 0.
            Assert.Equal(0, (int)Tournament["state"]);

            Interface.Instance.OpenLeagueAll();
            AllLeaguesWindow all = Interface.Instance.LeagueAllWindow.GetComponent<AllLeaguesWindow>();
            // After the reward, the first mark of the all-leagues window is still the current one
            // and the second is not.
            Assert.Equal("BRONZE LEAGUE", all.LeagueName.text);
            Assert.True(all.MarkList[0].CurrentMark.activeSelf);
            Assert.False(all.MarkList[1].CurrentMark.activeSelf);
        }
    }

    // Tournament state and timers; the reward of the first place, and the next league by glory.
    [Fact]
    public void TournamentEndsOnTimeAndPaysByPlace()
    {
        // Joins through ServerController directly, then makes the tournament overdue with a trophy
        // count that wins first place.
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            ServerController.Instance.JoinTournament();
            EngineHost.Settle();
            // Joining directly puts the tournament in state 2, and its timer starts within the
            // range asserted below.
            Assert.Equal(2, LeagueController.TournamentState);
            // The server's clock is the wall clock and the client counts engine time from login: a second either way.
            Assert.InRange(LeagueController.Instance.GetLeagueTimer(), 86390, 86401);

            // An end_time one second before ServerTime makes the tournament overdue, so the next
            // league press ends it (state 3) and the timer reads 0.
            Tournament["end_time"] = OnlineBuffer.ServerTime - 1;
            // With 250 trophies the player ranks first, which pays 1000 gold and moves
            // CurrentLeague to 2 after collecting.
            Model["trophies"] = 250;
            Interface.Instance.PressLeague();
            EngineHost.Settle();
            Assert.Equal(3, LeagueController.TournamentState);
            Assert.Equal(0, LeagueController.Instance.GetLeagueTimer());
            // The first press ended the tournament; this second press opens the reward window.
            Interface.Instance.PressLeague();
            LeagueRewardWindow reward = Interface.Instance.LeagueRewardWindow.GetComponent<LeagueRewardWindow>();
            Assert.Equal("1", reward.PlaceLabel.text);
            Assert.Equal("1000", reward.GoldLabel.text);
            int gold = Gold;
            reward.Collect();
            EngineHost.Settle();
            Assert.Equal(gold + 1000, Gold);
            Assert.Equal(2, LeagueController.CurrentLeague);
        }
    }

    /// <summary>
    /// With no hero chosen, joining is refused with msg.team.4 and the tournament state stays 0.
    /// </summary>
    [Fact]
    public void LeagueWithoutATeamIsRefused()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            foreach (Hero hero in Player.Instance.AllHeroes)
                hero.isChoosen = false;
            Interface.Instance.PressLeague();
            Interface.Instance.LeagueStartWindow.GetComponent<LeagueStartWindow>().Join();
            EngineHost.Settle();
            Assert.Equal("msg.team.4", Message(1));
            Assert.Equal(0, (int)Tournament["state"]);
        }
    }

    // A raid on a player, and the victim's revenge.
    [Fact]
    public void RushRaidsAPlayerWhoTakesRevenge()
    {
        // The victim's data path is kept so that the third run can log in again as the same
        // player.
        string victimPath;
        int victim, attacker;
        using (GameRun first = new GameRun())
        {
            Assert.True(first.LoggedIn());
            victimPath = first.DataPath;
            victim = ServerController.UserID;
        }
        // Looked up by the victim's id, because State would follow the next run's user once the
        // attacker logs in.
        JToken victimModel = GameRun.Server.FindUser(victim).State["user_model"];
        using (GameRun second = new GameRun())
        {
            Assert.True(second.LoggedIn());
            attacker = ServerController.UserID;
            // Marking every other player as already seen leaves the victim as the only candidate,
            // so the search must find exactly that player.
            State["rush_seen"] = new JArray(Players().Where(id => id != victim));
            Interface.Instance.OpenRushSelecterWindow();
            RushController.Instance.Search();
            EngineHost.Settle();
            Assert.True(Interface.Instance.RushWindow.activeSelf);
            Assert.Equal(victim, (int)OnlineBuffer.Instance.CurrentEnemy.UserID);
            // The rush shows one card per unit the victim holds on the server.
            Assert.Equal(GameRun.Server.FindUser(victim).State["units"].Count(), RushController.Instance.Cards.Count);
            int gold = Gold, victimGold = victimModel["gold"].Value<int>();
            RushController.Instance.Attack();
            Assert.True(GameRun.FightToEnd());
            EngineHost.Settle();
            // The newest entry in the victim's rush list records this attack.
            JToken attack = GameRun.Server.FindUser(victim).State["rush"].Last;
            Assert.Equal(attacker, (int)attack["attacker_id"]);
            // Stolen gold is victimGold * percents_count / 1000 in integer arithmetic, with the
            // fraction dropped: 2000 gold at 55 gives 110, and 1999 at 1 gives 1.
            Assert.Equal(victimGold * (int)attack["percents_count"] / 1000, (int)attack["gold_stolen"]);
            Assert.Equal(gold + (int)attack["gold_stolen"], Gold);
            // Rush rating is 10 per star, counted from the attacker's starting rating of zero.
            Assert.Equal(10 * (int)attack["stars_count"], Model["rush_rating"].Value<int>());
            Assert.Equal(Gold.ToString(), StatusPanel.Instance.GoldLabel.text);
        }
        // Logging in from the victim's data path makes this client the victim again.
        using (GameRun third = new GameRun(victimPath))
        {
            Assert.True(third.LoggedIn());
            Interface.Instance.OpenRushSelecterWindow();
            RushCard card = Interface.Instance.RushSelecterWindow.GetComponentInChildren<RushCard>();
            Assert.Equal(attacker, card.UserId);
            RushSelectWndow.Instance.StartRevenge();
            Assert.True(GameRun.FightToEnd());
            EngineHost.Settle();
            // After the revenge fight the victim's entry is flagged is_revenged 1, and the
            // attacker's own rush list gains an entry naming the victim as attacker.
            Assert.Equal(1, (int)State["rush"].Last["is_revenged"]);
            Assert.Equal(victim, (int)GameRun.Server.FindUser(attacker).State["rush"].Last["attacker_id"]);

            // A second revenge from the history card is refused with the Label_IsRevenged text.
            RushController.Instance.OpenHistory();
            EngineHost.Settle();
            RushController.Instance.HistoryRoot.GetComponentInChildren<RushCard>().StartRevenge();
            EngineHost.Settle();
            Assert.Equal(TextController.Instance.getText("Label_IsRevenged"), Message(1));
        }
    }

    // Rush's price for another search, no victim left until a reset, too little gold, revenge locked after a search.
    [Fact]
    public void RushSearchRules()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Interface.Instance.OpenRushSelecterWindow();
            StaticRush prices = OnlineBuffer.Instance.RushStatic;
            RushController.Instance.Search();
            EngineHost.Settle();
            int first = OnlineBuffer.Instance.CurrentEnemy.UserID;
            // A search charges condition_gold_search from the new player's 1000 gold.
            Assert.Equal(1000 - prices.condition_gold_search, Gold);
            // Skip must find a different victim and charges condition_gold_change on top of the
            // search price.
            RushController.Instance.Skip();
            EngineHost.Settle();
            Assert.NotEqual(first, (int)OnlineBuffer.Instance.CurrentEnemy.UserID);
            Assert.Equal(1000 - prices.condition_gold_search - prices.condition_gold_change, Gold);
            Interface.Instance.OpenRushSelecterWindow();
            // Revenge is refused after a search has been made, which opens message window 10.
            RushSelectWndow.Instance.StartRevenge();
            Assert.True(Interface.Instance.GetMessageWindow(10).gameObject.activeSelf);

            int gold = Gold;
            // With every player marked seen, neither the skip nor the search finds anyone. The
            // search shows Rush_NoVictimsFound, and gold is unchanged across both calls.
            State["rush_seen"] = new JArray(Players());
            RushController.Instance.Skip();
            EngineHost.Settle();
            RushController.Instance.Search();
            EngineHost.Settle();
            Assert.Equal(TextController.Instance.getText("Rush_NoVictimsFound"), Message(1));
            Assert.Equal(gold, Gold);
            // After ResetRush the same search finds the first victim again.
            RushController.Instance.ResetRush();
            EngineHost.Settle();
            RushController.Instance.Search();
            EngineHost.Settle();
            Assert.Equal(first, (int)OnlineBuffer.Instance.CurrentEnemy.UserID);

            gold = Gold;
            // Only the client's Player gold is lowered to 10; the server's gold, which Gold reads,
            // stays. The refused skip therefore opens message window 5 and leaves Gold unchanged.
            Player.Instance.Gold = 10;
            RushController.Instance.Skip();
            EngineHost.Settle();
            Assert.True(Interface.Instance.GetMessageWindow(5).gameObject.activeSelf);
            Assert.Equal(gold, Gold);
            Interface.Instance.ShowMoreGoldForRush();
            Assert.True(Interface.Instance.GetMessageWindow(0).gameObject.activeSelf);
        }
    }

    // The leaderboards rank the players held, best first, and a listed player's profile is asked for.
    [Fact]
    public void RatingsRankPlayersBestFirst()
    {
        using (GameRun run = new GameRun())
        {
            Assert.True(run.LoggedIn());
            Interface.Instance.OpenRatingWindow();
            EngineHost.Settle();
            RatingWindow window = RatingWindow.Instance;
            List<RatingCard> cards = EngineHost.ActiveObjects(typeof(RatingCard)).Cast<RatingCard>().ToList();
            // At most 20 cards are listed, and fewer when the server holds fewer players.
            Assert.Equal(System.Math.Min(20, Players().Count()), cards.Count);
            // The totals parsed from the cards must already be in descending order.
            Assert.Equal(cards.Select(c => int.Parse(c.total.text)).OrderByDescending(v => v), cards.Select(c => int.Parse(c.total.text)));
            // Varg founds a clan: his card, refilled by the next sort, shows its flag.
            SocialTests.Send(9004, "clan_create", "name", "Varg's", "country_id", 2);
            // The second sort button orders the same cards by glory, and the first card, refilled
            // by this sort, must show the clan made just before.
            window.sortButtons.button2.onClick.Invoke();
            EngineHost.Settle();
            Assert.Equal(cards.Select(c => int.Parse(c.glory.text)).OrderByDescending(v => v), cards.Select(c => int.Parse(c.glory.text)));
            Assert.Equal("Varg", cards[0].name.text);
            Assert.True(cards[0].clan.gameObject.activeSelf);
            // Leaves the clan made above, so player 9004 ends this test without it.
            SocialTests.Send(9004, "clan_leave");

            // Selecting the second card and opening the profile asks the server for it. The test
            // waits up to 10 seconds for that card's id, then checks that the power matches the
            // card's total.
            cards[1].OnPress();
            window.OpenProfile();
            ProfileWindow profile = Interface.Instance.PlayerWindow.GetComponent<ProfileWindow>();
            Assert.True(EngineHost.RunUntil(() => profile.IDValue.text == cards[1].userID.ToString(), 10f));
            Assert.Equal(cards[1].total.text, profile.PowerLabel.text);

            // The rush leaderboard must list attacker ratings in descending order.
            window.OpenRushTop();
            EngineHost.Settle();
            RushRatingCard[] rush = RushRatingWindow.Instance.Cards.ToArray();
            Assert.Equal(rush.Select(c => int.Parse(c.attacker_rating.text)).OrderByDescending(v => v), rush.Select(c => int.Parse(c.attacker_rating.text)));
        }
    }
}
