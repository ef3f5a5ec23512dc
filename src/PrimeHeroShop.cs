/*
 * Links the shop window to the hero roll: each enable starts the idle scroll, and each premium
 * hero event from OnlineBuffer starts the prize scroll for that hero.
 */
using UnityEngine;

public class PrimeHeroShop: MonoBehaviour {

	public static PrimeHeroShop Instance;

	public PremiumHeroPrizeController heroPrize;

    #region basic metods
    void Awake () {
		if(PrimeHeroShop.Instance==null){
			PrimeHeroShop.Instance = this;
		}
	}
	
	void OnEnable() {
		heroPrize.startScroll();
	}

    void Start() {
        OnlineBuffer.OnPremiumHeroGetInfo += getInfo;
    }

    void OnDestroy() {
        OnlineBuffer.OnPremiumHeroGetInfo -= getInfo;
    }
    #endregion

    private void getInfo(Hero hero) {
        heroPrize.startPrizeScroll(hero);
    }
}
