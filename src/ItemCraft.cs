using UnityEngine;
using UnityEngine.UI;

public class ItemCraft : MonoBehaviour
{
    public ItemSlot[] slots;
    public ItemSlot resSlot;

    public Text Name, Desc, NameTarget, Count;

    public Button craftButton;

    private int targetID;

    public void setItemCraft(Item item)
    {
        // targetID is the item this one crafts into, or −1 when it is at the top of its chain.
        targetID = OnlineBuffer.Instance.itemsDB[item.itemID].itemNextCraft;
        Name.text = item.Name;
        Desc.text = item.Description;
        NameTarget.text = string.Empty;
        if (targetID != -1)
        {
            Desc.text += " (" + OnlineBuffer.Instance.itemsDB[targetID].StatValueString + ")";
            NameTarget.text = "<color=yellow>" + OnlineBuffer.Instance.itemsDB[targetID].NameWithoutColor + "</color>";
        }

        resSlot.setParams(targetID == -1 ? null : OnlineBuffer.Instance.itemsDB[targetID], true);
        int itemCount = item.itemCount;
        int owned = 0;

        // The first itemCount slots show as owned and the rest greyed. For example, 2 owned out of
        // 4 slots gives owned 2.
        for (int i = 0; i < slots.Length; i++)
        {
            if (itemCount > 0)
            {
                owned++;
            }
            slots[i].setParams(item, true, itemCount > 0);
            itemCount--;
        }

        Count.text = "<color=yellow>" + TextController.Instance.getText("Label_Exist_Count") + " " + owned + " / 4</color>" + "\n (+" + item.countOnHero() + " " + TextController.Instance.getText("Label_Clothed") + ")";

        // Crafting needs all 4 slots filled and a target to craft into.
        craftButton.interactable = (owned == 4 && targetID != -1);
    }

    public void startCraft()
    {
        ItemObjectsController.Instance.sendCraft(targetID);
    }
}
