/*
 * Runs the battle screen's interface as a singleton MonoBehaviour: the background, the rows of
 * hero profile cards, floating damage and ID labels, HP bars and the spell buttons. Player spells
 * are paid from the Crystals counter. In PVP and Rush battles the enemy spends EnemyMana:
 * UpdateSkills refreshes every fill level and, once the enemy's chosen spell is affordable, runs
 * InvokeEnemyMagic, EnemySpellBegin, RandomAttack and the delayed InitSpell/CastSpell. AddProfile
 * places cards and gives them stars from the power table that GetPowerHeroes builds. Cards queued
 * in TempProfiles are slid away by InterchangeIcons, which FixedUpdate starts, and reserve heroes
 * take the freed slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using CodeStage.AntiCheat.ObscuredTypes;

public class BattleInterface : MonoBehaviour {
  
    #region Variables
    /// <summary>
    /// Set only by the first Awake; a later instance leaves it pointing at the first one.
    /// </summary>
    public static BattleInterface Instance;

    AsyncOperation SceneLoadingProgress;

    public GameObject Background1Prefab;
    public GameObject Background2Prefab;


    public GameObject BackgroundWinterPrefab;

    public GameObject FriendProfilePrefab;
    public GameObject EnemyProfilePrefab;


    public GameObject CharacterPanel;

    /// <summary>
    /// HPBar1 shows the friendly team's HP fraction and HPBar2 the enemy's; both are set in
    /// UpdateUI.
    /// </summary>
    public ColorBar HPBar1, HPBar2;

    GameObject SpellPrefab;
    public GameObject SpellHint, HelpPoint;
    public GameObject TargetArea;

    /// <summary>
    /// Backs SpellPosition; its y is the height GetSpellSource starts a spell from.
    /// </summary>
    ObscuredVector2 SpellCastPosition;
    /// <summary>
    /// The stat last passed to SpellBegin, or EnemySpellBegin for EnemyMagic; a spell queued by
    /// InitSpell gets whichever stat is stored here when it is finally cast, not when it was
    /// queued.
    /// </summary>
    MagicSkillStat CurrentMagic;
    MagicSkillStat EnemyMagic;
    GameObject CurrentSpell;

    public HeroAI SelectedEnemy;

    ObscuredFloat SpellDistance = 9;
    ObscuredBool SpellPrepared = false;
    ObscuredBool SpellReady = false;
    ObscuredBool FollowEnemy = false;

    public Text Hp1Status, Hp2Status;
    public Text Player1Label, Player2Label;

    public GameObject InfoLabelPrefab;
    public GameObject InfoLabel3D;
    public GameObject MissLabel;
    public GameObject MessageParent;
    public GameObject HealthLinePrefab;

    public Color CritColor1;
    public Color CritColor2;


    /// <summary>
    /// Time.time at Awake; UpdateSkills waits until 3 seconds past this before advancing the
    /// tutorial.
    /// </summary>
    public static ObscuredFloat BattleBeginTime;

    public ObscuredInt MyAttacks;
    public ObscuredInt EnemyAttacks;

    public Transform BackgroundRoot;

    public Image Flag1, Flag2;

    public List<BattleProfile> FriendlyProfiles = new List<BattleProfile>();
    public List<BattleProfile> EnemyProfiles = new List<BattleProfile>();

    /// <summary>
    /// Local position of the first card on each side; each further friendly card moves
    /// ProfileOffset (50) right and each enemy card 50 left, e.g. the third friendly card sits at x
    /// = -8.5 + 2 * 50 = 91.5.
    /// </summary>
    ObscuredVector2 LeftProfilePos = new Vector2(-8.5f, 5);
    ObscuredVector2 RightProfilePos = new Vector2(750, 5);

    /// <summary>
    /// Only its y is used, as the ground line that GetSpellTarget measures down to.
    /// </summary>
    ObscuredVector2 GroundPosition = new Vector2(0, -2.78f);
    float ProfileOffset = 50;

    public ObscuredFloat ButtonPressTime = 0;

    public List<BattleIcon> HeroIcons = new List<BattleIcon>();
    /// <summary>
    /// Keyed by BasicClass and filled from HeroIcons in Awake; the first icon listed for a class
    /// wins.
    /// </summary>
    public Dictionary<int, BattleIcon> IconsDictionary = new Dictionary<int, BattleIcon>();

    public List<MagicSkill> SkillList = new List<MagicSkill>();

    string LogText = String.Empty;

    /// <summary>
    /// Keyed by spell ID. DecideEnemySkill picks a key in 1..Count, so the IDs must be exactly 1 to
    /// Count or the lookup throws.
    /// </summary>
    public Dictionary<int, SpellStatus> EnemySkills = new Dictionary<int, SpellStatus>();
    /// <summary>
    /// The enemy spell UpdateSkills waits to afford; it is rerolled after each enemy cast.
    /// </summary>
    ObscuredInt NextEnemySkillID = 1;
    /// <summary>
    /// Fill ratio (mana divided by price) that an enemy spell needs to be castable; 1 means the
    /// full price is available.
    /// </summary>
    ObscuredFloat MinCastFill = 1;

    ObscuredBool TutorialPassed = false;

    /// <summary>
    /// Static, so it outlives the scene; Start resets both. HasFilledSkill is only ever set true
    /// afterwards, while EnemyCanCast is recomputed on every UpdateSkills.
    /// </summary>
    public static ObscuredBool HasFilledSkill = false;
    public static ObscuredBool EnemyCanCast = false;

    /// <summary>
    /// Multiplies Time.deltaTime in the card slide loops; with timeOfTravel 5 a slide ends after
    /// about 5 / 15 ≈ 0.33 s of summed frame time.
    /// </summary>
    public static float OffsetSpeed = 15;
    public static Vector3 OffsetPosition = new Vector3(0, -100, 0);

    /// <summary>
    /// Time of the last queue check in FixedUpdate, used to run it at most every 0.1 s.
    /// </summary>
    float lastTime;

    /// <summary>
    /// True while InterchangeIcons is running, so FixedUpdate never starts a second copy over the
    /// same queue.
    /// </summary>
    public bool InterchangeWork;

    int x = 0;

    #region Raid
    [Serializable]
    public struct RaidData {
        public DraftCard MyCard;
        public DraftCard EnemyCard;

        public GameObject RootMyTeam;
        public GameObject RootEnemyTeam;
    }
    public RaidData RaidController = new RaidData();
    /// <summary>
    /// Each hero's power as a percentage of the strongest hero in its group (0 to 100), built by
    /// GetPowerHeroes and turned into stars by AddProfile. Only HeroesStarCount is cleared on
    /// rebuild.
    /// </summary>
    Dictionary<Hero, float> HeroesStarCount = new Dictionary<Hero, float>();
    Dictionary<Hero, float> EnemyStarCount = new Dictionary<Hero, float>();
    #endregion

    /// <summary>
    /// Local positions of the first eight friendly cards created.
    /// </summary>
    public List<Vector3> InitCardPositions = new List<Vector3>();

    /// <summary>
    /// Cards waiting to be removed, taken in order from index 0 by InterchangeIcons.
    /// </summary>
    public List<BattleProfile> TempProfiles = new List<BattleProfile>();

    /// <summary>
    /// Heroes waiting for a free card slot; one per side is placed for each removed card while a
    /// slot is free.
    /// </summary>
    public List<HeroAI> FriendReserveProfiles = new List<HeroAI>();

    public List<HeroAI> EnemyReserveProfiles = new List<HeroAI>();

    /// <summary>
    /// Slots freed by removed cards. AddProfile consumes one when it places a reserve hero there.
    /// </summary>
    public List<Vector3> EmptyFriendPos = new List<Vector3>();
    public List<Vector3> EmptyEnemyPos = new List<Vector3>();
    #endregion

    #region Properties
    public Vector2 SpellPosition {
        get { return SpellCastPosition; }
        set { SpellCastPosition = value; }
    }

    public bool IsReady {
        get { return SpellReady; }
        set { SpellReady = value; }
    }
    #endregion

    #region MonoBehaviour
    /// <summary>
    /// PVP and Rush battles get background 2; otherwise an even IslandID gives 1 and an odd one
    /// gives 3, e.g. island 4 → 1 and island 5 → 3.
    /// </summary>
    void Awake() {
        if (Instance == null) {
            Instance = this;
            BattleBeginTime = Time.time;

            if (StaticContent.Instance != null) {
                StaticContent.Instance.ShowInterface(false);
            }
            LoadBattleIcons();

            if (MainController.CurrentBattle == BattleType.PVPClan || MainController.CurrentBattle == BattleType.PVPLeague  || 
                MainController.CurrentBattle == BattleType.Rush) {
                CreateBackground(2);
            } else if (WorldController.IslandID % 2 == 0) {
                CreateBackground(1);
            } else {
                CreateBackground(3);
            }
        }
    }

    /// <summary>
    /// The statics are reset here because they keep their values from the previous battle. Enemy
    /// spells are loaded and the first one chosen before UpdateSkills, which compares fills against
    /// NextEnemySkillID.
    /// </summary>
    void Start() {
        MainController.InBattle = true;
        HasFilledSkill = false;
        EnemyCanCast = false;
        if (MainController.CurrentBattle == BattleType.PVPClan || MainController.CurrentBattle == BattleType.PVPLeague ||
            MainController.CurrentBattle == BattleType.Rush) {
            LoadEnemySpells();
            DecideEnemySkill();
        }
        LoadIcons();
        UpdateSkills();
        RaidController.RootEnemyTeam.SetActive(false);
    }

    /// <summary>
    /// A faction with no sprite leaves that flag's current sprite in place.
    /// </summary>
    public void SetFlags(int faction1, int faction2) {
        
        Sprite s1 = Storage.Instance.getProfile(faction1);
        if (s1 != null) {
            Flag1.sprite = s1;
            Flag1.SetNativeSize();
        }
        
        Sprite s2 = Storage.Instance.getProfile(faction2);
        if (s2 != null) {
            Flag2.sprite = s2;
            Flag2.SetNativeSize();
        }
    }

    /// <summary>
    /// Any id other than 2 or 3 falls back to Background1Prefab. After SetParent keeps the world
    /// scale, the prefab's own localScale is applied again.
    /// </summary>
    public void CreateBackground(int id) {
        GameObject BG = Background1Prefab;
        if (id == 1) {
            BG = Background1Prefab;
        } else if (id == 2) {
            BG = Background2Prefab;
        } else if (id == 3) {
            BG = BackgroundWinterPrefab;
        }

        GameObject obj = Instantiate(BG, Vector3.zero, Quaternion.identity);
        obj.transform.SetParent(BackgroundRoot);
        obj.transform.localScale = BG.transform.localScale;
    }

    /// <summary>
    /// StartCoroutine runs InterchangeIcons up to its first yield at once, so InterchangeWork is
    /// already true by the next check.
    /// </summary>
    void FixedUpdate() {
        if (Time.time - lastTime >= 0.1f) {
            lastTime = Time.time;

            if (TempProfiles.Count > 0 && !InterchangeWork) {
                StartCoroutine(InterchangeIcons());
            }
        }
    }

    /// <summary>
    /// Rebuilds the enemy spell table with every fill at 0; Add throws if two stats share an ID.
    /// </summary>
    void LoadEnemySpells() {
        EnemySkills = new Dictionary<int, SpellStatus>();
        Dictionary<int, MagicSkillStat> StatDictionary = BalanceController.Instance.getEnemyMagic();
        foreach (KeyValuePair<int, MagicSkillStat> pair in StatDictionary) {
            SpellStatus status = new SpellStatus();
            status.ID = pair.Value.ID;
            status.SpellPrice = pair.Value.ActivationPrice;
            status.fill = 0;
            EnemySkills.Add(status.ID, status);
        }
    }

    public void SetPlayerName(string n) {
        Player1Label.text = n;
    }

    public void SetEnemyName(string n) {
        Player2Label.text = n;
    }
    #endregion

    #region Initialize
    void LoadBattleIcons() {
        foreach (BattleIcon icon in HeroIcons) {
            if (!IconsDictionary.ContainsKey(icon.BasicClass)) {
                IconsDictionary.Add(icon.BasicClass, icon);
            }
        }
    }

    /// <summary>
    /// Returns null for a class that has no icon.
    /// </summary>
    public BattleIcon GetHeroIcon(int basic_class) {
        if (IconsDictionary.ContainsKey(basic_class)) {
            return IconsDictionary[basic_class];
        }
        return null;
    }
    #endregion

    #region Damage Label
    /// <summary>
    /// Moves the origin from the screen's corner to its centre without scaling, e.g. on 1920x1080
    /// the point (960, 540) becomes (0, 0) and (0, 0) becomes (-960, -540).
    /// </summary>
    Vector2 ScreenPosToCanvas(Vector3 pos) {
        float x = (pos.x - Screen.width * 0.5f);
        float y = (pos.y - Screen.height * 0.5f);

        return new Vector2(x, y);
    }

    Vector2 WorldPosToCanvas(Vector3 pos) {

        Vector3 screenPoint = FightController.CurrentCamera.WorldToScreenPoint(pos);

        return ScreenPosToCanvas(screenPoint);
    }

    /// <summary>
    /// A Crit uses InfoLabelPrefab, tinted CritColor1 for team 0 and CritColor2 for any other team;
    /// every other type uses MissLabel with its own colour.
    /// </summary>
    public void ShowDamageLabel(HeroAI hero, MsgType type, string text) {
        Vector2 pos = WorldPosToCanvas(hero.transform.position);

        GameObject obj = null;
        if (type == MsgType.Crit) {
            obj = Instantiate(InfoLabelPrefab, pos, Quaternion.identity);
            obj.GetComponent<DamageLabel>().SetText(text);
            if (hero.TeamID == 0) {
                obj.GetComponent<DamageLabel>().SetColor(CritColor1);
            } else {
                obj.GetComponent<DamageLabel>().SetColor(CritColor2);
            }
        } else {
            obj = Instantiate(MissLabel, pos, Quaternion.identity);
            obj.GetComponent<DamageLabel>().SetText(text);
        }

        obj.GetComponent<DamageLabel>().currentType = type;

        if (obj != null) {
            obj.transform.SetParent(MessageParent.transform);
            // Set after parenting so the point is relative to MessageParent; the label appears 150
            // units above the hero's canvas position.
            obj.transform.localPosition = pos + new Vector2(0, 150);
            obj.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// A static green label showing hero.ID, parented 4 units above the hero so it moves with it.
    /// </summary>
    public void ShowIDLabel(HeroAI hero) {
        Vector2 pos = hero.transform.position;
        GameObject obj = Instantiate(InfoLabel3D, pos, Quaternion.identity);
        obj.GetComponent<DamageLabel>().SetText(hero.ID.ToString());
        obj.GetComponent<DamageLabel>().dynamic = false;
        obj.GetComponent<DamageLabel>().SetColor(Color.green);

        obj.transform.SetParent(hero.transform);
        obj.transform.localPosition = new Vector2(0f, 4f);
        obj.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// The bar is parented 3.5 units above the hero; the caller keeps the returned object.
    /// </summary>
    public GameObject ShowHPLine(HeroAI hero) {
        Vector2 pos = hero.transform.position;
        GameObject obj = Instantiate(HealthLinePrefab, pos, Quaternion.identity);
        obj.transform.SetParent(hero.transform);
        obj.transform.localPosition = new Vector2(0f, 3.5f);

        return obj;
    }
    #endregion

    #region Cast interaction
    /// <summary>
    /// UI raycast at the mouse that returns the screen position of the first hit named "CastArea",
    /// or (0, 0) when nothing matches. That result cannot be told apart from a real hit at the
    /// screen corner.
    /// </summary>
    Vector3 GetPointOnScreen() {
        PointerEventData pointerData = new PointerEventData(EventSystem.current);
        pointerData.position = Input.mousePosition;

        List<RaycastResult> raycastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, raycastResults);
        foreach (RaycastResult result in raycastResults) {
            if (result.gameObject.name == "CastArea") {
                return result.screenPosition;
            }
        }
        return Vector2.zero;
    }
    #endregion

    #region Spells
    /// <summary>
    /// Single-target spells (TargetNumber 1) use sprite variant 0 and others variant 1. After
    /// SetNativeSize, the Lightning button's x is set to the fixed value for its variant.
    /// </summary>
    public void LoadIcons() {
        foreach (MagicSkill skill in SkillList) {
            MagicSkillStat stat = BalanceController.GetMagicStat(skill.ID);
            Sprite s;
            if (stat.TargetNumber == 1) {
                s = BattleStorage.Instance.GetSkillSprite(stat.ID, 0);
            } else {
                s = BattleStorage.Instance.GetSkillSprite(stat.ID, 1);
            }

            Image im = skill.gameObject.GetComponent<Image>();
            im.sprite = s;
            im.SetNativeSize();

            if (skill.ID == Enums.BattleSpellType.Lightning) {
                Vector3 buttonPos = im.gameObject.transform.localPosition;
                if (stat.TargetNumber == 1) {
                    buttonPos.x = -380.4f;
                } else {
                    buttonPos.x = -375.2f;
                }
                im.gameObject.transform.localPosition = buttonPos;
            }
        }
    }

    /// <summary>
    /// A player skill's fill is crystals divided by price, e.g. 30 crystals for a price of 40 give
    /// 0.75. Values above 1 pass through to SetFill unchanged.
    /// </summary>
    public void UpdateSkills() {
        foreach (MagicSkill skill in SkillList) {
            if (skill.GetSkillStat() != null) {
                FightCounter counter = FightController.Instance.getCounter(ResType.Crystals);
                float fill = (float)counter.Amount / skill.GetSkillStat().ActivationPrice;
                skill.SetFill(fill);
                if (fill >= 1) {
                    HasFilledSkill = true;
                }
            }
        }
        // Advances the tutorial at most once: when tutorial step 5 is showing, some skill is
        // affordable and at least 3 s have passed since Awake.
        if (HasFilledSkill && TutorialController.InProgress && !TutorialPassed && (Time.time - BattleBeginTime) >= 3 && TutorialController.Step == 5) {
            TutorialPassed = true;
            TutorialController.Instance.BeginStep(6);
        }

        // Every enemy spell's fill is refreshed, but only the chosen NextEnemySkillID can make
        // EnemyCanCast true. The enemy therefore casts on the first update where it can pay for
        // that spell.
        if (MainController.CurrentBattle == BattleType.PVPLeague || MainController.CurrentBattle == BattleType.PVPClan ||
            MainController.CurrentBattle == BattleType.Rush) {
            Boolean can_cast = false;
            foreach (KeyValuePair<int, SpellStatus> pair in EnemySkills) {
                FightCounter counter = FightController.Instance.getCounter(ResType.EnemyMana);
                float fill = (float)counter.Amount / pair.Value.SpellPrice;
                pair.Value.fill = fill;

                if (fill >= MinCastFill && (NextEnemySkillID == pair.Value.ID)) {
                    can_cast = true;
                }
            }
            EnemyCanCast = can_cast;

            if (EnemyCanCast) {
                InvokeEnemyMagic();
            }
        }
    }

    /// <summary>
    /// Rechecks the stored fill, fetches the stat, casts through EnemySpellBegin, which spends the
    /// mana, and then rolls the next spell.
    /// </summary>
    public void InvokeEnemyMagic() {
        if (EnemySkills.ContainsKey(NextEnemySkillID)) {
            SpellStatus status = EnemySkills[NextEnemySkillID];
            if (status.fill >= MinCastFill) {
                int spell_id = NextEnemySkillID;
                FightCounter counter = FightController.Instance.getCounter(ResType.EnemyMana);

                MagicSkillStat stat = BalanceController.GetEnemyMagicStat(spell_id);

                EnemySpellBegin(stat);
                DecideEnemySkill();
            }
        }
    }

    public void DecideEnemySkill() {
        if (EnemySkills.Count > 0) {
            // Random.Range with ints excludes its maximum, so with 3 spells this picks 1, 2 or 3.
            int ran = UnityEngine.Random.Range(1, EnemySkills.Count + 1);
            SpellStatus skill = EnemySkills[ran];
            NextEnemySkillID = skill.ID;
        }
    }

    /// <summary>
    /// The stat is stored even when crystals are short; only an affordable spell spends them,
    /// attacks, and completes tutorial step 6.
    /// </summary>
    public void SpellBegin(MagicSkillStat magic_stat) {
        CurrentMagic = magic_stat;
        FightCounter counter = FightController.Instance.getCounter(ResType.Crystals);
        if (counter.Amount >= magic_stat.ActivationPrice) {
            FightController.Instance.SpendMagic(ResType.Crystals, magic_stat.ActivationPrice);
            RandomAttack(magic_stat, true);

            if (TutorialController.InProgress) {
                if (TutorialController.Step == 6) {
                    TutorialController.Instance.FinishStep(6);
                }
            }
        }
    }

    public void EnemySpellBegin(MagicSkillStat magic_stat) {
        EnemyMagic = magic_stat;
        FightCounter counter = FightController.Instance.getCounter(ResType.EnemyMana);
        if ((float)counter.Amount >= magic_stat.ActivationPrice) {
            FightController.Instance.SpendMagic(ResType.EnemyMana, magic_stat.ActivationPrice);
            RandomAttack(magic_stat, false);
        }
    }

    /// <summary>
    /// A negative spell cast by the player hits enemies and a positive one hits friends; for enemy
    /// casts the sides swap. Each non-null target gets its own spell, staggered by 0.2 s, e.g.
    /// three targets cast at 0, 0.2 and 0.4 s. Null entries are skipped without adding delay.
    /// </summary>
    public void RandomAttack(MagicSkillStat magic_stat, bool myattack) {
        int count = magic_stat.TargetNumber;

        List<HeroAI> targets = new List<HeroAI>();

        if (myattack) {
            if (magic_stat.Positive == false) {
                targets = FightController.Instance.getRandomEnemy(count);
            } else {
                targets = FightController.Instance.GetFriendTargets(count);
            }
        } else {
            if (magic_stat.Positive == false) {
                targets = FightController.Instance.GetFriendTargets(count);
            } else {
                targets = FightController.Instance.getRandomEnemy(count);
            }
        }
        float delay = 0;
        foreach (HeroAI hero in targets) {
            if (hero != null) {
                FollowEnemy = true;
                SpellPrefab = BattleStorage.Instance.GetSpell(magic_stat.ID);
                SpellInput input = new SpellInput();
                input.SpellPrefab = SpellPrefab;
                input.targetEnemy = hero;
                input.delay = delay;
                input.Cost = magic_stat.ActivationPrice;
                if (myattack) {
                    input.PlayerAttack = true;
                } else {
                    input.PlayerAttack = false;
                }
                delay += 0.2f;
                StartCoroutine("InitSpell", input);
            }
        }
    }

    /// <summary>
    /// SpellPrepared and SpellReady are cleared after every single cast, not once per RandomAttack.
    /// </summary>
    public IEnumerator InitSpell(SpellInput SpellInfo) {
        yield return new WaitForSeconds(SpellInfo.delay);
        CastSpell(SpellInfo);
        SpellPrepared = false;
        SpellReady = false;
    }

    /// <summary>
    /// The spell spawns at the target hero's current position and aims at that same point. Its stat
    /// comes from CurrentMagic or EnemyMagic as they stand now.
    /// </summary>
    public void CastSpell(SpellInput SpellInfo) {
        Vector2 src = SpellInfo.targetEnemy.transform.position;
        Vector2 target = src;
        Vector2 target_pos = src;

        CurrentSpell = Instantiate(SpellInfo.SpellPrefab, target_pos, Quaternion.identity);
        MagicSpell spell = CurrentSpell.GetComponent<MagicSpell>();
        if (SpellInfo.PlayerAttack) {
            spell.SetMagicStat(CurrentMagic);
        } else {
            spell.SetMagicStat(EnemyMagic);
        }
        AudioSource source = CurrentSpell.GetComponent<AudioSource>();
        if (source != null) {
            source.volume = MainController.SoundVolume;
        }
        spell.SetTarget(target);

        spell.SetTargetHero(SpellInfo.targetEnemy);
    }
    #endregion

    #region Ending
    /// <summary>
    /// Copies the hero's combat counters into a BattleStatistic and passes it to BattleController
    /// under the hero's team.
    /// </summary>
    public void AddBattleLog(HeroAI hero) {
        Hero h = hero.GetHeroProfile();
        BattleStatistic stat = new BattleStatistic();
        stat.hero = h;
        stat.Hits = (int)hero.AttackCount;
        stat.Damage = (float)hero.DamageDeal;
        stat.MissDamage = (float)hero.MissDamageDeal;
        stat.FatDamage = (float)hero.FatDamageDeal;
        stat.DamageTaken = (float)hero.DamageTaken;
        stat.MyMiss = (float)hero.MyMiss;
        stat.HealthLeft = hero.Health;
        stat.TeamID = (int)hero.TeamID;

        BattleController.Instance.AddAnalytic(stat, hero.TeamID);
    }

    public void AddPlayerLog() {
    }

    public void ShowLog() {
    }
    #endregion

    #region Spell Casting
    /// <summary>
    /// The source shares user_target's x, so the direction is vertical. A target below
    /// SpellPosition.y lands on the ground line at the same x, e.g. height 5.22 gives distance 8
    /// and target (3, 1) gives (3, -2.78). A target at exactly that height normalises to zero and
    /// returns the source.
    /// </summary>
    Vector2 GetSpellTarget(Vector2 user_target) {
        Vector2 source = GetSpellSource(user_target);
        float distance = Mathf.Abs(source.y - GroundPosition.y);
        Vector2 v = user_target - source;
        v.Normalize();
        return source + v * distance;
    }

    Vector2 GetSpellSource(Vector2 input) {
        return new Vector2(input.x, SpellPosition.y);
    }

    #endregion

    #region Coroutines
    /// <summary>
    /// For each queued card, finds its side, slides it down to y -100, saves that lowered position
    /// as a free slot, destroys it and drops it from its list. A card on neither list is only
    /// dequeued. The saved slot is where AddProfile spawns the reserve card before WakeUpIcon lifts
    /// it to y 5.
    /// </summary>
    public IEnumerator InterchangeIcons() {
        float timeOfTravel = 5; //time after object reach a target place 
        float currentTime = 0; // actual floting time 
        while (TempProfiles.Count > 0) {
            InterchangeWork = true;

            if (FriendlyProfiles.Contains(TempProfiles[0])) {
                RectTransform Profile = TempProfiles[0].gameObject.GetComponent<RectTransform>();
                Vector3 OldPosition = Profile.localPosition;
                Vector3 NewPosition = new Vector3(Profile.localPosition.x, -100);

                while (currentTime <= timeOfTravel && Profile != null) {

                    currentTime += Time.deltaTime * OffsetSpeed;

                    float normalizedValue = currentTime / timeOfTravel; // we normalize our time 

                    Profile.anchoredPosition = Vector3.Lerp(OldPosition, NewPosition, normalizedValue);

                    yield return new WaitForSeconds(0.01f); //don't forgot to add little delay (in this case it's too fast so be careful)

                }

                // Reset so the next card's slide starts from zero.
                currentTime = 0;

                EmptyFriendPos.Add(TempProfiles[0].transform.localPosition);
                Destroy(TempProfiles[0].gameObject);

                FriendlyProfiles.Remove(TempProfiles[0]);

            } else if (EnemyProfiles.Contains(TempProfiles[0])) {

                RectTransform Profile = TempProfiles[0].gameObject.GetComponent<RectTransform>();
                Vector3 OldPosition = Profile.localPosition;
                Vector3 NewPosition = new Vector3(Profile.localPosition.x, -100);

                while (currentTime <= timeOfTravel && Profile != null) {

                    currentTime += Time.deltaTime * OffsetSpeed;

                    float normalizedValue = currentTime / timeOfTravel; // we normalize our time 

                    Profile.anchoredPosition = Vector3.Lerp(OldPosition, NewPosition, normalizedValue);

                    yield return new WaitForSeconds(0.01f); //don't forgot to add little delay (in this case it's too fast so be careful)

                }

                currentTime = 0;

                EmptyEnemyPos.Add(TempProfiles[0].transform.localPosition);
                Destroy(TempProfiles[0].gameObject);

                EnemyProfiles.Remove(TempProfiles[0]);
            }

            // At most one reserve hero per side is placed per removed card, and only while a free
            // slot exists.
            if (FriendReserveProfiles.Count > 0 && EmptyFriendPos.Count > 0) {
                AddProfile(FriendReserveProfiles[0], EmptyFriendPos[0], true);
                FriendReserveProfiles.RemoveAt(0);
            }

            if (EnemyReserveProfiles.Count > 0 && EmptyEnemyPos.Count > 0) {
                AddProfile(EnemyReserveProfiles[0], EmptyEnemyPos[0], true);
                EnemyReserveProfiles.RemoveAt(0);
            }

            // Dequeued last, so cards added to TempProfiles during the run are handled before
            // InterchangeWork is cleared.
            TempProfiles.RemoveAt(0);
        }
        InterchangeWork = false;
    }
    #endregion

    #region Profiles
    /// <summary>
    /// Sorts with Hero.StarsComparer and divides each hero's power by the last one's, so the
    /// comparer must put the strongest last, e.g. max 500 and hero 400 give 80. Each group needs at
    /// least one hero, and Add throws if the same Hero is rated twice.
    /// </summary>
    public void GetPowerHeroes(bool Enemy, bool Raid = false) {
        HeroesStarCount.Clear();

        List<Hero> AllHeroes = new List<Hero>();
        List<Hero> SortedHeroes = new List<Hero>();

        if (Enemy) {
            AllHeroes.AddRange(OnlineBuffer.Instance.EnemyTeam);
        } else {

            AllHeroes.AddRange(MainController.CurrentBattle == BattleType.Raid ? FightController.Instance.RaidHeroes : Player.Instance.AllHeroes);

        }

        // An alias, not a copy, so the sort below reorders AllHeroes itself.
        SortedHeroes = AllHeroes;

        // For the player's side of a raid, each raid member's units are rated against that
        // member's strongest unit, then the player's BattleHeroes against theirs.
        if (Raid && !Enemy) {
            SortedHeroes = new List<Hero>();

            foreach (KeyValuePair<int, PersonalRaidUser> item in OnlineBuffer.Instance.RaidMembers) {
                SortedHeroes.Clear();
                SortedHeroes.AddRange(item.Value.GetAllUnits());

                SortedHeroes.Sort(Hero.StarsComparer);

                float MaxPower = SortedHeroes[SortedHeroes.Count - 1].GetPowerHero();

                for (int i = SortedHeroes.Count - 1; i >= 0; i--) {
                    float CurrentPower = SortedHeroes[i].GetPowerHero();

                    float Percents = (CurrentPower / MaxPower);

                    HeroesStarCount.Add(SortedHeroes[i], Percents * 100);
                }
            }

            SortedHeroes.Clear();
            SortedHeroes.AddRange(Player.Instance.BattleHeroes);

            SortedHeroes.Sort(Hero.StarsComparer);

            float MaxPower1 = SortedHeroes[SortedHeroes.Count - 1].GetPowerHero();

            for (int i = SortedHeroes.Count - 1; i >= 0; i--) {
                float CurrentPower = SortedHeroes[i].GetPowerHero();

                float Percents = (CurrentPower / MaxPower1);

                HeroesStarCount.Add(SortedHeroes[i], Percents * 100);
            }
        } else {
            SortedHeroes.Sort(Hero.StarsComparer);

            float MaxPower = SortedHeroes[SortedHeroes.Count - 1].GetPowerHero();

            for (int i = SortedHeroes.Count - 1; i >= 0; i--) {
                float CurrentPower = SortedHeroes[i].GetPowerHero();

                float Percents = (CurrentPower / MaxPower);

                if (Enemy) {
                    EnemyStarCount.Add(SortedHeroes[i], Percents * 100);
                } else {
                    HeroesStarCount.Add(SortedHeroes[i], Percents * 100);
                }
            }
        }
        // Writes the list back to its source: sorted as rated, except a raid's roster, which is
        // rated member by member and comes back as it was.
        if (Enemy) {
            OnlineBuffer.Instance.EnemyTeam = AllHeroes;
        } else {
            if (MainController.CurrentBattle == BattleType.Raid) {
                FightController.Instance.RaidHeroes = AllHeroes;
            } else {
                Player.Instance.AllHeroes = AllHeroes;
            }
        }
    }

    /// <summary>
    /// Pauses the game with timeScale 0 before filling a card. The enemy card gets fixed labels; a
    /// friendly card needs a non-null UserData, and a null name or clan shows as empty.
    /// </summary>
    public void CreateAddRaidCard(
        bool Enemy, int AllWave, int CurrentWave, float Strength, float Damage, RushUser UserData = null) {

        Time.timeScale = 0;
        if (Enemy) {
            RaidController.EnemyCard.SetInfo(AllWave, CurrentWave, "BANDITS", "NPC", Strength, Damage);
        } else {
            RaidController.MyCard.SetInfo(AllWave, CurrentWave, 
                UserData.UserName != null ? UserData.UserName : string.Empty,
                UserData.ClanName != null ? UserData.ClanName : string.Empty, 
                Strength, Damage);
        }
    }

    /// <summary>
    /// Slides a card from where it is up to y 5, the resting height of both card rows, and stops
    /// early if the card is destroyed.
    /// </summary>
    IEnumerator WakeUpIcon(RectTransform TempProfile) {
        float timeOfTravel = 5; //time after object reach a target place 
        float currentTime = 0; // actual floting time 
        RectTransform Profile = TempProfile;
        Vector3 OldPosition = Profile.localPosition;
        Vector3 NewPosition = new Vector3(Profile.localPosition.x, 5);

        while (currentTime <= timeOfTravel && Profile != null) {

            currentTime += Time.deltaTime * OffsetSpeed;

            float normalizedValue = currentTime / timeOfTravel; // we normalize our time 

            Profile.anchoredPosition = Vector3.Lerp(OldPosition, NewPosition, normalizedValue);

            yield return new WaitForSeconds(0.01f); //don't forgot to add little delay (in this case it's too fast so be careful)
        }
    }

    /// <summary>
    /// A null hero is ignored. The star table for a side is built the first time it is empty. A
    /// normal card goes to the next slot counted from the row's current size, and a reserve card
    /// goes to InitPosition, which is then removed from the free slots.
    /// </summary>
    public void AddProfile(HeroAI hero, Vector3 InitPosition, bool ReserveHero = false) {

        int BonusForHero = 0;

        if (hero != null) {
            if (hero.TeamID == 0) {
                if (HeroesStarCount.Count == 0) { GetPowerHeroes(false, MainController.CurrentBattle == BattleType.Raid); }

                Vector2 pos = LeftProfilePos;
                pos.x += FriendlyProfiles.Count * ProfileOffset;
                GameObject obj = Instantiate(FriendProfilePrefab, pos, Quaternion.identity);
                obj.transform.SetParent(CharacterPanel.transform);

                if (!ReserveHero) {

                    obj.transform.localPosition = pos;

                } else {

                    obj.transform.localPosition = InitPosition;

                    EmptyFriendPos.Remove(InitPosition);

                }

                obj.transform.localScale = FriendProfilePrefab.transform.localScale;
                BattleProfile profile = obj.GetComponent<BattleProfile>();
                profile.SetHero(hero);
                FriendlyProfiles.Add(profile);

                int Stars = 0;

                // Stars from the percentage: 92+ → 6, 80 → 5, 70 → 4, 55 → 3, 40 → 2, 20 → 1,
                // below 20 → 0, e.g. 75 gives 4. The indexer throws if the hero was not rated.
                if (HeroesStarCount[hero.CurrentHero] >= 92) {
                    Stars = 6;
                } else if (HeroesStarCount[hero.CurrentHero] < 92 && HeroesStarCount[hero.CurrentHero] >= 80) {
                    Stars = 5;
                } else if (HeroesStarCount[hero.CurrentHero] < 80 && HeroesStarCount[hero.CurrentHero] >= 70) {
                    Stars = 4;
                } else if (HeroesStarCount[hero.CurrentHero] < 70 && HeroesStarCount[hero.CurrentHero] >= 55) {
                    Stars = 3;
                } else if (HeroesStarCount[hero.CurrentHero] < 55 && HeroesStarCount[hero.CurrentHero] >= 40) {
                    Stars = 2;
                } else if (HeroesStarCount[hero.CurrentHero] < 40 && HeroesStarCount[hero.CurrentHero] >= 20) {
                    Stars = 1;
                } else {
                    Stars = 0;
                }

                profile.SetStars(Stars);

                if (InitCardPositions.Count < 8) {
                    InitCardPositions.Add(obj.transform.localPosition);
                }

                if (ReserveHero) {
                    StartCoroutine(WakeUpIcon(obj.GetComponent<RectTransform>()));
                }
            } else {
                if (EnemyStarCount.Count == 0) { GetPowerHeroes(true); }

                Vector2 pos = RightProfilePos;
                pos.x -= EnemyProfiles.Count * ProfileOffset;

                Quaternion spawnRot = Quaternion.identity;
                // Enemy cards are turned 180° about y to face the other way.
                spawnRot.eulerAngles = new Vector3(0f, 180f, 0f);

                GameObject obj = Instantiate(EnemyProfilePrefab, pos, spawnRot);
                obj.transform.SetParent(CharacterPanel.transform);

                if (!ReserveHero) {

                    obj.transform.localPosition = pos;

                } else {

                    obj.transform.localPosition = InitPosition;

                    EmptyEnemyPos.Remove(InitPosition);

                }

                obj.transform.localScale = EnemyProfilePrefab.transform.localScale;
                BattleProfile profile = obj.GetComponent<BattleProfile>();
                profile.SetHero(hero);
                EnemyProfiles.Add(profile);

                int Stars = 0;

                if (EnemyStarCount[hero.CurrentHero] >= 92) {
                    Stars = 6;
                } else if (EnemyStarCount[hero.CurrentHero] < 92 && EnemyStarCount[hero.CurrentHero] >= 80) {
                    Stars = 5;
                } else if (EnemyStarCount[hero.CurrentHero] < 80 && EnemyStarCount[hero.CurrentHero] >= 70) {
                    Stars = 4;
                } else if (EnemyStarCount[hero.CurrentHero] < 70 && EnemyStarCount[hero.CurrentHero] >= 55) {
                    Stars = 3;
                } else if (EnemyStarCount[hero.CurrentHero] < 55 && EnemyStarCount[hero.CurrentHero] >= 40) {
                    Stars = 2;
                } else if (EnemyStarCount[hero.CurrentHero] < 40 && EnemyStarCount[hero.CurrentHero] >= 20) {
                    Stars = 1;
                } else {
                    Stars = 0;
                }

                profile.SetStars(Stars);

                if (ReserveHero) {
                    StartCoroutine(WakeUpIcon(obj.GetComponent<RectTransform>()));
                }
            }
        }
    }

    /// <summary>
    /// The bar fractions are taken before HP is clamped at 0, so SetProgress can get a negative
    /// value. The clamp writes 0 back to FightController, and the text truncates, e.g. 99.7 shows
    /// as 99.
    /// </summary>
    public void UpdateUI() {
        float friendFraction = (float)FightController.FriendHP / FightController.FriendHPInitial;
        HPBar1.SetProgress(friendFraction);

        float enemyFraction = (float)FightController.EnemyHP / FightController.EnemyHPInitial;
        HPBar2.SetProgress(enemyFraction);

        if (FightController.FriendHP < 0) {
            FightController.FriendHP = 0;
        }

        if (FightController.EnemyHP < 0) {
            FightController.EnemyHP = 0;
        }

        Hp1Status.text = string.Empty + (int)FightController.FriendHP + "/" + (int)FightController.FriendHPInitial;
        Hp2Status.text = string.Empty + (int)FightController.EnemyHP + "/" + (int)FightController.EnemyHPInitial;

        foreach (BattleProfile player in FriendlyProfiles) {
            player.UpdateInfo();
        }

        foreach (BattleProfile enemy in EnemyProfiles) {
            enemy.UpdateInfo();
        }
    }

    public void ToMainScene() {
        StartCoroutine("UnloadBattleScene");
    }

    /// <summary>
    /// Waits one frame, unloads the scene named "battle", then asks MainController to open the main
    /// scene.
    /// </summary>
    public IEnumerator UnloadBattleScene() {
        yield return null;
        UnityEngine.SceneManagement.SceneManager.UnloadScene("battle");
        MainController.Instance.OpenMainScene();
    }
    #endregion

    public void UpdateLoading() {
        if (SceneLoadingProgress != null && !SceneLoadingProgress.isDone) {
            
        }
    }

    /// <summary>
    /// Does nothing when no MainController instance exists.
    /// </summary>
    public void CloseBattle() {
        if (MainController.Instance != null) {
            ToMainScene();
        }
    }

    /// <summary>
    /// Data for one delayed cast, built per target by RandomAttack and read by CastSpell after
    /// InitSpell's wait.
    /// </summary>
    public class SpellInput {
        public GameObject SpellPrefab;
        public HeroAI targetEnemy;
        public float delay;
        public int Cost;
        public bool PlayerAttack = true;
    }
}
