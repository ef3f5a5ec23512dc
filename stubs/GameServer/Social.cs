// Stand-in for the game server's social part: clans, their invites and join requests, the clan war
// and the chat rooms, kept across users so that they meet.
// Errors: 204 too few crystals, 290 bad or taken clan name, 291 in a clan already (or in none), 292 rank too low,
// 293 clan or co-leader places full, 294 not allowed now (closed clan, too little glory, war state, tax collected
// today), 295 rejoin cooldown, 296 no such clan, member, invite, request or opponent.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Newtonsoft.Json.Linq;

public sealed partial class GameServer
{
    // Crystals that founding a clan costs; seconds before a player who left a clan may enter one again (the client
    // counts two days); messages a chat room keeps.
    const int ClanPrice = 20, RejoinCooldown = 2 * 86400, ChatLength = 50;

    // A clan: id, name, description, country_id, join_type (1 open, 2 by request, 3 closed), join_min_trophies,
    // level, regions held, roles {user id: rank 1 member .. 4 leader}.
    readonly Dictionary<int, JObject> clans = new Dictionary<int, JObject>();
    // Invites {id, clan_id, user_id (sender), target, message, timestamp}, requests {id, clan_id, user_id, message,
    // timestamp}, wars {phase 1 searching / 2 fighting / 3 over, start_time, clan1, clan2, fights}.
    readonly List<JObject> invites = new List<JObject>(), requests = new List<JObject>(), wars = new List<JObject>();
    readonly Dictionary<string, List<JObject>> chatRooms = new Dictionary<string, List<JObject>>();
    int nextSocialId = 1;

    JObject ClanOf(User u) => clans.GetValueOrDefault((int)Model(u)["clan_id"]);
    JObject MyClan(User u) => ClanOf(u) ?? throw new GameError("291");
    JObject Clan(int id) => clans.GetValueOrDefault(id) ?? throw new GameError("296");
    static int Rank(JObject clan, int userId) => (int?)clan?["roles"][userId.ToString()] ?? 0;
    IEnumerable<User> Members(JObject clan) => ((JObject)clan["roles"]).Properties().Select(p => users[int.Parse(p.Name)]);
    JObject ClanLevel(JObject clan) => Static["clan_level"].Children<JObject>().First(l => (int)l["level"] == (int)clan["level"]);

    // The clan as the client reads it (clan_model, clans_list): its fields, glory summed over the members, members.
    JObject ClanModel(JObject c)
    {
        JObject o = new JObject(c.Properties().Where(p => p.Name != "roles"));
        JArray members = new JArray(((JObject)c["roles"]).Properties().Select(p =>
        {
            JObject m = Model(users[int.Parse(p.Name)]);
            return new JObject { ["user_id"] = m["id"], ["name"] = m["name"], ["role"] = p.Value, ["trophies"] = m["trophies"], ["level"] = m["level"], ["faction_id"] = m["faction_id"] };
        }));
        o["trophies"] = members.Sum(m => (int)m["trophies"]);
        o["members_count"] = members.Count;
        o["members"] = members;
        return o;
    }

    // The answer to a change of the player's clan: the user, the clan and its regions (EditClanOk).
    JObject ClanAnswer(User u)
    {
        JObject c = Sync(ClanOf(u));
        return WithModel(u, new JProperty("clan_model", ClanModel(c)), new JProperty("clan_war_zone", new JObject { ["regions"] = new JArray(Enumerable.Range(1, (int)c["regions"])) }));
    }

    // Keeps the members' login state (gamestate.clan_model) in step with the clan.
    JObject Sync(JObject c)
    {
        foreach (User m in Members(c)) m.State["clan_model"] = ClanModel(c);
        return c;
    }

    // A chat line, invite or request as ChatMessage reads it: the sender as he is now, his clan and rank.
    JObject Message(User from, string text, int time)
    {
        JObject m = Model(from), c = ClanOf(from);
        return new JObject
        {
            ["user_id"] = from.Id, ["user_name"] = m["name"], ["clan_id"] = m["clan_id"], ["clan_name"] = c?["name"] ?? "", ["clan_role"] = Rank(c, from.Id),
            ["message"] = text, ["timestamp"] = time, ["trophies"] = m["trophies"], ["level"] = m["level"], ["league_id"] = m["league_id"],
        };
    }

