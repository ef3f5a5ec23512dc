/*
 * Premium hero hire window with two offers, numbered 1 and 2 in BalanceController. OnEnable
 * refreshes both crystal prices each time the window is shown. Each recruit method compares the
 * player's crystals with the offer price. It then either starts the server purchase or shows how
 * many crystals are missing. CloseWindow swaps this window for the resource shop.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class HeroShop : MonoBehaviour
{
    public Text Rarity11;
    public Text Rarity12;
    public Text Rarity21;
    public Text Rarity22;

    public Text Price1;
    public Text Price2;

    private List<Hero> HeroList = new List<Hero>();

    public List<PremiumCard> CardList = new List<PremiumCard>();

	void Start () 
    {
	
	}
	
    /// <summary>
    /// Closing always hands over to the resource shop instead of returning to the previous window.
    /// </summary>
    public void CloseWindow()
    {
        Interface.Instance.CloseHeroShop();
        Interface.Instance.OpenResourceShop();
    }

    /// <summary>
    /// Runs on every activation, so prices reflect current balance data.
    /// </summary>
    public void OnEnable()
    {
        UpdateWindow();
    }


    public void GoldRecruit()
    {
        Debug.Log("Gold Recruit");

        HeroShopStat Gold = BalanceController.Instance.GetPremiumHire(1);

        // With a price of 300 and 120 crystals, the shortfall shown is 180; an exact match is
        // enough to buy.
        if (Player.Instance.Crystals >= Gold.PriceCrystals)
        {
            ServerController.Instance.StartPremiumPurchase(1);
        }
        else
        {
            Debug.Log("Need more crystals");

            Interface.Instance.ShowNeedResource(Gold.PriceCrystals - Player.Instance.Crystals, ResourceType.Crystals);
        }



    }

    public void TitanRecruit()
    {
        Debug.Log("Titan Recruit");

        HeroShopStat Titan = BalanceController.Instance.GetPremiumHire(2);

        // The same check as GoldRecruit, against offer 2.
        if (Player.Instance.Crystals >= Titan.PriceCrystals)
        {
            ServerController.Instance.StartPremiumPurchase(2);
        }
        else
        {
            Debug.Log("Need more crystals");

            Interface.Instance.ShowNeedResource(Titan.PriceCrystals - Player.Instance.Crystals, ResourceType.Crystals);
        }


    }


    public void UpdateWindow()
    {
        HeroShopStat Gold = BalanceController.Instance.GetPremiumHire(1);

        HeroShopStat Titan = BalanceController.Instance.GetPremiumHire(2);

        // Both offers show the rarity text for level 5 on their second rarity label.
        string RarityLabel = TextController.Instance.getRarityText(5);

        Rarity12.text = RarityLabel;
        Rarity22.text = RarityLabel;

        Price1.text = Gold.PriceCrystals.ToString();
        Price2.text = Titan.PriceCrystals.ToString();
    }
}
