using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Skill tree of one hero type. Skills are held in order, two per card (card k holds 2k and 2k+1);
/// Progress counts the cards unlocked. TotalEffect sums the player's chosen skills;
/// TotalEffectOpponent is the bonus given to other players' heroes of this type.
/// </summary>
public class SkillBranch
{
	public ObscuredInt ID;
	public string Name = string.Empty;
	public ObscuredInt Progress = 0;
	public IndexedDictionary SkillList = new IndexedDictionary();
	public BonusEffect TotalEffect = new BonusEffect();
	public BonusEffect TotalEffectOpponent = new BonusEffect();

	public void AddSkill(SkillUpgrade skill)
	{
		SkillList.Add((int)skill.ID, skill);
	}

	public int GetSkillCount()
	{
		return SkillList.Count;
	}

	/// <summary>
	/// Null outside the list.
	/// </summary>
	public SkillUpgrade getSkillOfIndex(int index)
	{
		return (SkillUpgrade)SkillList.ElementAtIndex(index);
	}

	public SkillUpgrade GetSkillByID(int id)
	{
		if (SkillList.ContainsKey(id))
			return (SkillUpgrade)SkillList[id];
		return null;
	}

	/// <summary>
	/// Rebuilds TotalEffect from the upgraded skills.
	/// </summary>
	public void UpdateTotalEffect()
	{
		TotalEffect.Clear();
		foreach (KeyValuePair<int, object> pair in SkillList)
		{
			SkillUpgrade skill = (SkillUpgrade)pair.Value;
			if (skill.Upgraded)
				TotalEffect.AddEffects(skill.GetEffect());
		}
	}
}