    // Refuses a user who may not enter the clan: in one already, left one too lately, or no place left.
    void CheckEntry(User u, JObject c)
    {
        if ((int)Model(u)["clan_id"] > 0) throw new GameError("291");
        if (Now < (int)Model(u)["clan_leave_time"] + RejoinCooldown) throw new GameError("295");
        if (c["roles"].Count() >= (int)ClanLevel(c)["max_members"]) throw new GameError("293");
    }

    void Enter(User u, JObject c, int rank)
    {
        CheckEntry(u, c);
        c["roles"][u.Id.ToString()] = rank;
        Model(u)["clan_id"] = c["id"];
        invites.RemoveAll(i => (int)i["target"] == u.Id);
        requests.RemoveAll(r => (int)r["user_id"] == u.Id);
    }

    void Quit(User u, JObject c)
    {
        ((JObject)c["roles"]).Remove(u.Id.ToString());
        Model(u)["clan_id"] = 0;
        u.State.Remove("clan_model");
    }

    [Command("clan_create", "clan_edit")]
    JToken ClanSave(User u, NameValueCollection f)
    {
        string name = Str(f, "name").Trim();
        JObject c = Str(f, "cmd_id") == "clan_create" ? null : MyClan(u);
        if (c != null && Rank(c, u.Id) < 3) throw new GameError("292");
        if (name.Length < 3 || name.Length > 20 || clans.Values.Any(o => o != c && (string)o["name"] == name)) throw new GameError("290");
        if (c == null)
        {
            c = new JObject { ["id"] = nextSocialId, ["level"] = 1, ["regions"] = 1, ["roles"] = new JObject() };
            CheckEntry(u, c);
            Spend(u, "crystals", ClanPrice, "204");
            Enter(u, clans[nextSocialId++] = c, 4);
        }
        c["name"] = name;
        c["description"] = Str(f, "description");
        c["join_type"] = Math.Clamp(Int(f, "join_type"), 1, 3);
        c["join_min_trophies"] = Int(f, "join_min_trophies");
        c["country_id"] = Int(f, "country_id");
        return ClanAnswer(u);
    }

    [Command("clan_list")]
    JToken ClanList(User u, NameValueCollection f) => WithModel(u, new JProperty("clans_list", new JArray(clans.Values.Select(ClanModel).OrderByDescending(c => (int)c["trophies"]).Take(50))));

    // Filters left at 0 take any value.
    [Command("clan_search")]
    JToken ClanSearch(User u, NameValueCollection f)
    {
        bool In(JObject c, string key, string min, string max) => (int)c[key] >= Int(f, min) && (Int(f, max) == 0 || (int)c[key] <= Int(f, max));
        bool Is(JObject c, string key) => Int(f, key) == 0 || (int)c[key] == Int(f, key);
        return WithModel(u, new JProperty("clans_list", new JArray(clans.Values.Select(ClanModel).Where(c =>
            ((string)c["name"]).Contains(Str(f, "name").Trim(), StringComparison.OrdinalIgnoreCase) && In(c, "level", "min_level", "max_level")
            && In(c, "trophies", "min_glory", "max_glory") && In(c, "members_count", "min_members", "max_members") && Is(c, "join_type")
            && Is(c, "country_id") && (Int(f, "join_min_trophies") == 0 || (int)c["join_min_trophies"] <= Int(f, "join_min_trophies"))))));
    }

    // One clan, with its members, under "clans_list".
    [Command("clan_get_members")]
    JToken ClanMembers(User u, NameValueCollection f) => WithModel(u, new JProperty("clans_list", ClanModel(Clan(Int(f, "clan_id")))));

    // Only an open clan is entered at once; glory must reach the clan's minimum.
    [Command("clan_join")]
    JToken ClanJoin(User u, NameValueCollection f)
    {
        JObject c = Clan(Int(f, "clan_id"));
        if ((int)c["join_type"] != 1 || (int)Model(u)["trophies"] < (int)c["join_min_trophies"]) throw new GameError("294");
        Enter(u, c, 1);
        return ClanAnswer(u);
    }

    [Command("clan_request_send")]
    JToken ClanRequestSend(User u, NameValueCollection f)
    {
        JObject c = Clan(Int(f, "target_clan_id"));
        CheckEntry(u, c);
        if ((int)c["join_type"] == 3 || (int)Model(u)["trophies"] < (int)c["join_min_trophies"]) throw new GameError("294");
        requests.RemoveAll(r => (int)r["user_id"] == u.Id && (int)r["clan_id"] == (int)c["id"]);
        requests.Add(new JObject { ["id"] = nextSocialId++, ["clan_id"] = c["id"], ["user_id"] = u.Id, ["message"] = Str(f, "message"), ["timestamp"] = Now });
        return WithModel(u);
    }

