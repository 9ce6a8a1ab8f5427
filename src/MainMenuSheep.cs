/*
 * Runs a decorative main menu sheep as a chain of coroutines. Idle waits, then heads either for
 * nearby grass or for a random point. EatGrass walks beside the grass, faces it and plays the
 * eating animation, while MoveRandomly walks to a random spot inside the menu bounds and returns
 * to Idle. Each step starts the next coroutine instead of looping, so StopAllCoroutines ends the
 * whole chain; this happens on deactivation and when a walking sheep touches another sheep.
 * CreatedBackgroundObject must run before activation to cache the animator, shadow and bounds and
 * to set up the look.
 */
using System.Collections;
using UnityEngine;

public class MainMenuSheep : MonoBehaviour, INullableUnityObject, IMenuBackgroundObject
{
    private Animator mAnimator;
    private ShadowMeshGenerator mShadow;
    private bool mIsWalking = false;
    private ObjectBounds mBounds;

    public MainMenuSheep() { }

    private void SetRandomWoolsize()
    {
        // Only the two smallest sizes are rolled, each half the time, so the extra wool parts and
        // the bare head, shoulder and body parts below are switched off for both.
        WoolSizeController.WoolSize woolSize = (UnityEngine.Random.value < 0.5f) ? WoolSizeController.WoolSize.kSizeSmallest : WoolSizeController.WoolSize.kSizeSmall;

        SheepWoolSprite[] mainWool = GetComponentsInChildren<SheepWoolSprite>();
        for (int i = 0; i < mainWool.Length; ++i)
        {
            // A wool sprite stays visible when it matches the rolled size; big sprites are also
            // reused for the maximum size.
            mainWool[i].spriteRenderer.enabled = ((mainWool[i].woolSize == woolSize) || (mainWool[i].woolSize == WoolSizeController.WoolSize.kSizeBig && woolSize == WoolSizeController.WoolSize.kSizeMaximum));
        }

        // Passing true includes inactive children, so parts hidden earlier are still reached.
        SheepWoolPart[] woolPart = GetComponentsInChildren<SheepWoolPart>(true);
        for (int i = 0; i < woolPart.Length; ++i)
        {
            if (woolPart[i].woolPart == WoolSizeController.WoolPart.kPartWoolMain)
            {
                woolPart[i].spriteRenderer.sprite = GlobalGameObjects.WoolSpriteProvider.GetSpriteForWoolSize(woolSize);
            }
            if (woolPart[i].woolPart == WoolSizeController.WoolPart.kPartWool1 ||
                woolPart[i].woolPart == WoolSizeController.WoolPart.kPartWool2 ||
                woolPart[i].woolPart == WoolSizeController.WoolPart.kPartWool3)
            {
                woolPart[i].spriteRenderer.enabled = (woolSize == WoolSizeController.WoolSize.kSizeMaximum);
            }
            if (woolPart[i].woolPart == WoolSizeController.WoolPart.kPartHead ||
                woolPart[i].woolPart == WoolSizeController.WoolPart.kPartShoulder ||
                woolPart[i].woolPart == WoolSizeController.WoolPart.kPartBody)
            {
                woolPart[i].spriteRenderer.enabled = (woolSize == WoolSizeController.WoolSize.kSizeNone);
            }
            if (woolPart[i].woolPart == WoolSizeController.WoolPart.kPartLegLeftBackThigh ||
                woolPart[i].woolPart == WoolSizeController.WoolPart.kPartLegLeftFrontThigh)
            {
                // Compares the enums numerically, so the thighs show for every size whose value
                // does not exceed that of kSizeSmall.
                woolPart[i].spriteRenderer.enabled = ((int)woolSize <= (int)WoolSizeController.WoolSize.kSizeSmall);
            }
        }
    }

    private void DisableHat()
    {
        AnimatedSprite[] hat = GetComponentsInChildren<AnimatedSprite>();
        for (int i = 0; i < hat.Length; ++i)
        {
            hat[i].GetComponent<SpriteRenderer>().enabled = false;
        }
    }

