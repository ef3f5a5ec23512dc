using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Inventory drag and drop. The item pressed in InventoryItems is dropped on a ClothContainer of
/// the hero selected in ProfileItems and put on through the server; a selected container's close
/// label takes its item off. Slots are the slot images, in hero-slot order (slot 1 first), each
/// under its ClothContainer. The profile strip is locked while a put-on is pending.
/// </summary>
public class UIDRAGGER : MonoBehaviour
{
    public static UIDRAGGER Instance;

    public bool CanSwithProfile = true;
    public ClothContainer SelectClothContainer;
    public Image[] Slots;

    void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    /// <summary>
    /// 1-based hero slot of a container, 0 when it is not one of the slots.
    /// </summary>
    public int GetSlotID(ClothContainer container)
    {
        return Array.FindIndex(Slots, s => s.GetComponentInParent<ClothContainer>() == container) + 1;
    }

    MiniProfile CurrentProfile()
    {
        GameObject selected = ProfileItems.Instance.SelectedMember;
        return selected != null ? selected.GetComponent<MiniProfile>() : null;
    }

    public void Select(ClothContainer container)
    {
        if (SelectClothContainer != null)
            SelectClothContainer.SetActiveCloseLabel(false);
        SelectClothContainer = container;
        container.SetActiveCloseLabel(container.CurrentItem != null);
    }

    /// <summary>
    /// Puts a free copy of the dragged item on the current hero in this slot. An occupied slot,
    /// a missing hero or an item with no free copy does nothing.
    /// </summary>
    public void PutOn(ClothContainer container)
    {
        GameObject dragged = InventoryItems.Instance.SelectedMember;
        MiniProfile profile = CurrentProfile();
        if (!CanSwithProfile || dragged == null || profile == null || container.CurrentItem != null)
            return;
        Item item = dragged.GetComponent<ItemSlot>().MyItem;
        int serverID = item != null ? item.GetFirstServerID() : 0;
        int slot = GetSlotID(container);
        if (serverID == 0 || slot == 0)
            return;
        SelectClothContainer = container;
        ServerController.Instance.ItemPuton(serverID, profile.HeroID, slot, container.gameObject);
    }

    public void TakeOff(ClothContainer container)
    {
        if (container.CurrentItem == null)
            return;
        SelectClothContainer = container;
        ServerController.Instance.ItemPutoff(container.ServerID, container.gameObject);
    }

    static Item FindItem(int serverID)
    {
        return OnlineBuffer.Instance.itemsDB.Find(i => i.itemsOnHero.ContainsKey(serverID));
    }

    /// <summary>
    /// The server put copy clothID on the current hero: mark it worn, show it in the container,
    /// take one from the stock and add its bonus to the hero.
    /// </summary>
    public void AddItem(GameObject container, int clothID)
    {
        ClothContainer target = container.GetComponent<ClothContainer>();
        MiniProfile profile = CurrentProfile();
        Item item = FindItem(clothID);
        if (item == null || profile == null)
            return;
        Item.ItemOnHero data = item.GetItemData(clothID);
        data.heroID = profile.HeroID;
        data.heroSlot = GetSlotID(target);
        OnlineBuffer.Instance.ClothAtUnit[clothID] = item;
        InventoryItems.Instance.SetClothBonuses(item.ItemStatID, profile.MyHero, item.ItemStatValue, item.ItemStatID > 7, true, item);
        if (item.ItemCell != null)
            item.ItemCell.SetCountCloth(false);
        profile.SetHero(profile.MyHero, profile.MyHero.RareLevel > 3);
    }

    /// <summary>
    /// The server took the selected container's item off: the copy is free again, back in stock,
    /// and its bonus leaves the hero.
    /// </summary>
    public void RemoveCloth()
    {
        ClothContainer container = SelectClothContainer;
        if (container == null || container.CurrentItem == null)
            return;
        Item item = container.CurrentItem;
        Item.ItemOnHero data = item.GetItemData(container.ServerID);
        if (data != null)
        {
            data.heroID = 0;
            data.heroSlot = 0;
        }
        OnlineBuffer.Instance.ClothAtUnit.Remove(container.ServerID);
        MiniProfile profile = CurrentProfile();
        InventoryItems.Instance.SetClothBonuses(item.ItemStatID, profile.MyHero, item.ItemStatValue, item.ItemStatID > 7, false, item);
        if (item.ItemCell != null)
            item.ItemCell.SetCountCloth(true);
        profile.SetHero(profile.MyHero, profile.MyHero.RareLevel > 3);
    }
}
