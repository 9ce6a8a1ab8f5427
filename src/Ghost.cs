/*
 * Controls a tutorial ghost whose behaviour follows the ghost hunt adventure state. While that
 * adventure is active, a coroutine shows the ghost only at night. ShowGhost stops that loop, makes
 * the ghost visible and tappable, and starts blinking and bobbing coroutines; HideGhost swaps the
 * bobbing for a fly-away that finally hides it. Coroutine handles are kept in fields so a later
 * call or OnDestroy can stop the right one.
 */
using UnityEngine;
using System.Collections;

public class Ghost : TutorialObject 
{
	
	IEnumerator mVisibilityAction = null;
	IEnumerator mAnimationAction = null;
	IEnumerator mHeightAction = null;
	
	[SerializeField]
	GameObject mGhostObject;
	protected override void Start ()
	{
		base.Start();
		Init();
	}
	
	/// <summary>
	/// Depth-first: sets the layer on t, then on every descendant.
	/// </summary>
	void SetLayerRecursively(Transform t, int layer)
	{
		t.gameObject.layer = layer;
     	for (int i = 0, count = t.childCount; i < count; i++)
        {
			Transform child = t.transform.GetChild(i);
        	SetLayerRecursively(child, layer);
        }
	}
	
	public void ShowGhost()
	{
		// Stops the night-only loop so it cannot hide the ghost again during the day.
		if (mVisibilityAction != null)
		{
			StopCoroutine(mVisibilityAction);
		}
		
		if (mGhostObject != null)
		{
			mGhostObject.SetActive(true);
			// Layer 0 goes to the whole hierarchy, not only the root.
			SetLayerRecursively(mGhostObject.transform, 0);
		}
		
		// activate input
		ModularInputHandler inputHandler = GetComponent<ModularInputHandler>();
		if (inputHandler != null)
		{
			inputHandler.enabled = true;
		}
		
		
      	//move in
        mAnimationAction = UpdateAnimations();
        StartCoroutine(mAnimationAction);
        
        mHeightAction = UpdateHeight();
		StartCoroutine(mHeightAction);
		
        HighlightableBounceOnTap bounceOnTap = GetComponent<HighlightableBounceOnTap>();
		if (bounceOnTap != null)
		{
			bounceOnTap.enabled = true;
			bounceOnTap.AddToInputHandler();
		}

        ShadowMeshGenerator smg = GetComponent<ShadowMeshGenerator>();
        if (smg != null)
        {
            smg.enabled = true;
            smg.SetShadowLayer(0);
        }
	}
	
	public void HideGhost()
	{
		if (mHeightAction != null)
		{
			// Bobbing is stopped first because both coroutines write the ghost's local y.
			StopCoroutine(mHeightAction);
		}

		// fly away
		mHeightAction = FlyAway();
      	// Reuses mHeightAction so OnDestroy or a later HideGhost also stops the fly-away; the
      	// blink coroutine keeps running.
      	StartCoroutine(mHeightAction);
		
		
      	HighlightableBounceOnTap bounceOnTap = GetComponent<HighlightableBounceOnTap>();
		if (bounceOnTap != null)
		{
			bounceOnTap.enabled = false;
			bounceOnTap.RemoveFromInputHandler();
		}
	}
	
	public void Init()
	{
		TutorialSystem tutorialSystem = TutorialSystem.GetInstance();
		Tutorial.TutorialState state = tutorialSystem.GetTutorialState<AdventureGhostHunt>();
		
		if (state == Tutorial.TutorialState.kStateActive)
		{
         	mVisibilityAction = UpdateVisibility();
         	StartCoroutine(mVisibilityAction);
				
			ShadowMeshGenerator smg = GetComponent<ShadowMeshGenerator>();
            if (smg != null)
            {
                smg.enabled = true;
            }
        }
		else if (state == Tutorial.TutorialState.kStateDone)
		{
			// At init, after the ghost hunt is done, the ghost appears only if the treasure hunt
			// stake is available.
			if (tutorialSystem.GetTutorialState<AdventureTreasureHuntStake>() == Tutorial.TutorialState.kStateAvailable)
			{
				ShowGhost();
			}
		}
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
      	if (mVisibilityAction != null)
      	{
         	StopCoroutine(mVisibilityAction);
      	}
      
      	if (mAnimationAction != null)
      	{
         	StopCoroutine(mAnimationAction);
      	}
      
      	if (mHeightAction != null)
      	{
         	StopCoroutine(mHeightAction);
      	}
	}
	

	
	IEnumerator UpdateVisibility()
	{
		DayController dayController = GlobalGameObjects.DayController;
        ShadowMeshGenerator smg = GetComponent<ShadowMeshGenerator>();
		
		// Ends once either reference is gone; each frame ghost and shadow follow IsNight.
		while (dayController != null && mGhostObject != null)
		{
			bool visible = dayController.IsNight();
			mGhostObject.SetActive(visible);
			smg.enabled = visible;
			yield return null;
		}
	}
	
	
	IEnumerator UpdateHeight()
	{
		if (mGhostObject != null)
		{
            float timer = 0;
            float startY = mGhostObject.transform.localPosition.y;
			while (mGhostObject != null)
			{	
				timer += Time.deltaTime;
                // Bobs up to 0.1 above and below the starting height, one cycle every 2π seconds,
                // about 6.3 seconds.
                mGhostObject.transform.localPosition = new Vector3(mGhostObject.transform.localPosition.x, startY + 0.1f * Mathf.Sin(timer), mGhostObject.transform.localPosition.z);
				yield return null;
			}
		}
	}
	
	IEnumerator FlyAway()
	{
		if (mGhostObject != null)
		{
			float timer = 0;
            float length = 2.5f;
			float startY = mGhostObject.transform.localPosition.y;
			float endY = 8.0f;
			
			while (mGhostObject != null && timer < length)
			{	
				timer += Time.deltaTime;
				float progress = timer / length;
				// Sine-in easing over 2.5 seconds: the ghost starts slowly and ends 8 units above
				// its start.
				progress = TweenValue.CalculateProgress(progress, Tween.TweenType.kTweenSineIn);
				mGhostObject.transform.localPosition = new Vector3(mGhostObject.transform.localPosition.x, startY + progress * endY, mGhostObject.transform.localPosition.z);
				yield return null;
			}
			
			if (mGhostObject != null)
			{
				mGhostObject.SetActive(false);
			}

			ShadowMeshGenerator smg = GetComponent<ShadowMeshGenerator>();
			if (smg != null)
			{
				smg.enabled = false;
			}
		}
	}
	
	IEnumerator UpdateAnimations()
	{
		Animator anim = GetComponent<Animator>();
		
        while (anim != null)
        {
            // Blinks at random intervals of 0.25 to 6 seconds for as long as the Animator exists.
            yield return new WaitForSeconds(Random.Range(0.25f, 6f));
            anim.SetTrigger("Blink");
        }
	}
}
