using UnityEngine;

public class TestBuyButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Buys one fixed product id through ShopController. Meant to be wired to a UI button.
    /// </summary>
    public void TestBuy()
    {
        ShopController.Instance.BuyItem("com.hamsters.herorush.coinspack_1");
    }
}