    // A leader leaves last; the clan ends with its last member. The rejoin cooldown starts.
    [Command("clan_leave")]
    JToken ClanLeave(User u, NameValueCollection f)
    {
        JObject c = MyClan(u);
        if (Rank(c, u.Id) == 4 && c["roles"].Count() > 1) throw new GameError("292");
        Quit(u, c);
        Model(u)["clan_leave_time"] = Now;
        if (!c["roles"].Any())
        {
            clans.Remove((int)c["id"]);
            requests.RemoveAll(r => (int)r["clan_id"] == (int)c["id"]);
        }
        else Sync(c);
        return WithModel(u);
    }

    // A rank acts only on lower ranks (ClanController.CanPromote/CanDemote/CanKick): promotes one rank (co-leaders
    // as many as the clan level allows; a leader promoting a co-leader hands over and becomes co-leader), demotes
    // down to member, kicks.
    [Command("clan_member_promote", "clan_member_demote", "clan_member_kick")]
    JToken ClanMemberChange(User u, NameValueCollection f)
    {
        JObject c = MyClan(u);
        string cmd = Str(f, "cmd_id"), id = Str(f, "clan_member_id");
        int mine = Rank(c, u.Id), his = Rank(c, Int(f, "clan_member_id"));
        if (his == 0) throw new GameError("296");
        if (mine <= his) throw new GameError("292");
        if (cmd == "clan_member_kick")
        {
            Quit(users[int.Parse(id)], c);
            return ClanAnswer(u);
        }
        int to = cmd == "clan_member_promote" ? his + 1 : his - 1;
        if (to < 1) throw new GameError("292");
        if (to == 3 && Members(c).Count(m => Rank(c, m.Id) == 3) >= (int)ClanLevel(c)["coleader_count"]) throw new GameError("293");
        if (to == 4) c["roles"][u.Id.ToString()] = 3;
        c["roles"][id] = to;
        return ClanAnswer(u);
    }

    [Command("clan_invite_send")]
    JToken ClanInviteSend(User u, NameValueCollection f)
    {
        JObject c = MyClan(u);
        User to = FindUser(Int(f, "target_user_id")) ?? throw new GameError("296");
        if ((int)Model(to)["clan_id"] > 0) throw new GameError("291");
        invites.RemoveAll(i => (int)i["target"] == to.Id && (int)i["clan_id"] == (int)c["id"]);
        invites.Add(new JObject { ["id"] = nextSocialId++, ["clan_id"] = c["id"], ["user_id"] = u.Id, ["target"] = to.Id, ["message"] = Str(f, "message"), ["timestamp"] = Now });
        return WithModel(u);
    }

    // The invites to the player from clans that still stand, with the clan's figures.
    JProperty Invites(User u) => new JProperty("clan_invites", new JArray(invites.Where(i => (int)i["target"] == u.Id && clans.ContainsKey((int)i["clan_id"])).Select(i =>
    {
        JObject m = Message(users[(int)i["user_id"]], (string)i["message"], (int)i["timestamp"]), c = ClanModel(clans[(int)i["clan_id"]]);
        m["id"] = i["id"];
        m["clan_id"] = c["id"];
        m["clan_name"] = c["name"];
        m["clan_trophies"] = c["trophies"];
        m["clan_level"] = c["level"];
        m["clan_regions"] = c["regions"];
        m["join_type"] = c["join_type"];
        m["country_id"] = c["country_id"];
        return m;
    })));

    // The requests to the player's clan.
    JProperty Requests(User u) => new JProperty("clan_requests", new JArray(requests.Where(r => (int)r["clan_id"] == (int)Model(u)["clan_id"]).Select(r =>
    {
        JObject m = Message(users[(int)r["user_id"]], (string)r["message"], (int)r["timestamp"]);
        m["id"] = r["id"];
        return m;
    })));

    [Command("clan_invite_get")]
    JToken ClanInviteGet(User u, NameValueCollection f) => WithModel(u, Invites(u));

    [Command("clan_request_get")]
    JToken ClanRequestGet(User u, NameValueCollection f) => WithModel(u, Requests(u));

