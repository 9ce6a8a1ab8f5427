/*
 * Receives ad events: every callback logs; presenting an ad or leaving the application pauses the
 * game, dismissing an ad resumes it, and the remove-ads button forwards to
 * Config.RemoveAdsRequest.
 */
using galrerel;

public class AdDelegate : AdManager.Delegate
{
    /// <summary>
    /// Records whether this delegate paused the game, so repeated events call Pause and UnPause at
    /// most once per cycle.
    /// </summary>
    private bool mPaused = false;

    public void OnAdReceived(string moduleIdentifier)
    {
        UnityEngine.Debug.Log("onAdReceived(" + moduleIdentifier + ")");
    }

    public void OnAdFailed(string moduleIdentifier, AdManager.Error errorCode)
    {
        UnityEngine.Debug.Log("onAdFailed(" + moduleIdentifier + "," + errorCode + ")");
    }

    public void OnPresentAd(string moduleIdentifier)
    {
        UnityEngine.Debug.Log("onPresentAd(" + moduleIdentifier + ")");

        if (!mPaused)
        {
            mPaused = true;
            GlobalGameObjects.PauseHandler.Pause();
        }
    }

    public void OnAdDismissed(string moduleIdentifier)
    {
        UnityEngine.Debug.Log("onAdDismissed(" + moduleIdentifier + ")");

        if (mPaused)
        {
            mPaused = false;
            GlobalGameObjects.PauseHandler.UnPause();
        }
    }

    public void OnLeaveApplication(string moduleIdentifier)
    {
        UnityEngine.Debug.Log("onLeaveApplication(" + moduleIdentifier + ")");
        
        // Shares the flag with OnPresentAd, so leaving during an ad does not pause twice; only
        // OnAdDismissed resumes.
        if (!mPaused)
        {
            mPaused = true;
            GlobalGameObjects.PauseHandler.Pause();
        }
    }

    public void OnRemoveAdButtonPressed(string moduleIdentifier)
    {
        UnityEngine.Debug.Log("onRemoveAdButtonPressed(" + moduleIdentifier + ")");

        Config.RemoveAdsRequest();
    }
}