    private IEnumerator Idle()
    {
        // Layer 1 carries the head animation; it gets full weight so the happy head plays over the
        // idle body.
        mAnimator.SetLayerWeight(1, 1f);

        mAnimator.CrossFade("body_idle_default", 0.1f);
        mAnimator.Play("head_happy_default", 1);

        yield return StartCoroutine(Helper.WaitForRealSeconds(UnityEngine.Random.Range(5.0f, 10.0f)));

        Transform targetTransform = null;
        // Half the time the sheep takes the first collider tagged Grass within 2 units. If none is
        // found, or in the other half of cases, it walks to a random point instead.
        if (UnityEngine.Random.value < 0.5f)
        {
            Collider[] hits = Physics.OverlapSphere(transform.position, 2.0f);
            int i = 0;
            while (i < hits.Length && targetTransform == null)
            {
                if (hits[i].CompareTag("Grass")) targetTransform = hits[i].transform;
                ++i;
            }
        }

        if (targetTransform != null) StartCoroutine(EatGrass(targetTransform));
        else StartCoroutine(MoveRandomly());
    }

    private IEnumerator MoveToTarget(Vector3 target)
    {
        mIsWalking = true;
        
        // The sheep faces opposite to the sign of its x scale, so matching signs mean the target
        // lies behind it and it turns first.
        if (Mathf.Sign((target - transform.position).x) == Mathf.Sign(transform.localScale.x))
        {
            yield return StartCoroutine(TurnAround());
        }

        mAnimator.SetLayerWeight(1, 1f);
        mAnimator.CrossFade("body_walking_default", 0.1f, 0);
        mAnimator.Play("head_happy_default", 1);

        // Moves at 0.5 units per real second and stops once the squared distance is 0.05 or less,
        // about 0.22 units. Each step is snapped to the ground height, so the path follows the
        // terrain.
        while ((target - transform.position).sqrMagnitude > 0.05f)
        {
            Vector3 direction = (target - transform.position).normalized;
            Vector3 point = transform.position + direction * 0.5f * RealTimesystem.RealDeltaTime;
            point.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(point);
            transform.position = point;
            
            if (mShadow != null)
            {
                mShadow.SetDirty();
            }

            yield return null;
        }
        mIsWalking = false;
    }

    private IEnumerator MoveRandomly()
    {
        yield return StartCoroutine(MoveToTarget(FindTargetPosition()));
        StartCoroutine(Idle());
    }

    private IEnumerator EatGrass(Transform targetTransform)
    {
        // The grass object may be destroyed while this coroutine waits, so its reference is
        // checked again after each yield, falling back to Idle.
        if (targetTransform == null)
        {
            StartCoroutine(Idle());
            yield break;
        }
        // Stops 0.75 units short of the grass, on the side the sheep is coming from; grass at x 3
        // and a sheep at x 0 give a target at x 2.25.
        Vector3 offset = new Vector3(transform.position.x < targetTransform.position.x ? -0.75f : 0.75f, 0f, 0f);
        Vector3 target = targetTransform.position + offset;
        target.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(target);
        yield return StartCoroutine(MoveToTarget(target));

        if (targetTransform == null)
        {
            StartCoroutine(Idle());
            yield break;
        }
        if (Mathf.Sign((targetTransform.position - transform.position).x) == Mathf.Sign(transform.localScale.x))
        {
            yield return StartCoroutine(TurnAround());
        }

        if (targetTransform == null)
        {
            StartCoroutine(Idle());
            yield break;
        }
        // Head layer weight 0 lets the full-body eating animation play unmixed; the wait ends 0.1
        // s before the clip's length, matching the crossfade time.
        mAnimator.SetLayerWeight(1, 0f);
        mAnimator.CrossFade("animation_eating2_happy", 0.1f);
        yield return StartCoroutine(Helper.WaitForRealSeconds(AnimationLoader.GetAnimationDuration("animation_eating2_happy") - 0.1f));

        StartCoroutine(MoveRandomly());
    }

