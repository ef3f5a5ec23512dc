/*
 * Fills the battle result screen through per-mode setters that share the same text fields. The
 * same field means different resources depending on the setter: Reward3 shows dust in the
 * four-value SetReward but glory in PVP and rush. The clan variant colours four glows, fills in
 * both sides' faction, clan and league, and consumes Player.rewardItem. The raid variant shows
 * exactly one of two panels.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RewardPanel : MonoBehaviour
{
	/// <summary>
	/// Their meaning depends on which setter ran last; each setter fills only some of them.
	/// </summary>
	public Text Reward1, Reward2, Reward3, ExpReward;
	public Text Drop;
	[SerializeField]
	ClanData clanData;

	[Header("Item")]
	public GameObject ItemDrop;
	public Image ItemIco;
	public Text ItemDesc;

	[Serializable]
	struct ClanData
	{
		public Color Red, Green;
		public Image[] PlayersFractions;
		public Image[] PlayersLeagues;
		public Text[] PlayersClans;
		public Image[] glows;
	}

	[SerializeField]
	RaidRewardData raidData;

	[Serializable]
	struct RaidRewardData
	{
		[Header("Resources")]
		public GameObject resourcePanel;
		public Text goldAmount, dustAmount;
		[Space]
		[Header("Items")]
		public GameObject itemsPanel;
		public Text itemsRewardCount;
	}

	public void SetReward(int r1, int r2, int r3)
	{
		Reward1.text = r1.ToString();
		Reward2.text = r2.ToString();
		Reward3.text = r3.ToString();
	}

	public void SetReward(int gold, int rep, int exp, int dust)
	{
		Reward1.text = gold.ToString();
		Reward2.text = rep.ToString();
		ExpReward.text = exp.ToString();
		Reward3.text = dust.ToString();
	}

	public void SetRewardPVP(int gold, int glory, int exp, int crystals, Sprite itemIcoReward, string descr)
	{
		Reward1.text = gold.ToString();
		Reward2.text = crystals.ToString();
		ExpReward.text = exp.ToString();
		Reward3.text = glory.ToString();
		// The pending reward index is cleared here even though the icon shown comes from the
		// arguments.
		Player.Instance.rewardItem = -1;
		if (ItemDrop != null)
			ItemDrop.SetActive(itemIcoReward != null);
		if (itemIcoReward != null) {
			ItemIco.sprite = itemIcoReward;
			ItemDesc.text = descr;
		}
	}

	public void SetRewardPVPClan(bool isWin)
	{
		// On a win the first two glows get Green and the last two Red; on a loss the colours swap.
		clanData.glows[0].color = isWin ? clanData.Green : clanData.Red;
		clanData.glows[1].color = isWin ? clanData.Green : clanData.Red;
		clanData.glows[2].color = isWin ? clanData.Red : clanData.Green;
		clanData.glows[3].color = isWin ? clanData.Red : clanData.Green;
		Reward1.text = isWin ? "+1" : "0";
		Reward2.text = "0";
		// Faction ids are used as 1-based indices into ProfileIcons, so an id of 0 would index -1.
		clanData.PlayersFractions[0].sprite = Storage.Instance.ProfileIcons[(int)Player.Instance.MyData.faction_id - 1];
		clanData.PlayersFractions[1].sprite = Storage.Instance.ProfileIcons[(int)OnlineBuffer.Instance.CurrentEnemy.FactionID - 1];

		string clanName1 = string.Empty;
		string clanName2 = string.Empty;

		// Orders the names so that index 0 is always the player's own clan, whichever side it is
		// in the war data.
		if (ClanWarController.Instance.Clan1.ClanID == ClanController.Instance.ClanID) {
			clanName1 = ClanWarController.Instance.Clan1.Name;
			clanName2 = ClanWarController.Instance.Clan2.Name;
		} else {
			clanName1 = ClanWarController.Instance.Clan2.Name;
			clanName2 = ClanWarController.Instance.Clan1.Name;
		}

		clanData.PlayersClans[0].text = clanName1;
		clanData.PlayersClans[1].text = clanName2;
		clanData.PlayersLeagues[0].sprite = Storage.Instance.GetLeagueIcon((int)Player.Instance.MyData.league_id);
		clanData.PlayersLeagues[1].sprite = Storage.Instance.GetLeagueIcon((int)OnlineBuffer.Instance.CurrentEnemy.LeagueID);


		Item item = null;
		// A value above -1 is a pending index into itemsDB. It is reset after reading, so the item
		// is shown once and a later call shows none.
		if (Player.Instance.rewardItem > -1)
		{
			item = OnlineBuffer.Instance.itemsDB[Player.Instance.rewardItem];
			Player.Instance.rewardItem = -1;
		}
		ItemDrop.SetActive(item != null);
		if (item != null)
		{
			ItemIco.sprite = item.ico;
			ItemDesc.text = item.Name + "\n" + item.Description;
		}
	}

	public void SetRewardRush(int gold, int glory)
	{
		Reward1.text = gold.ToString();
		Reward3.text = glory.ToString();
	}

	public void SetRewardRaid(bool isClanRaid, int gold, int dust)
	{
		// Both panels are hidden first, so exactly one of them ends up active.
		raidData.itemsPanel.SetActive(false);
		raidData.resourcePanel.SetActive(false);

		if (!isClanRaid)
		{
			raidData.resourcePanel.SetActive(true);
			raidData.goldAmount.text = gold.ToString();
			raidData.dustAmount.text = dust.ToString();
		}
		else
		{
			raidData.itemsPanel.SetActive(true);
		}
	}

	public void SetReward(int gold, int crystals)
	{
		Reward1.text = gold.ToString();
		Reward2.text = crystals.ToString();
	}

	public void SetReward(int gold)
	{
		Reward1.text = gold.ToString();
	}

	public void SetDrop(int drop)
	{
		Drop.text = drop.ToString();
	}
}
