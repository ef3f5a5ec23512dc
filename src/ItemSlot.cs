/*
 * Displays one item cell: its icon, count badge, outline, and greyscale for items not owned.
 * setParams fills the cell from an Item, or marks it empty with ID -1 when given null.
 * SetCountCloth changes the owned count in itemsDB and the player's owned list, then rebuilds the
 * inventory list. Clicks in the crafting list go to ItemObjectsController, which is cached in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemSlot : MonoBehaviour
{
    public Image ico;
    public Text Count;
    public Image outline;
    public Material greyScaleMat;
    [HideInInspector]
    public bool IsInventoryItem;
    public int ClothCount;
    [HideInInspector]
    public Item MyItem;

    [Header("for slot with descriptions only")]
    public Image itemImage;

    private int itemId;

    public int ItemID
    {
        get
        {
            return itemId;
        }
    }

    private ItemObjectsController itemObject;

	// Use this for initialization
	void Start () {
        itemObject = ItemObjectsController.Instance;
	}

    public void setParams(Item curItem, bool isCraft = false, bool isExist = false, bool IsTempItem = false)
    {
        if (curItem != null)
        {
            ico.sprite = curItem.ico;
            itemId = curItem.itemID;
            // Craft slots show no count; the badge is hidden for temporary items or a zero count.
            ClothCount = !isCraft ? curItem.itemCount : 0;
            Count.transform.parent.gameObject.SetActive(!IsTempItem && ClothCount != 0);
            Count.text = ClothCount.ToString();
            MyItem = curItem;
            // Only craft slots outside the inventory get the owned or greyscale state.
            if (!IsInventoryItem && isCraft)
            {
                craftItemState(curItem, isExist);
            }
        }
        else
        {
            // The ID -1 makes listOfAllClick ignore this slot.
            itemId = -1;
        }
    }

    public void SetCountCloth(bool Plus)
    {
        int Index = MyItem.itemID;
        if (Plus)
        {
            OnlineBuffer.Instance.itemsDB[Index].itemCount++;
            // The first copy adds the ID to the owned list and shows the slot's parent.
            if (!Player.Instance.ItemsIDs.Contains(Index))
            {
                Player.Instance.ItemsIDs.Add(Index);
                transform.parent.gameObject.SetActive(true);
            }
        }
        else
        {
            OnlineBuffer.Instance.itemsDB[Index].itemCount--;
            // ClothCount still holds the value from the last setParams call, so the ID is dropped
            // when the slot showed 1 or fewer before this decrement.
            if (ClothCount <= 1 && Player.Instance.ItemsIDs.Contains(Index))
            {
                Player.Instance.ItemsIDs.Remove(Index);
            }
        }
        Count.text = OnlineBuffer.Instance.itemsDB[Index].itemCount.ToString();

        // Clearing and then updating recomputes every card and group size from the new owned list.
        InventoryItems.Instance.ClearItems();
        InventoryItems.Instance.UpdateItems();
    }

    public void listOfAllClick()
    {
        if (itemId != -1)
        {
            itemObject.showItemCraftPanel(itemId);
        }
    }

    public void listItemState(bool isClicked)
    {
        setOutline( !isClicked ? Color.white : Color.green, OnlineBuffer.Instance.itemsDB[itemId].isExist());
    }

    private void craftItemState(Item curItem, bool isExist)
    {
        setOutline(Color.white, isExist);
    }

    public void setOutline(Color color, bool exist)
    {
        // Items not owned get the greyscale material; white means no outline is shown, and any
        // other colour is drawn.
        ico.material = exist ? null : greyScaleMat;
        if (color == Color.white)
        {
            outline.color = Color.clear;
            return;
        }
        outline.color = color;
    }
}
