// Stand-in server commands of the items: a copy put on and taken off a hero, four copies crafted into
// the next level's item, and item chests bought with magic dust (the first) or crystals.
using System;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json.Linq;

public sealed partial class GameServer
{
    static JArray Items(User u) => (JArray)u.State["items"];

    static JObject NewCopy(User u, int itemId)
    {
        var copy = new JObject { ["id"] = Items(u).Select(c => (int)c["id"]).DefaultIfEmpty(0).Max() + 1, ["item_id"] = itemId, ["user_unit_id"] = 0, ["slot"] = 0 };
        Items(u).Add(copy);
        return copy;
    }

    // The user's copy with this id, worn (by any hero) or free as asked, else error 210.
    static JObject Copy(User u, NameValueCollection f, bool worn) =>
        Items(u).Children<JObject>().FirstOrDefault(c => (int)c["id"] == Int(f, "user_item_id") && ((int)c["user_unit_id"] != 0) == worn) ?? throw new GameError("210");

    // A free copy goes on one of the user's heroes, in the slot given; a copy already worn is refused.
    [Command("item_puton")]
    JToken PutOn(User u, NameValueCollection f)
    {
        JObject copy = Copy(u, f, false);
        int unit = Int(f, "user_unit_id");
        if (!u.State["units"].Any(h => (int)h["id"] == unit)) throw new GameError("207");
        copy["user_unit_id"] = unit;
        copy["slot"] = Int(f, "user_unit_slot");
        return WithModel(u);
    }

    [Command("item_putoff")]
    JToken PutOff(User u, NameValueCollection f)
    {
        JObject copy = Copy(u, f, true);
        copy["user_unit_id"] = copy["slot"] = 0;
        return WithModel(u);
    }

    // item_id is the item to make: four free copies of its component become one copy of it.
    [Command("item_upgrade")]
    JToken Craft(User u, NameValueCollection f)
    {
        JObject item = Row("items", Int(f, "item_id")) ?? throw new GameError("210");
        var parts = Items(u).Where(c => (int)c["item_id"] == (int)item["component"] && (int)c["user_unit_id"] == 0).Take(4).ToList();
        if ((int)item["component"] == 0 || parts.Count < 4) throw new GameError("210");
        parts.ForEach(c => c.Remove());
        NewCopy(u, (int)item["id"]);
        return WithModel(u, new JProperty("items", Items(u)));
    }

    // Each drop of the chest open at the user's level gives count_from..count_to items drawn from
    // the item indexes id_from..id_to (static item id - 1).
    [Command("item_chest")]
    JToken OpenChest(User u, NameValueCollection f)
    {
        JObject chest = Row("item_chest", Int(f, "item_chest_id")) ?? throw new GameError("210");
        Spend(u, (int)chest["id"] == 1 ? "magic_dust" : "crystals", (int)chest["cost"], "204");
        int level = (int)Model(u)["level"];
        var got = new JArray();
        foreach (JToken d in chest["drop"].Where(d => (int)d["level_from"] <= level && level <= (int)d["level_to"]))
            for (int n = Random.Shared.Next((int)d["count_from"], (int)d["count_to"] + 1); n > 0; n--)
                got.Add(NewCopy(u, Random.Shared.Next((int)d["id_from"], (int)d["id_to"] + 1) + 1));
        return WithModel(u, new JProperty("items", got));
    }
}
