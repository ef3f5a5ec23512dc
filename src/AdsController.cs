/*
 * Shows the Unity Ads rewarded video placement and forwards the outcome to ServerController, with
 * finished, skipped and failed each mapped to a separate call. The static Instance keeps the first
 * AdsController to wake.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsController : MonoBehaviour
{
    public static AdsController Instance;

    void Awake()
    {
        // Later instances leave Instance unchanged.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void ShowRewardAds()
    {
        string rewarded = "rewardedVideo";

        // When the placement is not ready, the message is shown instead of the video.
        if (!Advertisement.IsReady(rewarded))
        {
            Interface.Instance.ShowMessageWindow((int)Enums.WindowCode.UserInfoMessage, TextController.Instance.getText("Label_VideoLimit"));
            return;
        }

        // HandleShowResult runs once the video ends and receives its result.
        var options = new ShowOptions { resultCallback = HandleShowResult };

        Advertisement.Show(rewarded, options);
    }

    void HandleShowResult(ShowResult result)
    {
        // Any other result makes no server call.
        switch (result)
        {
            case ShowResult.Finished:

                ServerController.Instance.GetVideoReward();

                break;
            case ShowResult.Skipped:

                ServerController.Instance.VideoSkipped();

                break;
            case ShowResult.Failed:

                ServerController.Instance.VideoFailed();

                break;
        }
    }

    public bool IsReady()
    {
        // Checks the "rewardedVideo" placement that ShowRewardAds shows.
        return Advertisement.IsReady("rewardedVideo");
    }


}
