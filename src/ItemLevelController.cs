/*
 * Shows one level's items in the crafting list, taking the level from its sibling index plus one.
 * initLevel collects that level's items from itemsDB in database order. updateItems shows only the
 * owned ones and sizes the layout, and getSlot maps an item ID to the slot at the same position.
 * items and levelItems are paired by index, so initLevel must run before the other two methods.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ItemLevelController : MonoBehaviour
{

    [SerializeField]
    int[] sizeConst;

    public ItemSlot[] items;
    private List<Item> levelItems = new List<Item>();
    public Text levelLabel;

    public LayoutElement layout;

    void Start()
    {
        levelLabel.text = TextController.Instance.getText("Label_Items") + " <color=yellow>" + (transform.GetSiblingIndex() + 1) + " " + TextController.Instance.getText("Label_Lvl") + ".</color>";
    }

    public void initLevel()
    {
        // The first sibling is level 1.
        int level = transform.GetSiblingIndex() + 1;
        for (int i = 0; i < OnlineBuffer.Instance.itemsDB.Count; i++)
        {
            if (OnlineBuffer.Instance.itemsDB[i].itemLevel == level)
            {
                levelItems.Add(OnlineBuffer.Instance.itemsDB[i]);
            }
        }
    }

    public void updateItems()
    {
        int counter = 0;
        for (int i = 0; i < items.Length; i++)
        {
            int id = transform.GetSiblingIndex() * items.Length + i;
            // levelItems needs at least items.Length entries for this indexing.
            bool state = levelItems[i].isExist();
            items[i].gameObject.SetActive(state);
            if (state)
            {
                items[i].setParams(levelItems[i]);
                counter++;
            }
        }
        // Height steps every four shown items: 1 to 4 use sizeConst[0], and 5 to 8 use
        // sizeConst[1].
        layout.preferredHeight = sizeConst[(counter-1) / 4];
        // A level with no owned items hides itself.
        gameObject.SetActive(counter > 0);
    }

    public ItemSlot getSlot(int id)
    {
        for (int i = 0; i < levelItems.Count; i++)
        {
            if (levelItems[i].itemID == id)
            {
                return items[i];
            }
        }
        return null;
    }
}