    [Command("clan_invite_accept", "clan_invite_decline")]
    JToken ClanInviteAnswer(User u, NameValueCollection f)
    {
        JObject i = invites.FirstOrDefault(i => (int)i["id"] == Int(f, "clan_invite_id") && (int)i["target"] == u.Id) ?? throw new GameError("296");
        if (Str(f, "cmd_id") == "clan_invite_decline")
        {
            invites.Remove(i);
            return WithModel(u, Invites(u));
        }
        Enter(u, Clan((int)i["clan_id"]), 1);
        JObject answer = ClanAnswer(u);
        answer.Add(Invites(u));
        return answer;
    }

    // Elders and up answer the requests to their clan.
    [Command("clan_request_accept", "clan_request_decline")]
    JToken ClanRequestAnswer(User u, NameValueCollection f)
    {
        JObject c = MyClan(u);
        if (Rank(c, u.Id) < 2) throw new GameError("292");
        JObject r = requests.FirstOrDefault(r => (int)r["id"] == Int(f, "clan_request_id") && (int)r["clan_id"] == (int)c["id"]) ?? throw new GameError("296");
        requests.Remove(r);
        if (Str(f, "cmd_id") == "clan_request_decline") return WithModel(u, Requests(u));
        Enter(users[(int)r["user_id"]], c, 1);
        JObject answer = ClanAnswer(u);
        answer.Add(Requests(u));
        return answer;
    }

    // Rooms: global, one a language, one a clan (none for a player without a clan).
    [Command("chat_global_send", "chat_global_get", "chat_locale_send", "chat_locale_get", "chat_clan_send", "chat_clan_get")]
    JToken Chat(User u, NameValueCollection f)
    {
        string cmd = Str(f, "cmd_id"), room = cmd.StartsWith("chat_global") ? "global" : cmd.StartsWith("chat_locale") ? "locale " + Str(f, "locale") : "clan " + Model(u)["clan_id"];
        if (room == "clan 0") return Ok(new JProperty("messages", new JArray()));
        if (!chatRooms.TryGetValue(room, out List<JObject> lines)) chatRooms[room] = lines = new List<JObject>();
        if (cmd.EndsWith("_send") && Str(f, "message").Trim().Length > 0)
        {
            lines.Add(Message(u, Str(f, "message"), Now));
            if (lines.Count > ChatLength) lines.RemoveAt(0);
        }
        return Ok(new JProperty("messages", new JArray(lines)));
    }

    // The clan's last war. A fight runs to the end of the server day it began; then the winner takes a region.
    JObject WarOf(JObject c)
    {
        JObject w = c == null ? null : wars.LastOrDefault(w => (int)w["clan1"] == (int)c["id"] || (int)w["clan2"] == (int)c["id"]);
        if (w != null && (int)w["phase"] == 2 && Now / 86400 > (int)w["start_time"] / 86400)
        {
            w["phase"] = 3;
            int score1 = Score(w, (int)w["clan1"]), score2 = Score(w, (int)w["clan2"]);
            if (score1 != score2 && clans.TryGetValue((int)w[score1 > score2 ? "clan1" : "clan2"], out JObject winner))
                Sync(winner)["regions"] = Math.Min((int)winner["regions"] + 1, Static["clan_war_zone"]["regions"].Count());
        }
        return w;
    }

    // A fight (attacker's clan, is_win) scores for the attacker's clan when won, for the other when lost.
    static int Score(JObject w, int clan) => w["fights"].Count(f => ((int)f["clan"] == clan) == ((int)f["is_win"] == 1));

    JProperty WarModel(JObject w)
    {
        JObject Side(string key) => clans.TryGetValue((int)w[key], out JObject c) ? ClanModel(c) : new JObject { ["id"] = 0, ["members"] = new JArray() };
        return new JProperty("clan_war", new JObject
        {
            ["phase"] = w["phase"], ["start_time"] = w["start_time"], ["clan1"] = Side("clan1"), ["clan2"] = Side("clan2"),
            ["clan1_score"] = Score(w, (int)w["clan1"]), ["clan2_score"] = Score(w, (int)w["clan2"]), ["fights"] = w["fights"],
            ["clan1_fights"] = w["fights"].Count(f => (int)f["clan"] == (int)w["clan1"]), ["clan2_fights"] = w["fights"].Count(f => (int)f["clan"] == (int)w["clan2"]),
        });
    }

