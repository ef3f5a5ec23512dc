/*
 * initScroll creates one row per itemsDB entry and should run once. updateItems then fills the
 * first rows with the craftable items, in descending order of count, and hides the rest.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class RightScroll : MonoBehaviour
{
    public Transform               container;
    public GameObject              prefab;
    public List<RightPanelItem>    items = new List<RightPanelItem>();

    private List<Item> existItems = new List<Item>();

    public void initScroll()
    {
        for (int i = 0, cnt = OnlineBuffer.Instance.itemsDB.Count; i < cnt; i++)
        {
            GameObject g = Instantiate(prefab,Vector3.zero,Quaternion.identity);
            g.transform.SetParent(container);
            g.transform.localScale = Vector3.one;
            items.Add(g.GetComponent<RightPanelItem>());
        }
    }

    public void updateItems()
    {
        existItems.Clear();
        for (int i = 0; i < items.Count; i++)
        {
            // itemsDB is indexed by row, so there must be no more rows than entries; initScroll
            // makes the two counts equal.
            Item t = OnlineBuffer.Instance.itemsDB[i];
            // The second loop overrides this activation.
            items[i].gameObject.SetActive(t.countOfItemsToCraft() > 0);
            if (t.countOfItemsToCraft() > 0)
            {
                existItems.Add(t);
            }
        }
        // Counts of 1, 4 and 2 fill the rows as 4, 2, 1; ties keep their database order.
        existItems = existItems.OrderByDescending(t => t.countOfItemsToCraft()).ToList();
        for (int i = 0; i < items.Count; i++)
        {
            items[i].gameObject.SetActive(i < existItems.Count);
            if (i < existItems.Count)
            {
                items[i].setItem(existItems[i]);
            }
        }
    }


}
