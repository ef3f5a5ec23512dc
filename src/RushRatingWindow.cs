/*
 * Builds the leaderboard from server JSON and runs a popup that belongs to the card last pressed.
 * openAdditionalPanel stores that card in selected, and OpenProfile reads it, so the profile
 * action works only after a card press has opened the popup.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Rush leaderboard. getRushUsers rebuilds one RushRatingCard per entry of "users_list", in server
/// order: [{"id","name","level","rush_rating","rush_gold_grabbed_week","rush_gold_grabbed_total",
/// "clan_country" (optional)}]. A card press opens the popup under it, from which the player's
/// profile opens.
/// </summary>
public class RushRatingWindow : MonoBehaviour
{
    public static RushRatingWindow Instance;

    public GameObject additionalPanel;
    public GameObject CardPrefab;
    public Transform SlideObject;
    public float CardHeight = 1f;
    public List<RushRatingCard> Cards = new List<RushRatingCard>();
    RushRatingCard selected;

    void Awake()
    {
        // Every Awake overwrites Instance, so the last window to wake is the one used.
        Instance = this;
    }

    public void getRushUsers(JSONNode usersList)
    {
        foreach (RushRatingCard old in Cards)
            Destroy(old.gameObject);
        Cards.Clear();
        for (int i = 0; i < usersList.Count; i++)
        {
            JSONNode data = usersList[i];
            // Cards stack downward from SlideObject, so entry 2 sits at 2 × CardHeight below the
            // top.
            GameObject obj = Instantiate(CardPrefab, SlideObject.position - new Vector3(0, CardHeight * i, 0), Quaternion.identity);
            obj.transform.SetParent(SlideObject);
            obj.SetActive(true);
            RushRatingCard card = obj.GetComponent<RushRatingCard>();
            // The rank is the 1-based position in the list, so the server's order decides it.
            card.rank.text = (i + 1).ToString();
            card.name.text = (string)data["name"];
            card.level.text = (string)data["level"];
            card.attacker_rating.text = (string)data["rush_rating"];
            card.week_grabbed.text = (string)data["rush_gold_grabbed_week"];
            card.total_grabbed.text = (string)data["rush_gold_grabbed_total"];
            card.userID = data["id"].AsInt;
            // The clan flag appears only when clan_country is present; otherwise the icon object
            // is hidden.
            if (data["clan_country"] != null)
                card.clan.sprite = Storage.Instance.GetCountryIcon(data["clan_country"].AsInt);
            else
                card.clan.gameObject.SetActive(false);
            Cards.Add(card);
        }
    }

    public void openAdditionalPanel(Transform pos)
    {
        // pos is a transform inside a card; the RushRatingCard found among its parents becomes the
        // selection, and the popup moves to pos.
        selected = pos.GetComponentInParent<RushRatingCard>();
        additionalPanel.transform.position = pos.position;
        additionalPanel.SetActive(true);
    }

    public void closeAdditionalPanel()
    {
        additionalPanel.SetActive(false);
    }

    public void OpenProfile()
    {
        closeAdditionalPanel();
        Player.Instance.OpenMemberProfile(selected.userID);
    }

    public void Close()
    {
        Interface.Instance.CloseRushRatingWindow();
    }
}
