/*
 * Keeps the general science window in step with the branch data in BalanceController. It rebuilds
 * on enable and on each server science update while active. SelectedBranch drives the info labels
 * and Upgrade. Upgrade only sends the request, and the cards change when the server's answer
 * raises OnScienceUpdate.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// General science window: one ScienceBranch per general branch, whose UpgradeCards show the
/// bought upgrades, the next one ready and the locked rest. Upgrade buys the next upgrade of the
/// selected branch for crystals.
/// </summary>
public class ScienceGeneral : MonoBehaviour
{
    public static ScienceGeneral Instance;

    public Sprite ButtonGrey;
    public Sprite ButtonOpen;
    public Sprite ButtonReady;
    public List<ScienceBranch> Branches = new List<ScienceBranch>();
    /// <summary>
    /// A branch id passed to GetGeneralBranch, not an index into Branches.
    /// </summary>
    public int SelectedBranch = 1;
    public Text NameLabel, DescLabel, PriceLabel;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        ServerController.OnScienceUpdate += OnServerUpdate;
    }

    void OnServerUpdate()
    {
        // Unity's null comparison makes this == null once the component is destroyed, so a handler
        // still registered then does nothing. An inactive window is skipped as well, and OnEnable
        // refreshes it when it reopens.
        if (this != null && gameObject.activeInHierarchy)
            UpdateWindow();
    }

    void OnEnable()
    {
        UpdateWindow();
    }

    public void UpdateWindow()
    {
        foreach (ScienceBranch sb in Branches)
        {
            GeneralScienceBranch branch = BalanceController.Instance.GetGeneralBranch(sb.BranchID);
            sb.Progress = (int)branch.Progress;
            for (int i = 0; i < sb.CardList.Count; i++)
            {
                UpgradeCard card = sb.CardList[i];
                card.CurrentUpgrade = branch.GetUpgradeByIndex(i);
                card.SetData(sb.BranchID, i);
                // With Progress 3, cards 0–2 show as bought, card 3 is marked next, and cards 4
                // and up stay locked.
                card.SetActive(i < sb.Progress);
                if (i == sb.Progress)
                    card.SetNext();
            }
        }
        ShowInfo();
    }

    GeneralUpgrade NextUpgrade()
    {
        GeneralScienceBranch branch = BalanceController.Instance.GetGeneralBranch(SelectedBranch);
        // The upgrade at index Progress is the next one to buy. ShowInfo and Upgrade both treat a
        // null result as nothing left to buy.
        return branch.GetUpgradeByIndex((int)branch.Progress);
    }

    public void SelectBranch(int branchID)
    {
        SelectedBranch = branchID;
        ShowInfo();
    }

    void ShowInfo()
    {
        GeneralUpgrade next = NextUpgrade();
        NameLabel.text = next != null ? TextController.Instance.getText(next.Name) : string.Empty;
        DescLabel.text = next != null ? TextController.Instance.getText(next.Description) : string.Empty;
        PriceLabel.text = next != null ? next.Price.ToString() : string.Empty;
    }

    /// <summary>
    /// Level is checked before crystals; a player short on crystals is sent to the shop.
    /// </summary>
    public void Upgrade()
    {
        GeneralUpgrade next = NextUpgrade();
        // When the level is too low, the press is ignored with no message.
        if (next == null || Player.Instance.Level < next.NeedLevel)
            return;
        if (Player.Instance.Crystals >= next.Price)
        {
            // Crystals are not taken here; the server applies the purchase and answers.
            ServerController.Instance.UpgradeGeneralScience(SelectedBranch);
        }
        else
        {
            // The science window closes before the shop opens, so only the shop is shown.
            Close();
            Interface.Instance.OpenResourceShop();
        }
    }

    public void Close()
    {
        Interface.Instance.CloseScienceGeneral();
    }
}
