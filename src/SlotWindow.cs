using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offer of the next team slot: its number and price; Buy pays and asks the server.
/// </summary>
public class SlotWindow : MonoBehaviour
{
    public Text SlotLabel, GoldLabel, CrystalsLabel;
    public int SlotSize;

    TeamSlot NextSlot()
    {
        return BalanceController.Instance.GetSlot(Player.Instance.FirstSlotsCount);
    }

    public void SetSlotInfo(int slotSize)
    {
        SlotSize = slotSize;
        SlotLabel.text = slotSize.ToString();
        TeamSlot slot = NextSlot();
        GoldLabel.text = slot != null ? slot.NeedGold.ToString() : "0";
        CrystalsLabel.text = slot != null ? slot.NeedCrystals.ToString() : "0";
    }

    public void Buy()
    {
        TeamSlot slot = NextSlot();
        if (slot == null)
            return;
        if (Player.Instance.Gold < slot.NeedGold)
            Interface.Instance.ShowNeedResource((int)slot.NeedGold - (int)Player.Instance.Gold, ResourceType.Gold);
        else if (Player.Instance.Crystals < slot.NeedCrystals)
            Interface.Instance.ShowNeedResource((int)slot.NeedCrystals - (int)Player.Instance.Crystals, ResourceType.Crystals);
        else
        {
            ServerController.Instance.BuyTeamSlot();
            Close();
        }
    }

    public void Close()
    {
        Interface.Instance.CloseSlotWindow();
    }
}
