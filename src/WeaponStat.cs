/*
 * Plain holder for a weapon's damage, heal amount and line. Heal and line are set apart from the
 * constructor.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
public class WeaponStat   {

    public ObscuredFloat Damage;
    public ObscuredFloat Heal;


    public ObscuredInt LineID;

    public WeaponStat(float damage){
        Damage = damage;
    }

    public void SetHeal(float heal) {
        Heal = heal;
    }

}
