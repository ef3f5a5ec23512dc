/*
 * A hero's small profile card. SetHero loads the hero into the inventory screen and then redraws
 * the hero's worn items through FillSlots. FillSlots gathers each copy in the cloth-at-unit buffer
 * whose heroID matches HeroID. It then clears every drag slot's container and fills the container
 * at each copy's slot number.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MiniProfile : MonoBehaviour
{
    public Image Icon;
    public int BasicClass, SubClass, HeroID;
    public Hero MyHero;

    public void SetIcon(Sprite HeroIcon, bool NotNativeSize = false)
    {
        Icon.sprite = HeroIcon;
        if (!NotNativeSize)
        {
            Icon.SetNativeSize();
        }
    }

    public void SetHero(Hero MyHero, bool Gold = false,Enums.ProfileType Type = Enums.ProfileType.Dynamic)
    {
        Inventory.Instance.LoadHero(MyHero, BasicClass, SubClass,Type, Gold);
        FillSlots();
    }

    public void FillSlots()
    {
        Dictionary<int, Item> Cloth = OnlineBuffer.Instance.ClothAtUnit;
        // Each key is a new ItemSlotData object, so two copies of the same item each get their own
        // entry.
        Dictionary<ItemSlotData, Item.ItemOnHero> Exist = new Dictionary<ItemSlotData, Item.ItemOnHero>();
        foreach (var item in Cloth)
        {
            foreach (var temp in item.Value.itemsOnHero)
            {
                if (temp.Value.heroID == HeroID)
                {
                    // Slot is the item's ItemCell, set when the inventory cards were built; the
                    // icon and the Item passed to SetCloth come from it.
                    ItemSlotData slotData = new ItemSlotData()
                    {
                        ItemID = item.Value.itemID,
                        ServerID = temp.Key,
                        Slot = item.Value.ItemCell
                    };
                    Exist.Add(slotData, temp.Value);
                }
            }
        }
        Image[] Slots = UIDRAGGER.Instance.Slots;
        foreach (Image Slot in Slots)
        {
            // Every container is cleared first, so items from a previously shown hero do not
            // remain.
            Slot.GetComponentInParent<ClothContainer>().ClearCloth();
        }
        foreach (KeyValuePair<ItemSlotData, Item.ItemOnHero> worn in Exist)
        {
            // heroSlot is one-based, so slot 1 fills Slots[0].
            Slots[worn.Value.heroSlot - 1].GetComponentInParent<ClothContainer>().SetCloth(worn.Key.Slot.ico.sprite, worn.Key.ServerID, worn.Key.Slot.MyItem);
        }
    }

    public class ItemSlotData
    {
        public int ServerID;
        public int ItemID;
        public ItemSlot Slot;
    }
}
