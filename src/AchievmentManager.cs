/*
 * Tracks tiered Google Play Games achievements for five categories, each mapped in achLists to an
 * ordered list of tier IDs built once by the constructor. SaveAndCheckData keeps a per-category
 * count in a JSON file under the persistent data path and calls UpdateAchievement once a threshold
 * is met. UpdateAchievement loads the last open tier into the shared fields currentAch,
 * currentType and currentID, then either increments or completes it, and the completion callbacks
 * reveal the following tier. Those callbacks read the shared fields when they run, not when they
 * were issued.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using System;
using System.IO;

public class AchievementManager {

    /// <summary>
    /// Used both as DESTROYER's saved count and as its increment step, so it is read as a running
    /// total rather than added to.
    /// </summary>
    public int damageCount = 1;

    Achievement currentAch;
    AchievmentType currentType;
    int currentID;
	Dictionary<AchievmentType, GoogleAchievmentList> achLists = new Dictionary<AchievmentType, GoogleAchievmentList>();
	/// <summary>
	/// Step for the next incremental update: UpdateAchievement and UpdateInc reset it to 1,
	/// DESTROYER sets it to damageCount, and UpdateLevelsAchievement sets it to the player level.
	/// </summary>
	int count = 1;

    public AchievementManager () 
	{
        CreateAch();
	}

    public bool IsFirstAchievement(AchievmentType type)
    {
        var ach = GetFromDictionary(type);
        ach.FindLastOpen();

        // True only when the last open tier index is 0 or below, meaning no earlier tier comes
        // before it in the list.
        if (ach.lastOpenAch > 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    public void UpdateAchievement(AchievmentType type = AchievmentType.DESTROYER)
    {
	    // Starts a GREATEST update from here with a step of 1 instead of a level left over from an
	    // earlier catch-up.
	    count = 1;
        Interface.Instance.DebugOutToConsole(0, "UpdateAchievement " + type);
        switch(type)
	    {
	        case AchievmentType.DESTROYER:
	            FindLastAchievment(AchievmentType.DESTROYER);
	            break;
            case AchievmentType.LIBERATOR:
                FindLastAchievment(AchievmentType.LIBERATOR);
                break;
            case AchievmentType.SAGE:
                FindLastAchievment(AchievmentType.SAGE);
                break;
            case AchievmentType.GREATEST:
                FindLastAchievment(AchievmentType.GREATEST);
                break;
            case AchievmentType.INVINCIBLE:
		        FindLastAchievment(AchievmentType.INVINCIBLE);
		        break;
	    }

        if (currentAch.IsIncremental)
            UpdateInc();
        else UpdateSimple();
    }

    public void SaveAndCheckData(AchievmentType type)
    {
        // Each category has its own file; for example, SAGE is stored at persistentDataPath +
        // "/SAGE".
        string achName = "/" + type.ToString();

        Interface.Instance.DebugOutToConsole(0, "SaveData " + achName);

        AchievementSaveData data;

        if (System.IO.File.Exists(Application.persistentDataPath + achName))
        {
            data = Load(achName);
        }
        else
        {
            data = new AchievementSaveData();
            data.achName = type.ToString();
        }

        // DESTROYER stores the current damageCount outright, while every other category adds one
        // per call.
        if (type == AchievmentType.DESTROYER)
        {
            data.count = damageCount;
        }
        else
        {
            data.count++;
        }

        Interface.Instance.DebugOutToConsole(0, "SaveAndCheckData " + data.count + " type " + type);

        // Example: a SAGE file holding 9 becomes 10 here and triggers an update, and every later
        // call at 11 and above triggers again. LIBERATOR and GREATEST never meet a condition here.
        if ((type == AchievmentType.SAGE && data.count >= 10) || 
            (type == AchievmentType.INVINCIBLE && data.count >= 3) || 
            (type == AchievmentType.DESTROYER && data.count >= 1000))
        {
            UpdateAchievement(type);
        }

        // The file is written on every call, whether or not a threshold was met.
        Save(achName, data);
    }

    private void Save(string name, object data)
    {
        File.WriteAllText(Application.persistentDataPath + name, JsonUtility.ToJson(data));
    }

    private AchievementSaveData Load(string name)
    {
        var json = File.ReadAllText(Application.persistentDataPath + name);
        AchievementSaveData data = JsonUtility.FromJson<AchievementSaveData>(json);

        return data;
    }

    /// <summary>
    /// Dictionary.Add throws on a repeated key, so running this twice on the same instance would
    /// throw; the constructor runs it once.
    /// </summary>
    void CreateAch () 
	{
		string[] achIDs = new string[]{ "ACHIEVEMENT_ID_DESTROYER_1", "ACHIEVEMENT_ID_DESTROYER_2", "ACHIEVEMENT_ID_DESTROYER_3", "ACHIEVEMENT_ID_DESTROYER_4" };
		var destroyer = new GoogleAchievmentList("destroyer", achIDs);
		AddToDictionary(AchievmentType.DESTROYER, destroyer);

		achIDs = new string[]{ "ACHIEVEMENT_ID_LIBERATOR_1", "ACHIEVEMENT_ID_LIBERATOR_2", "ACHIEVEMENT_ID_LIBERATOR_3", "ACHIEVEMENT_ID_LIBERATOR_4", "ACHIEVEMENT_ID_LIBERATOR_5", "ACHIEVEMENT_ID_LIBERATOR_6" };
		var liberator = new GoogleAchievmentList( "liberator", achIDs);
		AddToDictionary(AchievmentType.LIBERATOR, liberator);

		achIDs = new string[]{ "ACHIEVEMENT_ID_SAGE_1", "ACHIEVEMENT_ID_SAGE_2", "ACHIEVEMENT_ID_SAGE_3", "ACHIEVEMENT_ID_SAGE_4", "ACHIEVEMENT_ID_SAGE_5", "ACHIEVEMENT_ID_SAGE_6" };
		var sage = new GoogleAchievmentList( "sage", achIDs);
		AddToDictionary( AchievmentType.SAGE, sage);

		achIDs = new string[]{ "ACHIEVEMENT_ID_GREATEST_1", "ACHIEVEMENT_ID_GREATEST_2", "ACHIEVEMENT_ID_GREATEST_3", "ACHIEVEMENT_ID_GREATEST_4", "ACHIEVEMENT_ID_GREATEST_5", "ACHIEVEMENT_ID_GREATEST_6" };
		var greatest = new GoogleAchievmentList( "greatest", achIDs);
		AddToDictionary(AchievmentType.GREATEST, greatest);

		achIDs = new string[]{ "ACHIEVEMENT_ID_INVINCIBLE_1", "ACHIEVEMENT_ID_INVINCIBLE_2", "ACHIEVEMENT_ID_INVINCIBLE_3", "ACHIEVEMENT_ID_INVINCIBLE_4", "ACHIEVEMENT_ID_INVINCIBLE_5", "ACHIEVEMENT_ID_INVINCIBLE_6", "ACHIEVEMENT_ID_INVINCIBLE_7" };
		var invincible = new GoogleAchievmentList( "invincible", achIDs);
		AddToDictionary(AchievmentType.INVINCIBLE, invincible);
	}

    private void FindLastAchievment(AchievmentType type)
    {
        var ach = GetFromDictionary(type);
        ach.FindLastOpen();

        currentType = type;
        // Looks up the tier at lastOpenAch on the platform, and every later step uses this
        // Achievement's Id.
        currentAch = PlayGamesPlatform.Instance.GetAchievement(ach.GetAch(ach.lastOpenAch));
        currentID = ach.lastOpenAch;

        Interface.Instance.DebugOutToConsole(0, "FindLastAchievment " + currentAch + " " + currentID);
    }

    private string FindNextAch()
    {
        var ach = GetFromDictionary(currentType);

        int index = currentID + 1;
        // Example: DESTROYER has 4 IDs, so at currentID 3 the index 4 is past the last index 3 and
        // an empty string is returned.
        if (index > ach.GetIDLength() - 1) return string.Empty;

        return ach.GetAch(currentID+1);
    }
	
    private void UpdateInc()
    {
        
		// GREATEST keeps the Player level that UpdateLevelsAchievement wrote to count, so the
		// revealed tier catches up to it.
		if (currentType != AchievmentType.GREATEST)
			count = 1;
		// DESTROYER advances by the whole damageCount in one increment.
		if (currentType == AchievmentType.DESTROYER)
		{
			count = this.damageCount;
		}
		
        PlayGamesPlatform.Instance.IncrementAchievement(currentAch.Id, count, (bool success) =>
        {
            Interface.Instance.DebugOutToConsole(0, "UpdateInc "+ success);
            // Re-reads the achievement after the increment, and the next tier is revealed only
            // when this one is now unlocked.
            if (PlayGamesPlatform.Instance.GetAchievement(currentAch.Id).IsUnlocked)
                UnlockNextAchievment();
        });
    }

    private void UpdateSimple()
    {
        // Non-incremental tiers are completed with 100 percent progress, and the next tier is
        // revealed whatever success reports.
        Social.ReportProgress(currentAch.Id, 100, (bool success) =>
       {
           Interface.Instance.DebugOutToConsole(0, "UpdateSimple " + success);
           UnlockNextAchievment();
       });
    }

    private void UnlockNextAchievment()
    {
        string nextID = FindNextAch();
        Interface.Instance.DebugOutToConsole(0, "UnlockNextAchievment " + nextID);

        if (nextID != string.Empty)
        {
            // Progress 0 reveals the following tier without granting it.
            Social.ReportProgress(nextID, 0, (bool success) =>
            {
                Interface.Instance.DebugOutToConsole(0, "UnlockNextAchievment " + success);
            });

            // For GREATEST the chain repeats: UpdateLevelsAchievement picks the new last open tier
            // and increments it by the player level, which can unlock and reveal further tiers in
            // turn.
            if (currentType == AchievmentType.GREATEST)
            {
                UpdateLevelsAchievement();
            }
        }
    }

    private void UpdateLevelsAchievement()
    {
        FindLastAchievment(currentType);
        // Set after FindLastAchievment and kept by UpdateInc because the type is GREATEST.
        count = (int)Player.Instance.Level;

        UpdateInc();
    }

	private void AddToDictionary(AchievmentType key, GoogleAchievmentList achList)
	{
		achLists.Add(key, achList);
	}

    private GoogleAchievmentList GetFromDictionary(AchievmentType key)
	{
		// Returns null for a type that CreateAch did not register.
		if(achLists.ContainsKey(key)) return achLists[key];

		return null;
	}

}

/// <summary>
/// JsonUtility serializes only classes marked Serializable and their public fields, which is how
/// Save and Load round-trip achName and count.
/// </summary>
[Serializable]
public class AchievementSaveData
{
    public string achName;
    public int count;
}
