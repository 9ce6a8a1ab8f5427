/*
 * Creates a clickable book from displayPrefab, places it beside the experience display, and slides
 * it between a visible and a hidden position. Hiding is counted: DisableAdventureDisplay and
 * EnableAdventureDisplay must be paired, and only the steps 0→1 and 1→0 of mHideCounter move the
 * display and block or unblock its input. It also keeps the serialized picture table and the saved
 * counters, and turns those counts plus the ChallengeController's current adventure into
 * PopupAdventure parameters. Start hides the book when it is not owned, and ShowBook or OnLoad
 * undo that. A looping coroutine fires random Blink or Tongue triggers on the book's Animator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class AdventureDisplay : MonoBehaviour, ISavegameSerializeable
{
    /// <summary>
    /// One picture entry; level is the key GetAdventurePicturesForLevel filters on.
    /// </summary>
    [System.Serializable]
    public class AdventurePicture
    {
        public string spriteName;
        public string description;
        public int level;
    }

    public GameObject displayPrefab;
    /// <summary>
    /// Count of DisableAdventureDisplay calls not yet matched by EnableAdventureDisplay; zero means
    /// visible, and it is clamped so it never goes below zero.
    /// </summary>
    private int mHideCounter;
    private GameObject mInstance;
    /// <summary>
    /// The running UpdateVisibility coroutine, or null when no slide is in progress.
    /// </summary>
    private IEnumerator mMoveAction;
    private Animator mAnimator;
    private Vector3 mPositionVisible = Vector3.zero;
    private Vector3 mPositionHidden = Vector3.zero;
    [SerializeField]
    private AdventureDisplay.AdventurePicture[] mAdventurePictures;

    /// <summary>
    /// Returns null for an index outside the picture array.
    /// </summary>
    public string GetAdventurePictureSpriteName(int index)
    {
        AdventureDisplay.AdventurePicture adventurePicture = this.GetAdventurePicture(index);
        if (adventurePicture != null)
        {
            return adventurePicture.spriteName;
        }
        return null;
    }

    public string GetAdventurePictureDescription(int index)
    {
        AdventureDisplay.AdventurePicture adventurePicture = this.GetAdventurePicture(index);
        if (adventurePicture != null)
        {
            return adventurePicture.description;
        }
        return null;
    }

    /// <summary>
    /// Collects matching indices in array order, or returns an empty list; e.g. levels [1, 2, 1]
    /// and level 1 give [0, 2].
    /// </summary>
    public List<int> GetAdventurePicturesForLevel(int level)
    {
        List<int> list = new List<int>();
        for (int i = 0; i < this.mAdventurePictures.Length; i++)
        {
            if (this.mAdventurePictures[i].level == level)
            {
                list.Add(i);
            }
        }
        return list;
    }

    /// <summary>
    /// Valid indices run from 0 to Length - 1; anything else yields null.
    /// </summary>
    private AdventureDisplay.AdventurePicture GetAdventurePicture(int index)
    {
        if (index < this.mAdventurePictures.Length && index >= 0)
        {
            return this.mAdventurePictures[index];
        }
        return null;
    }

    private int _adventurePicturesFound;

    [SaveGameValue]
    public int adventurePicturesFound
    {
        get
        {
            return this._adventurePicturesFound;
        }
        set
        {
            this._adventurePicturesFound = value;
        }
    }

    /// <summary>
    /// Only a larger count is stored and announced, so repeating the same or a lower count shows no
    /// popup; the popup shows just the newest picture.
    /// </summary>
    public void UnlockAdventurePicture(int newCount)
    {
        if (newCount > this.adventurePicturesFound)
        {
            this.adventurePicturesFound = newCount;
            this.ShowPopup(delegate
            {
            }, PopupAdventure.ShowType.kShowOnlyLatestPicture, -1);
        }
    }

    private int _mapPiecesFound;

    [SaveGameValue]
    public int mapPiecesFound
    {
        get
        {
            return this._mapPiecesFound;
        }
        set
        {
            this._mapPiecesFound = value;
        }
    }

    private bool _bookOwned;

    [SaveGameValue]
    public bool BookOwned
    {
        get
        {
            return this._bookOwned;
        }
        set
        {
            this._bookOwned = value;
        }
    }

    /// <summary>
    /// Positions are computed before a possible DisableAdventureDisplay, because UpdateVisibility
    /// reads them when it starts, which happens at once inside StartCoroutine.
    /// </summary>
    private void Start()
    {
        this.mInstance = GameObject.Instantiate<GameObject>(this.displayPrefab);
        this.mInstance.transform.parent = base.transform;
        this.mInstance.GetComponent<ButtonInputHandler>().OnInputEnd += new ButtonInputHandler.InputEndDelegate(this.OnClicked);
        this.UpdateTargetPosition();
        // The display is repositioned whenever Config reports ads being enabled or disabled.
        Config.OnAdsDisabled += this.UpdateTargetPosition;
        Config.OnAdsEnabled += this.UpdateTargetPosition;
        if (!this.BookOwned)
        {
            this.DisableAdventureDisplay();
        }
        base.StartCoroutine(this.UpdateAnimations());
    }

    /// <summary>
    /// Both positions sit left of the experience display's targets by half the combined widths;
    /// e.g. target x 5, complete width 4, collider width 2 give x = 5 - 3 = 2, with z fixed at 1.
    /// The book then snaps to whichever position matches the current counter.
    /// </summary>
    private void UpdateTargetPosition()
    {
        Vector3 targetPosition = GlobalGameObjects.ExperienceDisplay.GetTargetPosition(false);
        Vector3 targetPosition2 = GlobalGameObjects.ExperienceDisplay.GetTargetPosition(true);
        Vector3 completeSize = GlobalGameObjects.ExperienceDisplay.GetCompleteSize();
        Vector3 colliderSize = this.mInstance.GetComponent<InputHandler>().colliderSize;
        this.mPositionVisible = new Vector3(targetPosition.x - (completeSize.x + colliderSize.x) * 0.5f, targetPosition.y, 1f);
        this.mPositionHidden = new Vector3(targetPosition2.x - (completeSize.x + colliderSize.x) * 0.5f, targetPosition2.y, 1f);
        if (this.mHideCounter == 0)
        {
            this.mInstance.transform.position = this.mPositionVisible;
        }
        else
        {
            this.mInstance.transform.position = this.mPositionHidden;
        }
    }

    public Vector3 GetPositionVisible()
    {
        return this.mPositionVisible;
    }

    /// <summary>
    /// Removes the handlers added in Start so Config no longer calls into this destroyed component.
    /// </summary>
    private void OnDestroy()
    {
        Config.OnAdsDisabled -= this.UpdateTargetPosition;
        Config.OnAdsEnabled -= this.UpdateTargetPosition;
    }

    private void BlockInput(bool block)
    {
        if (this.mInstance != null)
        {
            ModularInputHandler component = this.mInstance.GetComponent<ModularInputHandler>();
            if (component != null)
            {
                component.BlockInput(block);
            }
        }
    }

    /// <summary>
    /// Only the step from 1 to 0 slides the book in and unblocks input; e.g. two Disable calls then
    /// one Enable leave the counter at 1 and the book hidden.
    /// </summary>
    public void EnableAdventureDisplay()
    {
        if (this.mHideCounter == 1)
        {
            this.MoveDisplay(true);
            this.BlockInput(false);
        }
        this.mHideCounter = Mathf.Max(this.mHideCounter - 1, 0);
    }

    /// <summary>
    /// Only the first hide starts the slide out and blocks input; later calls just raise the
    /// counter.
    /// </summary>
    public void DisableAdventureDisplay()
    {
        if (this.mHideCounter == 0)
        {
            this.MoveDisplay(false);
            this.BlockInput(true);
        }
        this.mHideCounter++;
    }

    /// <summary>
    /// No new slide starts while one runs; the running UpdateVisibility rereads mHideCounter every
    /// frame and turns around on its own.
    /// </summary>
    private void MoveDisplay(bool enable)
    {
        if (this.mMoveAction == null && this.mInstance != null)
        {
            this.mMoveAction = this.UpdateVisibility(enable);
            base.StartCoroutine(this.mMoveAction);
        }
    }

    /// <summary>
    /// Ends at once if the instance has no Animator; otherwise waits 0.25 to 6 seconds between
    /// triggers, picking Blink when Random.value exceeds 0.1 and Tongue otherwise.
    /// </summary>
    private IEnumerator UpdateAnimations()
    {
        if (this.mAnimator == null)
        {
            this.mAnimator = this.mInstance.GetComponent<Animator>();
        }
        while (this.mAnimator != null)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.25f, 6f));
            if (UnityEngine.Random.value > 0.1f)
            {
                this.mAnimator.SetTrigger("Blink");
            }
            else
            {
                this.mAnimator.SetTrigger("Tongue");
            }
        }
        yield break;
    }

    /// <summary>
    /// enable true slides from hidden to visible, false from visible to hidden.
    /// </summary>
    private void SetAnimationPositions(bool enable, out Vector3 startPosition, out Vector3 targetPosition)
    {
        startPosition = ((!enable) ? this.mPositionVisible : this.mPositionHidden);
        targetPosition = ((!enable) ? this.mPositionHidden : this.mPositionVisible);
    }

    /// <summary>
    /// Progress grows by RealTimesystem.RealDeltaTime times 3 per frame, so a full slide takes
    /// about a third of a second of that delta.
    /// </summary>
    private IEnumerator UpdateVisibility(bool enable)
    {
        float speed = 3f;
        float progress = 0f;
        Vector3 startPosition;
        Vector3 targetPosition;
        this.SetAnimationPositions(enable, out startPosition, out targetPosition);
        do
        {
            yield return null;
            progress += RealTimesystem.RealDeltaTime * speed;
            bool newEnable = this.mHideCounter <= 0;
            // If the counter changed direction mid-slide, start and target swap and progress is
            // mirrored; e.g. 0.7 becomes 0.3, leaving as much path ahead as was already covered.
            if (newEnable != enable)
            {
                enable = newEnable;
                this.SetAnimationPositions(enable, out startPosition, out targetPosition);
                progress = 1f - progress;
            }
            // Clamp01 caps the tween input at 1 on the last frame, while LerpUnclamped lets the
            // elastic curve overshoot the target.
            this.mInstance.transform.position = Vector3.LerpUnclamped(startPosition, targetPosition, TweenValue.CalculateProgress(Mathf.Clamp01(progress), Tween.TweenType.kTweenElasticOut));
        }
        while (progress < 1f);
        // Clearing this lets the next MoveDisplay start a slide.
        this.mMoveAction = null;
        yield break;
    }

    private void OnClicked()
    {
        this.ShowPopup(delegate
        {
        }, PopupAdventure.ShowType.kShowAll, -1);
    }

    public void ShowPopup(Action confirmCallback, PopupAdventure.ShowType showType = PopupAdventure.ShowType.kShowAll, int startIndex = -1)
    {
        // A full view is skipped while another popup is current, unless a start index was given.
        if (showType == PopupAdventure.ShowType.kShowAll && PopupQueue.GetCurrentPopup() != null && startIndex < 0)
        {
            return;
        }
        ChallengeController challengeController = GlobalGameObjects.ChallengeController;
        Challenge currentAdventure = challengeController.currentAdventure;
        // Pages are the found pictures plus one for an active adventure; with zero pages no popup
        // is made.
        int pageCount = this.adventurePicturesFound;
        if (currentAdventure != null)
        {
            pageCount++;
        }
        if (pageCount > 0)
        {
            PopupQueue.PopupAdventureParameters popupAdventureParameters = new PopupQueue.PopupAdventureParameters();
            popupAdventureParameters.Headline = string.Empty;
            if (currentAdventure == null || showType == PopupAdventure.ShowType.kShowOnlyLatestPicture)
            {
                // Opens on the newest picture, e.g. 3 found pictures give start index 2.
                popupAdventureParameters.startIndex = this.adventurePicturesFound - 1;
            }
            else
            {
                popupAdventureParameters.startIndex = startIndex;
                popupAdventureParameters.Description = currentAdventure.GetChallengeDescription();
                popupAdventureParameters.TargetIcon = currentAdventure.GetChallengeIcon().Icon;
                popupAdventureParameters.OverlayIcon = currentAdventure.GetChallengeIcon().OverlayIcon;
                popupAdventureParameters.OverlayColor = currentAdventure.GetChallengeIcon().OverlayColor;
                // A target amount of 0 is passed when the adventure says not to show it.
                popupAdventureParameters.TargetAmount = ((!currentAdventure.ShowTargetAmount()) ? 0 : currentAdventure.targetAmount);
                popupAdventureParameters.SolvedExpAmount = currentAdventure.experience;
                ChallengeController.ChallengeRewardType challengeRewardType = challengeController.GetChallengeRewardType(currentAdventure);
                // An item reward needs a positive count and a real item type; otherwise the
                // adventure's resource reward amount and resource icon are shown.
                if (challengeRewardType.itemCount > 0 && challengeRewardType.itemType != ItemEnum.PlaceHolder)
                {
                    popupAdventureParameters.SolvedResourceAmount = challengeRewardType.itemCount;
                    ShopItem item = ShopItemHolder.GetInstance().GetItem(challengeRewardType.itemType);
                    popupAdventureParameters.rewardIcon = item.icon;
                    popupAdventureParameters.rewardOverlayIcon = item.overlayImage;
                    popupAdventureParameters.rewardOverlayColor = item.overlayColor;
                }
                else
                {
                    popupAdventureParameters.SolvedResourceAmount = currentAdventure.rewardAmount;
                    popupAdventureParameters.rewardIcon = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource(challengeController.GetRewardType(currentAdventure)).IconWithshadow;
                }
            }
            popupAdventureParameters.showType = showType;
            popupAdventureParameters.CallbackConfirm = confirmCallback;
            // The shop and resource display are hidden behind a background plane while the popup
            // is open.
            popupAdventureParameters.ShopVisibility = PopupQueue.Visibility.kHide;
            popupAdventureParameters.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
            popupAdventureParameters.AddBackgroundPlane = true;
            PopupQueue.CreatePopup<PopupAdventure>(popupAdventureParameters);
        }
    }

    /// <summary>
    /// Marks the book owned and cancels one hide, such as the one Start applied.
    /// </summary>
    public void ShowBook()
    {
        this.BookOwned = true;
        this.EnableAdventureDisplay();
    }

    /// <summary>
    /// Null until Start has created the instance.
    /// </summary>
    public GameObject GetBook()
    {
        return this.mInstance;
    }

    /// <summary>
    /// A loaded owned book cancels one hide on the counter.
    /// </summary>
    public void OnLoad(List<Type> attributes)
    {
        if (this.BookOwned)
        {
            this.EnableAdventureDisplay();
        }
    }
}
