// Server stand-in, the world: taxes, islands, city capture, buildings and the map's timed events.
using System;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json.Linq;

public sealed partial class GameServer
{
    // The trader's rates, as TradingWindow shows them: 1000 gold buy a crystal, a crystal buys 300 gold.
    const int GoldPerCrystal = 1000, GoldForCrystal = 300;

    static JArray List(User u, string key) => (JArray)u.State[key];
    static JObject Find(JArray list, string key, int value) => list.Children<JObject>().FirstOrDefault(o => (int)o[key] == value);
    static JObject UserCity(User u, int id) => Find(List(u, "cities"), "id", id) ?? throw new GameError("1");
    static bool Holds(JObject city) => (int)city["captured"] == 1 && (int)city["revolt_time"] == 0;

    // Gold a tax period brings: the held cities' income and their buildings' gold, raised by the tax science (branch 2).
    int TaxIncome(User u)
    {
        double income = List(u, "cities").Children<JObject>().Where(Holds).Sum(c => (int)City((int)c["city_id"])["gold_income"]
            + List(u, "user_buildings").Where(b => (int)b["user_city_id"] == (int)c["id"]).Sum(b => (int)Row("buildings", (int)b["building_id"])["gold_reward"]));
        int progress = (int?)Find(List(u, "science_common"), "branch_id", 2)?["progress"] ?? 0;
        if (progress > 0) income *= 1 + (double)Row("science", 2)["upgrades"][progress - 1]["value"];
        return (int)income;
    }

    // The taxes gathered since the last collection: periods elapsed x income x the period's tax model k,
    // at most what the longest model gives over its whole span.
    int Taxes(User u)
    {
        double periods = (double)(Now - (int)Model(u)["tax_time"]) / (int)Static["constants"]["tax_period"];
        var models = Static["tax"].OrderBy(m => (int)m["min_hours"]).ToList();
        JToken model = models.FirstOrDefault(m => (int)periods >= (int)m["min_hours"] - 1 && (int)periods < (int)m["max_hours"]) ?? models.Last();
        int income = TaxIncome(u);
        return (int)Math.Min(periods * income * (double)model["k"], income * (int)models.Last()["max_hours"] * (double)models.Last()["k"]);
    }

    [Command("city_tax")]
    JToken CollectTaxes(User u, NameValueCollection f)
    {
        if (Now - (int)Model(u)["tax_time"] < (int)Static["constants"]["taxes_cooldown"]) throw new GameError("220");
        Give(u, "gold", Taxes(u));
        Model(u)["tax_time"] = Now;
        return WithModel(u);
    }

    // The next island opens once every city of this one is held.
    [Command("user_set_island")]
    JToken SetIsland(User u, NameValueCollection f)
    {
        int id = Int(f, "island_id");
        JObject island = Row("islands", (int)Model(u)["island_id"]);
        if (id != (int)island["id"] + 1 || Row("islands", id) == null
            || island["cities"].Any(c => !(Find(List(u, "cities"), "city_id", (int)c["id"]) is JObject held && Holds(held)))) throw new GameError("221");
        Model(u)["island_id"] = id;
        return WithModel(u);
    }

    // The attack on a city is paid at its start; the city stays under attack until the fight's end is told.
    [Command("city_capture_start")]
    JToken StartCapture(User u, NameValueCollection f)
    {
        JToken data = City(Int(f, "city_id")) ?? throw new GameError("1");
        JObject city = Find(List(u, "cities"), "city_id", (int)data["id"]);
        if (city != null && (int)city["captured"] == 1) throw new GameError("222");
        Spend(u, "gold", (int)data["occupation_price"], "210");
        if (city == null)
            List(u, "cities").Add(city = new JObject { ["id"] = NextId(List(u, "cities")), ["city_id"] = data["id"], ["captured"] = 0, ["revolt_time"] = 0 });
        city["under_attack"] = 1;
        return WithModel(u, new JProperty("city_model", city));
    }

    [Command("city_capture_finish")]
    JToken FinishCapture(User u, NameValueCollection f)
    {
        JObject city = UserCity(u, Int(f, "user_city_id"));
        if ((int)city["under_attack"] == 0) throw new GameError("222");
        city["under_attack"] = 0;
        if (Int(f, "is_win") == 1)
        {
            JToken data = City((int)city["city_id"]);
            city["captured"] = 1;
            Give(u, "gold", (int)data["reward_gold"]);
            Give(u, "crystals", (int)data["reward_crystals"]);
            Give(u, "sieges_won", 1);
            AddExp(u, (int)data["reward_xp"]);
            CountTask(u, 2);
        }
        return WithModel(u, new JProperty("user_city_model", city), new JProperty("user_tasks", u.State["user_tasks"]));
    }

