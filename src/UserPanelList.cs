/*
 * Shows one raid member's name and a row of hero cards, read from the clan or personal raid table
 * as isClan chooses. Every setUsers call destroys the cards of the previous call first, and Close
 * only hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Popup of the raid window listing one registered member's heroes with their levels.
/// </summary>
public class UserPanelList : MonoBehaviour
{
    public Text UserName;
    public GameObject HeroCardPrefab;
    public Transform HeroRoot;
    public float CardOffset = 1f;
    List<GameObject> cards = new List<GameObject>();

    public void setUsers(bool isClan, int userID)
    {
        foreach (GameObject old in cards)
            Destroy(old);
        cards.Clear();
        Dictionary<int, PersonalRaidUser> members = isClan ? OnlineBuffer.Instance.RaidsClanMembers : OnlineBuffer.Instance.RaidsPersonalMembers;
        PersonalRaidUser user;
        if (!members.TryGetValue(userID, out user))
            return;
        UserName.text = user.User.UserName;
        foreach (Hero hero in user.GetAllUnits())
        {
            // A skipped null hero takes no position, so no gap opens in the row.
            if (hero == null)
                continue;
            // The card's x offset is CardOffset times the number of cards placed so far, so with
            // the default 1 the third card sits at +2 from HeroRoot.
            GameObject obj = Instantiate(HeroCardPrefab, HeroRoot.position + new Vector3(CardOffset * cards.Count, 0, 0), Quaternion.identity);
            obj.transform.SetParent(HeroRoot);
            obj.SetActive(true);
            obj.GetComponent<Image>().sprite = Storage.Instance.GetHeroMiniIcon(hero.BasicClass);
            obj.GetComponent<RushHeroCard>().SetLevel(hero.Level);
            cards.Add(obj);
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
