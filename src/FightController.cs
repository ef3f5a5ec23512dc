/*
 * Runs one battle between a player team and an enemy team of `HeroAI` units. `Start` fills the
 * `Hero` lists for the current battle type and assigns each hero a numbered slot with
 * `SortHeroes`. It then spawns the units, precomputes crit and dodge chances for every
 * friend/enemy pair, and starts the fight on a later tick. A once-per-second `CheckBattleFinish`
 * timer spawns reserves in Event, Raid and Rush battles and ends the fight when one side has no
 * living units. `FinishBattle` reports the result to the server according to the battle type. Many
 * members are static, so their values stay set from one battle to the next until they are assigned
 * again.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.Analytics;
using CodeStage.AntiCheat.ObscuredTypes;

public class FightController : MonoBehaviour
{
    /// <summary>
    /// Assigned in `Awake` only while no instance exists. Other code reaches the pools, tables and
    /// counters through this reference.
    /// </summary>
    public static FightController Instance;
   
    public static ObscuredBool TestFlag = false;    

    /// <summary>
    /// Horizontal spacing between candidate X slots in `GetRandomPosition`; a range width divided
    /// by it gives the number of slots, e.g. 5 / 0.25 = 20.
    /// </summary>
    public static ObscuredFloat UnitDistances = 0.25f;
    
    public static ObscuredFloat UnitsY = -3.0f;
    
    public Transform AnimationParent;

    public List<GameObject> TestHeroes;

    /// <summary>
    /// Spawn points for the player side. A position key from `SortHeroes` selects entry key - 1, so
    /// key 1 is index 0. Reserves spawn at the Y and Z of one of the first three entries.
    /// </summary>
    public List<BattlePosition> LeftPositions = new List<BattlePosition>();

    public List<BattlePosition> RightPositions = new List<BattlePosition>();


    /// <summary>
    /// Player-side `HeroAI` units, both alive and dead. Entries are added as units spawn and are
    /// never removed here, so loops check `Alive` where only living units count.
    /// </summary>
    public List<HeroAI> FriendsPool = new List<HeroAI>();

    /// <summary>
    /// Maps a slot number from 1 to 8 to the `Hero.ID` placed there. `SortHeroes` rebuilds it and
    /// `GetPositionKey` searches it by value.
    /// </summary>
    private Dictionary<int, ObscuredInt> FriendPositions = new Dictionary<int, ObscuredInt>();

    private Dictionary<int, ObscuredInt> EnemyPositions = new Dictionary<int, ObscuredInt>();

    public List<HeroAI> EnemyPool = new List<HeroAI>();
	
	/// <summary>
	/// Every spawned unit of both teams, keyed by `HeroAI.ID`. These IDs come from one shared
	/// counter, so the keys stay unique across teams and across reserve spawns.
	/// </summary>
	public Dictionary<int, HeroAI> AllHeroesPool = new Dictionary<int, HeroAI>();

    /// <summary>
    /// Static, so it survives scene reloads. `StartFight` sets it and `CheckBattleFinish` clears
    /// it, and that method does nothing while it is false.
    /// </summary>
    public static ObscuredBool FightStarted = false;

    public static ObscuredVector2 SpellPosition = new Vector2(0, 6);

    /// <summary>
    /// Raised once from `StartFight`, after `FightStarted` is set.
    /// </summary>
    public Action OnFightStarted;

    /// <summary>
    /// Only the Rush branch of `LoadPlayerHeroes` assigns this, as the active heroes plus the
    /// reserve.
    /// </summary>
    public int PlayerHeroesCount;

    /// <summary>
    /// Per-battle counters keyed by the IDs 1 to 7, all created in `LoadFightCounters`.
    /// </summary>
    private Dictionary<int, FightCounter> CounterList = new Dictionary<int, FightCounter>();

    public static string NpcName = "Bandits";

    /// <summary>
    /// Keyed by the string "attackerID.defenderID" built from `HeroAI.ID` values. `DodgeTable` uses
    /// the same keys. Both are filled by `CalculateDodgeCritTable`.
    /// </summary>
    public Dictionary<string, ObscuredFloat> CritTable = new Dictionary<string, ObscuredFloat>();

    public Dictionary<string, ObscuredFloat> DodgeTable = new Dictionary<string, ObscuredFloat>();

    private Hero DefaultHero;

    public static ObscuredInt TestTeamSize = 1;

    public static ObscuredInt TestTeamPower = 30;

    // характеристики из настроенной команды
    public List<Hero> EnemyHeroes = new List<Hero>();

    public List<Hero> PlayerHeroes = new List<Hero>();
    
    /// <summary>
    /// Enemy heroes waiting to spawn. `AddHeroesFromReserve` takes them from the front, two at a
    /// time.
    /// </summary>
    [HideInInspector]
    public List<Hero> ReserveHeroes = new List<Hero>();

    private ObscuredInt TeamSize1 = 5;
    
    private ObscuredInt TeamSize2 = 5;
    
    /// <summary>
    /// Player heroes waiting to spawn. `AddMyHeroesFromReserve` takes them from the front, two at a
    /// time.
    /// </summary>
    [HideInInspector]
    public List<Hero> MyReserveHeroes = new List<Hero>();
    
    /// <summary>
    /// After the initial spawn this holds the enemy team count. Each reserve spawn raises it by
    /// one, and its negative is passed as the animation layer.
    /// </summary>
    private ObscuredInt LastEnemyID = 1;
    
    private ObscuredInt LastFriendID = 1;

    /// <summary>
    /// Y coordinate of each of the three lines, indexed 0 to 2 by the `line` argument of
    /// `GetLinePos` and `GetRandomPosition`.
    /// </summary>
    private ObscuredFloat[] LinePos = { -3.0f, -1.5f, 0.0f };
    
    /// <summary>
    /// Next `HeroAI.ID` to hand out. It starts at 1 and is shared by both teams. The enemy team
    /// spawns first, so enemies get the lowest IDs.
    /// </summary>
    private ObscuredInt HeroIDCounter = 1;
    
    /// <summary>
    /// Health total of all spawned player units. Reserve spawns add to it, and `UpdateTeamHP` uses
    /// it as the upper clamp for `FriendHP`.
    /// </summary>
    public static float FriendHPInitial = 0;
    
    public static float EnemyHPInitial = 0;
    
    /// <summary>
    /// Recomputed by `UpdateTeamHP` as the sum of `Health` over living enemy units.
    /// </summary>
    public static ObscuredFloat EnemyHP = 0;
    
    public static ObscuredFloat FriendHP = 0; 
    
    [HideInInspector]
    public ObscuredInt gold;

    public Camera BattleCamera;
    
    public static Camera CurrentCamera;

    public GameObject DebugConsole;
    
    /// <summary>
    /// Totals that `LogDamage` adds to when the source ID is zero or negative, i.e. when no unit is
    /// credited.
    /// </summary>
    public ObscuredFloat PlayerDamageDeal = 0;

    public ObscuredFloat PlayerMissDamageDeal = 0;

    public ObscuredFloat PlayerFatDamageDeal = 0;

    public ObscuredFloat MyPlayerDamageDeal = 0;

    [HideInInspector]
    public List<Hero> RaidHeroes = new List<Hero>();

    /// <summary>
    /// Index of the last player raid wave that got a card. It starts at -1 so that wave 0 triggers
    /// the first card.
    /// </summary>
    private int LastMyWave = -1;

    /// <summary>
    /// Consumed from the front, one entry per reserve unit spawned on either side. Each entry is
    /// moved into `BattleInterface.TempProfiles`.
    /// </summary>
    public List<BattleProfile> KickProfiles = new List<BattleProfile>();
    
    /// <summary>
    /// Refreshed by each `CheckBattleFinish` tick. It is 0 until the first tick runs.
    /// </summary>
    [HideInInspector]
    public int friend_alive;
    
    [HideInInspector]
    public int enemy_alive;

    /// <summary>
    /// Enemy unit count set by `LoadEnemyPlayer`. A Rush finish divides kills by it to get the
    /// cleared share.
    /// </summary>
    [HideInInspector]
    public int CurrentRushEnemyCount;

    /// <summary>
    /// Counts the enemies that `LoadEnemyPlayer` puts into play or into reserve outside Raid
    /// battles, and is copied to `CurrentRushEnemyCount`.
    /// </summary>
    private int RushUnitCount;

    /// <summary>
    /// Upper bound on the combined count of active and reserve heroes per side in a Rush battle.
    /// For the enemy side the count includes heroes already placed.
    /// </summary>
    public static ObscuredInt MaxRushHeroes = 20;

    private int LastEnemyWave = -1;
    
    public Transform EffectParent;
    
    /// <summary>
    /// Static pause flag. `PauseHeroes` sets it, and the Space key toggles it through `Update`.
    /// </summary>
    public static ObscuredBool BattlePaused = false;
    
    /// <summary>
    /// Sets up the singleton and loads magic skills before any `Start` runs, so `Start` can rely on
    /// them.
    /// </summary>
    private void Awake()
    {
        // A second controller leaves `Instance` and `CurrentCamera` unchanged and does not touch
        // the magic skills.
        if (FightController.Instance == null)
        {
            Instance = this;

            FightController.CurrentCamera = BattleCamera;
            
            if (!MagicController.MagicLoaded)
                MagicController.LoadMagicSkills();

            MagicController.UpdateMagicSkills();
            
            // For PVP and Rush battles the skills are updated a second time with `false`, after
            // the plain update above.
            if (MainController.CurrentBattle == BattleType.PVPClan || MainController.CurrentBattle == BattleType.PVPLeague || MainController.CurrentBattle == BattleType.Rush)
                MagicController.UpdateMagicSkills(false);
        }
    }
    
    /// <summary>
    /// Builds the battle. Enemy data comes first, then player data, coefficients, slot assignment
    /// and spawning, then the tables that need both pools, and finally the delayed fight start.
    /// </summary>
    private void Start()
    {
        MainController.LastBattleKills = 0;
        // A failure anywhere in this block is logged and the remaining steps are skipped. The HP
        // timer set up after the `catch` still runs.
        try
        {
            // Each battle type loads the enemy roster the same way but labels the enemy
            // differently. Only PVP and Rush take the name and faction from `CurrentEnemy`, and
            // the Debug branch sets no flags.
            if (MainController.CurrentBattle == BattleType.SiegeNPC)
            {
                var city = OnlineBuffer.GetCityUnderSiege();
                LoadEnemyPlayer();
                BattleInterface.Instance.SetEnemyName(FightController.NpcName);
                BattleInterface.Instance.SetFlags((int)Player.FractionID, 12);
            }
            else if (MainController.CurrentBattle == BattleType.Quest)
            {
                var quest = OnlineBuffer.GetActiveQuest();
                LoadEnemyPlayer();
                BattleInterface.Instance.SetEnemyName(FightController.NpcName);
                BattleInterface.Instance.SetFlags((int) Player.FractionID, 11);
            }
            else if (MainController.CurrentBattle == BattleType.Event)
            {
                LoadEnemyPlayer();
                BattleInterface.Instance.SetEnemyName(FightController.NpcName);
                BattleInterface.Instance.SetFlags((int) Player.FractionID, 11);
            }
            else if (MainController.CurrentBattle == BattleType.Raid)
            {
                LoadEnemyPlayer();
                BattleInterface.Instance.SetEnemyName(FightController.NpcName);
                BattleInterface.Instance.SetFlags(
                    (int)Player.FractionID, 11);
            }
            else if (MainController.CurrentBattle == BattleType.PVPLeague || MainController.CurrentBattle == BattleType.PVPClan || MainController.CurrentBattle == BattleType.Rush)
            {
                LoadEnemyPlayer();
                BattleInterface.Instance.SetEnemyName(OnlineBuffer.Instance.CurrentEnemy.UserName);
                BattleInterface.Instance.SetFlags((int)Player.FractionID,
                    (int)OnlineBuffer.Instance.CurrentEnemy.FactionID);
            }
            else if (MainController.CurrentBattle == BattleType.Debug)
            {
                // A battle type matching none of these branches loads no enemy roster, so
                // `EnemyHeroes` stays empty.
                LoadEnemyPlayer();
                BattleInterface.Instance.SetEnemyName(FightController.NpcName);
            }
            
            // Enemy bonuses and player parameters are refreshed before the heroes are copied into
            // lists and their coefficients recomputed below.
            MainController.Instance.LoadEnemyBonusesItem();
            Player.Instance.UpdateHeroParameters();
            
            // загрузка юнитов игрока            
            this.LoadPlayerHeroes();
            BattleInterface.Instance.SetPlayerName(Player.Instance.Name);
            
            // Creates the seven counters. This must run only once per controller, because adding
            // an existing key to the dictionary throws.
            LoadFightCounters();

            // Recomputes coefficients on both hero lists before spawning, so the values read when
            // units are created and when chances are computed are current.
            UpdateCooficients();
            
            // Team 0 is the player and team 1 the enemy. Slots must be assigned before spawning,
            // because `GetPosition` reads them.
            SortHeroes(0);
            SortHeroes(1);
            
            // Enemies spawn first and so take the lowest `HeroAI` IDs, starting at 1.
            LoadEnemyTeam();
            LoadPlayerTeam();
            
            // Needs both pools filled, because it pairs every friend with every enemy.
            CalculateDodgeCritTable();
            
            // A zero delay still defers `StartFight` out of this method, so the remaining setup
            // below finishes before the fight is flagged as started.
            Invoke("StartFight",0);
            
            Time.timeScale = 1;
            
            // Adds an interface profile for each unit in both pools. Units that failed to spawn
            // have no profile.
            LoadProfiles();
            UpdateTeamHP();
            // Gives 25 to the counter whose ID is `ResType.Crystals`, only at tutorial step 5.
            if (TutorialController.InProgress && TutorialController.Step == 5)
            {
                IncreaseCounter(ResType.Crystals, 25);
            }
          }
          catch (Exception)
          {
              // The exception itself is not passed on, only a fixed message.
              ServerController.Instance.SendLog(Log.Exception ,"Exception loading battle", false);
          }
        // Refreshes the team HP totals once per second, first after one second.
        InvokeRepeating("Plus", 1f, 1f);
    }

    private bool FightFinished = false;
    /// <summary>
    /// Becomes true only when `CheckBattleFinish` ends the fight. Nothing here resets it.
    /// </summary>
    public bool IsFinished()
    {
        return FightFinished;
    }

    public void EnterCommand(String command)
    {        
    }

    /// <summary>
    /// Applies the pause state to every unit in both pools, dead ones included, and then redraws
    /// the interface.
    /// </summary>
    public void PauseHeroes(bool value)
    {
        BattlePaused = value;
        // Both branches do the same walk over the pools and differ only in the value passed to
        // `SetPause`.
        if (value == true)
        {
            foreach (HeroAI hero in EnemyPool)
            {
                hero.SetPause(true);
            }


            foreach (HeroAI hero in FriendsPool)
            {
                hero.SetPause(true);
            }
        }
        else
        {
            foreach (HeroAI hero in EnemyPool)
            {
                hero.SetPause(false);
            }


            foreach (HeroAI hero in FriendsPool)
            {
                hero.SetPause(false);
            }
        }
        BattleInterface.Instance.UpdateUI();
    }

    // получить шанс крит урона
    public float GetCritChance(int atacker, int defender)
    {
        // The key puts the attacker first. For attacker 3 and defender 7 it is "3.7", which is a
        // different entry from "7.3".
        string key = atacker + "." + defender;
        if (CritTable.ContainsKey(key))                       
                return CritTable[key];
        
        // Pairs that were never computed, such as two units of the same team, give a chance of 0.
        return 0;
    }

    // получить шанс уворота
    public float GetDodgeChance(int atackerID, int defenderID)
    {
        // Same key format and zero fallback as `GetCritChance`, looked up in `DodgeTable`.
        string key = atackerID + "." + defenderID;
        if (DodgeTable.ContainsKey(key)) 
                return DodgeTable[key];
        
        return 0;
    }
    
    /// <summary>
    /// Per-hero coefficient update for both active lists. One failing hero stops the loop for the
    /// rest, and the error is only written to the debug log.
    /// </summary>
    void UpdateCooficients()
    {
        try
        {
            foreach (Hero item in PlayerHeroes)
            {
                item.UpdateKooficients();
            }
            foreach (Hero item in EnemyHeroes)
            {
                item.UpdateKooficients();
            }
        }
        catch (Exception)
        {
            Debug.Log("Exception when updating cooficients");
        }
    }

    /// <summary>
    /// Computes crit and dodge chances in both directions for every friend/enemy pair currently in
    /// the pools.
    /// </summary>
    public void CalculateDodgeCritTable()
    {
        try
        {
            foreach (HeroAI friend in FriendsPool)
            {
                foreach (HeroAI enemy in EnemyPool)
                {
                    string key = "" + friend.ID + "." + enemy.ID;
                    string key2 = "" + enemy.ID + "." + friend.ID;

                    float crit1 = this.CalculateCritChance(friend, enemy);
                    float crit2 = this.CalculateCritChance(enemy, friend);

                    // Existing pairs are kept, so calling this again after reserves spawn adds
                    // only the new pairs and leaves earlier values as they were.
                    if (!CritTable.ContainsKey(key))
                        CritTable.Add(key, crit1);

                    if (!CritTable.ContainsKey(key2))
                        CritTable.Add(key2, crit2);

                    float dodge1 = this.CalculateDodgeChance(friend, enemy);
                    float dodge2 = this.CalculateDodgeChance(enemy, friend);

                    if (!DodgeTable.ContainsKey(key))
                        DodgeTable.Add(key, dodge1);

                    if (!DodgeTable.ContainsKey(key2))
                        DodgeTable.Add(key2, dodge2);
                }
            }
        }
        catch (Exception)
        {
            ServerController.Instance.SendLog(Log.Exception, "Exception when calculate dodge-crit table", false);
        }
    }

    /// <summary>
    /// The chance grows with the attacker's intellect lead over the defender, relative to the
    /// attacker's own intellect.
    /// </summary>
    public float CalculateCritChance(HeroAI atacker, HeroAI defender)
    {
        float result = 0;
        Hero hero = atacker.GetHeroProfile();
        Hero defenderH = defender.GetHeroProfile();
        
        // Example: attacker intellect 100 and defender intellect 60 give (100 - 60) / 100 = 0.4. A
        // defender with more intellect gives a negative value, which is then raised to 0.
        float value = (float)(hero.Intellect - defenderH.Intellect) / hero.Intellect;
        if (value < 0) value = 0;
        
        var chance = hero.CritKooficient * value * (1.0f + hero.CritChanceBonus);
        
        // Continuing the example with `CritKooficient` 0.5 and `CritChanceBonus` 0.2: 0.5 × 0.4 ×
        // 1.2 = 0.24. Any result above 0.7 is cut to 0.7.
        if (chance > 0.7f)
            chance = 0.7f;
        else
            if (chance < 0)
                chance = 0;
        result = chance;

        return result;
    }

    /// <summary>
    /// The chance grows with the defender's agility lead over the attacker, relative to the
    /// defender's agility, and is capped by the attacker's dodge limit.
    /// </summary>
    public float CalculateDodgeChance(HeroAI atacker, HeroAI defender)
    {
        float result = 0;
        Hero hero = atacker.GetHeroProfile();
        Hero defenderH = defender.GetHeroProfile();
        
        // Example: defender agility 80 and attacker agility 60 give (80 - 60) / 80 = 0.25. An
        // attacker with more agility gives a value that is then raised to 0.
        float value = (float)(defenderH.Agility - hero.Agility) / defenderH.Agility;
        
        if (value < 0) value = 0;
        
        // The ratio is scaled by the attacker's `DodgeKooficient` and by one plus the defender's
        // `DodgeKooficient`. For example, 0.4 and 0.5 give 0.4 × 0.25 × 1.5 = 0.15.
        var chance = hero.DodgeKooficient * value * (1.0f + defenderH.DodgeKooficient);
        var DodgeLimit = hero.getDodgeLimit();
        
        if (chance > DodgeLimit)
            chance = DodgeLimit;
        else
            if (chance < 0)
                chance = 0;
        result = chance;

        return result;
    }

    public float GetLinePos(int line)
    {
        if (line >= 0 && line < LinePos.Length)
        {
            return LinePos[line];
        }

        return LinePos[0];
    }
    
    /// <summary>
    /// Fills `PlayerHeroes`, and in Rush and Raid battles also `MyReserveHeroes`, from the roster
    /// that fits the battle type.
    /// </summary>
    private void LoadPlayerHeroes()
    {
        // In Rush every owned hero is a candidate. `MaxRushHeroes` stays 20 unless set elsewhere;
        // with a team size of 5, heroes 0 to 4 fight, 5 to 19 wait in reserve, and any further
        // heroes are dropped.
        if (MainController.CurrentBattle == BattleType.Rush)
        {
            var list = Player.Instance.GetAllHeroes();
            int counter = 0;
            foreach (Hero hero in list)
            {
                if (counter < FightController.MaxRushHeroes)
                {
                    if (counter < BalanceController.MaxTeamSize)
                    {
                        PlayerHeroes.Add(hero);
                    }
                    else
                    {
                        MyReserveHeroes.Add(hero);
                    }
                }
                // The counter grows for every hero, so heroes past the Rush limit are skipped
                // rather than ending the loop.
                counter++;
            }

            // Counts only the heroes that were kept; dropped heroes are not included.
            PlayerHeroesCount = PlayerHeroes.Count + MyReserveHeroes.Count;

            return;
        }

        // Raid units from all members are joined in member order. Within `RaidUnitPerCount` they
        // fight first and the rest become reserves, so each member's units follow the previous
        // member's.
        if (MainController.CurrentBattle == BattleType.Raid)
        {
            foreach (var user in OnlineBuffer.Instance.RaidMembers)
            {
                RaidHeroes.AddRange(user.Value.GetAllUnits());
            }

            for (int i = 0; i < this.RaidHeroes.Count; i++)
            {
                if (i < OnlineBuffer.Instance.RaidUnitPerCount)
                {
                    PlayerHeroes.Add(this.RaidHeroes[i]);
                }
                else
                {
                    MyReserveHeroes.Add(this.RaidHeroes[i]);
                }
            }

            return;
        }
        
        // Other battle types replace the list with the player's chosen battle heroes and use no
        // reserve.
        PlayerHeroes = Player.Instance.GetBattleHeroes();
    }

    /// <summary>
    /// Fills `EnemyHeroes` and `ReserveHeroes` from `OnlineBuffer.EnemyTeam`, with rules per battle
    /// type.
    /// </summary>
    private void LoadEnemyPlayer()
    {
        try
        {
            List<Hero> enemy_team = OnlineBuffer.Instance.EnemyTeam;

            int counter = 0;

            foreach (Hero hero in enemy_team)
            {
                // Outside Raid only chosen heroes count, except in Rush, where every hero counts.
                // An unchosen hero outside Raid and Rush matches nothing and is skipped.
                if (hero.isChoosen == true || MainController.CurrentBattle == BattleType.Rush)
                {
                    if (MainController.CurrentBattle != BattleType.Raid)
                    {
                        // `&&` binds tighter than `||`: outside Rush the first `MaxTeamSize`
                        // heroes fight, while in Rush the first 8 do.
                        if (counter < BalanceController.MaxTeamSize &&
                            MainController.CurrentBattle != BattleType.Rush ||
                            MainController.CurrentBattle == BattleType.Rush && counter < 8)
                        {
                            EnemyHeroes.Add(hero);
                            RushUnitCount++;
                        }
                        else
                        {
                            // In Rush, heroes from position 8 up to below `MaxRushHeroes` go to
                            // reserve and later ones are dropped. Outside Rush every extra chosen
                            // hero goes to reserve.
                            if (MainController.CurrentBattle == BattleType.Rush)
                            {
                                if (counter < FightController.MaxRushHeroes)
                                {
                                    ReserveHeroes.Add(hero);
                                    RushUnitCount++;
                                }
                            }
                            else
                            {
                                ReserveHeroes.Add(hero);
                            }
                        }

                        // `continue` keeps a non-Raid hero from reaching the Raid block below.
                        counter++;
                        continue;
                    }
                }

                // In Raid the chosen flag is ignored. The first `RaidUnitPerCount` heroes fight
                // and the rest wait in order as reserves.
                if (MainController.CurrentBattle == BattleType.Raid)
                {
                    if (counter < OnlineBuffer.Instance.RaidUnitPerCount)
                    {
                        EnemyHeroes.Add(hero);
                        counter++;
                    }
                    else
                    {
                        ReserveHeroes.Add(hero);
                        counter++;
                    }
                }
            }

            // Outside Raid battles this is the number of enemies placed in play or in reserve. In
            // Raid it stays 0.
            CurrentRushEnemyCount = RushUnitCount;
        }
        catch (Exception)
        {
            ServerController.Instance.SendLog(Log.Exception, "Exception: Enemy Team Loading", false);
        }
    }

    /// <summary>
    /// Space toggles the pause for both teams.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            PauseHeroes(!BattlePaused);
        }
    }
    
    /// <summary>
    /// Target of the one-second timer started in `Start`.
    /// </summary>
    void Plus()
    {
        UpdateTeamHP();
    }
    
    /// <summary>
    /// Creates the counters with IDs 1 to 7, each starting from a `FightCounter` built with its own
    /// ID.
    /// </summary>
    public void LoadFightCounters()
    {
        CounterList.Add(1, new FightCounter(1));
        CounterList.Add(2, new FightCounter(2));
        CounterList.Add(3, new FightCounter(3));
        CounterList.Add(4, new FightCounter(4));
        CounterList.Add(5, new FightCounter(5));
        CounterList.Add(6, new FightCounter(6));
        CounterList.Add(7, new FightCounter(7));
    }

    /// <summary>
    /// An ID without a counter changes nothing, but the skill interface is refreshed in either
    /// case.
    /// </summary>
    public void IncreaseCounter(int id, float value)
    {
        if (CounterList.ContainsKey(id))
        {
            FightCounter fc = CounterList[id];
            fc.Amount = fc.Amount + value;
        }
        BattleInterface.Instance.UpdateSkills();


    }

    // обнуляет определенный счетчик
    public void RefreshCounter(int id)
    {
        // Sets the counter's amount to zero and then refreshes the skill interface. An unknown ID
        // only triggers the refresh.
        if (CounterList.ContainsKey(id))
        {
            CounterList[id].Amount = 0.0f;
        }
    BattleInterface.Instance.UpdateSkills();
    }

    // вычитает определенный счетчик
    public void SpendMagic(int id, int amount)
    {
        // Lowers the amount and stops at zero. For example, an amount of 3 minus 5 is stored as 0.
        // This method does not refresh the skill interface.
        if (CounterList.ContainsKey(id))
        {
            float value = (float)CounterList[id].Amount;
            value -= amount;
            if (value < 0) value = 0;

            CounterList[id].Amount = value;
        }
    }

    /// <summary>
    /// Returns the live counter object, so changes made through it are seen by the methods here.
    /// Unknown IDs give null.
    /// </summary>
    public FightCounter getCounter(int id)
    {
        if (CounterList.ContainsKey(id))
        {
            return CounterList[id];
        }

        return null;
    }

    /// <summary>
    /// The profiles follow pool order, friends before enemies.
    /// </summary>
    public void LoadProfiles()
    {
        foreach (var hero in FriendsPool)
        {
            BattleInterface.Instance.AddProfile(hero, Vector3.zero);
        }

        foreach (var hero in EnemyPool)
        {
            BattleInterface.Instance.AddProfile(hero, Vector3.zero);
        }
    }

    /// <summary>
    /// Runs from the zero-delay `Invoke` in `Start`. It flags the fight as running and then starts
    /// checking for its end every second, first after one second.
    /// </summary>
    private void StartFight()
    {
        MainController.KillsMyHeroes = 0;
        FightStarted = true;
        if (OnFightStarted != null)
        {
            OnFightStarted();
        }
        
        InvokeRepeating("CheckBattleFinish", 1.0f, 1.0f);
    }

    /// <summary>
    /// Builds a slot map for one team. Tanks and healers are drawn at random into the leading free
    /// slots; other heroes fill slots 4 to 6, preferring the one paired with an occupied front
    /// slot, and then any free slot. The map is keyed by slot and holds `Hero.ID`.
    /// </summary>
    public void SortHeroes(int team)
    {
        try
        {
            List<Hero> heroes;

            // The team's map is replaced, so each call starts from an empty set of slots.
            if (team == 0)
            {
                heroes = PlayerHeroes;
                FriendPositions = new Dictionary<int, ObscuredInt>();
            }
            else
            {
                heroes = EnemyHeroes;
                EnemyPositions = new Dictionary<int, ObscuredInt>();
            }


            List<Hero> tanks = new List<Hero>();
            List<Hero> others = new List<Hero>();

            foreach (Hero hero in heroes)
            {
                // Only `Tanker` and `Healer` types count as front-line heroes here. Every other
                // type goes to `others`.
                if (hero.BasicType == HeroType.Tanker || hero.BasicType == HeroType.Healer)
                {
                    tanks.Add(hero);
                }
                else
                {
                    others.Add(hero);
                }
            }

            Dictionary<int, ObscuredInt> Positions;

            if (team == 0)
            {                
                Positions = FriendPositions;
            }
            else
            {
                Positions = EnemyPositions;
            }
            
        // Slots still free. Every placement removes its slot here, so no slot is used twice.
        List<int> start_positions = new List<int> { 1, 2, 3, 4, 5, 6, 7, 8 };
      
            for (int i = 0; i < tanks.Count; i++)
            {
                Hero hero = tanks[i];

                int k = 0;
                
                // While more than three slots remain, a tank takes one of the first four free
                // entries. At the start these are slots 1 to 4; after slot 2 is taken they become
                // 1, 3, 4 and 5. `Random.Range` with ints excludes the upper bound.
                if (start_positions.Count > 3)            
                    k = UnityEngine.Random.Range(0, 4);            
                else            
                    k = UnityEngine.Random.Range(0, start_positions.Count);            

                int position = start_positions[k];

                // A chosen slot is always still in `start_positions` and so not yet in the map.
                // The lookup only guards the `Add`, which throws on a duplicate key.
                if (!Positions.ContainsKey(position)) 
                {
                    Positions.Add(position, hero.ID);
                    start_positions.Remove(position);
                }
                else
                {
                    Debug.Log("!This place ID not finded");
                }
            }

            // With tanks in slots 1 and 3, the first other hero takes slot 4 and the second takes
            // slot 6, because slot 2 is empty and the rule for slot 5 does not apply.
            for (int i = 0; i < others.Count; i++)
            {
                Hero hero = others[i];
                bool finded = false;
                
                if (Positions.ContainsKey(1) && !Positions.ContainsKey(4))
                {
                    Positions.Add(4, hero.ID);
                    start_positions.Remove(4);
                    finded = true;
                }
                else if (Positions.ContainsKey(2) && !Positions.ContainsKey(5))
                {
                    Positions.Add(5, hero.ID);
                    start_positions.Remove(5);
                    finded = true;
                }
                else if (Positions.ContainsKey(3) && !Positions.ContainsKey(6))
                {
                    Positions.Add(6, hero.ID);
                    start_positions.Remove(6);
                    finded = true;
                }
                                
                // When no pairing rule matches, the hero gets a random free slot from 4 to 6.
                if (!finded)
                {
                    List<int> freeSlots = new List<int>();
                    
                    if (!Positions.ContainsKey(4))
                        freeSlots.Add(4);
                    if (!Positions.ContainsKey(5))
                        freeSlots.Add(5);
                    if (!Positions.ContainsKey(6))
                        freeSlots.Add(6);

                    if (freeSlots.Count > 0)
                    {
                        int key = freeSlots[UnityEngine.Random.Range(0, freeSlots.Count)];
                        Positions.Add(key, hero.ID);
                        start_positions.Remove(key);
                        finded = true;
                    }
                }

                // If slots 4 to 6 are all taken, any remaining slot is drawn. When all eight slots
                // are used, later heroes get no slot and fall back to slot 1 in `GetPositionKey`.
                if (!finded)
                {
                    if (start_positions.Count > 0)
                    {
                        int random = UnityEngine.Random.Range(0, start_positions.Count);
                        if (random >= 0 && random < start_positions.Count)
                        {
                            int key = start_positions[random];

                            Positions.Add(key, hero.ID);
                            finded = true;
                            start_positions.Remove(key);
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
            ServerController.Instance.SendLog(Log.Exception, "Exception: Team Sorting: ", false);
        }
    }
    
    /// <summary>
    /// Spawns every entry of `PlayerHeroes` on the left side, registers the units and adds up the
    /// starting team health.
    /// </summary>
    private void LoadPlayerTeam()
    {
        try
        {
            FightController.FriendHPInitial = 0;

            int count = 0;

           
            // The count is read once. Each index `i1` also serves as the unit's animation layer.
            count = PlayerHeroes.Count;

            for (int i1 = 0; i1 < count; i1++)
            {
                GameObject NewHero = null;

                Hero profile = null;

                Hero hero = PlayerHeroes[i1];
                profile = hero;

                if (hero != null)
                {
                    int basic = hero.BasicClass;
                    int sub = hero.HeroSubClass;
                    // Heroes with `RareLevel` 4 or higher use the gold animation prefab.
                    if (hero.RareLevel < 4)
                        NewHero = GetHeroAnimation(basic, sub);
                    else
                        NewHero = GetHeroGoldAnimation(basic, sub);
                }

                // After the loop this holds the team size, and reserve spawns continue numbering
                // from it.
                int LastID = i1 + 1;
                LastFriendID = LastID;

                // Looks up the slot that `SortHeroes` gave this hero's `Hero.ID`.
                BattlePosition position = GetPosition(0, profile);

                // A hero with no prefab or no position is not spawned and has no `HeroAI`.
                if (NewHero != null && position != null)
                {
                    HeroAI newHeroAI = GenerateHero(NewHero, position.transform.position, i1, 0);

                    if (profile != null)
                    {
                        newHeroAI.SetHero(profile);
                    }

                    FriendsPool.Add(newHeroAI);
                    AllHeroesPool.Add(newHeroAI.ID, newHeroAI);
                    // Adds the unit's health right after `SetHero`, so the profile's values are
                    // the ones counted.
                    FightController.FriendHPInitial += newHeroAI.Health;
                    newHeroAI.LineID = position.Line;
                }

                // Reads the user's gold from `OnlineBuffer` on each pass; the value after the last
                // pass is the one kept.
                this.gold = OnlineBuffer.Instance.CurrentUserData.gold;
            }
        }
        catch (Exception)
        {
            ServerController.Instance.SendLog(Log.Exception, "Exception: Player Team Loading:", false);
        }
    }

    /// <summary>
    /// Finds the nearest living or dead unit on the caller's own team and line, excluding the
    /// caller. The candidate must lie within `detect_dist` horizontally and `detect_dist_Y`
    /// vertically, and optionally only ahead of the caller.
    /// </summary>
    public HeroAI FindFriendOnLine(HeroAI current, float detect_dist, float detect_dist_Y, bool only_front)
    {
        HeroAI result = null;

        float distance = -1;

        // A positive `TeamID` means the enemy team, so its teammates are in `EnemyPool`.
        List<HeroAI> linePool = FriendsPool;

        if (current.TeamID > 0)
        {
            linePool = EnemyPool;
        }

        foreach (HeroAI item in linePool)
        {
            // Candidates are not filtered by `Alive` here.
            if (item.LineID == current.LineID)
            {
                if (item.GetInstanceID() != current.GetInstanceID())
                {
                    bool accept_friend = true;

                    float distX = current.transform.localPosition.x - item.transform.localPosition.x;
                    float distY = Mathf.Abs(current.transform.localPosition.y - item.transform.localPosition.y);
                    float abs_dist = Mathf.Abs(distX);

                    if (distY > detect_dist_Y)
                    {
                        accept_friend = false;
                    }

                    // With `only_front` set, a candidate must not lie behind the caller. It must
                    // have an X no smaller than the caller's on team 0 and no greater than the
                    // caller's on the enemy team; equal X counts as ahead on both sides.
                    if (accept_friend && only_front)
                    {
                        accept_friend = false;
                        if (current.TeamID == 0)
                        {
                            if (distX <= 0)
                            {
                                accept_friend = true;
                            }
                        }
                        else if (current.TeamID > 0)
                        {
                            if (item.transform.localPosition.x <= current.transform.localPosition.x)
                            {
                                accept_friend = true;
                            }
                        }
                    }

                    if (accept_friend)
                    {
                        if (abs_dist <= detect_dist)
                        {
                            // A `distance` of -1 marks that nothing has been found yet. Afterwards
                            // a candidate replaces the current one only when strictly closer, so
                            // the earlier of two equally close candidates wins.
                            if (distance < 0 || (abs_dist < distance))
                            {
                                distance = abs_dist;
                                result = item;
                            }
                        }
                    }
                }
            }
        }

        return result;

    }

    public GameObject GetHeroAnimation(int basic_class, int sub_class)
    {
        return Storage.Instance.GetBattleAnimation(basic_class, sub_class);
    }

    public GameObject GetHeroGoldAnimation(int basic_class, int sub_class)
    {
        return Storage.Instance.GetBattleGoldAnimation(basic_class, sub_class);
    }

    /// <summary>
    /// Instantiates a unit prefab, parents it under `AnimationParent`, sets its facing and layer,
    /// and gives it the next shared ID.
    /// </summary>
    public HeroAI GenerateHero(GameObject NewHero, Vector2 init_position, int layer, int team)
    {
        Quaternion rotation = Quaternion.identity;
        int looking_dir = 1;
        
        // Enemies are turned 180° around Y and told to look in direction -1, so the two teams face
        // each other.
        if (team > 0)
        {
            rotation.eulerAngles = new Vector2(0, 180);
            looking_dir = -1;
        }

        // The position passed here is overwritten by the `localPosition` below, so `init_position`
        // ends up relative to `AnimationParent`.
        GameObject newHero = Instantiate(NewHero, init_position, rotation);
        newHero.transform.SetParent(AnimationParent);
        (newHero.GetComponent<AnimationContainer>()).SetAnimLayer(looking_dir, layer);
       
        // разводим героев по клетке                 
        newHero.transform.localPosition = init_position;

        (newHero.GetComponent<AnimationContainer>()).SetState(AnimationState.Wait);
        // резметка атрибутов в ходе игры
        HeroAI ai = newHero.GetComponent<HeroAI>();

        // Both teams draw from the same counter, which keeps keys in `AllHeroesPool` and the
        // crit/dodge tables unique.
        ai.TeamID = team;
        ai.ID = HeroIDCounter;
                     
                    HeroIDCounter++;
        return ai;
    }
     
    
    /// <summary>
    /// Spawns every entry of `EnemyHeroes` on the right side with negative layers, registers the
    /// units and adds up the starting enemy health.
    /// </summary>
    private void LoadEnemyTeam()
    {
        try
        {
            FightController.EnemyHPInitial = 0;
            int count = 0;
            
            count = EnemyHeroes.Count;


            for (int i1 = 0; i1 < count; i1++)
            {
                GameObject NewHero = null;

                Hero profile = null;

                Hero hero = EnemyHeroes[i1];
                profile = hero;

                if (hero != null)
                {
                    int basic = hero.BasicClass;
                    int sub = hero.HeroSubClass;
                    
                    if (hero.RareLevel < 4)
                        NewHero = GetHeroAnimation(basic, sub);
                    else
                        NewHero = GetHeroGoldAnimation(basic, sub);
                }

                int LastID = i1 + 1;
                LastEnemyID = LastID;

                BattlePosition position = GetPosition(1, profile);

                if (NewHero != null)
                {
                    // A failure for one enemy, including a missing position, is caught here and
                    // logged with its class and index, and the loop moves on to the next hero.
                    try
                    {
                        // Layers run 0, -1, -2, and so on, the mirror of the player side's
                        // positive layers.
                        HeroAI newHeroAI = GenerateHero(NewHero, position.transform.position, -i1, 1);

                        if (profile != null)
                        {
                            newHeroAI.SetHero(profile);
                        }

                        EnemyPool.Add(newHeroAI);
                        AllHeroesPool.Add(newHeroAI.ID, newHeroAI);
                        FightController.EnemyHPInitial += (float) newHeroAI.Health;
                        newHeroAI.LineID = position.Line;
                    }
                    catch (Exception)
                    {
                        ServerController.Instance.SendLog(Log.Exception,
                            "Can't load hero: " + hero.BasicClass + "id:" + LastID, false);
                    }
                }
            }
        }
        catch (Exception)
        {
            ServerController.Instance.SendLog(Log.Exception, "Exception: Loading enemy team", false);
        }

    }
    
     
    /// <summary>
    /// Adds damage amounts to the unit with the given `HeroAI.ID`. An ID of zero or below credits
    /// the controller's own totals instead. A positive ID that is not in the pool is ignored.
    /// </summary>
    public void LogDamage(int heroID, float damage = 0, float MissDamage = 0, float FatDamage = 0,float MyDamage =0)
    {
        if (heroID > 0)
        {
            if (AllHeroesPool.ContainsKey(heroID))
            {
                HeroAI ai = AllHeroesPool[heroID];
                ai.DamageDeal = ai.DamageDeal + damage;
                ai.MissDamageDeal = ai.MissDamageDeal + MissDamage;
                ai.FatDamageDeal = ai.FatDamageDeal + FatDamage;
                ai.MyDamageDeal = ai.MyDamageDeal + MyDamage;
            }
        }
        else
        {
            PlayerDamageDeal = PlayerDamageDeal + damage;
            PlayerMissDamageDeal = PlayerMissDamageDeal + MissDamage;
            PlayerFatDamageDeal = PlayerFatDamageDeal + FatDamage;
            MyPlayerDamageDeal = MyPlayerDamageDeal + MyDamage;
        }
    }

    /// <summary>
    /// Returns up to `Count` distinct living enemies picked at random, or every living enemy when
    /// `Count` reaches their number.
    /// </summary>
    public List<HeroAI> getRandomEnemy(int Count)
    {
        List<int> ids = new List<int>();
        for (int i1 = 0; i1 < EnemyPool.Count; i1++)
        {
            HeroAI f = EnemyPool[i1];
            if (f.Alive)
            {
                ids.Add(i1);
            }
        }

        List<HeroAI> result = new List<HeroAI>();

        // Example: with 3 living enemies and `Count` 5, all 3 are returned. A `Count` of zero or
        // below with no living enemies also lands here and returns an empty list.
        if (Count >= ids.Count)
        {
            foreach (HeroAI item in EnemyPool)
            {
                if (item.Alive) result.Add(item);
            }

            return result;
        }

        if (Count > 0)
        {
            // Each pick removes its index from `ids`, so no unit is returned twice. With 5 alive
            // and `Count` 2, two different units come back.
            for (int i = 0; i < Count; i++)
            {
                int rand = UnityEngine.Random.Range(0, ids.Count);

                int id = ids[rand];
                HeroAI h = EnemyPool[id];
                result.Add(h);
                ids.Remove(id);
            }

            return result;
        }

        return result;
    }

    /// <summary>
    /// Returns every living friend when `Count` covers them all. Otherwise it returns only the
    /// living friend with the lowest health percentage, whatever `Count` is.
    /// </summary>
    public List<HeroAI> GetFriendTargets(int Count)
    {
        List<int> ids = new List<int>();

        float minp = -1;
        HeroAI minHero = null;

        // составляем список бойцов из пула союзников
        for (int i1 = 0; i1 < FriendsPool.Count; i1++)
        {
            HeroAI f = FriendsPool[i1];
            if (f.Alive)
            {
                ids.Add(i1);
                float p = f.GetHealthPercents();

                // A `minp` of -1 marks that nothing has been found yet. Ties keep the first friend
                // found, and dead friends are never candidates.
                if (p < minp || (minp < 0))
                {
                    minp = p;
                    minHero = f;
                }
            }
        }

        List<HeroAI> result = new List<HeroAI>();

        try
        {
            if (Count >= ids.Count)
            {
                foreach (HeroAI item in FriendsPool)
                {
                    if (item.Alive) result.Add(item);
                }

                return result;
            }

            // Example: 4 friends alive and `Count` 2 give a single friend, the most injured. A
            // `Count` of 0 gives an empty list.
            if (Count > 0)
            {
                if (minHero != null )
                    result.Add(minHero);

                return result;
            }
        }
        catch (Exception)
        {
            Debug.Log("Exception when searching heroes to heal");
        }

        return result;
    }
    
    
    /// <summary>
    /// Recomputes both team totals from living units and refreshes the interface. It runs at
    /// startup and then every second.
    /// </summary>
    public void UpdateTeamHP()
    {
        FightController.FriendHP = 0;
        
        foreach (HeroAI item in FriendsPool)
        {
            if (item.Alive) 
                FightController.FriendHP = FightController.FriendHP + item.Health;
        }

        // `FriendHP` cannot fall below 0 or rise above `FriendHPInitial`.
        FightController.FriendHP = Mathf.Clamp(FightController.FriendHP, 0, FightController.FriendHPInitial);


        FightController.EnemyHP = 0;
    
        foreach (HeroAI item in EnemyPool)
        {
            if (item.Alive) 
                FightController.EnemyHP = FightController.EnemyHP + item.Health;
        }      
    
    
        // The interface may already be gone, for example when the battle is closing, so it is
        // checked before use.
        if(BattleInterface.Instance != null)
            BattleInterface.Instance.UpdateUI();
    }
    
    // Проверка на окончание боя
    public void CheckBattleFinish()
    {
        // Ticks do nothing before `StartFight` or after the fight has ended.
        if (FightController.FightStarted == true)
        {
            friend_alive = 0;

            foreach (HeroAI item in FriendsPool)
            {
                if (item.Alive) friend_alive++;
            }

            enemy_alive = 0;

            foreach (HeroAI item in EnemyPool)
            {
                if (item.Alive) enemy_alive++;
            }

            // In Event battles, enemy reserves come in once 4 or fewer enemies are alive, and that
            // tick skips the finish check.
            if (MainController.CurrentBattle == BattleType.Event)
            {
                if (ReserveHeroes.Count > 0 && enemy_alive <= 4)
                {
                    AddHeroesFromReserve();
                    return;
                }
            }

            // In Raid mode, as in Rush, the finish test is skipped for any tick that brought in
            // reserves, so the counts taken before they spawned end nothing.
            if (MainController.CurrentBattle == BattleType.Raid)
            {
                bool start_loading = false;

                if (ReserveHeroes.Count > 0 && enemy_alive < OnlineBuffer.Instance.RaidUnitPerCount)
                {
                    AddHeroesFromReserve();
                    start_loading = true;
                }

                if (MyReserveHeroes.Count > 0 && friend_alive < OnlineBuffer.Instance.RaidUnitPerCount)
                {
                    AddMyHeroesFromReserve();
                    start_loading = true;
                }

                if (start_loading)
                {
                    return;
                }
            }

            // Rush refills each side from its reserve once that side is down to 4 or fewer living
            // units. Any refill skips the finish check for this tick.
            if (MainController.CurrentBattle == BattleType.Rush)
            {
                bool start_loading = false;

                if (ReserveHeroes.Count > 0 && enemy_alive <= 4)
                {
                    AddHeroesFromReserve();
                    start_loading = true;
                }

                if (MyReserveHeroes.Count > 0 && friend_alive <= 4)
                {
                    AddMyHeroesFromReserve();
                    start_loading = true;
                }

                if (start_loading)
                {
                    return;
                }
            }

            // A side counts as beaten only when it has no living units in play. Reserves count
            // only after the refill rules above have spawned them.
            if (friend_alive == 0 || enemy_alive == 0)
            {
                FightController.FightStarted = false;
                this.FightFinished = true;
                
                CancelInvoke("CheckBattleFinish");

                // If both sides are empty on the same tick, the result is 0, a loss for the
                // player.
                if (friend_alive == 0)
                {
                    this.FinishBattle(0);
                }
                else
                if (enemy_alive == 0)
                {
                    this.FinishBattle(1);
                }
            }
        }
    }
    
    /// <summary>
    /// Spawns up to two player reserve heroes off screen at X = -8 on one of the first three left
    /// lines, starts them fighting at once, and then extends the crit/dodge table.
    /// </summary>
    public void AddMyHeroesFromReserve()
    {
        List<Hero> heroes = new List<Hero>();

        if (MyReserveHeroes.Count > 0)
        {
            // Heroes are taken from the front of the reserve, keeping their loading order, and get
            // their coefficients updated before spawning.
            for (int i = 0; i < 2; i++)
            {
                if (MyReserveHeroes.Count > 0)
                {
                    Hero h = MyReserveHeroes[0];
                    heroes.Add(h);
                    h.UpdateKooficients();
                    MyReserveHeroes.RemoveAt(0);
                }
            }

            // спавном данных юнитов (крассота)
            GameObject NewHero = null;
            Hero profile= null;

            foreach (Hero hero in heroes)
            {
                profile = hero;

                if (hero != null)
                {
                    int basic = hero.BasicClass;
                    int sub = hero.HeroSubClass;
                    if (hero.RareLevel < 4)
                        NewHero = GetHeroAnimation(basic, sub);
                    else
                        NewHero = GetHeroGoldAnimation(basic, sub);
                }

                // Reserve IDs continue after the initial team and also serve as animation layers.
                int LastID = LastFriendID + 1;
                LastFriendID = LastID;

                // Picks one of `LeftPositions` 0 to 2, so the list must hold at least three
                // entries.
                int pos_random = UnityEngine.Random.Range(0, 3);
                BattlePosition position = LeftPositions[pos_random];
                // Only Y and Z come from the chosen position. X = -8 puts the unit off to the
                // left, outside the slot positions.
                Vector3 sp_pos = new Vector3(-8, position.transform.position.y, position.transform.position.z);
                if (NewHero != null)
                {
                    try
                    {
                        HeroAI newHeroAI = GenerateHero(NewHero, sp_pos, LastID, 0);

                        if (profile != null)
                        {
                            newHeroAI.SetHero(profile);
                        }

                        FriendsPool.Add(newHeroAI);
                        AllHeroesPool.Add(newHeroAI.ID, newHeroAI);
                        FightController.FriendHPInitial += (float) newHeroAI.Health;
                        // Marked alive and started at once, because the fight is already running
                        // when reserves arrive.
                        newHeroAI.Alive = true;
                        newHeroAI.LineID = position.Line;
                        // The unit is already in the pools here. A failure after this point, such
                        // as an empty `KickProfiles`, is logged by the `catch` without removing
                        // the unit.
                        newHeroAI.StartBattle();
                        
                        // Each reserve unit takes one entry from `KickProfiles`, so the list must
                        // have at least as many entries as there are reserve units of both sides.
                        BattleInterface.Instance.TempProfiles.Add(KickProfiles[0]);
                        BattleInterface.Instance.FriendReserveProfiles.Add(newHeroAI);
                        KickProfiles.RemoveAt(0);

                        // A new raid wave card is shown only when the hero's wave is past the last
                        // one shown. LastMyWave is set to the wave, the index of the member whose
                        // units are summed.
                        if (MainController.CurrentBattle == BattleType.Raid && LastMyWave < (int)hero.RaidWave)
                        {
                            LastMyWave = (int) hero.RaidWave;

                            BattleInterface.Instance.RaidController.RootMyTeam.SetActive(true);

                            var health = 0f;
                            var power = 0f;

                            // The card shows the wave member's totals: `Health` summed as health
                            // and `Strength` summed as power over all of that member's units.
                            var heroes1 = new List<Hero>(OnlineBuffer.Instance.RaidMembers.ElementAt(LastMyWave)
                                .Value.GetAllUnits());

                            for (int j = 0; j < heroes1.Count; j++)
                            {
                                health += heroes1[j].Health;
                                power += heroes1[j].Strength;
                            }

                            // The total wave count is the number of raid members.
                            var waves = OnlineBuffer.Instance.RaidMembers.Count;


                            var user = OnlineBuffer.Instance.RaidMembers.ElementAt(LastMyWave).Value.User;


                            BattleInterface.Instance.CreateAddRaidCard(false, waves, (int)hero.RaidWave, health, power, user);
                        }
                    }
                    catch (Exception)
                    {
                        ServerController.Instance.SendLog(Log.Exception,
                            "Can't load hero: " + hero.BasicClass + "id:" + LastID, false);
                    }
                }
            }
        }

   // Runs whether or not anyone spawned. Only new friend/enemy pairs are added.
   CalculateDodgeCritTable();
    }


    /// <summary>
    /// The enemy mirror of `AddMyHeroesFromReserve`. It spawns at X = +8 from the first three right
    /// positions, uses negative layers, and shows enemy raid cards built from `NPCWaves`.
    /// </summary>
    public void AddHeroesFromReserve()
    {
        List<Hero> heroes = new List<Hero>();

        if (ReserveHeroes.Count > 0)
        {
            for (int i = 0; i < 2; i++)
            {
                if (ReserveHeroes.Count > 0)
                {
                    Hero h = ReserveHeroes[0];
                    heroes.Add(h);
                    h.UpdateKooficients();
                    ReserveHeroes.RemoveAt(0);
                }
            }

            // спавном данных юнитов (крассота)
            GameObject NewHero = null;
            Hero profile = null;

            foreach (Hero hero in heroes)
            {
                profile = hero;

                if (hero != null)
                {
                    int basic = hero.BasicClass;
                    int sub = hero.HeroSubClass;
                    if (hero.RareLevel < 4)
                        NewHero = GetHeroAnimation(basic, sub);
                    else
                        NewHero = GetHeroGoldAnimation(basic, sub);
                }

                // Enemy reserve IDs continue after the initial enemy count, and their negatives
                // are used as layers.
                int LastID = LastEnemyID + 1;
                LastEnemyID = LastID;

                int pos_random = UnityEngine.Random.Range(0, 3);
                BattlePosition position = RightPositions[pos_random];
                // X = +8 puts the unit off to the right, outside the slot positions.
                Vector3 sp_pos = new Vector3(8, position.transform.position.y, position.transform.position.z);

                if (NewHero != null)
                {
                    try
                    {
                        // The negative layer keeps reserves in the same layer range as the initial
                        // enemies, which used 0, -1, -2 and so on.
                        HeroAI newHeroAI = GenerateHero(NewHero, sp_pos, -LastID, 1);

                        if (profile != null)
                        {
                            newHeroAI.SetHero(profile);
                        }

                        EnemyPool.Add(newHeroAI);
                        AllHeroesPool.Add(newHeroAI.ID, newHeroAI);
                        FightController.EnemyHPInitial += (float) newHeroAI.Health;
                        newHeroAI.Alive = true;
                        newHeroAI.LineID = position.Line;
                        newHeroAI.StartBattle();

                        BattleInterface.Instance.TempProfiles.Add(KickProfiles[0]);
                        BattleInterface.Instance.EnemyReserveProfiles.Add(newHeroAI);
                        KickProfiles.RemoveAt(0);

                        if (MainController.CurrentBattle == BattleType.Raid && LastEnemyWave < (int) hero.RaidWave)
                        {
                            LastEnemyWave = (int) hero.RaidWave;

                            BattleInterface.Instance.RaidController.RootEnemyTeam.SetActive(true);

                            var health = 0f;
                            var power = 0f;

                            // Health and power on the enemy card come from the NPC wave with the
                            // new wave index.
                            var heroes1 = new List<Hero>(OnlineBuffer.Instance.NPCWaves[LastEnemyWave]);

                            for (int j = 0; j < heroes1.Count; j++)
                            {
                                health += heroes1[j].Health;
                                power += heroes1[j].Strength;
                            }

                            // The wave count is the number of NPC entries divided by the units per
                            // wave. For example, 30 and 10 give 3.
                            var waves = OnlineBuffer.Instance.RaidNPCList.Count /
                                        OnlineBuffer.Instance.RaidUnitPerCount;

                            BattleInterface.Instance.CreateAddRaidCard(true, waves, (int) hero.RaidWave, health, power,
                                null);
                        }
                    }
                    catch (Exception e)
                    {
                        ServerController.Instance.SendLog(Log.Exception,
                            "Can't load hero: " + hero.BasicClass + "id:" + LastID, false);
                        ServerController.Instance.DebugOut(Log.Exception, e.ToString());
                    }
                }
            }
        }

        // Adds table entries for the new enemies against every friend.
        CalculateDodgeCritTable();
    }

    /// <summary>
    /// Looks up a unit by its `HeroAI.ID`. Unknown IDs give null.
    /// </summary>
    public HeroAI GetHero(int ID)
    {
        if (AllHeroesPool.ContainsKey(ID))
        {
            return AllHeroesPool[ID];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// `result` is 1 for a player win and 0 for a loss. It records the outcome, logs every unit for
    /// the summary, reports to the server according to the battle type, and closes the screen after
    /// 1.5 seconds.
    /// </summary>
    private void FinishBattle(int result)
    {
        MainController.BattleFinished = true;
        MainController.BattleResult = result;
        BattleController.Instance.ResetAnalitics();
        
        // The log covers every unit ever spawned, reserves and dead units included.
        foreach(KeyValuePair<int,HeroAI> pair in AllHeroesPool)
        {                     
            BattleInterface.Instance.AddBattleLog(pair.Value);
        }

        BattleController.Instance.SortHeroes();
        // Debug battles report nothing and only close.
        if (MainController.CurrentBattle != BattleType.Debug)
        {
            if (MainController.CurrentBattle == BattleType.SiegeNPC)
            {
                var city = OnlineBuffer.GetCityUnderSiege();
                var enemyKills = OnlineBuffer.Instance.GetPrimSecondStats();
                
                ServerController.Instance.FinishCityCapture((int) city.UserCityID, result, enemyKills);
            }
            else if(MainController.CurrentBattle == BattleType.Riot)
            {
                var city = OnlineBuffer.GetCityUnderSiege();
                // A Riot is reported only on a win while the city is in revolt, and only if the
                // matching revolt event is found.
                if (city.UnderRevolt && result == 1)
                {
                    GameEvent ev = WorldController.Instance.GetEventWithTime(TypeOfEvent.Revolt, (int)city.RevoltTime);
                    if (ev != null)
                    {
                        ServerController.Instance.FinishRevolt((int) ev.DynamicID);
                    }
                }
            }
            else if (MainController.CurrentBattle == BattleType.Quest)
            {
                var quest = OnlineBuffer.GetActiveQuest();
                ServerController.Instance.FinishQuest((int) quest.DynamicID, result);
            }
            else if(MainController.CurrentBattle == BattleType.Event)
            {
                GameEvent ev = WorldController.Instance.GetEventWithType(TypeOfEvent.Siege);
                if (ev != null)
                {
                    ServerController.Instance.FinishSiege(ev.DynamicID, result);
                }
            }
            else if (MainController.CurrentBattle == BattleType.Raid)
            {
                // Raid damage is the sum of the rounded `Damage` of each enemy analytic entry read
                // with `statLocation` 1. It goes to the clan or the personal endpoint depending on
                // `ClanRaidStarted`.
                var damageRaid = 0;

                for (int i = 0; i < BattleController.Instance.EnemyAnalytics.Count; i++)
                {
                    var analytic = BattleController.Instance.GetAnalytic(i, statLocation: 1);

                    if (analytic != null)
                    {
                        damageRaid += Mathf.RoundToInt(analytic.Damage);
                    }
                }

                if (OnlineBuffer.Instance.ClanRaidStarted)
                    ServerController.Instance.RaidClanFinish(damageRaid);
                else
                    ServerController.Instance.RaidPersonalFinish(damageRaid);
            }
            else if (MainController.CurrentBattle == BattleType.PVPLeague)
            {
                var user = OnlineBuffer.Instance.CurrentEnemy;
                if (user != null)
                {
                    ServerController.Instance.FinishLeagueFight((int) user.UserID, result);
                }
            }
            else if (MainController.CurrentBattle == BattleType.Rush)
            {
                var user = OnlineBuffer.Instance.CurrentEnemy;
                if (user != null)
                {
                    // The share of the enemy roster killed. For example, 12 kills out of 20 give
                    // 0.6, which is turned into stars and sent with the raw share.
                    float percent = ((float)MainController.LastBattleKills) / (float)CurrentRushEnemyCount;
                    int stars = OnlineBuffer.Instance.GetRushStarsValue(percent);
                    ServerController.Instance.FinishRushFight((int) user.UserID, stars, percent);
                }
            }
            else if (MainController.CurrentBattle == BattleType.PVPClan)
            {
                var user = OnlineBuffer.Instance.CurrentEnemy;
                if (user != null)
                {
                    ServerController.Instance.FinishClanFight((int) user.UserID, result);
                }
            }
            // The closing animation starts after 1.5 seconds of scaled time.
            Invoke("CloseBattle", 1.5f);
        }
        else
        {
            Invoke("CloseBattle", 1.5f);
        }
    }

    /// <summary>
    /// Plays the gate panel animation with `false`.
    /// </summary>
    public void CloseBattle()
    {
        GatePanel.Instance.startAnimation(false);
    }

    /// <summary>
    /// Picks a target in two passes. First it finds the living opponents' line closest to the
    /// caller's line, then the living opponent on that line with the smallest horizontal distance.
    /// </summary>
    public HeroAI FindClosestEnemy(HeroAI thisAI)
    {
        HeroAI result = null;
        int lineDistance = 0;

        int line = thisAI.LineID;
        List<HeroAI> linePool;


        if (thisAI.TeamID == 0)
            linePool = EnemyPool;
        else
            linePool = FriendsPool;

        foreach (HeroAI item in linePool)
        {
            if (item.Alive)
            {
                if (result == null)
                {
                    result = item;
                    lineDistance = Mathf.Abs(item.LineID - thisAI.LineID);
                    line = item.LineID;
                }
                else
                {
                    int distance_interval = Mathf.Abs(item.LineID - thisAI.LineID);
                    if (distance_interval <= lineDistance)
                    {
                        lineDistance = distance_interval;
                        result = item;
                        line = item.LineID;
                    }
                }
            }
        }

        // The second pass can replace the first-pass pick with any living unit on the chosen line.
        // A result of null means no opponent is alive.
        float r_pos = -1;

        if (result != null)
        {
            foreach (HeroAI item in linePool)
            {
                if (item.Alive)
                {
                    if (item.LineID == line)
                    {
                        float posdiff = Mathf.Abs(item.transform.localPosition.x - thisAI.transform.localPosition.x);
                        if (posdiff < r_pos || (r_pos < 0))
                        {
                            r_pos = posdiff;
                            result = item;
                        }
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Width of the random X range. Team sizes up to 3 give 3, size 4 gives 4, and 5 or more give
    /// 5.
    /// </summary>
    private float GetMaxDist(int team_size)
    {
        if (team_size <= 2)
            return 3.0f;

        if (team_size == 3)
            return 3.0f;

        if (team_size == 4)
            return 4.0f;

        if (team_size == 5)
            return 5.0f;

        return 5.0f;
    }

    /// <summary>
    /// Reverse lookup from `Hero.ID` to slot number in the team's map.
    /// </summary>
    private int GetPositionKey(int team, int heroID)
    {
        if (team == 0)
        {
            foreach (KeyValuePair<int, ObscuredInt> pair in FriendPositions)
            {
                if (pair.Value == heroID)
                    return pair.Key;
            }
        }
        else
        {
            foreach (KeyValuePair<int, ObscuredInt> pair in EnemyPositions)
            {
                if (pair.Value == heroID)
                    return pair.Key;
            }
        }

        // A hero without a slot gets 1, so such heroes share the first position.
        return 1;
    }

    /// <summary>
    /// Maps a hero's slot to its spawn point, with slot 1 being index 0. A key beyond the list or a
    /// team other than 0 or 1 gives null.
    /// </summary>
    public BattlePosition GetPosition(int team, Hero h)
    {
        if (team == 0)
        {
            int key = GetPositionKey(team, h.ID);

            if (key >= 1 && key <= LeftPositions.Count)
            {
                return LeftPositions[key - 1];
            }
        }
        else if (team == 1)
        {
            int key = GetPositionKey(team, h.ID);
            if (key >= 1 && key <= RightPositions.Count)
            {
                return RightPositions[key - 1];
            }
        }

        return null;
    }

    /// <summary>
    /// Pools of unused X slot indices per side, built on first use and consumed one at a time by
    /// `GetRandomPosition`.
    /// </summary>
    List<ObscuredInt> LeftRanges = new List<ObscuredInt>();
    List<ObscuredInt> RightRanges = new List<ObscuredInt>();

    /// <summary>
    /// Returns a random point on the given line whose X slot no earlier call on the same side has
    /// used, measured from the side's first position.
    /// </summary>
    public Vector2 GetRandomPosition(int team, int line, int teamcount)
    {
        if (LeftRanges.Count == 0)
        {
            Vector3 A = LeftPositions[0].transform.position;
            Vector3 B = LeftPositions[1].transform.position;
            float r_dist = GetMaxDist(teamcount);
            // Example: a team count of 5 gives a width of 5 and 5 / 0.25 = 20 slots, 0 to 19. The
            // size is fixed by the team count of the first call on each side.
            float size = r_dist / UnitDistances;

            for (int i = 0; i < size; i++)
            {
                this.LeftRanges.Add(i);
            }
        }

        if (RightRanges.Count == 0)
        {
            Vector3 A = RightPositions[0].transform.position;
            Vector3 B = RightPositions[1].transform.position;
            float r_dist = GetMaxDist(teamcount);
            float size = r_dist / UnitDistances;

            for (int i = 0; i < size; i++)
            {
                this.RightRanges.Add(i);
            }
        }

        List<ObscuredInt> ranges = LeftRanges;

        if (team != 0)
            ranges = RightRanges;

        // Each call removes the slot it uses. Once all slots are gone the list is empty and
        // indexing it throws.
        int rand = UnityEngine.Random.Range(0, ranges.Count);
        int val = ranges[rand];
        ranges.RemoveAt(rand);

        float PositionX = 0;
        if (team == 0)
        {
            // Left X moves right from the first position. For example, slot 4 adds 4 × 0.25 = 1.0,
            // and the right side subtracts the same amount.
            PositionX = LeftPositions[0].transform.position.x + (val * UnitDistances);
        }
        else
        {
            PositionX = RightPositions[0].transform.position.x - (val * UnitDistances);
        }

        // The line index is not range-checked here, unlike `GetLinePos`, so it must be 0 to 2.
        float PositionY = (float)LinePos[line];

        return new Vector2(PositionX, PositionY);
    }
}
