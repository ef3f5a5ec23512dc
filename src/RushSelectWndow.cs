/*
 * Shows the player's rush statistics and the most recent defensive fight, entry 0 of the buffered
 * defend history. That fight becomes a card built from one of two prefabs, filled with the
 * attacker's name, clan and rank, the time since the fight and the fight results, with up to six
 * hero icons. SetData rebuilds the card each time it is called, and StartRevenge targets the
 * attacker stored on that card when the rush pause has passed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using UnityEngine.SceneManagement;
using Facebook.Unity;

using UnityEngine.UI;

public class RushSelectWndow : MonoBehaviour
{    

    public Text RatingValue;
    public Text WeekValue;
    public Text AllTimeValue;

    public GameObject EmptyLabel;

    public Transform CardInitPosition;
    public GameObject HeroCardPrefab;

    public GameObject CardRevenge;
    public GameObject CardReflected;

    /// <summary>
    /// Assigned on every Awake, so the most recently awakened window is the one that Instance
    /// points to.
    /// </summary>
    public static RushSelectWndow Instance;

    List<GameObject> Cards = new List<GameObject>();

    GameObject TempCard;

    void Awake()
    {
        Instance = this;
    }

    public void SetData()
    {
        // The previous fight card is destroyed before a new one is built, so only one card exists
        // under CardInitPosition.
        if (TempCard!= null)
        {
            Destroy(TempCard);
        }
        RatingValue.text = Player.Instance.RushStatistic.ToString();
        WeekValue.text = Player.Instance.MyData.GoldStolenWeek.ToString();
        AllTimeValue.text = Player.Instance.MyData.GoldStolenTotal.ToString();
        if (OnlineBuffer.Instance.RushDefendStory.Count > 0)
        {
            EmptyLabel.SetActive(false);     
            RushFight fight = OnlineBuffer.Instance.RushDefendStory[0];
            GameObject newCard;
            RushCard card;
            string ClanText = string.Empty;
            // A positive is_win selects the revenge card; any other value selects the reflected
            // card.
            if (fight.is_win>0)
            {
                newCard = Instantiate(CardRevenge, CardInitPosition.localPosition, Quaternion.identity);
            }
            else
            {
                newCard = Instantiate(CardReflected, CardInitPosition.localPosition, Quaternion.identity);              
                
            }
            newCard.transform.SetParent(CardInitPosition);
            newCard.transform.localPosition = new Vector3(0, 0, 0);
            // Both prefabs are scaled to the revenge prefab's scale.
            newCard.transform.localScale = CardRevenge.transform.localScale;
            card = newCard.GetComponent<RushCard>();
            // ClanRole is 1-based: role 1 reads rankCode[0]. Without a clan name or a positive
            // role, no clan text is shown.
            if ((fight.Attacker.ClanName != null) && (fight.Attacker.ClanRole > 0))
            {           
                ClanText = fight.Attacker.ClanName + "(" + TextController.Instance.getText(RushController.Instance.rankCode[fight.Attacker.ClanRole-1]) + ")";
            }
            else
            {
                ClanText = string.Empty;
            }
            // The time since the fight is the server time minus the fight timestamp, formatted by
            // TimeSpan.
            card.SetCard(fight.ID, fight.Attacker.UserName, ClanText, TimeSpan.FromSeconds(OnlineBuffer.ServerTime-fight.timestamp).ToString(), fight.stars_count, fight.percents_count, fight.rating_stolen, fight.gold_stolen, fight.attacker_id, fight.is_revenged);
           
            
            for (int i = 0; i < fight.AttackerHeroes.Count; i++)
            {
                BattleIcon icon = Storage.Instance.GetRushHeroMiniIcon(fight.AttackerHeroes[i].BasicClass);
                // Icons are placed left to right from LeftPoint. Icon i is shifted by i times the
                // step, which is the prefab's x scale minus 0.07; for example, a scale of 1 gives
                // a step of 0.93.
                Vector3 delta = new Vector3(HeroCardPrefab.transform.localScale.x - 0.07f, 0);
                if (i<6)
                {
                    GameObject heroIcon = null;
                    if (Cards.Count > 0)
                    {
                        heroIcon = GameObject.Instantiate(icon.gameObject, card.LeftPoint.position + delta * i, Quaternion.identity);
                    }
                    else
                    {
                        heroIcon = GameObject.Instantiate(icon.gameObject, card.LeftPoint.position, Quaternion.identity);
                    }
                    heroIcon.GetComponent<RushHeroCard>().SetLevel(fight.AttackerHeroes[i].Level);
                    heroIcon.transform.SetParent(card.LeftPoint.parent.transform);
                    // Each icon is scaled to 1.15 on x and y and 1 on z.
                    heroIcon.transform.localScale = (Vector3.one + new Vector3(0.15f, 0.15f));
                    Cards.Add(heroIcon);
                }
                
            }
            TempCard = newCard;
        }
        else
        {
            EmptyLabel.SetActive(true);
        }
    }
    public void StartRevenge()
    {
        // Revenge is allowed only once openTime plus pauseTime is earlier than the current server
        // time; otherwise a time-locked message is shown.
        if (RushController.Instance.openTime + RushController.Instance.pauseTime <OnlineBuffer.ServerTime)
        {
            ServerController.Instance.RushRevengeOponent(TempCard.GetComponent<RushCard>().UserId);
        }
        else
        {
            Interface.Instance.ShowMessageWindow(Interface.Instance.GetMessageWindow((int)RushMessageType.TimePauseLocked));
        }
    }
    public void OpenRating()
    {
        Interface.Instance.CloseRushSelecterWindow();
        Interface.Instance.OpenRushRatingWindow();
    }
}
