using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Rush (raiding other players for gold): search an opponent, show it, skip to another, attack,
/// and the history of attacks suffered. openTime is the server time of the last search; revenge is
/// locked for pauseTime seconds after it.
/// </summary>
public class RushController : MonoBehaviour
{
    public static RushController Instance;

    public int openTime = 0;
    public string[] rankCode = { "Label_Member", "Label_Elder", "Label_CoLeader", "Label_Leader" };

    public Text searchCost;
    public Text skipCost;
    public Text EnemyName;
    public Text EnemyLevel;
    public Text EnemyRating;
    public Transform HeroRoot;
    public List<GameObject> Cards = new List<GameObject>();

    public GameObject HistoryCardPrefab;
    public Transform HistoryRoot;
    public GameObject HistoryEmptyLabel;
    List<GameObject> HistoryCards = new List<GameObject>();

    void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    public int pauseTime
    {
        get { return OnlineBuffer.Instance.RushStatic.condition_time_search; }
    }

    public void SetPrice(string cost)
    {
        searchCost.text = cost;
    }

    /// <summary>
    /// Search button of the rush selector: the server takes the search price and finds an opponent.
    /// </summary>
    public void Search()
    {
        int price = (int)OnlineBuffer.Instance.RushStatic.condition_gold_search;
        if (Player.Instance.Gold < price)
        {
            Interface.Instance.ShowNeedResource(price - (int)Player.Instance.Gold, ResourceType.Gold);
            return;
        }
        Interface.Instance.CloseRushSelecterWindow();
        ServerController.Instance.RushSearch();
    }

    /// <summary>
    /// Skip button: another opponent for the change price.
    /// </summary>
    public void Skip()
    {
        int price = (int)OnlineBuffer.Instance.RushStatic.condition_gold_change;
        if (Player.Instance.Gold < price)
        {
            Interface.Instance.ShowNeedResource(price - (int)Player.Instance.Gold, ResourceType.Gold);
            return;
        }
        ServerController.Instance.RushResearch();
    }

    public void Attack()
    {
        ServerController.Instance.StartRushFight();
    }

    public void ResetRush()
    {
        ServerController.Instance.ResetRush();
    }

    public void OpenHistory()
    {
        Interface.Instance.OpenRushHistory();
        ServerController.Instance.GetRushList();
    }

    /// <summary>
    /// Takes the found opponent ("opponent_model") as the enemy of the next rush fight and shows
    /// its name, level, rating and a card per hero.
    /// </summary>
    public void ViewSearchResult(JSONNode N)
    {
        Interface.Instance.DisableWindow(Interface.Instance.ShildWindow);
        OnlineBuffer.Instance.ParseEnemyItems(N["opponent_model"]["items"]);
        OnlineBuffer.Instance.ParseEnemyModel(N["opponent_model"], true);
        foreach (GameObject card in Cards)
            Destroy(card);
        Cards.Clear();
        PublicUser enemy = OnlineBuffer.Instance.CurrentEnemy;
        if (enemy == null)
            return;
        EnemyName.text = enemy.UserName;
        EnemyLevel.text = enemy.Level.ToString();
        EnemyRating.text = enemy.Glory.ToString();
        foreach (Hero hero in OnlineBuffer.Instance.EnemyTeam)
        {
            BattleIcon icon = Storage.Instance.GetRushHeroMiniIcon(hero.BasicClass);
            GameObject obj = Instantiate(icon.gameObject, HeroRoot.position, Quaternion.identity);
            obj.transform.SetParent(HeroRoot);
            obj.GetComponent<RushHeroCard>().SetLevel(hero.Level);
            Cards.Add(obj);
        }
    }

    /// <summary>
    /// Rebuilds the history window from the attacks suffered, newest first.
    /// </summary>
    public void addHistoryCard()
    {
        foreach (GameObject card in HistoryCards)
            Destroy(card);
        HistoryCards.Clear();
        List<RushFight> story = OnlineBuffer.Instance.RushDefendStory;
        HistoryEmptyLabel.SetActive(story.Count == 0);
        foreach (RushFight fight in story)
        {
            GameObject obj = Instantiate(HistoryCardPrefab, HistoryRoot.position, Quaternion.identity);
            obj.transform.SetParent(HistoryRoot);
            obj.SetActive(true);
            string clan = string.Empty;
            if (fight.Attacker.ClanName != null && fight.Attacker.ClanRole > 0 && fight.Attacker.ClanRole <= rankCode.Length)
                clan = fight.Attacker.ClanName + "(" + TextController.Instance.getText(rankCode[fight.Attacker.ClanRole - 1]) + ")";
            obj.GetComponent<RushCard>().SetCard(fight.ID, fight.Attacker.UserName, clan, TimeSpan.FromSeconds(OnlineBuffer.ServerTime - fight.timestamp).ToString(),
                fight.stars_count, fight.percents_count, fight.rating_stolen, fight.gold_stolen, fight.attacker_id, fight.is_revenged);
            HistoryCards.Add(obj);
        }
    }
}
