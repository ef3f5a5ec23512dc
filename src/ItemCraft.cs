using UnityEngine;
using UnityEngine.UI;

public class ItemCraft : MonoBehaviour
{
    public ItemSlot[] slots;
    public ItemSlot resSlot;

    public Text Name, Desc, NameTarget, Count;

    public Button craftButton;

    private int ID;

    public void setItemCraft(Item item)
    {
        // ID is the item this one crafts into, or −1 when it is at the top of its chain.
        ID = OnlineBuffer.Instance.itemsDB[item.itemID].itemNextCraft;
        Name.text = item.Name;
        Desc.text = item.Description;
        NameTarget.text = string.Empty;
        if (ID != -1)
        {
            Desc.text += " (" + OnlineBuffer.Instance.itemsDB[ID].StatValueString + ")";
            NameTarget.text = "<color=yellow>" + OnlineBuffer.Instance.itemsDB[ID].NameWithoutColor + "</color>";
        }

        resSlot.setParams(ID == -1 ? null : OnlineBuffer.Instance.itemsDB[ID], true);
        int itemCount = item.itemCount;
        int res = 0;

        // The first itemCount slots show as owned and the rest greyed. For example, 2 owned out of
        // 4 slots gives res 2.
        for (int i = 0; i < slots.Length; i++)
        {
            if (itemCount > 0)
            {
                res++;
            }
            slots[i].setParams(item, true, itemCount > 0);
            itemCount--;
        }

        Count.text = "<color=yellow>" + TextController.Instance.getText("Label_Exist_Count") + " " + res + " / 4</color>" + "\n (+" + item.countOnHero() + " " + TextController.Instance.getText("Label_Clothed") + ")";

        // Crafting needs all 4 slots filled and a target to craft into.
        craftButton.interactable = (res == 4 && ID != -1);
    }

    public void startCraft()
    {
        ItemObjectsController.Instance.sendCraft(ID);
    }
}
