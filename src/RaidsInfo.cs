using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Level band and difficulty are fixed at construction. The reward lists start empty and are filled
/// by callers.
/// </summary>
public class RaidsInfo {

    public class PersonalRaidRevard
    {
        public int dynamicID;
        public int raidID; // завязка на дату! При обновлении по новой нумеруем свойства всех фильтров
        public int reward_hp_package;
        public float goldTaxPecent;
        public int userExp;
        public int magicDust;
    }

    public class ClanRaidRevard
    {
        public int dynamicID;
        public int raidID; // завязка на дату! При обновлении по новой нумеруем свойства всех фильтров
        public int reward_hp_package;
        public int item_level;
        public float item_count;
    }

    private int level_from;
    public int MinLevel
    {
        get { return level_from; }
    }
    private int level_to;
    public int MaxLevel
    {
        get { return level_to; }
    }
    private int difficulty;
    public int Difficulty
    {
        get
        {
            return difficulty;
        }
    }

    public List<PersonalRaidRevard> personalRaidRevard;
    public List<ClanRaidRevard> clanRaidRevard;

    public RaidsInfo(int level_from, int level_to, int difficulty)
    {
        this.level_from = level_from;
        this.level_to = level_to;
        this.difficulty = difficulty;
        personalRaidRevard = new List<PersonalRaidRevard>();
        clanRaidRevard = new List<ClanRaidRevard>();
    }

    /// <summary>
    /// Проверяет, подходит ли юзеру рейд по сложности
    /// </summary>
    /// <param name="difficulty">Сложность интересующего рейда</param>
    public bool checkUserRaid(int difficulty)
    {
        // Both level bounds are inclusive. With level_from 10 and level_to 20, levels 10 and 20
        // match, while 9 and 21 do not.
        return this.difficulty == difficulty
            && Player.Instance.Level >= level_from
            && !(Player.Instance.Level > level_to);
    }
}
