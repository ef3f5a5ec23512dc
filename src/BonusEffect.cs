using System.Collections.Generic;

/// <summary>
/// A set of stat bonuses, one node per stat id, kept in the order the stats were first added.
/// </summary>
public class BonusEffect
{
	public List<int> EffectIDList = new List<int>();
	private Dictionary<int, StatNode> Effects = new Dictionary<int, StatNode>();

	/// <summary>
	/// Adds value to the stat's bonus, creating the node when the stat is new.
	/// </summary>
	public void AddEffect(int statID, float value)
	{
		StatNode node;
		if (Effects.TryGetValue(statID, out node))
		{
			node.Value = (float)node.Value + value;
		}
		else
		{
			Effects.Add(statID, new StatNode(statID, value));
			EffectIDList.Add(statID);
		}
	}

	public void AddEffects(BonusEffect other)
	{
		if (other == null)
			return;
		foreach (int id in other.EffectIDList)
			AddEffect(id, other.GetEffect(id).Value);
	}

	public void Clear()
	{
		Effects.Clear();
		EffectIDList.Clear();
	}

	public int GetCount()
	{
		return EffectIDList.Count;
	}

	/// <summary>
	/// Null when the index is outside the list.
	/// </summary>
	public StatNode GetEffectAtIndex(int index)
	{
		if (index < 0 || index >= EffectIDList.Count)
			return null;
		return Effects[EffectIDList[index]];
	}

	/// <summary>
	/// Null when the stat has no bonus here.
	/// </summary>
	public StatNode GetEffect(int statID)
	{
		StatNode node;
		Effects.TryGetValue(statID, out node);
		return node;
	}
}
