/*
 * Groups one island's cities by city ID and tracks how many of them are captured. GetIncome
 * recounts income and CapturedCount from each city's status and revolt flag. IsCaptured,
 * GetCapturedCount and GetLastCapturedCity therefore reflect the last GetIncome call or a direct
 * assignment to CapturedCount. IsOpenedIsland finds the previous island through Storage.Instance
 * by taking this ID minus one.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

//ISLAND CLASS
public class Island
{
	public ObscuredInt IslandID;
	public IndexedDictionary CityList = new IndexedDictionary();

    private ObscuredInt GoldIncome;
	public ObscuredInt CapturedCount = 0;

    public ObscuredInt Progress;
    public string ImageUrl = string.Empty;

    public string IslandName;
    public string Description;

    public ObscuredInt ConditionCity;
    public ObscuredInt LastCityID;

    public Island(int id, string Name)
    {
		IslandName = Name;
		IslandID = id;
	}

	public void AddCity(City c)
    {
        // Keyed by the city's own ID, so GetCity finds it by that ID and not by the order it was
        // added.
        CityList.Add((int)c.ID, c);
    }
    public City GetCity(int id)
    {
        if (CityList.ContainsKey(id))
        {
            return (City)CityList[id];
        }

        return null;
    }

    public int GetCityCount()
    {
        return CityList.Count;
    }

    public int GetCapturedCount()
    {
        return CapturedCount;
    }

    /// <summary>
    /// Uses CapturedCount as a position in insertion order. With 3 captured it returns the element
    /// at index 2; with 0 it reads index 0, the first city.
    /// </summary>
    public City GetLastCapturedCity()
    {
        int index = CapturedCount;
        if (index > 0)
        {
            index = CapturedCount - 1;
        }
        return (City)CityList.ElementAtIndex(index);
    }

    /// <summary>
    /// Open when captured, when it is the first island (ID 1 or lower), or when the island with the
    /// next lower ID is captured. For example, island 3 opens once island 2 reports IsCaptured.
    /// </summary>
    public bool IsOpenedIsland()
    {
        if (IsCaptured())
        {
            return true;
        }
        int previous_island_id = (int)IslandID - 1;
        if (previous_island_id <= 0)
        {
            return true;
        }

        Island prevIsland = Storage.Instance.GetIsland(previous_island_id);
        if (prevIsland != null && prevIsland.IsCaptured())
        {
            return true;
        }
        return false;
    }

    public bool IsCaptured()
    {
        try
        {
            // When every city is counted as captured (for example 4 of 4), LastCityID is not
            // consulted.
            if (CapturedCount >= CityList.Count)
            {
                return true;
            }
            else
            {
                // Otherwise, at least one capture plus a Captured city under LastCityID is enough.
                // If no city has that ID, c is null, the catch logs, and the result is false.
                if (CapturedCount > 0)
                {
                    int last_id = GetLastCityID();
                    City c = GetCity(last_id);
                    if (c.Status == BuildingStatus.Captured)
                    {
                        return true;
                    }
                }
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log("Cannot find Island status");
        }
        
        return false;
    }

    public int GetLastCityID()
    {
        return LastCityID;
    }

    public int GetFirstCityID()
    {
        // The first city in insertion order; 1 is returned when that slot yields null.
        City first = (City)CityList.ElementAtIndex(0);
        if (first != null)
        {
            return first.ID;
        }

        return 1;
    }

    /// <summary>
    /// Counts only cities that are captured and not under revolt, and overwrites both GoldIncome
    /// and CapturedCount. For example, captured cities worth 10 and 20 plus a revolting captured
    /// one worth 30 give income 30 and count 2, which can also change IsCaptured.
    /// </summary>
    public int GetIncome()
    {
        int count = 0;
        int income = 0;
        foreach (KeyValuePair<int, object> keyValuePair in CityList)
        {
            City cur = (City)keyValuePair.Value;
            if (cur.Status == BuildingStatus.Captured && !cur.UnderRevolt)
            {
                income += cur.GoldIncome;
                count++;
            }
        }
        GoldIncome = income;
        CapturedCount = count;
        return income;
    }
}
