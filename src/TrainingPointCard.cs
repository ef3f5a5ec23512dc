using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A shop card selling Count training points for Price crystals.
/// </summary>
public class TrainingPointCard : MonoBehaviour
{
	public Text CountLabel;
	public Text PriceLabel;
	public ObscuredInt Count;
	public ObscuredInt Price;

	public void SetInfo(int count, int price)
	{
		Count = count;
		Price = price;
		CountLabel.text = string.Empty + count;
		PriceLabel.text = string.Empty + price;
	}

	/// <summary>
	/// Buys the points, or shows how many crystals are missing.
	/// </summary>
	public virtual void Press()
	{
		if ((int)Player.Instance.Crystals >= this.Price)
		{
			ServerController.Instance.BuyTrainingPoints(this.Count);
		}
		else
		{
			Interface.Instance.ShowNeedResource(this.Price - (int)Player.Instance.Crystals, ResourceType.Crystals);
		}
	}
}
