using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A quest faction: the player's reputation with it and its quests, in order.
/// </summary>
public class QuestGroup
{
	public ObscuredInt ID;
	public string Name = string.Empty;
	public ObscuredInt Reputation = 0;
	public int MaxReputation = 1;
	public ObscuredBool Unlocked = true;
	public IndexedDictionary QuestList = new IndexedDictionary();

	public bool IsUnlocked()
	{
		return Unlocked;
	}

	public void AddQuest(Quest quest)
	{
		QuestList.Add((int)quest.ID, quest);
	}

	public int GetQuestCount()
	{
		return QuestList.Count;
	}

	/// <summary>
	/// Null when the group has no quests.
	/// </summary>
	public Quest GetFirst()
	{
		return (Quest)QuestList.ElementAtIndex(0);
	}

	public Quest getQuest(int questID)
	{
		if (QuestList.ContainsKey(questID))
			return (Quest)QuestList[questID];
		return null;
	}

	/// <summary>
	/// The quest after questID, or null at the end or for an unknown id.
	/// </summary>
	public Quest GetNext(int questID)
	{
		int index = QuestList.IndexOf(questID);
		return index < 0 ? null : (Quest)QuestList.ElementAtIndex(index + 1);
	}

	/// <summary>
	/// The quest before questID, or null at the start or for an unknown id.
	/// </summary>
	public Quest GetPrev(int questID)
	{
		int index = QuestList.IndexOf(questID);
		return index <= 0 ? null : (Quest)QuestList.ElementAtIndex(index - 1);
	}
}
