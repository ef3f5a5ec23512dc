/*
 * A training point card that buys quest points with crystals, or shows the crystal shortfall.
 */
using UnityEngine;

public class QuestPointCard: TrainingPointCard {

	public override void Press () {
		if ((int)Player.Instance.Crystals >= this.Price) {
			ServerController.Instance.BuyQuestPoints(this.Count);
		} else {
			Interface.Instance.ShowNeedResource(this.Price - (int)Player.Instance.Crystals, ResourceType.Crystals);
		}
	}

}
