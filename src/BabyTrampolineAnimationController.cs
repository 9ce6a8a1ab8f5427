/*
 * Trampoline baby variant: Start only initializes, and Init sets the sheep, sound, animator and
 * head references and collects hats itself, without base.Init. Late update, achievement checks and
 * highlighting are turned off, with a highlight mask of 0.
 */
using System.Collections;
using UnityEngine;

public class BabyTrampolineAnimationController : BabyAnimationController
{
    protected override IEnumerator Start()
    {
        this.Init();
        yield break;
    }

    protected override void Init()
    {
        if (this.mInitialized)
        {
            return;
        }
        this.mInitialized = true;
        this.mFlockSheep = base.GetComponent<FlockSheep>();
        this.mSoundController = base.GetComponent<SheepSoundController>();
        this.mAnimator = base.GetComponent<Animator>();
        this.mSheepHead = base.GetComponentInChildren<SheepPartHead>().transform.GetChild(0);
        this.InitializeMaterials();
        this.InitializeHats();
    }

    protected override void LateUpdate()
    {
    }

    public override int GetHighlightMask()
    {
        return 0;
    }

    protected override void CheckForAchievements()
    {
    }
}
