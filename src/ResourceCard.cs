/*
 * A list card for one currency pack. Outside code fills it through SetPackKey and SetPrices, and
 * PressBuy buys the stored key on mobile or logs a notice elsewhere. Selection and reset tween the
 * glow to TargetColor in 0.5 s, and to its transparent form in 0.3 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceCard : ListMember {
    public Text AmountLabel;
    public Text PriceLabel;

    public Image Glow;

    public Color TargetColor;

    private string PackageKey;

    private int Amount;
	private string Price;

    public void SetPackKey(string key) {
      PackageKey = key;
    }

    /// <summary>
    /// Resets this card unless id is its own instance id, so a caller can clear every card but one.
    /// </summary>
    public void TryReset(int id) {
      if (GetInstanceID() != id) {
        Reset();
      }
    }

    public void SetPrices(int amount, int bonus, string price, string currency) {
      // Add amount label
      AmountLabel.text = "" + amount;

      // Add price label
      PriceLabel.text = price;
      // Amount and Price keep the last values passed, besides the labels.
      Amount = amount;
      Price = price;
    }

    public override void MakeSelected() {
      var config = new GoTweenConfig().colorProp("color", TargetColor);
      Go.to(Glow, 0.5f, config);
    }

    public override void MakeReset() {
      Color targetReset = new Color(TargetColor.r, TargetColor.g, TargetColor.b, 0.0f);
      var config = new GoTweenConfig().colorProp("color", targetReset);
      Go.to(Glow, 0.3f, config);
    }

    public override void UpdateInfo() {
    }

    public override void SetType(int i) {
    }

    public void PressBuy() {
      if (Application.isMobilePlatform) {
        ShopController.Instance.BuyItem(PackageKey);
      } else {
		Interface.Instance.DebugOutToConsole(0, "Need mobile platform to buy");
      }
    }
}