    [Command("clan_war_update")]
    JToken ClanWarUpdate(User u, NameValueCollection f) => WarOf(ClanOf(u)) is JObject w ? WithModel(u, WarModel(w)) : WithModel(u);

    // Co-leaders and the leader start a war: the clan meets a clan already searching, or searches itself.
    [Command("clan_war_join")]
    JToken ClanWarJoin(User u, NameValueCollection f)
    {
        JObject c = MyClan(u), w = WarOf(c);
        if (Rank(c, u.Id) < 3) throw new GameError("292");
        if (w != null && (int)w["phase"] < 3) throw new GameError("294");
        w = wars.FirstOrDefault(w => (int)w["phase"] == 1 && clans.ContainsKey((int)w["clan1"]));
        if (w == null)
            wars.Add(w = new JObject { ["phase"] = 1, ["start_time"] = Now, ["clan1"] = c["id"], ["clan2"] = 0, ["fights"] = new JArray() });
        else
        {
            w["clan2"] = c["id"];
            w["phase"] = 2;
            w["start_time"] = Now;
        }
        return WithModel(u, WarModel(w));
    }

    // The fighting war and the enemy clan of the player.
    (JObject war, JObject enemy) Enemy(User u)
    {
        JObject c = MyClan(u), w = WarOf(c);
        if (w == null || (int)w["phase"] != 2) throw new GameError("294");
        return (w, clans.GetValueOrDefault((int)w[(int)w["clan1"] == (int)c["id"] ? "clan2" : "clan1"]) ?? throw new GameError("296"));
    }

    // The next enemy member the player has not fought in this war, with his heroes and the items they wear.
    [Command("clan_war_fight_search")]
    JToken ClanWarFightSearch(User u, NameValueCollection f)
    {
        var (w, enemy) = Enemy(u);
        User e = Members(enemy).FirstOrDefault(e => !w["fights"].Any(x => (int)x["attacker_id"] == u.Id && (int)x["defender_id"] == e.Id)) ?? throw new GameError("296");
        JObject opponent = Opponent(e);
        return WithModel(u, new JProperty("opponent_model", opponent), new JProperty("items", opponent["items"]));
    }

    // Records the fight; a win pays the league's fight reward and the clan-war experience.
    [Command("clan_war_fight_finish")]
    JToken ClanWarFightFinish(User u, NameValueCollection f)
    {
        var (w, enemy) = Enemy(u);
        if (Rank(enemy, Int(f, "opponent_user_id")) == 0) throw new GameError("296");
        bool won = Int(f, "is_win") == 1;
        ((JArray)w["fights"]).Add(new JObject { ["attacker_id"] = u.Id, ["defender_id"] = Int(f, "opponent_user_id"), ["is_win"] = won ? 1 : 0, ["time"] = Now, ["clan"] = Model(u)["clan_id"] });
        if (won)
        {
            JToken reward = Row("leagues", (int)Model(u)["league_id"])["fight_win"];
            Give(u, "gold", (int)reward["gold"]);
            Give(u, "crystals", (int)reward["crystals"]);
            AddExp(u, (int)Static["constants"]["clan_war_win_player_exp"]);
        }
        return WithModel(u, WarModel(w), new JProperty("clan_model", ClanModel(MyClan(u))));
    }

    // A day's income of the clan's regions at its level, gold raised by the rank's bonus; once a server day.
    [Command("clan_war_tax")]
    JToken ClanWarTax(User u, NameValueCollection f)
    {
        JObject c = MyClan(u), level = ClanLevel(c);
        if ((int)Model(u)["clan_tax_time"] / 86400 == Now / 86400) throw new GameError("294");
        var bonuses = Static["clan_war_zone"]["regions"].Take((int)c["regions"]).Select(r => r["bonuses"].First(b => (int)b["clan_level"] == (int)c["level"]));
        int rank = Rank(c, u.Id);
        float bonus = (float)level[rank == 4 ? "tax_bonus_leader" : rank == 3 ? "tax_bonus_coleader" : "tax_bonus_member"];
        Give(u, "gold", (int)(bonuses.Sum(b => (int)b["gold_min"]) * (1 + bonus)));
        Give(u, "crystals", bonuses.Sum(b => (int)b["crystal_min"]));
        Model(u)["clan_tax_time"] = Now;
        return WithModel(u);
    }
}
