// Server stand-in, raids: a player registers for a raid difficulty of his level band (data/static.json "raids");
// a raid holds raid_member_maximum players (a clan raid those of one clan) and opens "wait" seconds after its first
// registration once full; each start takes a raid point and brings the raid's NPC waves; the finish pays the raid's
// first reward row for each reward_hp_package of damage (personal: gold, dust, exp; clan: items of the row's level)
// and ends the registration.
// Refusals the client only logs: 301 already registered, 302 raid full, 303 raid not open, 304 no raid points,
// 305 not registered, 306 no clan; 206 level outside the raid's band.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json.Linq;

public sealed partial class GameServer
{
    JObject Raid(int difficulty) => Static["raids"].Children<JObject>().FirstOrDefault(r => (int)r["difficulty"] == difficulty);
    int RaidMaximum => (int)Static["constants"]["raid_member_maximum"];

    // The players registered for this difficulty (a clan raid: of the user's clan), in id order: the raid's waves.
    List<User> RaidMembers(User u, string kind, int difficulty) => users.Values
        .Where(m => (int)m.State[kind]["id"] == difficulty && (kind == "raid_personal" || (int)Model(m)["clan_id"] == (int)Model(u)["clan_id"]))
        .OrderBy(m => m.Id).ToList();

    JToken RaidList(User u, string kind)
    {
        int id = (int)u.State[kind]["id"];
        JArray list = new JArray();
        foreach (User m in id == 0 ? new List<User>() : RaidMembers(u, kind, id))
        {
            JArray units = new JArray();
            foreach (JObject unit in m.State["units"].Where(x => (int)x["is_team"] == 1))
                units.Add(new JObject(unit) { ["user_id"] = m.Id });
            JObject model = Model(m);
            list.Add(new JObject { ["user"] = new JObject { ["id"] = m.Id, ["name"] = model["name"], ["level"] = model["level"], ["clan_id"] = model["clan_id"] }, ["units"] = units });
        }
        return WithModel(u, new JProperty("members_list", list));
    }

    [Command("raid_personal_list")]
    JToken RaidPersonalList(User u, NameValueCollection f) => RaidList(u, "raid_personal");

    // Without a clan there is nothing to show: the client takes "null" for that.
    [Command("raid_clan_list")]
    JToken RaidClanList(User u, NameValueCollection f) => (int)Model(u)["clan_id"] == 0 ? JValue.CreateNull() : RaidList(u, "raid_clan");

    JToken RaidRegister(User u, NameValueCollection f, string kind)
    {
        int difficulty = Int(f, "difficulty"), level = (int)Model(u)["level"];
        JObject raid = Raid(difficulty) ?? throw new GameError("1");
        if (level < (int)raid["level_from"] || level > (int)raid["level_to"]) throw new GameError("206");
        if ((int)u.State[kind]["id"] != 0) throw new GameError("301");
        if (kind == "raid_clan" && (int)Model(u)["clan_id"] == 0) throw new GameError("306");
        List<User> members = RaidMembers(u, kind, difficulty);
        if (members.Count >= RaidMaximum) throw new GameError("302");
        int opens = members.Count > 0 ? (int)members[0].State[kind]["timestamp"] : Now + (int)raid["wait"];
        u.State[kind] = new JObject { ["id"] = difficulty, ["timestamp"] = opens };
        return WithModel(u, new JProperty("raid_model", u.State[kind]));
    }

    [Command("raid_personal_register")]
    JToken RaidPersonalRegister(User u, NameValueCollection f) => RaidRegister(u, f, "raid_personal");

    [Command("raid_clan_register")]
    JToken RaidClanRegister(User u, NameValueCollection f) => RaidRegister(u, f, "raid_clan");

    JToken RaidStart(User u, string kind, string points)
    {
        int id = (int)u.State[kind]["id"];
        if (id == 0) throw new GameError("305");
        if (RaidMembers(u, kind, id).Count < RaidMaximum || Now < (int)u.State[kind]["timestamp"]) throw new GameError("303");
        Spend(u, points, 1, "304");
        return WithModel(u, new JProperty("npc_list", Raid(id)["npc"]));
    }

    [Command("raid_personal_start")]
    JToken RaidPersonalStart(User u, NameValueCollection f) => RaidStart(u, "raid_personal", "personal_raid_points");

    [Command("raid_clan_start")]
    JToken RaidClanStart(User u, NameValueCollection f) => RaidStart(u, "raid_clan", "clan_raid_points");

    // The damage dealt ("hp") in packages of the raid's first reward row; the registration ends.
    int RaidFinish(User u, NameValueCollection f, string kind, out JToken reward)
    {
        int id = (int)u.State[kind]["id"];
        if (id == 0) throw new GameError("305");
        reward = Raid(id)[kind == "raid_clan" ? "clan" : "personal"][0];
        u.State[kind] = new JObject { ["id"] = 0, ["timestamp"] = 0 };
        return Math.Max(0, Int(f, "hp")) / (int)reward["reward_hp_package"];
    }

    [Command("raid_personal_finish")]
    JToken RaidPersonalFinish(User u, NameValueCollection f)
    {
        int packages = RaidFinish(u, f, "raid_personal", out JToken reward);
        Give(u, "gold", (int)(packages * (float)reward["gold_tax_percent"] * TaxIncome(u)));
        Give(u, "magic_dust", packages * (int)reward["magic_dust"]);
        AddExp(u, packages * (int)reward["user_exp"]);
        return WithModel(u);
    }

    [Command("raid_clan_finish")]
    JToken RaidClanFinish(User u, NameValueCollection f)
    {
        int packages = RaidFinish(u, f, "raid_clan", out JToken reward);
        List<JToken> items = Static["items"].Where(i => (int)i["level"] == (int)reward["item_level"]).ToList();
        for (int n = packages * (int)reward["item_count"]; n > 0; n--)
            NewCopy(u, (int)items[Random.Shared.Next(items.Count)]["id"]);
        return WithModel(u);
    }
}
