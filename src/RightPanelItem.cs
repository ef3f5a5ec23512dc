/*
 * One craftable item row showing its icon, its name and description, and its count out of 4; only
 * a full count of 4 shows in normal colours. A press opens the craft panel for the item's
 * component.
 */
using UnityEngine;
using UnityEngine.UI;

public class RightPanelItem : MonoBehaviour
{
    [Header("Fields")]
    public Text countLabel;
    public Image itemIco;
    public Image itemBG;
    public Text description;
    public Material greyMaterial;

    [HideInInspector]
    public int itemID;

    private ItemObjectsController itemObject;
    public int count;


    void Awake()
    {
        itemObject = ItemObjectsController.Instance;
    }

    public void setItem(Item item)
    {
        itemID           = item.itemID;
        itemIco.sprite   = item.ico;
        description.text = item.Name + "\n" + item.Description;

        count            = item.countOfItemsToCraft();
        countLabel.text  = count + "/4";

        // A count of 2 shows "2/4" greyed, and 4 shows it ungreyed; with a count of 0 the
        // materials keep whatever was last set.
        if (count > 0)
        {
            setStatus(count == 4);
        }
    }

    public void setStatus(bool isActive)
    {
        itemIco.material = isActive ? null : greyMaterial;
        itemBG.material  = isActive ? null : greyMaterial;
    }

    public void itemPressed()
    {
        // The lookup uses itemID, not the row's position in the list.
        itemObject.showItemCraftPanel(OnlineBuffer.Instance.itemsDB[itemID].componentID);
    }
}
