// Stand-in for the game's server: player against player. The league tournament (tournament_*), the rush
// raids on other players (rush_*) and the leaderboards (user_leaderboard_*). The other players are the
// users it holds: those it created and the few of data/players.json.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json.Linq;

public sealed partial class GameServer
{
    // The server's own rules: a tournament lasts a day or its battles; glory won or lost by a league fight;
    // rush rating for a star; a rush takes a tenth of the victim's gold at full destruction; leaderboard length.
    const int TournamentLength = 86400, TournamentBattles = 3, GloryWin = 10, GloryLoss = 5, RushRatingPerStar = 10, RushGoldShare = 10, LeaderboardSize = 20;

    // The players of data/players.json, a new player's state with their own parts, held from the start.
    void LoadPlayers()
    {
        foreach (JObject p in JArray.Parse(ReadText("players.json")))
        {
            var state = JObject.Parse(ReadText("new_player.json"));
            state.Remove("_doc");
            state.Merge(p, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
            users.TryAdd((int)p["user_model"]["id"], new User { Id = (int)p["user_model"]["id"], State = state });
        }
    }

    // Every user held: those it created and those of data/players.json.
    List<User> Players() => users.Values.ToList();

    static IEnumerable<JToken> Team(User u) => u.State["units"].Where(x => (int)x["is_team"] == 1);

    // What others see of a user: the model's public keys, with the power (stat sum) and level sum of the team.
    static JObject Public(User u)
    {
        var o = new JObject();
        foreach (string k in new[] { "id", "name", "level", "exp", "faction_id", "league_id", "trophies", "rush_rating", "rush_gold_grabbed_week", "rush_gold_grabbed_total" })
            o[k] = Model(u)[k];
        o["team_stats"] = Team(u).Sum(x => (int)x["strength"] + (int)x["agility"] + (int)x["intellect"] + (int)x["speed"]);
        o["team_level"] = Team(u).Sum(x => (int)x["level"]);
        return o;
    }

    // A user to fight: the public model, the heroes and the items they wear.
    static JObject Opponent(User u)
    {
        var o = Public(u);
        o["units"] = u.State["units"];
        o["items"] = new JArray(u.State["items"].Where(i => (int)i["user_unit_id"] > 0));
        return o;
    }

    static JObject Error(string id, string description) { var e = Error(id); e["description"] = description; return e; }

    // ---------- the league tournament ----------
    // The user's tournament: state 0 out, 2 running until end_time or its last battle, 3 over with the reward to take.
    JObject Tournament(User u)
    {
        var t = (JObject)u.State["tournament"];
        if ((int)t["state"] == 2 && (Now >= (int)t["end_time"] || (int)t["battles_left"] <= 0)) t["state"] = 3;
        return t;
    }

    // The players of the tournament's league, by glory (ties by id): the list the place is read from.
    List<User> Members(User u) => Players().Where(p => (int)Model(p)["league_id"] == (int)u.State["tournament"]["league_id"])
        .OrderByDescending(p => (int)Model(p)["trophies"]).ThenBy(p => p.Id).ToList();

    JObject TournamentAnswer(User u)
    {
        var t = Tournament(u);
        t["members"] = new JArray(Members(u).Select(p => new JObject { ["user_id"] = p.Id, ["name"] = Model(p)["name"], ["rating"] = Model(p)["trophies"] }));
        return WithModel(u, new JProperty("tournament", t));
    }

    [Command("tournament_update")]
    JToken UpdateTournament(User u, NameValueCollection f) => TournamentAnswer(u);

    // Enters the tournament of the user's league; one at a time, and the last one's reward taken first.
    [Command("tournament_join")]
    JToken JoinTournament(User u, NameValueCollection f)
    {
        var t = Tournament(u);
        if ((int)t["state"] != 0) throw new GameError("000");
        t["state"] = 2;
        t["league_id"] = Model(u)["league_id"];
        t["battles_left"] = TournamentBattles;
        t["end_time"] = Now + TournamentLength;
        t["reward_collected"] = 0;
        t["fights"] = new JArray();
        return TournamentAnswer(u);
    }

    // The opponent: another player of the league with a team, nearest in glory.
    [Command("tournament_fight_search")]
    JToken SearchLeagueFight(User u, NameValueCollection f)
    {
        var t = Tournament(u);
        if ((int)t["state"] != 2) throw new GameError("000");
        int glory = (int)Model(u)["trophies"];
        var p = Members(u).Where(p => p != u && Team(p).Any()).OrderBy(p => Math.Abs((int)Model(p)["trophies"] - glory)).FirstOrDefault() ?? throw new GameError("000");
        t["opponent_id"] = p.Id;
        return WithModel(u, new JProperty("opponent_model", Opponent(p)));
    }

    // The fight with the opponent found: the league's fight_win or fight_loose pay, league_pvp_exp, glory, one battle less.
    [Command("tournament_fight_finish")]
    JToken FinishLeagueFight(User u, NameValueCollection f)
    {
        var t = Tournament(u);
        int opponent = Int(f, "opponent_id");
        if ((int)t["state"] != 2 || opponent != (int?)t["opponent_id"]) throw new GameError("000");
        bool win = Int(f, "is_win") == 1;
        var pay = Row("leagues", (int)t["league_id"])[win ? "fight_win" : "fight_loose"];
        Give(u, "gold", (int)pay["gold"]);
        Give(u, "crystals", (int)pay["crystals"]);
        AddExp(u, (int)Static["constants"]["league_pvp_exp"]);
        Model(u)["trophies"] = Math.Max(0, (int)Model(u)["trophies"] + (win ? GloryWin : -GloryLoss));
        t["battles_left"] = (int)t["battles_left"] - 1;
        t.Remove("opponent_id");
        ((JArray)t["fights"]).Add(new JObject { ["attacker_id"] = u.Id, ["defender_id"] = opponent, ["is_win"] = win ? 1 : 0, ["time"] = Now });
        return TournamentAnswer(u);
    }

    // The reward of the place (reward_1..3, else reward_other) of a tournament that is over; the next one is in the league of the glory reached.
    [Command("tournament_reward")]
    JToken TournamentReward(User u, NameValueCollection f)
    {
        var t = Tournament(u);
        if ((int)t["state"] != 3) throw new GameError("000");
        int place = Members(u).IndexOf(u) + 1;
        var reward = Row("leagues", (int)t["league_id"])[place <= 3 ? "reward_" + place : "reward_other"];
        Give(u, "gold", (int)reward["gold"]);
        Give(u, "crystals", (int)reward["crystals"]);
        AddExp(u, (int)reward["exp"]);
        t["state"] = 0;
        t["reward_collected"] = 1;
        Model(u)["league_id"] = Static["leagues"].Where(l => (int)l["min_rating"] <= (int)Model(u)["trophies"]).Max(l => (int)l["id"]);
        return WithModel(u);
    }

    // ---------- rush ----------
    // The search prices of the user's level.
    JToken RushPrices(User u) => Static["rush"].Last(r => (int)r["user_level"] <= (int)Model(u)["level"]);

    // Finds a victim for the price: another player with heroes, not met since the last reset, nearest in level.
    JToken RushFind(User u, string price)
    {
        int cost = (int)RushPrices(u)[price], level = (int)Model(u)["level"];
        if (cost > (int)Model(u)["gold"]) return Error("000", "You have not enough gold");
        var seen = (JArray)(u.State["rush_seen"] ??= new JArray());
        var p = Players().Where(p => p != u && p.State["units"].Any() && !seen.Any(s => (int)s == p.Id))
            .OrderBy(p => Math.Abs((int)Model(p)["level"] - level)).ThenBy(p => p.Id).FirstOrDefault();
        if (p == null) return Error("000", "Can't find opponent for rush");
        Spend(u, "gold", cost, "000");
        seen.Add(p.Id);
        u.State["rush_opponent"] = p.Id;
        u.State.Remove("rush_revenge");
        Model(u)["rush_search_time"] = Now;
        return WithModel(u, new JProperty("opponent_model", Opponent(p)));
    }

    [Command("rush_search")]
    JToken RushSearch(User u, NameValueCollection f) => RushFind(u, "condition_gold_search");

    // Another victim instead of the one found.
    [Command("rush_research")]
    JToken RushResearch(User u, NameValueCollection f) => u.State["rush_opponent"] == null ? throw new GameError("000") : RushFind(u, "condition_gold_change");

    // The players met come back to the searches.
    [Command("rush_reset")]
    JToken RushReset(User u, NameValueCollection f)
    {
        u.State.Remove("rush_seen");
        u.State.Remove("rush_opponent");
        u.State.Remove("rush_revenge");
        return WithModel(u);
    }

    // The attacks the user suffered.
    [Command("rush_list")]
    JToken RushList(User u, NameValueCollection f) => WithModel(u, new JProperty("rush_list", u.State["rush"]));

    // Fights back the attacker of an attack not yet revenged.
    [Command("rush_fight_revenge")]
    JToken RushRevenge(User u, NameValueCollection f)
    {
        var attacks = u.State["rush"].Where(a => (int)a["attacker_id"] == Int(f, "opponent_id")).ToList();
        var open = attacks.LastOrDefault(a => (int)a["is_revenged"] == 0);
        if (open == null) return attacks.Count > 0 ? Error("000", "You've already revenged player " + Int(f, "opponent_id")) : Error("000");
        u.State["rush_opponent"] = open["attacker_id"];
        u.State["rush_revenge"] = open["id"];
        return WithModel(u, new JProperty("opponent_model", Opponent(FindUser((int)open["attacker_id"]))));
    }

    // The attack on the victim found (or the revenge): gold by the share destroyed, rush rating by the stars; the victim's story keeps it.
    [Command("rush_fight_finish")]
    JToken FinishRushFight(User u, NameValueCollection f)
    {
        var victim = Int(f, "opponent_id") == (int?)u.State["rush_opponent"] ? FindUser(Int(f, "opponent_id")) : throw new GameError("000");
        int stars = Math.Clamp(Int(f, "stars_count"), 0, 3), percents = Math.Clamp(Int(f, "percents_count"), 0, 100);
        int gold = (int)Model(victim)["gold"] * percents / 100 / RushGoldShare, rating = stars * RushRatingPerStar;
        Give(victim, "gold", -gold);
        Give(u, "gold", gold);
        Give(u, "rush_gold_grabbed_week", gold);
        Give(u, "rush_gold_grabbed_total", gold);
        Give(u, "rush_rating", rating);
        Model(victim)["rush_rating"] = Math.Max(0, (int)Model(victim)["rush_rating"] - rating);
        var story = (JArray)victim.State["rush"];
        story.Add(new JObject
        {
            ["id"] = story.Count + 1, ["attacker_id"] = u.Id, ["defender_id"] = victim.Id, ["gold_stolen"] = gold, ["is_win"] = Int(f, "is_win"),
            ["is_revenged"] = 0, ["percents_count"] = percents, ["rating_stolen"] = rating, ["stars_count"] = stars, ["timestamp"] = Now,
            ["attacker"] = Public(u), ["defender"] = Public(victim), ["attacker_units"] = new JArray(Team(u)), ["defender_units"] = victim.State["units"],
        });
        if (u.State["rush_revenge"] != null)
            u.State["rush"].First(a => (int)a["id"] == (int)u.State["rush_revenge"])["is_revenged"] = 1;
        u.State.Remove("rush_opponent");
        u.State.Remove("rush_revenge");
        return WithModel(u);
    }

    // ---------- leaderboards ----------
    // The players held, best first by the column the command names (ties by id); a clan member with his clan's country.
    [Command("user_leaderboard_teamstats", "user_leaderboard_trophies", "user_leaderboard_teamlevel", "user_leaderboard_rush_rating")]
    JToken Leaderboard(User u, NameValueCollection f)
    {
        string key = Str(f, "cmd_id")[17..] switch { "teamstats" => "team_stats", "teamlevel" => "team_level", var k => k };
        JObject Listed(User p) { JObject o = Public(p); if (ClanOf(p) is JObject c) o["clan_country"] = c["country_id"]; return o; }
        return Ok(new JProperty("users_list", new JArray(Players().Select(Listed).OrderByDescending(p => (int)p[key]).ThenBy(p => (int)p["id"]).Take(LeaderboardSize))));
    }
}
