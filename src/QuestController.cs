/*
 * Scene-level access point for quest state: it remembers the selected faction, quest ID and quest
 * dynamic ID, and forwards lookups to the quest groups held by BalanceController. SetFraction
 * picks a group and its first quest; the other methods move through, count or grade reputation
 * within a group, and the timer is derived from OnlineBuffer's server clock.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class QuestController : MonoBehaviour {

	public static QuestController Instance=null;
	
	public ObscuredInt currentFraction;
	public ObscuredInt currentQuestID;
    public ObscuredInt CurrentQuestDynamicID;

	/// <summary>
	/// Keeps the first instance; later ones do not replace it.
	/// </summary>
	void Awake () {
		if(Instance==null) Instance=this;
	}

	public int SelectedQuest
	{
		get{ return CurrentQuestDynamicID; }
		set{ CurrentQuestDynamicID = value; }
	}

    /// <summary>
    /// Returns the time left until the next quest point: elapsed time since the last point, wrapped
    /// by the cooldown, is subtracted from the cooldown. With cooldown 600 and 1450 elapsed, 1450 %
    /// 600 = 250 and 600 - 250 = 350; an exact multiple returns the full cooldown.
    /// </summary>
    public int GetQuestTimer()
    {
        int time = 0;

        time = OnlineBuffer.ServerTime - OnlineBuffer.Instance.LastQuestPointTime;
        time %= BalanceController.QuestPointCooldown;
        time = BalanceController.QuestPointCooldown - time;
        return time;
    }

    public int getQuestCount(int group_id)
    {
        QuestGroup qg = BalanceController.Instance.GetQuestGroup(group_id);
		
        if (qg is QuestGroup)
        {
            return qg.GetQuestCount();
        }
		
        return 0;
    }

    public int GetGroupCount()
    {
        return BalanceController.Instance.QuestGroupList.Count;
    }

    public void SetFraction(int fraction)
    {
        currentFraction = fraction;
        currentQuestID = getFirstQuest(fraction).ID;
    }

	public Quest getFirstQuest(int group_id)
	{
		if (BalanceController.Instance.QuestGroupList.ContainsKey (group_id)) 
		{
			return BalanceController.Instance.QuestGroupList[group_id].GetFirst();
		}
		
		return null;
	}

    public Quest getNext(int quest_id, int group_id)
    {
        QuestGroup qg = BalanceController.Instance.GetQuestGroup(group_id);
        return qg.GetNext(quest_id);
    }
	public Quest getPrev(int quest_id, int group_id)
	{
		QuestGroup qg=BalanceController.Instance.GetQuestGroup (group_id);
		return qg.GetPrev (quest_id);
	}

	public Quest getQuest (int group_id, int id)
	{
		if(BalanceController.Instance.QuestGroupList.ContainsKey(group_id))
		{
			return BalanceController.Instance.QuestGroupList[group_id].getQuest(id);
		}
		return null;
	}

	public int GetCurrentReputation()
	{
		QuestGroup qg=BalanceController.Instance.GetQuestGroup (currentFraction);

        if (qg is QuestGroup)
        {
            return qg.Reputation;
        }

        return 0;
	}

	/// <summary>
	/// Grades reputation as a share of the group's maximum: under 0.1 Neutral, under 0.5 Friendly,
	/// under 1 Respect, otherwise Honorable. For example, 50 of 200 gives 0.25, which is Friendly.
	/// An unknown group yields Neutral.
	/// </summary>
	public Enums.Reputation getReputation(int reputation, int group_id)
	{
		QuestGroup qg=BalanceController.Instance.GetQuestGroup (group_id);
		if(qg==null)
		{
			return Enums.Reputation.Neutral;
		}
		
		int maxreputation=qg.MaxReputation;
		
		float share=(float)reputation/ (float)maxreputation;
		
		Enums.Reputation rep=Enums.Reputation.Neutral;
		if (share<0.1f) {
			rep=Enums.Reputation.Neutral;;
		}
		else if (share<0.5f) 
		{
			rep=Enums.Reputation.Friendly;
		}
		else if (share<1f) 
		{
			rep=Enums.Reputation.Respect;
		}
		else 
		{
			rep=Enums.Reputation.Honorable;
		}
		return rep;
	}

}
