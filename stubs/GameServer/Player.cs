// Server stand-in, the player's own commands: name and faction (each set once), another player's profile,
// and the debug commands (quest timers reset, the tax owed, a city's garrison power).
using System;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json.Linq;

public sealed partial class GameServer
{
    [Command("user_set_name")]
    JToken SetName(User u, NameValueCollection f)
    {
        if ((string)Model(u)["name"] != "") throw new GameError("202");
        Model(u)["name"] = Str(f, "name").Trim();
        return WithModel(u);
    }

    [Command("user_set_faction")]
    JToken SetFaction(User u, NameValueCollection f)
    {
        if ((int)Model(u)["faction_id"] != 0) throw new GameError("203");
        Model(u)["faction_id"] = Row("factions", Int(f, "faction_id")) != null ? Int(f, "faction_id") : throw new GameError("000");
        return WithModel(u);
    }

    // Another player's public profile: the model with the team's power and level as the leaderboards count them, the team, and the clan with the player's role in it.
    [Command("user_get_profile")]
    JToken GetProfile(User u, NameValueCollection f)
    {
        User other = FindUser(Int(f, "profile_user_id")) ?? throw new GameError("201");
        JObject model = new JObject(Model(other));
        model.Merge(Public(other));
        JObject answer = Ok(new JProperty("user_model", model),
            new JProperty("units_team", new JArray(other.State["units"].Where(x => (int)x["is_team"] == 1))));
        if (other.State["clan_model"] is JObject clan && (int)Model(other)["clan_id"] > 0)
        {
            answer["clan_model"] = clan;
            answer["clan_member_model"] = clan["members"].FirstOrDefault(m => (int)m["user_id"] == other.Id);
        }
        return answer;
    }

    // Debug: quest points refilled to the level's limit, the point timer restarted, no quest in progress.
    [Command("user_set_cheatquestreset")]
    JToken ResetQuests(User u, NameValueCollection f)
    {
        int level = (int)Model(u)["level"];
        Model(u)["quest_points"] = (int)Static["quest_points_limit"].First(r => (int)r["level_from"] <= level && level <= (int)r["level_to"])["limit"];
        Model(u)["quest_point_time"] = Now;
        foreach (JToken q in u.State["quests"]) q["in_progress"] = 0;
        return WithModel(u, new JProperty("quests", u.State["quests"]), new JProperty("quest_groups", u.State["quest_groups"]));
    }

    // Debug: the gold that the captured cities have yielded since the last collection.
    [Command("city_tax_get")]
    JToken TaxOwed(User u, NameValueCollection f)
    {
        int periods = (Now - (int)Model(u)["tax_time"]) / (int)Static["constants"]["tax_period"];
        return Ok(new JProperty("gold_per_hour", TaxIncome(u)), new JProperty("periods", periods), new JProperty("gold", Taxes(u)));
    }

    // Debug: the power of a city's garrison (each NPC's primary and secondary stats, times its count).
    [Command("city_capture_power")]
    JToken CityPower(User u, NameValueCollection f)
    {
        JToken city = City(Int(f, "city_id")) ?? throw new GameError("000");
        return Ok(new JProperty("city_id", city["id"]), new JProperty("power", city["npc"].Sum(n => ((int)n["primary"] + (int)n["secondary"]) * (int)n["count"])));
    }

    JToken City(int id) => Static["islands"].SelectMany(i => i["cities"]).FirstOrDefault(c => (int)c["id"] == id);
}
