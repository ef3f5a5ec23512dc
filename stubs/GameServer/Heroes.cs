// Stand-in for the game's server, heroes: hire (scout search/select/abandon), team, level, rarity,
// class, training, consume and sell, each answered from the user's units and data/static.json.
// A hire location's pool (unit_generation_search[].pool): the class and rarity ids a hero is drawn
// from and the ranges of its primary, secondary and other stats; its price is units_sell's bonus_buy.
// Refusals the client only logs: 210 gold short, 211 training points short, 212 team full.
using System;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json.Linq;

public sealed partial class GameServer
{
    static JArray Units(User u) => (JArray)u.State["units"];
    static JObject Unit(User u, int id) => Units(u).Children<JObject>().FirstOrDefault(x => (int)x["id"] == id) ?? throw new GameError("207");
    static JObject HeroAnswer(User u, JObject unit) => WithModel(u, new JProperty("user_unit", unit));
    static JObject TeamAnswer(User u) => WithModel(u, new JProperty("user_units_team", new JArray(Units(u).Where(x => (int)x["is_team"] == 1))));
    static readonly string[] StatKeys = { "strength", "agility", "intellect", "speed" };

    static void AddStats(JObject unit, JToken bonus)
    {
        for (int i = 0; i < 4; i++)
            unit[StatKeys[i]] = (int)unit[StatKeys[i]] + (int)bonus[i];
    }

    JObject Rarity(int id) => Static["units"]["rarities"].Children<JObject>().First(r => (int)r["id"] == id);
    JObject Class(int basic) => Static["units"]["classes"].Children<JObject>().FirstOrDefault(c => (int)c["id"] == basic) ?? throw new GameError("208");

    // The level step that holds at this level (the highest one at or below it), for every class or this one.
    JObject LevelStep(int basic, int level) => Static["units"]["levels"].Children<JObject>()
        .Where(l => (int)l["level"] <= level && ((int?)l["basic_class"] ?? 0) is int b && (b == 0 || b == basic))
        .OrderBy(l => (int)l["level"]).LastOrDefault();

    // Buy (hire) or sell price: the bonuses of the hero's level step, rarity and stat sum.
    int Price(JObject unit, string bonus)
    {
        JToken t = Static["units_sell"];
        int sum = StatKeys.Sum(k => (int)unit[k]);
        int type = (int)Rarity((int)unit["rarity_id"])["type"];
        return ((int?)t["levels"].Where(l => (int)l["level"] <= (int)unit["level"]).LastOrDefault()?[bonus] ?? 0)
            + t["rarity"].Where(r => (int)r["rarity"] == type).Sum(r => (int)r[bonus])
            + t["stats"].Where(s => sum >= (int)s["stat_sum_min"] && sum <= (int)s["stat_sum_max"]).Sum(s => (int)s[bonus]);
    }

    [Command("unit_create_scout_search")]
    JToken ScoutSearch(User u, NameValueCollection f)
    {
        JObject place = Row("unit_generation_search", Int(f, "scout_id")) ?? throw new GameError("1");
        Spend(u, "gold", (int)place["price"], "210");
        JToken pool = place["pool"];
        int next = Units(u).Concat(u.State["scout"] ?? new JArray()).Max(x => (int?)x["id"] ?? 0) + 1;
        JArray found = new JArray();
        for (int i = 0; i < 4; i++)
        {
            JToken Pick(string key) => pool[key][Random.Shared.Next(pool[key].Count())];
            int Roll(int stat, JToken cls) => stat == (int)cls["primary_stat"] ? Between(pool["primary"]) : stat == (int)cls["secondary_stat"] ? Between(pool["secondary"]) : Between(pool["other"]);
            JObject cls = Class((int)Pick("classes"));
            JObject unit = new JObject { ["id"] = next + i, ["user_id"] = u.Id, ["basic_class"] = cls["id"], ["class_id"] = 0, ["level"] = 1, ["rarity_id"] = Pick("rarities") };
            for (int s = 0; s < 4; s++)
                unit[StatKeys[s]] = Roll(s + 1, cls);
            unit["is_team"] = unit["consume_upgraded"] = 0;
            unit["price"] = Price(unit, "bonus_buy");
            found.Add(unit);
        }
        u.State["scout"] = found;
        return WithModel(u, new JProperty("user_units_list", found));
    }

    static int Between(JToken range) => Random.Shared.Next((int)range[0], (int)range[1] + 1);

    [Command("unit_create_scout_select")]
    JToken ScoutSelect(User u, NameValueCollection f)
    {
        JObject unit = u.State["scout"]?.Children<JObject>().FirstOrDefault(x => (int)x["id"] == Int(f, "gen_unit_id")) ?? throw new GameError("207");
        Spend(u, "gold", (int)unit["price"], "210");
        u.State.Remove("scout");
        Units(u).Add(unit);
        CountTask(u, 3);
        return HeroAnswer(u, unit);
    }

    [Command("unit_create_scout_abandon")]
    JToken ScoutAbandon(User u, NameValueCollection f)
    {
        u.State.Remove("scout");
        return Ok();
    }

