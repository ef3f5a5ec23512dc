/*
 * Builds and refreshes the scrollable inventory list of item cards, parenting each card under the
 * item-level group for its level. ItemsCreate runs Create on the first call, which loads one card
 * per itemsDB entry through the MemberList base. Later calls only hide every card and reactivate
 * the ones the player owns, through ClearItems and then UpdateItems. Card sprites mark filter
 * matches, and SetClothBonuses maintains each hero's per-stat bonus lists. AllowPress is switched
 * by scroll speed in Scroll and FixedUpdate, and it gates PressOnItem so that a drag-scroll is not
 * taken as a press.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class InventoryItems : MemberList
{
    public static InventoryItems Instance;
    public float Offset = 10;
    public Sprite SelectSprite;
    public Sprite NormalSprite;
    [HideInInspector]
    public bool CanAdd = true;
    [HideInInspector]
    public string[] CountData = new string[12];
    [HideInInspector]
    public bool CanDrag;
    [HideInInspector]
    public Dictionary<int, Item> ThingsHero;
    [HideInInspector]
    public bool Init;

    public List<GameObject> SkillFilterButtons = new List<GameObject>();

    int CardsCount;
    public GameObject HelpPanel;

    void Awake()
    {
        Instance = this;
    }

    void Start ()
    {
        // Both names refer to the same dictionary object, so changes through either are seen by
        // the other.
        ThingsHero = OnlineBuffer.Instance.ClothAtUnit;
    }

    public void ItemsCreate()
    {
        // Init becomes true at the end of Create, so every later call skips building and only
        // refreshes the existing cards.
        if (!Init)
        {
            Create();
        }
        else
        {
            ClearItems();
            UpdateItems();
        }
    }

    void Create()
    {
        List<Item> items = OnlineBuffer.Instance.itemsDB;
        SetParametersVertical(new Vector3(0, 0), Offset, 4);
        FixedSize = false;
        UseMathClamp = true;
        Load(items.Count);
        // After the reversal, card i is paired with itemsDB[i]; UpdateItems relies on this by
        // indexing CardList with an item ID.
        CardList.Reverse();
        for (int i = 0; i < CardList.Count; i++)
        {
            Item item = OnlineBuffer.Instance.itemsDB[i];
            ItemSlot slot = CardList[i].GetComponent<ItemSlot>();
            slot.IsInventoryItem = true;
            slot.setParams(item);
            // Item levels start at 1, so a level n item goes under ItemLevels[n - 1]; a level of 0
            // or above ItemLevels.Length would throw here.
            CardList[i].transform.SetParent(Inventory.Instance.ItemLevels[item.itemLevel - 1].ItemsPoint.transform);
            CardList[i].transform.localScale = Vector3.one;
            OnlineBuffer.Instance.itemsDB[i].ItemCell = slot;
        }
        ClearItems();
        UpdateItems();
        // Create runs only while Init is false, so the first hero is selected from the current
        // card on the first build.
        if (!Init)
        {
            ProfileItems.Instance.SetFirstHero(ManagePanel.Instance.CurrentCard.CurrentHero.ID);
        }
        Init = true;
    }

    public void ClearItems()
    {
        for (int i = 0; i < CardList.Count; i++)
        {
            CardList[i].gameObject.SetActive(false);
        }
        // Every group is hidden and its Count set to 0, so UpdateItems can count from scratch;
        // SetSize with Count 0 picks the smallest height.
        for (int i = 0; i < Inventory.Instance.ItemLevels.Length; i++)
        {
            ItemsCreatePlace place = Inventory.Instance.ItemLevels[i];
            place.gameObject.SetActive(false);
            place.Count = 0;
            place.SetSize();
        }
    }

    void FixedUpdate()
    {
        // Once the scroll has slowed below a speed of 1, presses are accepted again.
        if (SlideArea.velocity.magnitude < 1
            && !AllowPress
            )
        {
            AllowPress = true;
        }
    }

    public void UpdateItems()
    {
        // Equip holds the IDs of the items the player owns; with an empty list every card stays
        // hidden after ClearItems.
        List<int> Equip = Player.Instance.ItemsIDs;
        if (Equip.Count > 0)
        {
            CardsCount = Equip.Count;
            for (int i = 0; i < CardsCount; i++)
            {
                int id = Equip[i];
                Item item = OnlineBuffer.Instance.itemsDB[id];
                // The card at index id belongs to item id, because of the pairing set up in
                // Create.
                ItemSlot slot = CardList[id].GetComponent<ItemSlot>();
                slot.IsInventoryItem = true;
                slot.setParams(item);
                ItemsCreatePlace level = Inventory.Instance.ItemLevels[item.itemLevel - 1];
                level.gameObject.SetActive(true);
                // Each owned item raises its group's Count before resizing; for example, the fifth
                // item in a level makes Count 5, which moves the group to FixedSize[1].
                level.Count++;
                level.SetSize();
                CardList[id].gameObject.SetActive(true);
                OnlineBuffer.Instance.itemsDB[i].ItemCell = CardList[i].GetComponent<ItemSlot>();
            }
            // Filter counts are refreshed only while a hero is selected in ProfileItems.
            if (ProfileItems.Instance.SelectedMember)
            {
                UpdateFilters();
            }
        }
    }

    public void UpdateFilters()
    {
        // SelectedMember is dereferenced without a check, so this must run only after a member has
        // been selected.
        CountData = ProfileItems.Instance.SelectedMember.GetComponent<MiniProfile>().MyHero.GetFilterInfo();
        foreach (var button in SkillFilterButtons)
        {
            button.GetComponent<SkillFilter>().UpdateCount();
        }
    }

    /// <summary>
    /// Highlights the active cards whose stat matches SkillID; it does not unmark earlier
    /// highlights, which ResetFilter handles.
    /// </summary>
    public void SelectFilter(int SkillID)
    {
        for (int i = 0; i < CardList.Count; i++)
        {
            if (CardList[i].gameObject.activeSelf)
            {
                if (CardList[i].gameObject.GetComponent<ItemSlot>().MyItem.ItemStatID == SkillID)
                {
                    CardList[i].gameObject.GetComponent<Image>().sprite = SelectSprite;
                }
            }
        }
    }

    /// <summary>
    /// Adds or removes one ClothBonus under StatID for the hero. On add, it appends to the stat's
    /// list, creating the list on first use, and records the item ID in MyItemIDs when an item is
    /// given. A null hero returns with no change.
    /// </summary>
    public void SetClothBonuses(int StatID, Hero CurrentHero, float BonusValue, bool InPercent, bool Add, Item MyItem = null)
    {
        if (CurrentHero == null)
        {
            return;
        }
        ClothBonus bonus;
        bonus = new ClothBonus();
        bonus.BonusValue = BonusValue;
        bonus.InPersent = InPercent;
        if (Add)
        {
            // The hero's item ID list gains or loses the item with its bonus.
            if (MyItem != null)
            {
                CurrentHero.MyItemIDs.Add(MyItem.itemID);
            }
            if (!CurrentHero.ClothBonuses.ContainsKey(StatID))
            {
                List<ClothBonus> bonuses = new List<ClothBonus>();
                bonuses.Add(bonus);
                CurrentHero.ClothBonuses.Add(StatID, bonuses);
            }
            else
            {
                CurrentHero.ClothBonuses[StatID].Add(bonus);
            }
        }
        else
        {
            if (MyItem != null)
            {
                CurrentHero.MyItemIDs.Remove(MyItem.itemID);
            }
            // A stat list left empty is dropped from the dictionary, so ContainsKey stays true
            // only for stats that still hold bonuses.
            if (CurrentHero.ClothBonuses.ContainsKey(StatID))
            {
                if (CurrentHero.ClothBonuses[StatID].Contains(bonus))
                {
                    CurrentHero.ClothBonuses[StatID].Remove(bonus);
                }

                if (CurrentHero.ClothBonuses[StatID].Count == 0)
                {
                    CurrentHero.ClothBonuses.Remove(StatID);
                }
            }
        }
    }

    public void ResetFilter()
    {
        for (int i = 0; i < CardList.Count; i++)
        {
            if (CardList[i].gameObject.activeSelf)
            {
                CardList[i].gameObject.GetComponent<Image>().sprite = NormalSprite;
            }
        }
        // Clearing the highlights also hides the panel that offers the reset.
        Inventory.Instance.ResetFilterPanel.SetActive(false);
    }

    public void Scroll(Vector2 dir)
    {
        // The argument is replaced by the scroll area's own velocity; for example a speed of 60
        // blocks presses, while 30 allows them.
        dir = SlideArea.velocity;
        if (dir.magnitude > 40)
        {
            AllowPress = false;
        }
        else
        {
            AllowPress = true;
        }
    }

    /// <summary>
    /// With ClothHelpPanel false it shows the item help for the selected card; otherwise it opens
    /// the cloth info panel and fills it only when an item is passed.
    /// </summary>
    public void OpenHelpWindow(bool ClothHelpPanel = false, Item ClothItem = null, int SlotID = 0)
    {
        Item item = null;
        if (!ClothHelpPanel)
        {
            HelpPanel.SetActive(true);
            item = SelectedMember.GetComponent<ItemSlot>().MyItem;
            ItemsHelpWindow.Instance.SetData(item);
        }
        else
        {
            Inventory.Instance.ClothInfoPanel.SetActive(true);
            if (ClothItem != null)
            {
                item = ClothItem;
                InfoWindow.Instance.SetData(item, SlotID);
            }
        }
    }

    void BeginDrag()
    {
        CanAdd = true;
        OnPress();
    }

    /// <summary>
    /// A press made while scrolling fast is ignored; an accepted press first clears any filter
    /// highlight and then starts the drag.
    /// </summary>
    public void PressOnItem()
    {
        if (AllowPress)
        {
            ResetFilter();
            BeginDrag();
        }
    }
}
