/*
 * Shows one premium hire offer for its index. Start fills the crystal price and rarity,
 * GoldRecruit starts the purchase when crystals suffice or shows the shortfall, and
 * updateAttributes sets stat values for a hero class.
 */
using UnityEngine;
using UnityEngine.UI;

public class PrimeHeroCard : MonoBehaviour {

    public int index;

    public Text price;
    public Text rarity;

    public Text[] attributes;

	void Start () {
        HeroShopStat stat = BalanceController.Instance.GetPremiumHire(index);
        if (stat == null) {
            return;
        }
        rarity.text = TextController.Instance.getRarityText(4);

        price.text = stat.PriceCrystals.ToString();
    }

    public void GoldRecruit(){
        Debug.Log("Gold Recruit");
        var stat = BalanceController.Instance.GetPremiumHire(index);
        if (Player.Instance.Crystals >= stat.PriceCrystals) {
            ServerController.Instance.StartPremiumPurchase(index);
        }else{
            Debug.Log("Need more crystals");
            Interface.Instance.ShowNeedResource(stat.PriceCrystals - Player.Instance.Crystals, ResourceType.Crystals);

        }
    }

    public void updateAttributes(int classIndex) {
        Branch curBranch = BalanceController.Instance.getBranch(classIndex);
        for (int i = 0; i < 3; i++) {
            // Row index-1 of statValue is read, so index must be 1 to 4; column 0 goes to the
            // branch's primary stat, column 1 to the others. E.g. index 2 with primary id 2 shows
            // 150, 300, 150.
            attributes[i].text = PremiumHeroPrizeController.statValue[index - 1, (int)curBranch.primaryStatID == i + 1 ? 0 : 1].ToString();
        }
    }
}
