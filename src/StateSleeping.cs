/*
 * Runs a sheep's sleep. It plays a go-to-sleep animation, then loops randomly chosen sleeping
 * animations while adding energy. It forces a newly added StateWakeUp once energy passes a
 * day-time-dependent threshold, a requested wake-up is due, or the sheep leaves the ground. For
 * adults, LateUpdate hides the wool overlay parts and swaps the main wool sprite for a sleeping
 * sprite, and EndState undoes this unless the next state is StateWakeUp. Update and LateUpdate
 * share the timer, the current wool size and the asleep flag, and a callback passed to
 * WakeUpWhenReady is attached to StateWakeUp's OnWokeUp event when this state ends.
 */
using UnityEngine;
using System;
using System.Linq;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateSleeping")]
public class StateSleeping : ISheepState
{
    protected WoolSizeController    mWoolSizeController;
    protected SpriteRenderer        mWoolRenderer;
    protected WoolSpriteProvider    mWoolSpriteProvider;

    /// <summary>
    /// Counts down the go-to-sleep animation first, then each sleeping loop; LateUpdate also reads
    /// it to decide when to hide the overlays.
    /// </summary>
    private  float timer = 1f;

    /// <summary>
    /// Last wool size seen; a change between frames restarts the sleeping loop at once so the naked
    /// or wool variant matches.
    /// </summary>
    private WoolSizeController.WoolSize mCurrentWoolSize;

    private bool mShouldWakeUp;
    private StateWakeUp.WokeUp mWakeUpCallback;

    private bool mIsAsleep;
    private float mAsleepTimer;
    private float mDuration;

    /// <summary>
    /// Latches once the overlays are hidden and the sleeping sprite is set, so LateUpdate keeps
    /// them hidden after the timer is reset and assigns the sprite only once.
    /// </summary>
    private bool mPartsDisabled;

    private float mSoundTimer;
    private SheepSoundController mSound;
    private SheepMover mMover;

    /// <summary>
    /// Forced, input and shop-item aborts are allowed; any other type, such as an abort by another
    /// state, is refused.
    /// </summary>
    public override bool CanBeAborted(ISheepState.AbortType abortType)
    {
        if (abortType == ISheepState.AbortType.kAbortForced)
        {
            return true;        
        }
    
        if (abortType == ISheepState.AbortType.kAbortByInput ||
            abortType == ISheepState.AbortType.kAbortByShopItem)
        {
            return true;
        }

        return false;
    }

    public override bool AllowThoughtBubble()
    {
        return false;
    }

    /// <summary>
    /// Zero energy factor while sleeping; energy is instead raised directly in Update.
    /// </summary>
    protected override void SetEnergyFactor()
    {
        mFlockSheep.energyFactor = 0.0f;
    }

    protected override void BeginState(ISheepState previousState)
    {
        mSound = GetComponent<SheepSoundController>();

        if(!mSheepAnimationController.isBaby)
        {
            // Single throws unless exactly one main wool part exists, inactive children included.
            SheepWoolPart[] parts = GetComponentsInChildren<SheepWoolPart>(true);
            SheepWoolPart part = (from x in parts
                                  where x.woolPart == WoolSizeController.WoolPart.kPartWoolMain
                                  select x).Single();

            mWoolRenderer = part.gameObject.GetComponent<SpriteRenderer>();
        }
        mMover = GetComponent<SheepMover>();
        mWoolSizeController = GetComponent<WoolSizeController>();
        mWoolSpriteProvider = GlobalGameObjects.WoolSpriteProvider;

        mCurrentWoolSize = mWoolSizeController.GetWoolSize();

        if (mWoolSizeController.GetWoolSize() == WoolSizeController.WoolSize.kNaked)
        {
            mSheepAnimationController.PlayAnimation(Animations.FullGotoSleepNaked);
            mDuration = mSheepAnimationController.GetAnimationDuration(Animations.FullGotoSleepNaked);
        }
        else
        {
            mSheepAnimationController.PlayAnimation(Animations.FullGotoSleepWool);
            mDuration = mSheepAnimationController.GetAnimationDuration(Animations.FullGotoSleepWool);
        }

        mSoundTimer = 0;
        // Ends 0.1 s before the clip's length, so Update switches to the sleeping loop just before
        // the go-to-sleep clip would finish.
        timer = mDuration - 0.1f;

        mFlockSheep.StopDecreasingValues();
    }

    protected override void EndState(ISheepState nextState)
    {
        // Success means the sheep still has some energy when the state ends.
        if (mFlockSheep.energy.value > 0)
        {
            if (OnStateSucceded != null)
                OnStateSucceded();
        }
        else
        {
            if (OnStateFailed != null)
                OnStateFailed();
        }

        // Body position (z kept), overlays and the awake wool sprite are restored here only when
        // the next state is not StateWakeUp; for StateWakeUp this restore is skipped.
        if (nextState == null || !(nextState is StateWakeUp))
        {
            if (!mSheepAnimationController.isBaby)
            {
                Transform body = GetSheepPart<SheepPartBody>().transform;
                body.localPosition = Constant.Vector3.zero + new Vector3(0.0f, 0.0f, body.localPosition.z);

                WoolOverlays(true);

                mWoolRenderer.sprite = mWoolSpriteProvider.GetSpriteForWoolSize(mCurrentWoolSize);
            }
        }
    

        mFlockSheep.StartDecreasingValues();

        // Stops the zzz effect started in Update.
        GetComponent<ItemEffectController>().StopItemEffect();

        StateWakeUp mWakeUpState = this.gameObject.GetComponent<StateWakeUp>();
        // Hooks the stored wake-up callback to an existing StateWakeUp component; when none is
        // present the callback is not attached.
        if (mWakeUpState != null && mWakeUpCallback != null)
        {
            mWakeUpState.OnWokeUp += mWakeUpCallback;
        }
    }

