/*
 * Rolls the chest cards endlessly to the left. Every frame all chests move toward endPoint at
 * moveSpeed. Any chest that reaches endPoint is moved to sit just right of lastChest and becomes
 * the new last one. It also opens the reward window when OnlineBuffer reports bought items.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ChestShop : MonoBehaviour {
    public float moveSpeed;

    public float endPoint = -450;
    public RectTransform[] chestsTransforms;
    public GameObject itemRewardWindow;

    private RectTransform lastChest;
    private int curIndex;

    void Start () {
        // Chest 4 is taken as the rightmost at start, so the array needs at least five entries.
        lastChest = chestsTransforms[4];
        StartCoroutine(scrollChest());
        OnlineBuffer.OnItemsBought+=chestOpened;
	}	

    void OnDestroy () {
        OnlineBuffer.OnItemsBought-=chestOpened;
    }

 	/// <summary>
 	/// lastChest is null until Start runs, so the first enable leaves the roll to Start; later
 	/// enables restart it, since disabling the object stops its coroutines.
 	/// </summary>
 	void OnEnable () {
        if(lastChest!=null)
        	StartCoroutine(scrollChest());
	}


	#region scroll method when we do not choose
    IEnumerator scrollChest() {                         //едет пока не догонит крайнего касания первой карты
        while (true) {
         while (chestsTransforms[curIndex].localPosition.x > 0) {     
            movingToPos(endPoint, moveSpeed);
            yield return null;
         }
         // After chest curIndex crosses x 0, the next chest is watched, wrapping from the last
         // index back to 0.
         curIndex = (curIndex == (chestsTransforms.Length - 1) ? 0 : curIndex + 1);
        }
    }

    bool movingToPos(float endPos, float speed) {       //задание движения как при пропуске так и при выборе
        for (int i = 0; i < chestsTransforms.Length; i++) {
            chestsTransforms[i].localPosition = new Vector3(Mathf.MoveTowards(chestsTransforms[i].localPosition.x, endPos, speed * Time.deltaTime), 0, 0);
            // The wrap test uses the endPoint field, not the endPos argument.
            if (chestsTransforms[i].localPosition.x <= endPoint) {
                chestsTransforms[i].localPosition = new Vector3(calculateNewX(chestsTransforms[i].rect.width), 0);
                lastChest = chestsTransforms[i];
            }
        }
        return false;
    }

    float calculateNewX(float chestWidth) {            //нахождение следующего местоположения
        // Chests sit edge to edge: last at x 300 with width 200, and this one with width 200,
        // gives 300 + 100 + 100 = 500.
        return lastChest.localPosition.x + lastChest.rect.width / 2 + chestWidth / 2;
    }
    #endregion



    public void chestOpened (Item[] items) {
        itemRewardWindow.SetActive(true);
        itemRewardWindow.GetComponent<ChestRewardController>().showReward(items);
    }
}
