/*
 * Shows one chest drop: the bare level in the first label, the level with a " level" suffix in the
 * second, and the count.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemsFromChest: MonoBehaviour{
	public Text[] ItemLevels;
	public Text countItems;

    public void setItem(int itemLevel, string itemCount) {
        ItemLevels[0].text = itemLevel.ToString();
        ItemLevels[1].text = itemLevel + " level";
        countItems.text = itemCount;
    }
}
