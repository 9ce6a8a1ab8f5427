/*
 * Runs a happy star pickup: on start it eases upward to a random height, and when collected it
 * plays its own destroy animation instead of flying to the resource display. DestoryOnAnimationEnd
 * then spawns a pooled default resource star at the same spot, marked as collected, and removes
 * this star once the animation ends. mStartPosition is kept so the save stores the spawn point
 * rather than the height it flew to. IResetable.Reset restores full alpha and the idle animation
 * for reuse.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/CollectableObjects/HappyStarInputHandler")]
public class HappyStarInputHandler : ResourceInputHandler, IResetable{
	
	private Vector3 mStartPosition = Constant.Vector3.zero;

	#region IResetable implementation
	
	void IResetable.Reset()
	{
		// Only alpha is reset, because the destroy animation fades the material's colour; the
		// other channels stay as they are.
		Color tempCol = GetComponent<Renderer>().material.color;
		tempCol.a = 1.0f;
		GetComponent<Renderer>().material.color = tempCol;
	    Animator tempAnimator = GetComponent<Animator>();
	    if (tempAnimator != null)
	    {
	        tempAnimator.Play("happyStarIdle");
	    }
	}
	
	#endregion
	
	#region implemented abstract members of ResourceInputHandler

	protected override void Start()
	{
		base.Start();
		mStartPosition = transform.position;
		resourceType = Resource.HappyStars;
		// Target height is at least 1.5 plus a random 0.75–1.25. For example, a spawn at y = 0.4
		// aims for about 1.5 + 1.0 = 2.5, and one at y = 3 aims for about 4.
		StartCoroutine(FlyUpwards(Mathf.Max(mStartPosition.y, 1.5f) + Random.Range(0.75f, 1.25f)));
	}

	#endregion

    private IEnumerator DestoryOnAnimationEnd()
	{
		// - DestroyOnHit Animation "happyStarDestroy" triggers the simplified ResourceInputHandler with the mOverrideAnimationAndPosition-flag
		// - We want to spawn the new StarHappyStar (with moon animation "happyStarIdle")
		// - Skip one frame, the new StarHappyStar is then in "happyStarDestroy" again
		// - we destroy the old Star after one frame + the length of the animation
		// - the new star will trigger the simplified ResourceInputHandler itself
		yield return null;
		
		Animator animator = GetComponent<Animator>();
		
		float duration = animator.GetCurrentAnimatorStateInfo(0).length;
		float timer = 0.0f;
		
		GameObject instance = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kDefaultResourceStar);
        // Lowers the spawned star by half its collider height so that it lines up with this star's
        // position.
        instance.transform.position = transform.position - Constant.Vector3.up * instance.GetComponentInChildren<Collider>().bounds.size.y * 0.5f;
		ResourceInputHandler inputHandler = instance.GetComponent<ResourceInputHandler>();
		if(inputHandler != null)
		{
			inputHandler.autoCollectTimer = 0.0f;
			// Setting isCollected through its setter calls that handler's PlayOnHitAnimation, so
			// the replacement star starts its own collect sequence.
			inputHandler.isCollected = true;
		}
		
		// we cannot place this call into the destory animation of the happy star, because the destroy collider
		// is still enabled.
		if(GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
		{
			GlobalGameObjects.ResourceDisplay.ShowResource(resourceType);
		}
		
		while (timer < duration)
		{
			timer += Time.deltaTime;
			yield return null;
		}
		
		SaveGameObjectPool saveGameObjectPool = GetComponent<SaveGameObjectPool>();
        // Returns the star to the pool when it has a pool type; otherwise the GameObject is
        // destroyed.
        if (saveGameObjectPool != null && saveGameObjectPool.type != ObjectPool.ObjectType.kNone)
        {
            ObjectPool.GetInstance().PoolObject(gameObject, saveGameObjectPool.type, saveGameObjectPool.variation, true);
        }
        else
        {
            Destroy(gameObject);
        }

		yield return null;
	}
	
    /// <summary>
    /// Does not call the base version, so no FlyTowardsRessourceDisplay is added and a pending
    /// DestroyCoroutine is not stopped here.
    /// </summary>
    protected override void PlayOnHitAnimation()
	{
        Animator animator = GetComponent<Animator>();
        animator.Play("happyStarDestroy");

        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("HappyStarCollect", transform.position);

        StartCoroutine(DestoryOnAnimationEnd());
	}
	
	private IEnumerator FlyUpwards(float targetHeight)
	{
        Vector2 min = GlobalGameObjects.WorldConstraints.worldMin;
        Vector2 max = GlobalGameObjects.WorldConstraints.worldMax;
		
		Vector3 startPosition = transform.position;
		Vector3 endPosition = startPosition;
		endPosition.y = targetHeight;
		
		float offset = 1f;
        // Keeps x one unit inside the world bounds so the star does not rise off the edge.
        endPosition.x = Mathf.Clamp(endPosition.x, min.x + offset, max.x - offset);
		
		float t = 0.0f;
		// Lasts about one second of game time and stops at once if the star is collected. The
		// eased factor sin(t·π/2) starts fast and slows near the top.
		while(t < 1.0f && !isCollected)
		{
			t += Time.deltaTime;
			transform.position = Vector3.Lerp(startPosition, endPosition, Mathf.Sin(t * Mathf.PI * 0.5f));
			yield return new WaitForEndOfFrame();
		}
		
		yield return null;
	}

	#region implemented abstract members of ResourceInputHandler

	public override int GetHighlightMask ()
	{
		return mIsCollected ? HighlightProperties.HIGHLIGHT_RESOURCE_COLLECTED : HighlightProperties.HIGHLIGHT_HAPPY_STAR;
	}

    #endregion

    #region implement ISavegameSerializeable

    protected override Vector3 GetPositionForSaveGame ()
	{
        // A zero start position means Start has not run yet, so the live position is used instead.
        // A star that really spawned at the origin also takes this path.
        if(mStartPosition != Constant.Vector3.zero)
		{
			return mStartPosition;
		}
		return transform.position;
	}

	#region implement abstract member of ActivateOnTap

    public override void OnActivated()
	{
		base.OnActivated();
        // A pooled reuse flies up again from the current position. mStartPosition is not refreshed
        // here.
        StartCoroutine(FlyUpwards(Mathf.Max(transform.position.y, 1.5f) + Random.Range(0.75f, 1.25f)));
	}

    #endregion

    #endregion

}
