/*
 * Holds one reward banner's image and label; setReward fills them with the given icon and text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestRewardItem : MonoBehaviour {
    public Image ico;
    public Text description;

	public void setReward (Sprite ico,string description) {
        this.ico.sprite = ico;
        this.description.text = description;
	}
}
