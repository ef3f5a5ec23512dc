/*
 * Shows a building type's name with its gold and crystal price, and on Confirm closes itself, then
 * either reports how much of the first short currency is missing or asks the buildings window to
 * build. SetBuildInfo must run before Confirm, since both read TypeID.
 */
using UnityEngine.UI;

/// <summary>
/// Confirmation of a building in the current city: its name and price; Confirm pays and builds.
/// </summary>
public class BuildingConfirm : WarningWindow
{
    public Text NameLabel, GoldLabel, CrystalsLabel;
    public int TypeID;

    void Start()
    {
        AutoHide = false;
    }

    public void SetBuildInfo(int buildingTypeID)
    {
        TypeID = buildingTypeID;
        BuildingInfo info = BalanceController.Instance.GetBuildingInfo(buildingTypeID);
        BuildingPrice price = info.GetPrice();
        NameLabel.text = TextController.Instance.getText(info.Name);
        GoldLabel.text = price.ConditionGold.ToString();
        CrystalsLabel.text = price.ConditionCrystal.ToString();
    }

    public void Confirm()
    {
        BuildingPrice price = BalanceController.Instance.GetBuildingInfo(TypeID).GetPrice();
        CloseWindow();
        // Gold is checked before crystals, so when both are short only the gold gap shows; e.g. a
        // price of 500 gold with 320 held asks for 180 gold.
        if (Player.Instance.Gold < price.ConditionGold)
            Interface.Instance.ShowNeedResource((int)price.ConditionGold - (int)Player.Instance.Gold, ResourceType.Gold);
        else if (Player.Instance.Crystals < price.ConditionCrystal)
            Interface.Instance.ShowNeedResource((int)price.ConditionCrystal - (int)Player.Instance.Crystals, ResourceType.Crystals);
        else
            BuildingsWindow.Instance.Build(TypeID);
    }
}
