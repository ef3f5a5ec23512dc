/*
 * A scene singleton turns inspector-filled prefab lists into lookup dictionaries on Awake and
 * serves weapons, spells, sounds, skill icons and battle music. Weapons and sounds are keyed by
 * GameObject name and spells by MagicSpell.SpellID. PlaySound and PlayRandomMusic instantiate
 * prefab copies under SoundRoot, taking their volumes from MainController.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleStorage : MonoBehaviour
{
    public static BattleStorage Instance = null;

    public Transform SoundRoot;
    public List<GameObject> WeaponList = new List<GameObject>();
    public Dictionary<string, GameObject> WeaponDictionary =  new Dictionary<string, GameObject>();
    public List<GameObject> SpellList = new List<GameObject>();
    public Dictionary<int,GameObject> SpellDictionary =  new Dictionary<int, GameObject>();
    public Dictionary<string, GameObject> SoundDictionary =  new Dictionary<string, GameObject>();
    public List<GameObject> SoundList = new List<GameObject>();
    List<GameObject> SoundPool = new List<GameObject>();
    public List<GameObject> MusicList = new List<GameObject>();
    public List<Sprite> SkillIcons1 = new List<Sprite>();
    public List<Sprite> SkillIcons2 = new List<Sprite>();
    public List<Sprite> SkillIcons3 = new List<Sprite>();
    public List<Sprite> SkillIcons4 = new List<Sprite>();

    public Camera battleCam;
    public AudioSource MusicSource;

    void Awake()
    {

        if (Instance == null)
        {
            Instance = this;
            LoadWeapons();
            LoadSounds();
        }
        else
        {
            // Destroy(this) removes only this component from a duplicate, not its GameObject.
            Destroy(this);
        }
       
        // Runs for duplicates too, so GatePanel must already exist; its camera stays the active
        // storage's.
        GatePanel.Instance.setCamera(Instance.battleCam);
    }

    void Start()
    {
        SoundController.Instance.PauseMusic();
        PlayRandomMusic();
    }



    /// <summary>
    /// ID picks one of four icon lists by spell type and type indexes into it; an unknown ID
    /// returns null, while a type outside the list throws.
    /// </summary>
    public Sprite GetSkillSprite(int ID,int type)
    {
        if(ID==Enums.BattleSpellType.Fireball)
        {
            return SkillIcons1[type];
        }
        if (ID == Enums.BattleSpellType.Ice)
        {
            return SkillIcons2[type];
        }
        if (ID == Enums.BattleSpellType.Lightning)
        {
            return SkillIcons3[type];
        }
        if (ID == Enums.BattleSpellType.ArrowWall)
        {
            return SkillIcons4[type];
        }

        return null;
    }





    /* SOUND */

    void LoadSounds()
    {
        foreach (var item in SoundList)
        {
            // Dictionary.Add throws on a repeated key, so every prefab in SoundList needs a
            // distinct name; the same holds below for WeaponList names and spell IDs.
            SoundDictionary.Add(item.name, item);
        }
    }



    /* WEAPON */

    void LoadWeapons()
    {
        foreach (var item in WeaponList)
        {
            WeaponDictionary.Add(item.name, item);

        }

        foreach (var item in SpellList)
        {

            // Spell prefabs without a MagicSpell component are skipped and can't be found by
            // GetSpell.
            MagicSpell ms = item.GetComponent<MagicSpell>();
            if (ms != null)
            {
                SpellDictionary.Add(ms.SpellID, item);
            }
        }
    }

    public GameObject GetWeapon(string key)
    {

        if (WeaponDictionary.ContainsKey(key))
        {

            return WeaponDictionary[key];

        }
        else
        {
            return null;
        }
    }

    public GameObject GetSpell(int ID)
    {

        if (SpellDictionary.ContainsKey(ID))
        {
            
            return SpellDictionary[ID];

        }
        else
        {
            return null;
        }
    }

    public void PlaySound(string key)
    {
        var sound = GetSound(key);
        if (sound != null)
        {
            // Each call spawns a new copy at the origin and keeps it in SoundPool; an unknown key
            // plays nothing.
            var obj = Instantiate(sound,Vector2.zero,Quaternion.identity);
            obj.GetComponent<AudioSource>().volume = MainController.SoundVolume;
            SoundPool.Add(obj);
            obj.transform.SetParent(SoundRoot);
        }
    } 

    public GameObject GetSound(string key)
    {
        if (SoundDictionary.ContainsKey(key))
        {
            return SoundDictionary[key];
        }
        else
        {
            return null;
        }
    }

    /* MUSIC */

    public void PlayRandomMusic()
    {
        float rnd = UnityEngine.Random.value;
        int sound_id = 0;
        // Random.value lies in [0, 1], so about half the draws pick track 0 and the rest pick
        // track 1 (0.73, for example, gives 1); MusicList needs at least two entries.
        if (rnd < 0.5f)
        {
            sound_id = 0;
        }
        else
        {
            sound_id = 1;
        }
        var sound = MusicList[sound_id];
        if (sound != null)
        {
            var obj = Instantiate(sound,Vector2.zero,Quaternion.identity);
            // MusicSource is replaced by the new copy's AudioSource each time this runs.
            MusicSource = obj.GetComponent<AudioSource>();
            MusicSource.volume = MainController.MusicVolume;
            obj.transform.SetParent(SoundRoot);
        }

    }
    
}
