// Stand-in for the game's server: the shops (in-app packs and offers, premium heroes, point packs, team slots),
// the ad reward and the daily tasks.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;

public sealed partial class GameServer
{
    // The public key (X.509 SubjectPublicKeyInfo) that signs the store's purchases, as the app's licence key does
    // for Google Play. None is set unless a test sets it, so no purchase verifies otherwise.
    public byte[] StoreKey;

    // The purchase data of a store receipt whose signature verifies, or error 269.
    JObject Paid(NameValueCollection f)
    {
        string data = Encoding.UTF8.GetString(Convert.FromBase64String(Str(f, "signed_data")));
        string signature = (string)JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(Str(f, "receipt"))))["signature"];
        if (StoreKey == null) throw new GameError("269");
        using RSA rsa = RSA.Create();
        rsa.ImportSubjectPublicKeyInfo(StoreKey, out _);
        if (!rsa.VerifyData(Encoding.UTF8.GetBytes(data), Convert.FromBase64String(signature), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1))
            throw new GameError("269");
        return JObject.Parse(data);
    }

    [Command("inapp_android")]
    JToken BuyInapp(User u, NameValueCollection f)
    {
        string product = (string)Paid(f)["productId"];
        JToken pack = Static["inapps"].FirstOrDefault(p => (string)p["package_id"] == product) ?? throw new GameError("270");
        Give(u, "crystals", (int)pack["gems"]);
        Give(u, "gold", (int)pack["gold"]);
        Give(u, "train_points", (int)pack["training_points"]);
        Give(u, "quest_points", (int)pack["quest_points"]);
        Give(u, "magic_dust", (int)pack["magic_dust"]);
        return WithModel(u, new JProperty("product_id", product));
    }

    // The user's limited offer (user_model.stock): its contents and heroes; the offer is then used up.
    [Command("inapp_stock_android")]
    JToken BuyStock(User u, NameValueCollection f)
    {
        Paid(f);
        JToken stock = Model(u)["stock"];
        if (stock == null || (int)stock["id"] != Int(f, "user_stock_id")) throw new GameError("270");
        JObject offer = Row("stock", (int)stock["stock_id"]);
        Model(u).Remove("stock");
        Give(u, "crystals", (int)offer["gems"]);
        Give(u, "gold", (int)offer["gold"]);
        Give(u, "magic_dust", (int)offer["magic_dust"]);
        var heroes = new JArray();
        for (int i = 0; i < (int)offer["hero_count"]; i++)
            heroes.Add(NewUnit(u, Random.Shared.Next(1, 11), (int)offer["hero_level"], (int)offer["hero_unit_rareness_id"],
                Random.Shared.Next((int)offer["hero_primary_stat_min"], (int)offer["hero_primary_stat_max"] + 1),
                Random.Shared.Next((int)offer["hero_secondary_stat_min"], (int)offer["hero_secondary_stat_max"] + 1)));
        return WithModel(u, new JProperty("heroes_list", heroes));
    }

    // A hero of the premium pool (unit_generation_donate) for crystals; it counts as a hire.
    [Command("unit_create_donate")]
    JToken BuyPremiumHero(User u, NameValueCollection f)
    {
        JObject pool = Row("unit_generation_donate", Int(f, "donate_id")) ?? throw new GameError("205");
        Spend(u, "crystals", (int)pool["price"], "204");
        JObject unit = NewUnit(u, Random.Shared.Next(1, 11), (int)pool["level"], (int)pool["rarity_id"], (int)pool["primary"], (int)pool["secondary"]);
        CountTask(u, 3);
        return WithModel(u, new JProperty("user_unit", unit));
    }

    // A new hero of the user: its class's primary stat gets primary, the other two secondary.
    JObject NewUnit(User u, int basicClass, int level, int rarity, int primary, int secondary)
    {
        int stat = (int)Static["units"]["classes"].First(c => (int)c["id"] == basicClass)["primary_stat"];
        var units = (JArray)u.State["units"];
        var unit = new JObject
        {
            ["id"] = NextId(units), ["basic_class"] = basicClass, ["class_id"] = 0,
            ["level"] = level, ["rarity_id"] = rarity, ["strength"] = stat == 1 ? primary : secondary, ["agility"] = stat == 2 ? primary : secondary,
            ["intellect"] = stat == 3 ? primary : secondary, ["speed"] = 10, ["is_team"] = 0, ["consume_upgraded"] = 0,
        };
        units.Add(unit);
        return unit;
    }

    // The pack of quest or training points (constants.quest_point_packs / training_packs) with the points asked for.
    [Command("purchase_questpoints", "purchase_trainpoints")]
    JToken BuyPoints(User u, NameValueCollection f)
    {
        bool quest = Str(f, "cmd_id") == "purchase_questpoints";
        JToken pack = Static["constants"][quest ? "quest_point_packs" : "training_packs"].FirstOrDefault(p => (int)p["points"] == Int(f, "required_points"))
            ?? throw new GameError("270");
        Spend(u, "crystals", (int)pack["price"], "204");
        Give(u, quest ? "quest_points" : "train_points", (int)pack["points"]);
        return WithModel(u);
    }

    // The next team slot (team_slots by index), up to max_team_size and from its level on.
    [Command("purchase_teamlimit")]
    JToken BuyTeamSlot(User u, NameValueCollection f)
    {
        int next = (int)Model(u)["team_slots"] + 1;
        JToken slot = Static["team_slots"].FirstOrDefault(s => (int)s["index"] == next);
        if (slot == null || next > (int)Static["constants"]["max_team_size"] || (int)Model(u)["level"] < (int)slot["need_level"])
            throw new GameError("211");
        if ((int)Model(u)["crystals"] < (int)slot["need_crystals"]) throw new GameError("204");
        Spend(u, "gold", (int)slot["need_gold"], "210");
        Spend(u, "crystals", (int)slot["need_crystals"], "204");
        Model(u)["team_slots"] = next;
        return WithModel(u);
    }

    // Quest points for a watched video, once per video_cooldown.
    [Command("advertisement_reward")]
    JToken VideoReward(User u, NameValueCollection f)
    {
        JToken ads = Static["advertisements"];
        if ((int)Model(u)["video_time"] + (int)ads["video_cooldown"] > Now) throw new GameError("213");
        Model(u)["video_time"] = Now;
        Give(u, "quest_points", (int)ads["video_reward_quest_points"]);
        return WithModel(u);
    }

    // The user's open tasks with their static rows: level reached, the task before rewarded, not rewarded yet.
    IEnumerable<(JToken row, JObject task)> OpenTasks(User u)
    {
        JToken rows = u.State["user_tasks"];
        return from r in rows
               let t = Row("tasks", (int)r["task_id"])
               where (int)r["is_rewarded"] == 0 && (int)Model(u)["level"] >= (int)t["condition_level"]
                   && ((int)t["condition_task_id"] == 0 || rows.Any(p => (int)p["task_id"] == (int)t["condition_task_id"] && (int)p["is_rewarded"] == 1))
               select (r, t);
    }

    // One more of what the open tasks of this type (task_types) count.
    void CountTask(User u, int type)
    {
        foreach (var (row, task) in OpenTasks(u))
            if ((int)task["type_id"] == type)
                row["progress"] = Math.Min((int)row["progress"] + 1, (int)task["parameter_max"]);
    }

    [Command("task_reward")]
    JToken TaskReward(User u, NameValueCollection f)
    {
        var (row, task) = OpenTasks(u).FirstOrDefault(p => (int)p.row["id"] == Int(f, "user_task_id"));
        if (row == null || (int)row["progress"] < (int)task["parameter_max"]) throw new GameError("212");
        row["is_rewarded"] = 1;
        Give(u, "gold", (int)task["reward_gold"]);
        Give(u, "exp", (int)task["reward_exp"]);
        Give(u, "crystals", (int)task["reward_crystals"]);
        return WithModel(u, new JProperty("user_tasks", u.State["user_tasks"]));
    }
}