    // A held city takes one building of a type, up to its max_buildings; the price is paid, what the building
    // gives at once is given (its gold comes with the taxes).
    [Command("building_create")]
    JToken CreateBuilding(User u, NameValueCollection f)
    {
        JObject city = UserCity(u, Int(f, "user_city_id"));
        JObject data = Row("buildings", Int(f, "building_id")) ?? throw new GameError("1");
        var built = List(u, "user_buildings").Where(b => (int)b["user_city_id"] == (int)city["id"]).ToList();
        if (!Holds(city) || built.Count >= (int)City((int)city["city_id"])["max_buildings"] || built.Any(b => (int)b["building_id"] == (int)data["id"]))
            throw new GameError("223");
        Spend(u, "gold", (int)data["gold"], "210");
        Spend(u, "crystals", (int)data["crystals"], "204");
        Give(u, "crystals", (int)data["crystal_reward"]);
        Give(u, "train_points", (int)data["training_points"]);
        Give(u, "magic_dust", (int)data["dust_reward"]);
        Give(u, "quest_points", (int)data["quest_points"]);
        AddExp(u, (int)data["exp_reward"]);
        List(u, "user_buildings").Add(new JObject { ["id"] = NextId(List(u, "user_buildings")), ["building_id"] = data["id"], ["user_city_id"] = city["id"] });
        return WithModel(u, new JProperty("user_buildings", List(u, "user_buildings")));
    }

    // Each event type comes back once its period has passed since its last one began; a revolt rises in the
    // last city held on the island (never the first), or goes on in the city already in revolt; with no such
    // city it passes by (performed).
    [Command("event_update")]
    JToken UpdateEvents(User u, NameValueCollection f)
    {
        JArray events = List(u, "events");
        foreach (JObject data in Static["events"].Cast<JObject>())
        {
            JObject last = Find(events, "event_id", (int)data["id"]);
            if (last != null && Now - (int)last["start_time"] < (int)data["period"]) continue;
            JObject city = null;
            if ((int)data["type"] == 2)
            {
                var held = List(u, "cities").Children<JObject>().Where(c => (int)c["captured"] == 1
                    && Row("islands", (int)Model(u)["island_id"])["cities"].Any(s => (int)s["id"] == (int)c["city_id"])).Skip(1).ToList();
                city = held.FirstOrDefault(c => (int)c["revolt_time"] > 0) ?? held.LastOrDefault();
                if (city != null) city["revolt_time"] = Now;
            }
            int id = NextId(events);
            last?.Remove();
            events.Add(new JObject { ["id"] = id, ["event_id"] = data["id"], ["start_time"] = Now, ["performed"] = (int)data["type"] == 2 && city == null ? 1 : 0, ["x"] = 0, ["y"] = 0 });
        }
        return Ok(new JProperty("cities", List(u, "cities")), new JProperty("events", events));
    }

    // The user's event of this id and type that is not yet performed, and its static row.
    JObject OpenEvent(User u, int id, int type, out JObject data)
    {
        JObject ev = Find(List(u, "events"), "id", id);
        data = ev == null ? null : Row("events", (int)ev["event_id"]);
        if (data == null || (int)data["type"] != type || (int)ev["performed"] == 1) throw new GameError("224");
        return ev;
    }

    [Command("event_siege_npc")]
    JToken SiegeEnemy(User u, NameValueCollection f)
    {
        OpenEvent(u, Int(f, "event_data_id"), 1, out JObject data);
        return WithModel(u, new JProperty("event_npc_list", data["npc"]));
    }

    // The siege is over, won or lost; a win brings the event's reward.
    [Command("event_siege_finish")]
    JToken FinishSiegeEvent(User u, NameValueCollection f)
    {
        JObject ev = OpenEvent(u, Int(f, "user_event_id"), 1, out JObject data);
        ev["performed"] = 1;
        if (Int(f, "is_win") == 1)
        {
            Give(u, "gold", (int)data["gold"]);
            Give(u, "crystals", (int)data["crystals"]);
        }
        return WithModel(u);
    }

    // The revolt is put down: its city is held again and pays, as the fight promised, its income.
    [Command("event_revolt_finish")]
    JToken FinishRevolt(User u, NameValueCollection f)
    {
        JObject ev = OpenEvent(u, Int(f, "user_event_id"), 2, out _);
        ev["performed"] = 1;
        JObject city = Find(List(u, "cities"), "revolt_time", (int)ev["start_time"]);
        if (city != null)
        {
            city["revolt_time"] = 0;
            Give(u, "gold", (int)City((int)city["city_id"])["gold_income"]);
            Give(u, "crystals", (int)City((int)city["city_id"])["crystal_income"]);
        }
        return WithModel(u);
    }

    [Command("event_exchange_goldtogems")]
    JToken GoldToGems(User u, NameValueCollection f) => Exchange(u, f, Int(f, "amount_of_gold") / GoldPerCrystal, "gold", GoldPerCrystal, "crystals", 1);

    [Command("event_exchange_gemstogold")]
    JToken GemsToGold(User u, NameValueCollection f) => Exchange(u, f, Int(f, "amount_of_gems"), "crystals", 1, "gold", GoldForCrystal);

    // One trade a trader, of 1 up to the event's exchange_limit crystals.
    JToken Exchange(User u, NameValueCollection f, int crystals, string pay, int payRate, string get, int getRate)
    {
        JObject ev = OpenEvent(u, Int(f, "user_event_id"), 0, out JObject data);
        if (crystals < 1 || crystals > (int)data["exchange_limit"]) throw new GameError("225");
        Spend(u, pay, crystals * payRate, pay == "gold" ? "210" : "204");
        Give(u, get, crystals * getRate);
        ev["performed"] = 1;
        return WithModel(u);
    }
}
