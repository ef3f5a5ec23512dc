/*
 * GoogleAchievment is a plain data holder. GoogleAchievmentList keeps an ordered array of
 * achievement ids, and FindLastOpen asks Play Games about each one in order and stores the index
 * of the first that is not unlocked.
 */
using UnityEngine;
using GooglePlayGames.BasicApi; 

public class GoogleAchievment {
	public int step;
	public int type;
	public string id;
	public string name;
	public string isUnclock;
}

public class GoogleAchievmentList {
	private string achPref;
	private string[] achID;
	public int lastOpenAch;

	public GoogleAchievmentList (string achPref, string[] achID) {
		this.achPref = achPref;
		this.achID = achID;
	}

	
	public string GetAch (int i) {
		return achID[i];
	}
	
	public int GetIDLength () {
		return achID.Length;
	}


    public void FindLastOpen()
    {
        int StepsCount = achID.Length;
        for (int i = 0; i < StepsCount; i++)
        {
            Achievement ach = GooglePlayGames.PlayGamesPlatform.Instance.GetAchievement(achID[i]);
            if (!ach.IsUnlocked)
            {
                // If every achievement is unlocked, lastOpenAch keeps its previous value, which is
                // 0 at first.
                lastOpenAch = i;
                break;
            }
        }
    }
}
