/*
 * Builds the two rows of a raid panel from OnlineBuffer and BalanceController data:
 * updateRaidCards lays raid cards out left to right and marks the registered one, and
 * updateMemberCars stacks member cards downward. IsClan picks both the data source and the card
 * setup call for every card. Each update destroys the cards it made before, so calling it again
 * replaces the row instead of adding to it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One side of the raid window (personal or clan): a RaidCard per raid of the player's level band
/// (card raidID = index in BalanceController.RaidsBalance) and a card per registered member.
/// The registered raid is the one whose difficulty is the current raid's id.
/// </summary>
public class RaidPanelController : MonoBehaviour
{
    public bool IsClan;
    public GameObject RaidCardPrefab;
    public Transform RaidRoot;
    public GameObject MemberCardPrefab;
    public Transform MemberRoot;
    /// <summary>
    /// Gap between neighbouring cards: horizontal for raid cards, vertical for member cards.
    /// </summary>
    public float CardOffset = 1f;

    List<RaidCard> raidCards = new List<RaidCard>();
    List<GameObject> memberCards = new List<GameObject>();

    public void updateRaidCards()
    {
        foreach (RaidCard old in raidCards)
            Destroy(old.gameObject);
        raidCards.Clear();
        UserRaidsInfo current = IsClan ? OnlineBuffer.Instance.CurrentClanRaid : OnlineBuffer.Instance.CurrentPersonalRaid;
        // A RaidID of 0 means the player is not registered for any raid on this side.
        bool registered = current.RaidID != 0;
        List<RaidsInfo> raids = BalanceController.Instance.RaidsBalance;
        for (int i = 0; i < raids.Count; i++)
        {
            RaidsInfo raid = raids[i];
            // A raid that fails checkUserRaid gets no card. Spacing uses the count of cards
            // already made, so shown cards leave no gaps: if only raids 0 and 2 pass, raid 2 sits
            // at one CardOffset.
            if (!raid.checkUserRaid(raid.Difficulty))
                continue;
            GameObject obj = Instantiate(RaidCardPrefab, RaidRoot.position + new Vector3(CardOffset * raidCards.Count, 0, 0), Quaternion.identity);
            obj.transform.SetParent(RaidRoot);
            obj.SetActive(true);
            RaidCard card = obj.GetComponent<RaidCard>();
            // Only the first reward entry is shown. A raid with no reward for this side keeps the
            // prefab's contents but still gets its status.
            if (IsClan && raid.clanRaidRevard.Count > 0)
                card.setCardClan(raid.clanRaidRevard[0], raid.Difficulty);
            else if (!IsClan && raid.personalRaidRevard.Count > 0)
                card.setCardPersonal(raid.personalRaidRevard[0], raid.Difficulty);
            // Only the card whose Difficulty equals the current RaidID is marked as the registered
            // raid.
            card.setRaidStatus(registered, IsClan, registered && current.RaidID == raid.Difficulty);
            raidCards.Add(card);
        }
    }

    public void updateMemberCars()
    {
        foreach (GameObject old in memberCards)
            Destroy(old);
        memberCards.Clear();
        Dictionary<int, PersonalRaidUser> members = IsClan ? OnlineBuffer.Instance.RaidsClanMembers : OnlineBuffer.Instance.RaidsPersonalMembers;
        foreach (KeyValuePair<int, PersonalRaidUser> member in members)
        {
            // Each member card sits one CardOffset below the last one, in the dictionary's
            // enumeration order.
            GameObject obj = Instantiate(MemberCardPrefab, MemberRoot.position - new Vector3(0, CardOffset * memberCards.Count, 0), Quaternion.identity);
            obj.transform.SetParent(MemberRoot);
            obj.SetActive(true);
            obj.GetComponent<RaidMemberCard>().setCard(member.Value, IsClan);
            memberCards.Add(obj);
        }
    }
}
