/*
 * Shows the rewards of an opened chest in two stages. showReward stores the items, shows the
 * animation panel, plays the open animation and subscribes to its completion. When the completed
 * state's string form matches that animation, a coroutine waits half a second, swaps to the reward
 * panel and creates one banner per item under content. OnDisable destroys those banners, hides the
 * reward panel and resets the skeleton, so the next showing starts empty.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Spine;

public class ChestRewardController: MonoBehaviour{
    public GameObject itemPrefab;
    public RectTransform content;

    public GameObject rewardPanel;

    public GameObject animPanel;
    public Spine.Unity.SkeletonAnimation ChestAnimation;

    private Item[] rewardItems;

	void OnEnable () {
        content.offsetMax = new Vector2(content.offsetMax.x, 0); //обнуление конетента для случаев, когда сундук открыт повторно
    }

    void OnDisable() {           //очищает конетент префабов при выходе из окна
        for (int i = content.childCount - 1; i >= 0; i--) {
            Destroy(content.GetChild(i).gameObject);
        }
        rewardPanel.SetActive(false);

        ChestAnimation.state.ClearTracks();
        ChestAnimation.skeleton.SetToSetupPose();
        // This pairs with the subscription in showReward; without it each reopening would add
        // another handler and fill the list once more per completion.
        ChestAnimation.state.Complete -= AnimationFinished;
    }   

    public void showReward(Item[] items) {   //загружается первым, установливает массив и запускает анимацию
        rewardItems = items;
        animPanel.SetActive(true);
        ChestAnimation.state.SetAnimation(0, "sunduk_Weapon_open", false);
        ChestAnimation.state.Complete += AnimationFinished;
    }

    void AnimationFinished(Spine.AnimationState state, int trackIndex, int loops) {
        if (state.ToString().Equals("sunduk_Weapon_open")) {
            StartCoroutine(openRewardPanel());
        }
    }

    IEnumerator openRewardPanel() {
        yield return new WaitForSeconds(0.5f);
        animPanel.SetActive(false);
        rewardPanel.SetActive(true);

        for (int i = 0; i < rewardItems.Length; i++) {                                                         //создание префабов и устанавливание предметов
            GameObject rewardBanner = Instantiate(itemPrefab, Vector3.zero, Quaternion.identity);
            rewardBanner.GetComponent<ChestRewardItem>().setReward(rewardItems[i].ico, rewardItems[i].Name + "\n" + rewardItems[i].Description);
            rewardBanner.transform.SetParent(content);
            // The scale is set after SetParent, which by default keeps the world scale and would
            // otherwise adjust the local one.
            rewardBanner.transform.localScale = new Vector3(0.5f, 0.5f,0);
        }
    }

}
