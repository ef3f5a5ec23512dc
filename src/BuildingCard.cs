/*
 * Shows one building type, chosen by TypeID, in the current city's building list. UpdateCard reads
 * the building's balance info and checks whether the current city already has that building. It
 * then switches between a constructed layout and a buy layout. The buy layout shows the reward and
 * the price, and it is greyed out with a lock icon when the buildings window reports no free slot.
 * Build opens the confirmation window for an unbuilt building when a slot is free. Build trusts
 * the isAlreadyConstructed value set by the last UpdateCard.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Purchasing;
using CodeStage.AntiCheat.Storage;
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.Examples;

public class BuildingCard : MonoBehaviour
{
    public Text giveCoinsText;
    public Text priceCoinsText;
    public Text buildingName;
    public Text inHourText;
    public GameObject bottom;
    public GameObject bottomConstructed;
    public Image GreenBorder;
    public Image bg;
    public Image BuildImage;
    public Image LockIcon;
    public ImageSwitcher imageSwitcher;
    public ImageSwitcher PriceIconSwitch;
    /// <summary>
    /// Set by UpdateCard from the current city's buildings; Build does nothing while it is true.
    /// </summary>
    public bool isAlreadyConstructed;
    /// <summary>
    /// Building type key, passed to the balance controller and to the confirmation window.
    /// </summary>
    public int TypeID;
    BuildingInfo buildingInfo;
    BuildingPrice Price;
    // Use this for initialization
    void Start()
    {

    }

    public void UpdateCard()
    {
        buildingInfo = BalanceController.Instance.GetBuildingInfo(TypeID);
        buildingName.text = TextController.Instance.getText(buildingInfo.Name);
        City c = WorldController.Instance.CurrentCity;
        CityBuilding buildingAtCity = null;
        // The city lookup uses UserCityID, not the city's ID.
        if (buildingInfo.HasBuildingInCity((int)c.UserCityID, out buildingAtCity))
        {
            isAlreadyConstructed = true;
        }
        else
        {
            isAlreadyConstructed = false;
        }
        if (isAlreadyConstructed)
        {
            bottom.SetActive(false);
            GreenBorder.gameObject.SetActive(true);
            bottomConstructed.SetActive(true);
            LockIcon.gameObject.SetActive(false);
            BuildImage.material = null;
        }
        else
        {
            // With no free slot the image gets the interface's disabled material and the lock icon
            // shows, but the price and the reward stay visible.
            if (BuildingsWindow.Instance.CanBuildMore())
            {
                BuildImage.material = null;
                LockIcon.gameObject.SetActive(false);
            }
            else
            {
                BuildImage.material = Interface.Instance.DisabledMaterial;
                LockIcon.gameObject.SetActive(true);
            }
            bottom.SetActive(true);
            GreenBorder.gameObject.SetActive(false);
            bottomConstructed.SetActive(false);
            SetRewardState();
            BuildingPrice buildingPrice = buildingInfo.GetPrice();
            // When the price has neither gold nor crystal above zero, its gold price of 0 is shown.
            if (buildingPrice != null)
            {
                if (buildingPrice.ConditionGold > 0 || buildingPrice.ConditionCrystal <= 0)
                {
                    priceCoinsText.text = string.Empty + buildingPrice.ConditionGold;
                    PriceIconSwitch.SetState(0);
                }
                else if (buildingPrice.ConditionCrystal > 0)
                {
                    // Reached only when gold is 0 or less and crystal is above 0. For example,
                    // gold 0 and crystal 50 shows "50" with icon state 1.
                    priceCoinsText.text = string.Empty + buildingPrice.ConditionCrystal;
                    PriceIconSwitch.SetState(1);
                }
            }
        }
    }

    public void DestroyThis()
    {
        Destroy(this);
    }

    public void Build()
    {
        if (!isAlreadyConstructed)
        {
            if (BuildingsWindow.Instance.CanBuildMore())
            {
                // A null price shows the building-limit message instead of the confirmation
                // window.
                if (BalanceController.Instance.GetBuildingInfo(TypeID).GetPrice() != null)
                {
                    BuildingConfirm bwin = (BuildingConfirm)Interface.Instance.GetMessageWindow(MSGWindowType.BuildingConfirm);
                    bwin.SetBuildInfo(TypeID);
                    Interface.Instance.ShowMessageWindow(bwin);
                }
                else
                    Interface.Instance.ShowMessageWindow((int)MsgBoxTypes.OkMsg, TextController.Instance.getText("Label_BuildingLimit"));
            }
            // Step 32 finishes on any tap on an unbuilt card, whether or not a window opened.
            if (TutorialController.Step == 32)
            {
                TutorialController.Instance.FinishStep(32);
            }
        }
    }

    /// <summary>
    /// Picks the first positive reward in the order gold, crystal, training points, dust, quest
    /// points. If none is positive, it falls back to experience even when that is zero. The chosen
    /// index also selects the icon state. For example, gold, crystal and training at 0 with dust 5
    /// gives "+5" and state 3.
    /// </summary>
    void SetRewardState()
    {
        int index = 0;
        string label = "0";
        if (buildingInfo.GoldReward > 0)
        {
            label = buildingInfo.GoldReward.ToString();
            index = 0;
        }
        else if (buildingInfo.CrystalReward > 0)
        {
            label = buildingInfo.CrystalReward.ToString();
            index = 1;
        }
        else if (buildingInfo.TrainingPoints > 0)
        {
            label = buildingInfo.TrainingPoints.ToString();
            index = 2;
        }
        else if (buildingInfo.DustReward > 0)
        {
            label = buildingInfo.DustReward.ToString();
            index = 3;
        }
        else if (buildingInfo.QuestPoints > 0)
        {
            label = buildingInfo.QuestPoints.ToString();
            index = 4;
        }
        else
        {
            label = buildingInfo.ExpReward.ToString();
            index = 5;
        }
        // The "in hour" text shows for a gold reward only.
        inHourText.gameObject.SetActive(index == 0);
        giveCoinsText.text = "+" + label;
        imageSwitcher.SetState(index);
    }
}
