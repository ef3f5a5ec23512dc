using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Info panel of an item worn in one of the hero's slots, with a button to take it off.
/// </summary>
public class InfoWindow : MonoBehaviour
{
    public static InfoWindow Instance;

    public Text NameLabel, Description;
    public Image Icon;
    public int SlotID;

    void Awake()
    {
        Instance = this;
    }

    public void SetData(Item item, int slotID)
    {
        SlotID = slotID;
        NameLabel.text = item.Name;
        Description.text = item.Description;
        Icon.sprite = item.ico;
    }

    public void TakeOff()
    {
        UIDRAGGER.Instance.TakeOff(UIDRAGGER.Instance.Slots[SlotID - 1].GetComponentInParent<ClothContainer>());
        Close();
    }

    public void Close()
    {
        Inventory.Instance.ClearAllButtons();
        Inventory.Instance.ClothInfoPanel.SetActive(false);
    }
}
