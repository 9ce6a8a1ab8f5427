/*
 * Balloon that stands for one challenge: InitData stores its description, icons, reward and popup
 * callbacks, a tap opens the challenge popup, and OnProgress shows a percentage or a check mark. A
 * successful DestroyBallon spawns the experience and resource rewards at a point moved forward
 * from the world's front edge. After a savegame load it waits until loading has finished, then
 * looks up the challenge through the type named in mIdentifier and either rebuilds its data or
 * destroys itself when the challenge no longer exists.
 */
using System;
using System.Collections;
using UnityEngine;

public class ChallengeBalloon : BalloonModule
{
    /// <summary>
    /// Switched on when progress reaches 1; while active, tapping opens no popup.
    /// </summary>
    public GameObject checkMark;

    protected Sprite mIcon;
    protected Sprite mOverlayIcon;
    protected Color mOverlayColor = Constant.Color.white;

    protected Resource mResourceType;
    protected int      mTargetAmount;
    protected int      mResourceAmount;
    protected int      mExpAmount;

    protected Action mCallbackConfirm;
    protected Action mCallbackRemove;

    protected CCText mProgress;

    protected string mDescription = string.Empty;
    
    /// <summary>
    /// Must run before OnProgress, because it caches the CCText child that OnProgress writes to.
    /// </summary>
    public virtual void InitData(string identifier, string description, Sprite icon, Sprite overlayIcon, Color overlayColor, Resource resourceType,
		int targetAmount, int resourceAmount, int expAmount, Action callbackConfirm, Action callbackRemove)
    {
        mIdentifier = identifier;
		mDescription = description;

		mIcon = icon;
		mOverlayIcon = overlayIcon;
		mOverlayColor = overlayColor;

		mResourceType = resourceType;
		mTargetAmount = targetAmount;
		mResourceAmount = resourceAmount;
		mExpAmount = expAmount;

		mCallbackConfirm = callbackConfirm;
		mCallbackRemove = callbackRemove;

		mProgress = GetComponentInChildren<CCText>();
    }

    protected override void ShowPopup(Vector3 screenPosition)
    {
        if (checkMark != null && checkMark.activeSelf)
        {
            return;
        }
        
        var parameters = new PopupQueue.PopupChallengeParameters();
        
        parameters.Headline               = "T_CHALLENGE_HEADLINE";
        parameters.Description            = mDescription;
        parameters.TargetIcon             = mIcon;
        parameters.OverlayIcon            = mOverlayIcon;
        parameters.OverlayColor           = mOverlayColor;
        parameters.TargetAmount           = mTargetAmount;
        parameters.SolvedExpAmount        = mExpAmount;
        parameters.SolvedResourceAmount   = mResourceAmount;
        parameters.rewardIcon             = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(mResourceType).IconWithshadow;
        parameters.CallbackConfirm        = mCallbackConfirm;
        parameters.CallbackRemove         = mCallbackRemove;
        parameters.ShopVisibility         = PopupQueue.Visibility.kHide;
        parameters.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
        parameters.AddBackgroundPlane     = true;

		// mIdentifier holds a type name resolved with Type.GetType; the timer fields are filled
		// only when the controller returns a challenge.
		Challenge challenge = GlobalGameObjects.ChallengeController.GetChallenge(Type.GetType(mIdentifier));
		if(challenge != null)
		{
			parameters.secondsLeft = challenge.GetSecondsLeft();
			parameters.secondsTotal = challenge.GetDuration();
		}

        PopupQueue.CreatePopup<PopupChallenge>(parameters);
    }

    public void OnProgress(float absoluteProgress)
    {
        // Example: 0.426 gives "43 %", since the 0 format rounds to a whole number; at 1 or more
        // the text is hidden and the check mark shown.
        if (absoluteProgress >= 1)
        {
            checkMark.SetActive(true);
            mProgress.gameObject.SetActive(false);
        }
        else
        {
            mProgress.Text = string.Format("{0:0} %", absoluteProgress * 100);
        }
    }

    /// <summary>
    /// Adds the raw experience amount, unlike DestroyBallon, which spawns the boosted amount.
    /// </summary>
    public virtual void GrantRewardsInstantly()
    {
        GlobalGameObjects.ResourceManager.AddResource(mResourceType, mResourceAmount, true);
        GlobalGameObjects.PlayerStats.Experience += mExpAmount;
    }

    public override void DestroyBallon(bool success)
    {
        Vector3 pos = transform.position;
        // When the balloon's z is in front of worldMin.y + 3, the spawn point moves forward to
        // that z and drops in y by the tangent of a fixed angle times the shift. Example:
        // worldMin.y 0 and z 1 give a shift of 2, so z becomes 3.
        float tangensAdjacent = GlobalGameObjects.WorldConstraints.worldMin.y + 3 - pos.z;
        float clampZAndYOffset = Mathf.Max(0, tangensAdjacent);
        if(clampZAndYOffset > 0)
        {
            pos.z += clampZAndYOffset;
            pos.y -= Mathf.Tan(0.20943952f) * clampZAndYOffset;
        }

		// Rewards spawn only on success; the base destroy always runs.
		if(success)
		{
			ExpBubbles.Spawn(GlobalGameObjects.XpBoostManager.GetBoostedExperience(mExpAmount), pos);
			ResourceManager.SpawnResources(mResourceType, mResourceAmount, pos);
		}

        base.DestroyBallon(success);
    }

    public override void OnLoad(System.Collections.Generic.List<Type> attributes)
    {
        // Defers loading to a coroutine, so the base registration happens only after the data is
        // restored, and never when the challenge is missing.
        StartCoroutine(LoadDelayed(attributes));
    }

    IEnumerator LoadDelayed(System.Collections.Generic.List<Type> attributes)
    {
        while (!GlobalGameObjects.SaveGameManager.FinishedLoading())
        {
            yield return null;
        }

        Type challengeType = Type.GetType(mIdentifier);
        Challenge challenge = GlobalGameObjects.ChallengeController.GetChallenge(challengeType);

        if (challenge == null)
        {
            Destroy(gameObject);
            yield break;
        }

        // mIdentifier is the only field here marked SaveGameValue, so reward, callbacks and texts
        // are rebuilt from the challenge.
        Resource resource = GlobalGameObjects.ChallengeController.GetRewardType(challenge);
        Action accept = GlobalGameObjects.ChallengeController.GetChallengeAcceptedCallback(challenge, null, false);
        Action refuse = GlobalGameObjects.ChallengeController.GetChallengeRefusedCallback(challenge, null);

        InitData(mIdentifier, challenge.GetChallengeDescription(), challenge.GetChallengeIcon().Icon, challenge.GetChallengeIcon().OverlayIcon, challenge.GetChallengeIcon().OverlayColor, resource, challenge.targetAmount, challenge.rewardAmount, challenge.experience, accept, refuse);
        OnProgress(challenge.GetProgress());

        base.OnLoad(attributes);
    }
}
