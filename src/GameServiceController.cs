/*
 * Activates Google Play Games, signs the local user in and, once signed in, hands control to
 * ServerController.ConnectPhase2. A failed sign-in schedules ReconnectToGameService one second
 * later and uses one of four attempts, while success resets the attempts.
 */
using UnityEngine;

using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GameServiceController : MonoBehaviour
{
    const int COUNT_TO_CONNECT = 4;

    public bool isLoginIn = false;

    public GameAchievementManager manager;
    public static GameServiceController _instance;

    /// <summary>
    /// Example: four failures take this from 4 to 0, after which LoginToGameService skips
    /// authentication and goes to its else branch.
    /// </summary>
    private int connectTryCount = COUNT_TO_CONNECT;

    void Start()
    {
        // Each Start overwrites _instance, so GetInstance returns the most recent one.
        _instance = this;

        Debug.Log("GameServiceController Start");
        PlayGamesPlatform.Activate();
        
        manager = new GameAchievementManager();
    }

    public static GameServiceController GetInstance()
    {
        return _instance;
    }

    public void StartConnection()
    {
        LoginToGameService();
    }

    public void ReconnectToGameService()
    {
        if (Social.localUser.authenticated)
        {
            isLoginIn = true;
            ServerController.Instance.ConnectPhase2();
            connectTryCount = COUNT_TO_CONNECT;
        }

        else LoginToGameService();
    }

    public void LoginToGameService()
    {
        if (!Social.localUser.authenticated && connectTryCount > 0)
        {
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    isLoginIn = true;
                    connectTryCount = COUNT_TO_CONNECT;
                    
                    ServerController.Instance.ConnectPhase2();
                }
                else
                {
                    isLoginIn = false;
                    // Invoke finds the method by its name string, so renaming
                    // ReconnectToGameService stops the retry.
                    Invoke("ReconnectToGameService", 1);
                    connectTryCount--;

                    Interface.Instance.DebugOutToConsole(0, "LoginToGameService failed");
                }
            });
        }
        else
        {
            // Reached when the user is already authenticated or no attempts remain, and both cases
            // set isLoginIn and continue with ConnectPhase2.
            isLoginIn = true;
            ServerController.Instance.ConnectPhase2();
        }
    }

    public void ShowAchievements()
    {
        // Off mobile platforms nothing is shown.
        if(Application.isMobilePlatform)
            Social.ShowAchievementsUI();
    }
}
