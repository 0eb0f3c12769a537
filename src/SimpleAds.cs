/*
 * Sets up Unity Ads and shows either a default ad or a rewarded video. Only a finished rewarded
 * video grants the rescue: it sets a saved flag, then reloads the main scene. Skipped and failed
 * videos are only logged.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SimpleAds : MonoBehaviour 
{
    void Start()
    {
        if (Advertisement.isSupported)
        {
            print("SUpported");
            // The false argument leaves test mode off.
            Advertisement.Initialize("YOUR_GAME_ID", false);
            

        }
    }

    public void ShowDefaultAd()
    {
        print("ads");
        // Returns early without showing anything if the default placement has no ad ready.
        if (!Advertisement.IsReady())
        {
            Debug.Log("Ads not ready for default placement");
            return;
        }
        else 
        {
            print(" show ads");
            Advertisement.Show();
        }

    }

    public void ShowAd()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            // HandleShowResult receives the outcome once the video ends.
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            Debug.Log("Rewarded Video not available");
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        // Finished is the only result that changes game state.
        if (result == ShowResult.Finished)
        {
            Debug.Log("Video completed - Offer a reward to the player");
            // The rescue flag is stored before the scene reloads.
            PlayerPrefs.SetInt("isRescued",1);
            SceneManager.LoadScene("MainScene");
        }
        else if (result == ShowResult.Skipped)
        {
            Debug.LogWarning("Video was skipped - Do NOT reward the player");

        }
        else if (result == ShowResult.Failed)
        {
            Debug.LogError("Video failed to show");
        }
    }
}
