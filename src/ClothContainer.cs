using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One equipment slot of the inventory hero. It shows the worn item's icon; pressing it selects it
/// and shows its close label, which takes the item off. Items are put on by dropping them here.
/// </summary>
public class ClothContainer : MonoBehaviour
{
    public static ClothContainer Instance;

    public Image Icon;
    public Image Back;
    public GameObject CloseLabel;
    public int ServerID;
    public Item CurrentItem;

    void Awake()
    {
        Instance = this;
    }

    public int SlotID
    {
        get { return UIDRAGGER.Instance.GetSlotID(this); }
    }

    public void SetActiveCloseLabel(bool active)
    {
        CloseLabel.SetActive(active);
    }

    public void SetCloth(Sprite icon, int serverID, Item item)
    {
        Icon.sprite = icon;
        ServerID = serverID;
        CurrentItem = item;
        Back.sprite = Inventory.Instance.ClothBacks.FillContainer;
    }

    public void ClearCloth()
    {
        Icon.sprite = null;
        ServerID = 0;
        CurrentItem = null;
        Back.sprite = Inventory.Instance.ClothBacks.EmptyContainer;
        SetActiveCloseLabel(false);
    }

    public void Press()
    {
        UIDRAGGER.Instance.Select(this);
    }

    public void OnDrop()
    {
        UIDRAGGER.Instance.PutOn(this);
    }

    public void PressClose()
    {
        UIDRAGGER.Instance.TakeOff(this);
    }

    public void ShowInfo()
    {
        if (CurrentItem != null)
            InventoryItems.Instance.OpenHelpWindow(true, CurrentItem, SlotID);
    }
}
