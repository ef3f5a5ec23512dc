/*
 * Holds one entry from the items database: its level, one stat with its value, the owned count,
 * craft links by item ID, and a map from server ID to the hero and slot of each copy. Display
 * strings are built from TextController keys, and stat IDs above 7 are shown as percentages. A
 * heroID of 0 in itemsOnHero marks a copy that is not worn, which both GetFirstServerID and
 * countOnHero rely on.
 */
using UnityEngine;
using System.Collections.Generic;

public class Item
{
    public int itemID;
    public int itemLevel;
    public int ItemStatID;
    public float ItemStatValue;
    public Sprite ico;
    public int itemCount;
    [HideInInspector]
    public ItemSlot ItemCell;
    /// <summary>
    /// -1 means this item does not craft into another one.
    /// </summary>
    public int itemNextCraft = -1;
    /// <summary>
    /// -1 means there is no component item, so the craft checks count it as 0.
    /// </summary>
    public int componentID = -1;
    public Dictionary<int, ItemOnHero> itemsOnHero = new Dictionary<int, ItemOnHero>();

    public string Description
    {
        get
        {
            return TextController.Instance.getText("Des.Skills.item" + ItemStatID) + " " + StatValueString;
        }
    }

    public string StatValueString
    {
        get
        {
            // For example, stat 9 with value 0.15 gives "15 %", and stat 5 with value 12 gives
            // "12".
            return ItemStatID > 7 ? ItemStatValue * 100f + " %" : ItemStatValue.ToString();
        }
    }

    public string Name
    {
        get
        {
            // Text keys are one-based, so item ID 0 reads the key "item.id1".
            return "<color=#FDE58FFF>" + TextController.Instance.getText("item.id" + (itemID + 1)) + "</color> " + itemLevel + " " + TextController.Instance.getText("Label_Lvl");
        }
    }

    public string NameWithoutColor
    {
        get
        {
            return TextController.Instance.getText("item.id" + (itemID + 1));
        }
    }

    public bool isCanCreate()
    {
        // Crafting needs at least 4 of the component item, read from itemsDB at componentID.
        int count = componentID != -1 ? OnlineBuffer.Instance.itemsDB[componentID].itemCount : 0;
        return count >= 4;
    }

    public int countOfItemsToCraft()
    {
        int count = componentID != -1 ? OnlineBuffer.Instance.itemsDB[componentID].itemCount : 0;
        // Capped at 4; for example, 6 components in stock still reports 4.
        if (count > 4)
        {
            count = 4;
        }
        return count;
    }

    public bool isExist()
    {
        return Player.Instance.ItemsIDs.Contains(itemID);
    }

    public void upadteAfterCraft(int serverID)
    {
        // A server ID already present is left unchanged; a new one starts unworn, with hero and
        // slot both set to 0.
        if (itemsOnHero.ContainsKey(serverID))
        {
            return;
        }
        ItemOnHero data = new ItemOnHero();
        data.heroID = 0;
        data.heroSlot = 0;
        itemsOnHero.Add(serverID, data);
    }

    public void removeServerID(int serverID)
    {
        itemsOnHero.Remove(serverID);
    }

    public int GetFirstServerID()
    {
        foreach (var data in itemsOnHero)
        {
            // Returns the first unworn copy in dictionary enumeration order, or 0 when no copy is
            // unworn.
            if (data.Value.heroID == 0)
            {
                return data.Key;
            }
        }
        return 0;
    }

    public ItemOnHero GetItemData(int ServerID)
    {
        if (itemsOnHero.ContainsKey(ServerID))
        {
            return itemsOnHero[ServerID];
        }
        return null;
    }

    public int countOnHero()
    {
        int count = 0;
        foreach (var data in itemsOnHero)
        {
            if (data.Value.heroID != 0)
            {
                count++;
            }
        }
        return count;
    }

    public class ItemOnHero
    {
        public int heroID;
        public int heroSlot;
    }
}
