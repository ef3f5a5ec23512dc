/*
 * A list card for one shop package, taken from ShopController by its Index. UpdateInfo fills the
 * labels and keeps the package name for PressBuy, which buys only on mobile. Selecting tweens the
 * glow to TargetColor over 0.5 s, and resetting fades it to zero alpha over 0.3 s.
 */
using UnityEngine;
using UnityEngine.UI;

public class PackageCard : ListMember {
    public Text GoldLabel;
    public Text CrystalLabel;
    public Text QuestPointLabel;
    public Text PriceLabel;
	public Text TrainPointLabel;
    public Text MagicDustLabel;
    public Image Glow;

    public Color TargetColor;

    string PackKey = string.Empty;

    void Start() { 
    }

    public void TryReset(int id) {
      if (GetInstanceID() != id) {
        Reset();
      }
    }

    public override void UpdateInfo() {
      var cur = ShopController.Instance.GetPackageByIndex(Index);
      if (cur != null) {
        PackKey = cur.packageName;

        // Gold shows the larger of the fixed gold and GoldTaxHour, cut to int, times
        // TaxesPerHourBest; e.g. 12.7 and 10 give 120, which beats a fixed gold of 100.
        float taxesGain = (float)(int)cur.GoldTaxHour*(float)MainController.TaxesPerHourBest;
        if (taxesGain > cur.gold) {
        	GoldLabel.text = "" + (int)taxesGain;
        } else {
        	GoldLabel.text = "" + cur.gold;
        }
        
        CrystalLabel.text = "" + cur.gems;
        QuestPointLabel.text = "" + cur.questPoints;
        MagicDustLabel.text = "" + cur.magicDust;
        TrainPointLabel.text = "" + cur.trainingPoint;
        PriceLabel.text = cur.price;
      }
    }

    public override void SetType(int i) {
      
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

    public void PressBuy() {
      if (Application.isMobilePlatform) {
        ShopController.Instance.BuyItem(PackKey);
      }
    }
}