    private IEnumerator TurnAround()
    {
        // Works in two phases. The first clip rotates the shadow toward a quarter turn, the scale
        // is mirrored between the clips, and the second clip rotates the shadow back to rest on
        // the new side.
        mAnimator.SetLayerWeight(1, 0f);
        mAnimator.CrossFade("body_turn_01", 0.1f);
        float t = 0f;
        float duration = AnimationLoader.GetAnimationDuration("body_turn_01");
        while (t < duration)
        {
            t = Mathf.Min(t + RealTimesystem.RealDeltaTime, duration);
            if (mShadow != null)
            {
                FlipShadowSmooth(t / duration, false);
            }
            yield return null;
        }
        // Mirroring the x scale is what changes the facing that MoveToTarget and EatGrass test.
        transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
        if (mShadow != null)
        {
            mShadow.SetFlipped(transform.localScale.x < 0f);
        }
        mAnimator.CrossFade("body_turn_02", 0.1f);
        t = 0f;
        duration = AnimationLoader.GetAnimationDuration("body_turn_02");
        while (t < duration)
        {
            t = Mathf.Min(t + RealTimesystem.RealDeltaTime, duration);
            if (mShadow != null)
            {
                FlipShadowSmooth(t / duration, true);
            }
            yield return null;
        }
    }

    /// <summary>
    /// turnToCenter runs progress backwards, so the second phase unwinds the first. For an
    /// unflipped shadow, progress 0.25 in the first phase puts the anchor at 0.575 and the angle at
    /// about 0.39 rad. In the second phase the same 0.25 becomes 0.75, giving 0.525 and about 1.18
    /// rad. A flipped shadow mirrors both the anchor shift and the angle's sign.
    /// </summary>
    protected void FlipShadowSmooth(float progress, bool turnToCenter)
    {
        float halfPI = Mathf.PI / 2f;

        if (mShadow.IsFlipped()) halfPI *= -1; // right or wrong direction;

        progress = turnToCenter ? (1f - progress) : progress;
        mShadow.shadowAnchor.x = (mShadow.IsFlipped())
                ? (0.5f - 0.1f * (1f - progress))
                : (0.5f + 0.1f * (1f - progress));

        mShadow.SetTurnAngle(progress * halfPI);
    }

    private Vector3 FindTargetPosition()
    {
        // The point is chosen on the x–z area of the menu bounds and then lifted to the ground
        // height.
        Vector3 point = new Vector3(UnityEngine.Random.Range(mBounds.minX, mBounds.maxX), 0f, UnityEngine.Random.Range(mBounds.minZ, mBounds.maxZ));
        point.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(point);
        return point;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only a walking sheep reacts: it drops its current chain and heads for a new random
        // point.
        if (other.CompareTag("Sheep") && mIsWalking)
        {
            StopAllCoroutines();
            StartCoroutine(MoveRandomly());
        }
    }
    
    public void CreatedBackgroundObject()
    {
        mAnimator = GetComponent<Animator>();
        mShadow = GetComponent<ShadowMeshGenerator>();
        mBounds = FindObjectOfType<MainMenuController>().bounds;
        SetRandomWoolsize();
        DisableHat();

        // Half the sheep hide the male eyes and are mirrored; the rest hide the female eyes and
        // keep their scale.
        if (UnityEngine.Random.value < 0.5f)
        {
            GetComponentInChildren<SheepPartEyesMale>().GetComponent<Renderer>().enabled = false;
            transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
        }
        else
        {
            GetComponentInChildren<SheepPartEyesFemale>().GetComponent<Renderer>().enabled = false;
        }

        if(mShadow != null)
        {
            // Progress 0 leaves the shadow at rest, with its anchor 0.1 off centre on the facing
            // side and no turn angle.
            mShadow.flip = transform.localScale.x < 0;
            mShadow.SetFlipped(mShadow.flip);
            FlipShadowSmooth(0f, false);
            mShadow.SetDirty();
        }
    }
    
    public void ActivateBackgroundObject()
    {
        enabled = true;
        if (UnityEngine.Random.value < 0.5f)
        {
            StartCoroutine(Idle());
        }
        else
        {
            StartCoroutine(MoveRandomly());
        }
    }
    
    public void DeactivateBackgroundObject()
    {
        enabled = false;
        StopAllCoroutines();
        // Resets the animator to the idle body and happy head, so a deactivated sheep shows that
        // pose rather than whatever clip the stopped chain left playing.
        mAnimator.SetLayerWeight(1, 1);
        mAnimator.Play("body_idle_default", 0);
		mAnimator.Play("head_happy_default", 1);
    }
    
    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
