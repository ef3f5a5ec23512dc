/*
 * Holds one science branch's texts, levels and choice, and a set of skills keyed by skill ID that
 * can be read by key or by position.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class BattleScienceBranch : MonoBehaviour
{
	
	public string SpellName;
	public string DescLeftShort;
	public string DescLeftLong;
	public string DescRightShort;
	public string DescRightLong;
	public ObscuredInt BranchID;
	public ObscuredInt Level=0;
	public ObscuredInt NeedLevel;
	public ObscuredInt Choice=0;
	public ObscuredInt DynamicID=0;
	public IndexedDictionary SkillList= new IndexedDictionary();
	
	public void AddSkill(BattleScienceSkill skill)
	{
		
		SkillList.Add((int)skill.ID,skill);
	}
	
	/// <summary>
	/// Returns null when no skill has that key, and GetSkillByIndex likewise returns null for an
	/// index outside 0 to Count-1.
	/// </summary>
	public BattleScienceSkill GetSkill(int key)
	{
		
		BattleScienceSkill result = null;
		
		if (SkillList.ContainsKey(key))
		{
			
			result = (BattleScienceSkill)SkillList[key];
			
		}
		
		return result;
		
	}

	public bool HasSkill(int id)
	{
		return SkillList.ContainsKey(id);
	}
	
	public BattleScienceSkill GetSkillByIndex(int index)
	{
		
		if(index>=0 && index<SkillList.Count)
		{
			return (BattleScienceSkill)SkillList.ElementAtIndex(index);
		}
		else
		{
			return null;
		}
		
	}
}
