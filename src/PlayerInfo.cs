/*
 * Plain data holders for profile, rush-mode and rush-fight records, with numeric fields stored as
 * anti-cheat ObscuredInt and ObscuredBool so their values are masked in memory. A RushFight links
 * two RushUser objects and keeps each side's heroes.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ProfileInfo
{
    public ObscuredInt exp;
    public ObscuredInt level;
    public ObscuredInt league_id;
    public ObscuredInt rank;
    public Player.PublicData data;
    /// <summary>
    /// Starts empty, so callers can add heroes without a null check.
    /// </summary>
    public List<Hero> HeroesList = new List<Hero>();
}


public class StaticRush
{
	public ObscuredInt id;
	public ObscuredInt user_level;
	public ObscuredInt condition_gold_search;
	public ObscuredInt condition_gold_change;
	public ObscuredInt condition_time_search;
}


public class RushFight
{
    public ObscuredInt ID;
    public ObscuredInt attacker_id;
	public ObscuredInt defender_id;
	public ObscuredInt gold_stolen;
	public ObscuredInt is_win;
	public ObscuredBool is_revenged;
	public ObscuredInt percents_count;
	public ObscuredInt rating_stolen;
	public ObscuredInt stars_count;
	public ObscuredInt timestamp;
	public RushUser Attacker;
	public RushUser Defender;
	/// <summary>
	/// Both hero lists start empty, so each side's heroes can be added directly.
	/// </summary>
	public List<Hero> AttackerHeroes = new List<Hero>();
	public List<Hero> DefenderHeroes = new List<Hero>();
}


public class RushUser
{
	public ObscuredInt DynamicID;
	public ObscuredInt BattleID;
	public ObscuredInt UserID;
	public ObscuredInt ClanID;
	public ObscuredInt ClanRole;
    public int Level;
    public string UserName;
    public string ClanName;
}
