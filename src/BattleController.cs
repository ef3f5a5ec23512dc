/*
 * Collects per-hero battle statistics in two lists, one for the player's side and one for the
 * enemy's, held by a scene singleton. Callers add entries with AddAnalytic, call SortHeroes, then
 * read entries back by index with GetAnalytic. The comparers all sort in descending order of a
 * single figure. ResetAnalitics starts fresh lists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class BattleController : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to wake; a later instance leaves it pointing at the first.
	/// </summary>
	public static BattleController Instance = null;

	public int currentEnemyID;
	public int capturedCityID=0;
	public List<BattleStatistic> MyAnalytics = new List<BattleStatistic>() ;
	public List<BattleStatistic> EnemyAnalytics = new List<BattleStatistic>() ;	
	private StatisticComparer ResultComparer = new StatisticComparer();	

	void Awake()
	{
		if (Instance == null) 
		{
			Instance = this;
		}
	}

	public void SetCapturedCity(int id)
	{
		this.capturedCityID=id;
	}

	
	/// <summary>
	/// statLocation 0 reads the player's list and any other value reads the enemy list; an index
	/// outside the list gives null rather than throwing.
	/// </summary>
	public BattleStatistic GetAnalytic(int index,int statLocation)
	{
		if (statLocation == 0) 
		{
			if(index>=0 && index<MyAnalytics.Count)
			{
				return MyAnalytics[index];
			}
		}
		else
		{
			if(index>=0 && index<EnemyAnalytics.Count)
			{
				return EnemyAnalytics[index];
			}
		}
		return null;

	}

	public void AddAnalytic(BattleStatistic HeroStatistic,int team)
	{
		
		if(team==0)
		{
			MyAnalytics.Add(HeroStatistic);
		}
		else
		{
			EnemyAnalytics.Add(HeroStatistic);
		}	
	}

	public void SortHeroes()
	{

		MyAnalytics.Sort(ResultComparer);
		EnemyAnalytics.Sort(ResultComparer);
	}

	/// <summary>
	/// Assigns new lists instead of clearing, so any reference taken to the old lists keeps its
	/// entries.
	/// </summary>
	public void ResetAnalitics()
	{

		MyAnalytics=new List<BattleStatistic>();
		EnemyAnalytics=new List<BattleStatistic>();
	}





}
public class BattleStatistic
{

	public Hero hero;
	public float Damage;
	public float MissDamage;
	public float FatDamage;
	public float DamageTaken;
	public float MyMiss;
	public float HealthLeft;
	public float Efficiency;
	public float Hits;
	public int TeamID;

	public int Total
	{
		
		// Rounds the sum of Damage, DamageTaken and MyMiss, with halves going to the even number:
		// 10.4 + 5.3 + 0 gives 16, while a sum of 2.5 gives 2.
		get 
		{ 
			return Mathf.RoundToInt(this.Damage+this.DamageTaken+this.MyMiss); 
		}
	}


}

public class StatisticComparer : IComparer<BattleStatistic>
{
	
	/// <summary>
	/// Returns -1 when h1 has more Damage, so List.Sort puts the highest Damage first; both
	/// arguments must be non-null, and ties have no guaranteed order because List.Sort is unstable.
	/// </summary>
	public int Compare(BattleStatistic h1, BattleStatistic h2)
	{
		
		if (h1.Damage > h2.Damage)
		{
			return -1;
		}
		else if (h1.Damage < h2.Damage)
		{
			return +1;
		}
		else
		{
			return 0;
		}
	}
}

public class MissComparer : IComparer<BattleStatistic>
{
	
	public int Compare(BattleStatistic h1, BattleStatistic h2)
	{
				
		if (h1.MyMiss > h2.MyMiss)
		{
			return -1;
		}
		else if (h1.MyMiss < h2.MyMiss)
		{
			return +1;
		}
		else 
		{
			return 0;
		}
	}
}

public class MyDamageComparer : IComparer<BattleStatistic>
{
	
	public int Compare(BattleStatistic h1, BattleStatistic h2)
	{
		
		if (h1.DamageTaken > h2.DamageTaken)
		{
			return -1;
		}
		else if (h1.DamageTaken < h2.DamageTaken)
		{
			return +1;
		}
		else
		{
			return 0;
		}
	}
}

public class TotalComparer : IComparer<BattleStatistic>
{
	
	public int Compare(BattleStatistic h1, BattleStatistic h2)
	{
		
		if (h1.Total > h2.Total)
		{
			return -1;
		}
		else if (h1.Total < h2.Total)
		{
			return +1;
		}
		else
		{
			return 0;
		}
	}
}
