/*
 * Holds a hit's owner team, hero, optional target and stats. It reports damage, heal and line from
 * the attached WeaponStat, or fallback values when no stats are set.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
public class Weapon : MonoBehaviour
{
   

	ObscuredBool targeted = false;
    public ObscuredInt OwnerID;
    public ObscuredInt HeroID;

    public ObscuredInt TargetID;
    ObscuredInt LineID;

    public ObscuredInt Type = 0;
    public ObscuredInt HitCount = 0;
    WeaponStat CurrentStat;
    public ObscuredBool Spell = false;




    ObscuredFloat TestATK = 50;

    public void SetOwner(int id, int heroID)
    {

        OwnerID = id;
        HeroID = heroID;
    }

    /// <summary>
    /// -1 means no stats have been set.
    /// </summary>
    public int GetLine()
    {
		if (CurrentStat != null) {
			return CurrentStat.LineID;
		}
        return -1;
    }

    public void SetStats(WeaponStat stat)
    {
        CurrentStat = stat;
    }


    public bool IsTargeted
    {
		get { 
			return targeted; 
		}
    }


    /// <summary>
    /// A stat damage of zero or less falls back to TestATK, which is 50. With no stats at all, the
    /// damage is 0.
    /// </summary>
    public ObscuredFloat Damage
    {
        get {
			if (CurrentStat != null) {
				if (CurrentStat.Damage <= 0) {
					return TestATK;
				} else {
					return CurrentStat.Damage;

				}
			}
			return 0;
        }
    }
    public ObscuredFloat Heal {
        get {
            if (CurrentStat != null) {
                return CurrentStat.Heal; 
            }
                return 0;
        }
    }
    /// <summary>
    /// Marks the weapon as targeted, so a spell only damages the hero whose instance ID equals id.
    /// </summary>
    public void SetDestination(int id) {
        TargetID = id;
        targeted = true;
    }
}
