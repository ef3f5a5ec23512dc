// Stand-in for the game's server: the faction quests (quest_update, quest_start, quest_finish).
using System;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json.Linq;

public sealed partial class GameServer
{
    // The user's quest (user_quest_id) and its static row.
    (JObject mine, JObject quest, JObject group) Quest(User u, NameValueCollection f)
    {
        var mine = u.State["quests"].Children<JObject>().FirstOrDefault(q => (int)q["id"] == Int(f, "user_quest_id")) ?? throw new GameError("000");
        foreach (JObject g in Static["quest_groups"].Children<JObject>())
            foreach (JObject q in g["quests"].Children<JObject>())
                if ((int)q["id"] == (int)mine["quest_id"]) return (mine, q, g);
        throw new GameError("000");
    }

    // A quest point comes back every quest_point_cooldown seconds, up to the limit of the user's level.
    void RegainQuestPoints(User u)
    {
        var um = Model(u);
        int period = (int)Static["constants"]["quest_point_cooldown"], level = (int)um["level"];
        int limit = Static["quest_points_limit"].Children<JObject>().Where(l => (int)l["level_from"] <= level).Select(l => (int)l["limit"]).LastOrDefault();
        int regained = (Now - (int)um["quest_point_time"]) / period;
        if ((int)um["quest_points"] >= limit || regained <= 0) { if ((int)um["quest_points"] >= limit) um["quest_point_time"] = Now; return; }
        um["quest_points"] = Math.Min(limit, (int)um["quest_points"] + regained);
        um["quest_point_time"] = (int)um["quest_point_time"] + regained * period;
    }

    JObject Quests(User u) => WithModel(u, new JProperty("quests", u.State["quests"]), new JProperty("quest_groups", u.State["quest_groups"]));

    [Command("quest_update")]
    JToken UpdateQuests(User u, NameValueCollection f)
    {
        RegainQuestPoints(u);
        return Quests(u);
    }

    [Command("quest_start")]
    JToken StartQuest(User u, NameValueCollection f)
    {
        var (mine, quest, _) = Quest(u, f);
        RegainQuestPoints(u);
        Spend(u, "quest_points", (int)quest["quest_points"], "000");
        mine["in_progress"] = 1;
        return WithModel(u, new JProperty("user_quest_model", mine));
    }

    // The end of a quest's battle: a win pays the quest's reward and the faction's reputation.
    [Command("quest_finish")]
    JToken FinishQuest(User u, NameValueCollection f)
    {
        var (mine, quest, group) = Quest(u, f);
        if ((int)mine["in_progress"] == 0) throw new GameError("000");
        mine["in_progress"] = 0;
        if (Int(f, "is_win") == 1)
        {
            Give(u, "gold", (int)quest["gold"]);
            Give(u, "crystals", (int)quest["crystals"]);
            AddExp(u, (int)quest["exp"]);
            var rep = u.State["quest_groups"].Children<JObject>().First(g => (int)g["quest_group_id"] == (int)group["id"]);
            rep["reputation"] = Math.Min((int)group["max_reputation"], (int)rep["reputation"] + (int)quest["reputation"]);
            CountTask(u, 1);
        }
        JObject answer = Quests(u);
        answer["user_tasks"] = u.State["user_tasks"];
        return answer;
    }
}
