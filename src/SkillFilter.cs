/*
 * Filter button for one SkillID that applies its filter in InventoryItems and shows its count. The
 * static Instance holds whichever SkillFilter woke last.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class SkillFilter : MonoBehaviour
{

    public Text CountLabel;
    public int SkillID = 0;
    public static SkillFilter Instance;
    void Awake()
    {
        Instance = this;
    }

    public void SetFilter()
    {
        InventoryItems.Instance.SelectFilter(SkillID);
        Inventory.Instance.ResetFilterPanel.SetActive(true);
    }

    public void UpdateCount()
    {
        // CountData is indexed by SkillID-1, so SkillID must be at least 1. Ids above 7 are
        // percentages: "0.125" becomes 12.5 and is shown as "12.5%".
        string count  = System.Math.Round(SkillID>7 ? System.Convert.ToSingle( InventoryItems.Instance.CountData[SkillID-1]) *100f: System.Convert.ToSingle(InventoryItems.Instance.CountData[SkillID-1]), 2)  .ToString();
        CountLabel.text = SkillID>7 ? count+"%" : count;    
    }
}
