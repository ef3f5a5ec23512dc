/*
 * Shows one stat branch: its name, total bonus, and the next upgrade's bonus and price. It sends
 * an upgrade request to the server when the player has enough level and crystals.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatCard : MonoBehaviour 
{
	public Text StatName;
	public Text NextBonus;
	public Text CrystalsLabel;
	public Text BonusLabel;
	public Image StatIcon;
	public Image Glow;
	public int StatID;

	StatBranch CurrentBranch;
	StatUpgrade CurrentUpgrade;

	void Start () 
	{
		
	}
	
	public void UpdateInfo()
	{
		CurrentBranch=BalanceController.Instance.GetStatBranch(StatID);
		if(CurrentBranch!=null)
		{
			StatName.text=TextController.Instance.getText(CurrentBranch.Name).ToUpper();
			// TotalBonus is a fraction shown as a percentage on top of 100, so a TotalBonus of
			// 0.25 displays as +125 %.
			float bonus=100+(float)CurrentBranch.TotalBonus*100;
			BonusLabel.text="+"+bonus+" %";
			// The next upgrade is looked up by current progress. When there is none, the
			// next-bonus and price labels keep their earlier text and UpgradeStat does nothing.
			CurrentUpgrade=CurrentBranch.GetUpgrade((int)CurrentBranch.Progress);
			if(CurrentUpgrade!=null)
			{
				NextBonus.text="+ "+((float)CurrentUpgrade.BonusValue*100)+" %";
				CrystalsLabel.text=string.Empty+CurrentUpgrade.Price;
			}
		}
	}
	
	/// <summary>
	/// With too few crystals, it closes the stat window and opens the resource shop. With too low a
	/// level, it only logs.
	/// </summary>
	public void UpgradeStat()
	{
		if(CurrentUpgrade!=null)
		{	
			if(Player.Instance.Level>=CurrentUpgrade.NeedLevel)
			{
			if(Player.Instance.Crystals >= CurrentUpgrade.Price)
			{
				ServerController.Instance.UpgradeStatScience(StatID);
			}
			else
			{
				Debug.Log ("Not enought gold");
				Interface.Instance.CloseStatSciece();
				Interface.Instance.OpenResourceShop();
			}
			}
			else
			{
				Debug.Log ("Not enought level. Need"+CurrentUpgrade.NeedLevel);
			}
		}
	}
}
