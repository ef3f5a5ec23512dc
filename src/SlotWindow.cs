/*
 * The next slot is the balance entry at index Player.FirstSlotsCount. SetSlotInfo and Buy look it
 * up afresh, so they agree as long as that count has not changed between them.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offer of the next team slot: its number and price; Buy pays and asks the server.
/// </summary>
public class SlotWindow : MonoBehaviour
{
    public Text SlotLabel, GoldLabel, CrystalsLabel;

    TeamSlot NextSlot()
    {
        return BalanceController.Instance.GetSlot(Player.Instance.FirstSlotsCount);
    }

    public void SetSlotInfo(int slotSize)
    {
        // The caller supplies the slot number shown; it is not read from NextSlot.
        SlotLabel.text = slotSize.ToString();
        TeamSlot slot = NextSlot();
        GoldLabel.text = slot.NeedGold.ToString();
        CrystalsLabel.text = slot.NeedCrystals.ToString();
    }

    public void Buy()
    {
        TeamSlot slot = NextSlot();
        // Gold is checked before crystals. The shortfall is the difference: a price of 500 gold
        // with 320 held asks for 180.
        if (Player.Instance.Gold < slot.NeedGold)
            Interface.Instance.ShowNeedResource((int)slot.NeedGold - (int)Player.Instance.Gold, ResourceType.Gold);
        else if (Player.Instance.Crystals < slot.NeedCrystals)
            Interface.Instance.ShowNeedResource((int)slot.NeedCrystals - (int)Player.Instance.Crystals, ResourceType.Crystals);
        else
        {
            // No resources are taken locally, and the window closes as soon as the request is
            // sent.
            ServerController.Instance.BuyTeamSlot();
            Close();
        }
    }

    public void Close()
    {
        Interface.Instance.CloseSlotWindow();
    }
}
