// Server stand-in, science: the general, stat, hero-skill and battle-spell trees of data/static.json,
// bought in order for crystals (spells for magic dust) once the player's level allows.
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json.Linq;

public sealed partial class GameServer
{
    // Checks the player's level against a science row and takes its price.
    static void Pay(User u, JToken row, string price, string resource, string error)
    {
        if ((int)Model(u)["level"] < (int)row["need_level"]) throw new GameError("206");
        Spend(u, resource, (int)row[price], error);
    }

    // The row of a state list whose key has this value, or null.
    static JObject Find(User u, string list, string key, int value) => u.State[list].Children<JObject>().FirstOrDefault(r => (int)r[key] == value);

    // General and stat sciences: the next upgrade of the branch; progress counts those bought.
    JToken BuyNext(User u, string table, int branch, string list)
    {
        JObject state = Find(u, list, "branch_id", branch);
        int progress = state == null ? 0 : (int)state["progress"];
        Pay(u, Row(table, branch)?["upgrades"]?.ElementAtOrDefault(progress) ?? throw new GameError("209"), "price", "crystals", "204");
        if (state == null) ((JArray)u.State[list]).Add(state = new JObject { ["branch_id"] = branch });
        state["progress"] = progress + 1;
        return WithModel(u, new JProperty(list, u.State[list]));
    }

    [Command("science_common_upgrade")]
    JToken CommonUpgrade(User u, NameValueCollection f) => BuyNext(u, "science", Int(f, "branch_upgrade_id"), "science_common");

    [Command("science_skill_upgrade")]
    JToken StatUpgrade(User u, NameValueCollection f) => BuyNext(u, "science_skill", Int(f, "skill_branch_id"), "science_skill");

    // Hero skills come in pairs: the first skill of the next locked pair opens both, one of them is then chosen.
    [Command("science_unit_upgrade")]
    JToken UnitUpgrade(User u, NameValueCollection f)
    {
        int id = Int(f, "unit_upgrade_id");
        JObject tree = Static["science_unit"].Children<JObject>().FirstOrDefault(t => t["skills"].Any(s => (int)s["id"] == id)) ?? throw new GameError("1");
        JArray skills = (JArray)tree["skills"], rows = (JArray)u.State["science_unit"];
        int branch = (int)tree["id"], index = skills.IndexOf(skills.First(s => (int)s["id"] == id));
        if (index != rows.Count(r => (int)r["branch_id"] == branch) || index + 1 >= skills.Count) throw new GameError("209");
        Pay(u, skills[index], "price", "crystals", "204");
        for (int i = index; i < index + 2; i++)
            rows.Add(new JObject { ["id"] = NextId(rows), ["branch_id"] = branch, ["skill_id"] = skills[i]["id"], ["upgraded"] = 0 });
        return WithModel(u, new JProperty("science_unit", rows));
    }

    [Command("science_unit_choice")]
    JToken UnitChoice(User u, NameValueCollection f)
    {
        JArray rows = (JArray)u.State["science_unit"];
        JObject row = Find(u, "science_unit", "id", Int(f, "user_science_unit_id")) ?? throw new GameError("1");
        int pair = rows.IndexOf(row) / 2 * 2;
        rows[pair]["upgraded"] = rows[pair] == row ? 1 : 0;
        rows[pair + 1]["upgraded"] = rows[pair + 1] == row ? 1 : 0;
        return WithModel(u, new JProperty("unit_sciences", rows));
    }

    // Battle spells: each level is the next skill of the spell, paid in magic dust.
    [Command("science_fight_upgrade")]
    JToken FightUpgrade(User u, NameValueCollection f)
    {
        int id = Int(f, "fight_upgrade_id");
        JObject spell = Static["science_fight"].Children<JObject>().FirstOrDefault(t => t["skills"].Any(s => (int)s["id"] == id)) ?? throw new GameError("1");
        JArray rows = (JArray)u.State["fight_sciences"];
        JObject state = Find(u, "fight_sciences", "branch_id", (int)spell["id"]);
        int level = state == null ? 0 : (int)state["level"];
        JToken skill = spell["skills"].ElementAtOrDefault(level);
        if (skill == null || (int)skill["id"] != id) throw new GameError("209");
        Pay(u, skill, "need_dust", "magic_dust", "210");
        if (state == null) rows.Add(state = new JObject { ["id"] = NextId(rows), ["branch_id"] = spell["id"], ["choice"] = 0 });
        state["level"] = level + 1;
        return WithModel(u, new JProperty("fight_sciences", rows));
    }

    [Command("science_fight_choice")]
    JToken FightChoice(User u, NameValueCollection f)
    {
        JArray rows = (JArray)u.State["fight_sciences"];
        JObject state = Find(u, "fight_sciences", "id", Int(f, "user_science_fight_id"));
        int choice = Int(f, "choice");
        if (state == null || choice < 1 || choice > 2) throw new GameError("1");
        state["choice"] = choice;
        return WithModel(u, new JProperty("fight_sciences", rows));
    }
}