    [Command("unit_team_add", "unit_team_remove")]
    JToken Team(User u, NameValueCollection f)
    {
        JObject unit = Unit(u, Int(f, "user_unit_id"));
        bool add = Str(f, "cmd_id") == "unit_team_add";
        if (add && (int)unit["is_team"] == 0 && Units(u).Count(x => (int)x["is_team"] == 1) >= (int)Model(u)["team_slots"]) throw new GameError("212");
        unit["is_team"] = add ? 1 : 0;
        return TeamAnswer(u);
    }

    [Command("unit_upgrade_level")]
    JToken LevelUp(User u, NameValueCollection f)
    {
        JObject unit = Unit(u, Int(f, "user_unit_id"));
        int level = (int)unit["level"] + 1;
        if (level > (int)Rarity((int)unit["rarity_id"])["max_level"]) throw new GameError("209");
        JObject step = LevelStep((int)unit["basic_class"], level);
        Spend(u, "gold", (int?)step?["price"] ?? 0, "210");
        unit["level"] = level;
        if (step != null) AddStats(unit, step["bonus"]);
        return HeroAnswer(u, unit);
    }

    [Command("unit_upgrade_rareness")]
    JToken RarityUp(User u, NameValueCollection f)
    {
        JObject unit = Unit(u, Int(f, "user_unit_id"));
        JObject now = Rarity((int)unit["rarity_id"]);
        JObject next = Static["units"]["rarities"].Children<JObject>().Where(r => (int?)r["basic_class"] == (int?)now["basic_class"] && (int)r["type"] > (int)now["type"])
            .OrderBy(r => (int)r["type"]).FirstOrDefault() ?? throw new GameError("209");
        Spend(u, "crystals", (int)next["price"], "204");
        unit["rarity_id"] = next["id"];
        AddStats(unit, next["bonus"]);
        return HeroAnswer(u, unit);
    }

    [Command("unit_upgrade_class")]
    JToken ClassUp(User u, NameValueCollection f)
    {
        JObject unit = Unit(u, Int(f, "user_unit_id"));
        JObject sub = Class((int)unit["basic_class"])["subclasses"].Children<JObject>().FirstOrDefault(s => (int)s["id"] == Int(f, "class_id")) ?? throw new GameError("208");
        if ((int)unit["level"] < (int)sub["required_level"]) throw new GameError("206");
        Spend(u, "crystals", (int)sub["price"], "204");
        unit["class_id"] = sub["id"];
        return HeroAnswer(u, unit);
    }

    [Command("unit_upgrade_train")]
    JToken Train(User u, NameValueCollection f)
    {
        JObject unit = Unit(u, Int(f, "user_unit_id"));
        JObject training = Row("units_training", Int(f, "param_id")) ?? throw new GameError("1");
        Spend(u, "train_points", (int)training["training_points"], "211");
        if ((int)Static["constants"]["free_train_count"] <= 0)
        {
            Spend(u, "gold", (int)training["gold"], "210");
            Spend(u, "crystals", (int)training["crystals"], "204");
        }
        AddStats(unit, training["stats"]);
        return HeroAnswer(u, unit);
    }

    // The primary stat of the kept hero grows by the consumed hero's primary stat times the
    // efficiency of its rarity (the row whose level and stat ranges hold it, else the first one).
    [Command("unit_upgrade_consume")]
    JToken Consume(User u, NameValueCollection f)
    {
        JObject used = Unit(u, Int(f, "user_cons_unit_id")), kept = Unit(u, Int(f, "user_upgr_unit_id"));
        if (used == kept) throw new GameError("207");
        string usedStat = StatKeys[(int)Class((int)used["basic_class"])["primary_stat"] - 1];
        string keptStat = StatKeys[(int)Class((int)kept["basic_class"])["primary_stat"] - 1];
        int stat = (int)used[usedStat], level = (int)used["level"], type = (int)Rarity((int)used["rarity_id"])["type"];
        var rows = Static["units_consuming"].Where(r => (int)r["rarity"] == type).ToList();
        JToken row = rows.FirstOrDefault(r => level >= (int)r["level_min"] && level <= (int)r["level_max"] && stat >= (int)r["stat_min"] && stat <= (int)r["stat_max"]) ?? rows.FirstOrDefault();
        kept[keptStat] = (int)kept[keptStat] + (int)(stat * ((float?)row?["k"] ?? 0f));
        kept["consume_upgraded"] = 1;
        Remove(u, used);
        Give(u, "heroes_consumed", 1);
        return HeroAnswer(u, kept);
    }

    [Command("unit_sell")]
    JToken Sell(User u, NameValueCollection f)
    {
        JObject unit = Unit(u, Int(f, "user_unit_id"));
        Give(u, "gold", Price(unit, "bonus_sell"));
        Remove(u, unit);
        return WithModel(u);
    }

    // The unit leaves the roster; the items it wore go back to stock.
    static void Remove(User u, JObject unit)
    {
        foreach (JToken item in u.State["items"].Where(i => (int)i["user_unit_id"] == (int)unit["id"]))
            item["user_unit_id"] = item["slot"] = 0;
        unit.Remove();
    }
}
