/*
 * Plain data for a science skill, its costs and prerequisites, and two sets of spell stats; the
 * SpellStats constructor turns plain ints into ObscuredInt values.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class BattleScienceSkill
{
	
	public ObscuredInt ID;
	public ObscuredInt DynamicID;
	public ObscuredInt Level;
	public ObscuredInt NeedLevel;
	public ObscuredInt NeedDust;
	public ObscuredInt NeedUpgradeID;
	public ObscuredInt BranchID;
	public string Description;	
	public SpellStats Spell1;
	public SpellStats Spell2;
		
}

public class SpellStats
{
	public ObscuredInt ActivationPrice;
	public ObscuredInt Damage;
	public ObscuredInt TargetNumber;
	
	public SpellStats(int activation_price,int damage,int targets)
	{
		this.ActivationPrice=activation_price;
		this.Damage=damage;
		this.TargetNumber=targets;
	}
}
