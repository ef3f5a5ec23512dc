/*
 * Refreshes the quest point cards on each enable and offers a rewarded video after a cooldown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestShop : MonoBehaviour {
	public Image VideoBack;
    public Image VideoIcon;

	public List<QuestPointCard> CardList = new List<QuestPointCard>();

	void OnEnable() {
		this.UpdateWindow();
	}

	private void UpdateWindow() {
		// Pack ids start at 1 and advance only when a pack is found, so after a missing pack the
		// next card asks for the same id again.
		int packId = 1;
		foreach(var qCard in this.CardList) {
			QuestPointPack pack = BalanceController.Instance.getQuestPack(packId);
			if (null != pack) {
				qCard.SetInfo((int)pack.Points, (int)pack.Price);
				packId++;
			}
		}
	}

	public void ShowVideo() {
        // The ad shows only once ServerTime passes the last watch time plus 14400 (60*60*4).
        if (OnlineBuffer.Instance.CurrentUserData.lastWatchVideoTime + 60*60*4 < OnlineBuffer.ServerTime) {
            AdsController.Instance.ShowRewardAds();
        }else {
			Interface.Instance.ShowMessageWindow((int)Interface.MessageType.AttackTimeout, TextController.Instance.getText("Label_AdError"));
		}
	}

	public void Close() {
		Interface.Instance.CloseQuestShop();
	}
}
