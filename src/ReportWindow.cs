/*
 * Builds the battle report. SetFilter sorts BattleController's own and enemy analytics with one of
 * four comparers, then UpdateWindow destroys and recreates every card. The first entry of each
 * sorted list serves as the full-width reference, and each card's FilterData is then run again
 * with the chosen filter. OnEnable applies filter 0, so every opening starts on totals.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ReportWindow : MonoBehaviour
{
	public GameObject CardPrefab;
	public Transform PlayerCardPos;
	public Transform EnemyCardPos;
	/// <summary>
	/// These lists own the card objects; UpdateWindow destroys and clears them before it rebuilds.
	/// </summary>
	public List<ReportCard> MyHeroesList = new List<ReportCard>();
	public List<ReportCard> EnemyHeroesList = new List<ReportCard>();

	void Awake () 
	{
	
	}
	void OnEnable()
	{
		SetFilter(0);
	}
	public void UpdateWindow()
	{
		foreach(var card in MyHeroesList)
		{
			Destroy(card.gameObject);
		}
		foreach(var card in EnemyHeroesList)
		{
			Destroy(card.gameObject);
		}
		MyHeroesList.Clear();
		EnemyHeroesList.Clear();
		// Read after sorting, so the top entry is the reference that fills the whole bar.
		BattleStatistic FirstHero = BattleController.Instance.GetAnalytic(0, 0);
		for(int i = 0; i < BattleController.Instance.MyAnalytics.Count; i++)
		{
			BattleStatistic info = BattleController.Instance.GetAnalytic(i, 0);
			// Null entries get no card, so the card lists can be shorter than the analytics lists.
			if (info != null)
			{
				GameObject cardObj = Instantiate(CardPrefab, PlayerCardPos.position, CardPrefab.transform.rotation);
				cardObj.transform.SetParent(PlayerCardPos);
				// Scale is reset after parenting so each card keeps its prefab size under the
				// container.
				cardObj.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
				cardObj.GetComponent<ReportCard>().SetInfo(info, FirstHero);
				MyHeroesList.Add(cardObj.GetComponent<ReportCard>());
			}
		}
		BattleStatistic FirstEnemyHero = BattleController.Instance.GetAnalytic(0, 1);
		for(int i = 0; i < BattleController.Instance.EnemyAnalytics.Count; i++)
		{
			BattleStatistic info = BattleController.Instance.GetAnalytic(i, 1);
			if (info != null)
			{
				GameObject cardObj = Instantiate(CardPrefab, EnemyCardPos.position, CardPrefab.transform.rotation);
				cardObj.transform.SetParent(EnemyCardPos);
				cardObj.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
				cardObj.GetComponent<ReportCard>().SetInfo(info, FirstEnemyHero);
				EnemyHeroesList.Add(cardObj.GetComponent<ReportCard>());
			}
		}
	}
	public void SetFilter(int ID)
	{
		switch (ID)
		{
			case 0:
				// Sort changes BattleController's lists in place, so the new order also holds for
				// any other reader of those lists.
				BattleController.Instance.MyAnalytics.Sort(new TotalComparer().Compare);
				BattleController.Instance.EnemyAnalytics.Sort(new TotalComparer().Compare);
				break;
			case 1:
				BattleController.Instance.MyAnalytics.Sort(new StatisticComparer().Compare);
				BattleController.Instance.EnemyAnalytics.Sort(new StatisticComparer().Compare);
				break;
			case 2:
				BattleController.Instance.MyAnalytics.Sort(new MissComparer().Compare);
				BattleController.Instance.EnemyAnalytics.Sort(new MissComparer().Compare);
				break;
			case 3:
				BattleController.Instance.MyAnalytics.Sort(new MyDamageComparer().Compare);
				BattleController.Instance.EnemyAnalytics.Sort(new MyDamageComparer().Compare);
				break;
		}
		UpdateWindow();
		// SetInfo already ran FilterData(0) on each card; this loop replaces that with the
		// selected ID. For example, ID 1 labels the damage and sizes each bar against the top
		// hero's damage.
		for (int i = 0; i < MyHeroesList.Count; i++)
		{
			ReportCard card = MyHeroesList[i];
			card.FilterData(ID, BattleController.Instance.GetAnalytic(0, 0));
		}
		for (int i = 0; i < EnemyHeroesList.Count; i++)
		{
			ReportCard card = EnemyHeroesList[i];
			card.FilterData(ID, BattleController.Instance.GetAnalytic(0, 1));
		}
	}

	public void Close()
	{
		Interface.Instance.CloseReportWindow();
	}
}
