/*
 * Fills a chest shop card from the balance data for chest id: its cost, its localized name, and up
 * to three drop slots that match the player's level. It also sends a purchase request when the
 * player can pay. Start fills the card once and marks it inited. OnEnable skips the fill until
 * then, and on later enables it refills the slots so a reopened card follows the current player
 * level.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestCard : MonoBehaviour {
    public int id;

	public Text price;
    public Text ChestName;

	public ItemsFromChest[] itemsFromChest;

    private bool isInited=false;
	void OnEnable () {
		if(isInited){
			resetItemCardInfo();
		}
	}

	void Start () {
        price.text = BalanceController.Instance.ChestShopInfo[id].chestCost.ToString();
        ChestName.text = TextController.Instance.getText("ItemChest" + (id + 1));

		resetItemCardInfo();
		isInited = true;
	}

	void resetItemCardInfo(){
		int dropPosInChest = 0;
        ChestShopStat chestStat = BalanceController.Instance.ChestShopInfo[id];
        for (int i = 0; i < chestStat.chestDrop.Length; i++) {
			if(chestStat.chestDrop[i].level_from <= Player.Instance.Level && Player.Instance.Level <= chestStat.chestDrop[i].level_to){
				itemsFromChest[dropPosInChest].gameObject.SetActive(true);
				itemsFromChest[dropPosInChest].setItem(chestStat.getDropLevel(i), chestStat.getDropCount(i));
				dropPosInChest++;
			}
			// The fill stops after three matches, at the last drop entry, or after two matches
			// when the next entry has a different level_from; the earlier Length-1 test keeps that
			// read of entry i+1 in range.
			if(dropPosInChest == 3 || chestStat.chestDrop.Length-1 == i || (dropPosInChest == 2 && chestStat.chestDrop[i].level_from != chestStat.chestDrop[i+1].level_from)){
				break;
			}
		}
		// Slots past the matches are hidden, since an earlier fill may have left them active.
		for(int i = dropPosInChest; i < itemsFromChest.Length; i++){
			itemsFromChest[i].gameObject.SetActive(false);
		}
	}

	public void buyItemsPack(){
		// Chest id 0 is paid in magic dust and every other id in crystals; the shortfall shown is
		// cost minus holdings, e.g. cost 100 with 60 dust shows 40.
		int playerResourse = (int)(id==0?Player.Instance.MagicDust:Player.Instance.Crystals);
		ResourceType shopTypeResource = (ResourceType)(id==0?ResourceType.MagicDust:ResourceType.Crystals);
		if(playerResourse >= BalanceController.Instance.ChestShopInfo[id].chestCost){
			ServerController.Instance.RequestItemChest(id+1);
		}else{
			Debug.Log("Need more resources");
			Interface.Instance.ShowNeedResource((BalanceController.Instance.ChestShopInfo[id].chestCost - playerResourse), shopTypeResource);
		}
	}

}