    private void WoolOverlays(bool active)
    {
        SheepPartWoolOverlay[] parts = GetComponentsInChildren<SheepPartWoolOverlay>();
        foreach (SheepPartWoolOverlay overlay in parts)
        {
            overlay.gameObject.SetActive(active);
        }
    }

    private void  Update ()
    {
        if (HasEnded() || mWoolSizeController == null)
            return;

        // Detects a wool size change since the last frame; such a change starts a new sleep
        // animation immediately instead of waiting for the timer.
        bool newWoolSize = false;
        WoolSizeController.WoolSize newWoolSizeValue = mWoolSizeController.GetWoolSize();
        if (newWoolSizeValue != mCurrentWoolSize)
        {
            newWoolSize = true;
        }

        mCurrentWoolSize = newWoolSizeValue;

        timer -= Time.deltaTime;
        if (timer < 0 || newWoolSize)
        {
            // The zzz effect starts only on the first switch to sleeping; its name follows the
            // sign of localScale.x and its offset is smaller for babies.
            if (!mIsAsleep)
            {
                string fx = transform.localScale.x > 0 ? "fx_zzz_left" : "fx_zzz_right";
                if (mSheepAnimationController.isBaby)
                {
                    GetComponent<ItemEffectController>().PlayItemEffect(fx, new Vector3(-0.4f, 0.25f, 0.0f), true);
                }
                else
                {
                    GetComponent<ItemEffectController>().PlayItemEffect(fx, new Vector3(-1.0f, 0.5f, 0.0f), true);
                }
              }

            mIsAsleep = true;

            // About a third of the time (r below 0.33) the idle sleeping variant plays, otherwise
            // the default one; the timer then runs for that clip's full length.
            float r = UnityEngine.Random.value;

            AnimationData anim;
            if (r < 0.33f)
            {
                anim = (mCurrentWoolSize == WoolSizeController.WoolSize.kNaked) ? (Animations.FullSleepingNakedIdle) : (Animations.FullSleepingWoolIdle);
            }
            else
            {
                anim = (mCurrentWoolSize == WoolSizeController.WoolSize.kNaked) ? (Animations.FullSleepingNakedDefault) : (Animations.FullSleepingWoolDefault);
            }

            mSheepAnimationController.PlayAnimation(anim);
            timer = mSheepAnimationController.GetAnimationDuration(anim);
        }

        // Energy rises by 2 per second from the very start of the state, including during the
        // go-to-sleep clip.
        mFlockSheep.energy.value += 2.0f * Time.deltaTime;

        if (mIsAsleep)
        {
            mAsleepTimer += Time.deltaTime;

            mSoundTimer -= Time.deltaTime;
            // mSoundTimer starts at 0, so the first snore plays on the first asleep frame, then
            // every 4 to 8 seconds.
            if (mSoundTimer <= 0.0f)
            {
                PlaySleepingSound();
            }
        }

        // The energy threshold falls as dayTimeValue rises: at 0.5 it is 50 - 25 = 25, reached
        // from 0 energy after 12.5 s at 2 per second. A wake request counts only after more than
        // 0.25 s asleep, and leaving the ground wakes at once.
        if (mFlockSheep.energy.value > 50.0f - (50.0f * DayController.dayTimeValue) || (mAsleepTimer > 0.25f && mShouldWakeUp) || !mMover.isGrounded)
        {
            StateWakeUp wakeUpState = this.gameObject.AddComponent<StateWakeUp>();
            mSheepStateMachine.ForceState(wakeUpState);
        }
    }

    private void PlaySleepingSound()
    {
        mSoundTimer = UnityEngine.Random.Range(4.0f, 8.0f);
        mSound.PlaySound(SheepSoundController.SheepSoundType.kSleeping, string.Empty);
    }

    private void LateUpdate()
    {
        if (HasEnded())
            return;

        if (!mSheepAnimationController.isBaby)
        {
            if (mCurrentWoolSize != WoolSizeController.WoolSize.kNaked)
            {
                // timer + 0.1 is the time left of the go-to-sleep clip, so this holds after more
                // than 12% of it has played: for a 2 s clip, once timer drops below 1.66, i.e.
                // 0.24 s in.
                if (mPartsDisabled || ((timer + 0.1f) < (mDuration * 0.88f)))
                {
                    // If no left back leg part is found, overlays are hidden without waiting for
                    // mIsAsleep.
                    if (mIsAsleep || GetComponentInChildren<SheepPartLegLeftBack>() == null)
                    {
                        WoolOverlays(false);

                        if (!mPartsDisabled) {
                            mPartsDisabled = true;

                            mWoolRenderer.sprite = mWoolSpriteProvider.GetSleepingSpriteForWoolSize(mCurrentWoolSize);
                        }
                    }
                }
            }
        }
    }

    public void WakeUpWhenReady(StateWakeUp.WokeUp wakeUpCallback)
    {
        // A null callback leaves any earlier callback in place; the request itself is acted on in
        // Update.
        mShouldWakeUp = true;

        if (wakeUpCallback != null)
        {
            mWakeUpCallback = wakeUpCallback;
        }
    }
}
