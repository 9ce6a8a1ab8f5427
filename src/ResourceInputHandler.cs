/*
 * Base behaviour for a collectable resource pickup. Start registers it with the gamepad list, and
 * OnDestroy removes it. A hit below the resource limit collects it: one temporary unit is added,
 * the flight to the display starts and challenge progress is reported. At the limit, it schedules
 * DestroyLater instead and may queue a storage popup. For saves it stores a ground-snapped
 * position and the collected flag, and restoring a true flag replays the hit visuals.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResourceInputHandler : CollectableInputHandler, Highlightable, ISavegameSerializeable
{
	public bool DoNotCollect;
	public Resource resourceType;
	protected bool mIsCollected = false;

	#region override ISavegameSerializeable

	[SaveGameValue]
	public Vector3 position
	{
		get
		{
			return GetPositionForSaveGame();
		}
		set
		{
			transform.position = value;
		}
	}
	[SaveGameValue]
	public bool isCollected
	{
		// Reading the flag has no side effects. Writing true through the setter runs
		// PlayOnHitAnimation but adds no resource.
		get
		{
			return mIsCollected;
		}
		set
		{
			mIsCollected = value;
			if(mIsCollected)
			{
				PlayOnHitAnimation();
			}
		}
	}

	#endregion

	protected override void Start()
	{
		base.Start();
		GamePadController.mCollectableObjects.Add(this);
		// A priority of 1000 is applied to the InputHandler component that must sit on the same
		// GameObject.
		GetComponent<InputHandler>().SetPriority(1000f);
	}

	protected override void OnDestroy()
	{
		GamePadController.mCollectableObjects.Remove(this);
		base.OnDestroy();
	}
	
	#region implemented abstract members of CollectableInputHandler
	
    public override bool WantsToClaim()
	{
		return !mIsCollected;
	}
	
	protected override void OnHit (bool isInput)
	{
        ResourceManager _RM = GlobalGameObjects.ResourceManager;
		if(_RM.IsAtResourceLimit(resourceType))
		{
			// Clears the tap flag so a refused pickup does not count as tapped.
			mWasTapped = false;
			
			// The null check starts DestroyLater only once, even when the object is hit repeatedly
			// at the limit.
			if(DestroyCoroutine == null)
			{
				DestroyCoroutine = DestroyLater();
				StartCoroutine(DestroyCoroutine);
			}
			
			if(isInput)
			{
				GlobalGameObjects.ResourceDisplay.ShowTutorial(resourceType);

				// The storage popup needs four things: the storage tutorial is not in the
				// available state, no equal popup is queued, no popup of that type is open, and
				// the item is not collected.
				if (TutorialSystem.GetInstance().GetTutorialState<TutorialIncreaseStorage>() != Tutorial.TutorialState.kStateAvailable)
				{
					// show tutorial should occur before play because going over the thresthold introduces a new
					// resource display
					GlobalGameObjects.ResourceDisplay.PlayResourceAnimation(resourceType, ResourceDisplay.ResourceAnimation.kFull);
					PopupQueue.PopupStorageIncreaseParameters parameters = new PopupQueue.PopupStorageIncreaseParameters();
					parameters.ShouldPause = false;
					parameters.resourceType = resourceType;
					parameters.resourceInputHandler = this;
					parameters.ShopVisibility = PopupQueue.Visibility.kShow;
					parameters.PopupPriority = -1;
					if (!PopupQueue.PopupAlreadyInQueue(parameters))
					{
						if (PopupQueue.currentlyOpenPopupParameters == null || PopupQueue.currentlyOpenPopupParameters.GetType() != parameters.GetType())
						{
							if (!mIsCollected)
							{
								PopupQueue.CreatePopup<PopupStorageIncrease>(parameters);
							}
						}
					}
				}
			}
		}
		else
		{
			CollectResource();
		}
	}
	
	public override void CollectWithGamepad (GamePadDevice gamePad)
	{
        ResourceManager _RM = GlobalGameObjects.ResourceManager;
		// Below the limit, it fires the tap activation at the gamepad cursor and sets the flag
		// directly, without the setter, so no hit animation starts here. UseObject runs in both
		// cases.
		if(!_RM.IsAtResourceLimit(resourceType))
		{
			ActivateOnTap _tap = GetComponent<ActivateOnTap>();
			if(_tap != null)
			{
                _tap.InvokeActivation(gamePad.GetCursorScreenPosition(), ActivateOnTap.ActivatedByInputMethod.kGamePad);
			}
			mIsCollected = true;
		}
		
		UseObject(WasTapped(gamePad));
		
	}

    private void CollectResource()
    {
		// Guards against collecting twice, for example from a tap and a gamepad on the same frame.
		if(!mIsCollected)
		{
            mIsCollected = true;
			
			InputHandler _handler = mModuleDispatcher as InputHandler;
			if(_handler != null)
			{
				// we have to release any current input, so another sheep does not target an input-less happy star
				_handler.ReleaseAllInputs(false);
			}

			GlobalGameObjects.ResourceManager.AddTemporary(resourceType, 1);
			
			// Runs after the resource is added. In the base class it also stops a pending
			// DestroyLater.
			PlayOnHitAnimation();
			
			switch(resourceType)
			{
			case Resource.HappyStars:
				GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeCollectHappystars>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
				GlobalGameObjects.ChallengeController.OnChallengeProgress<GemChallengeCollectHappystars>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
				GlobalGameObjects.ChallengeController.OnChallengeProgress<ItemChallengeCollectHappystars>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);

				// The single happy-star challenge advances by 5 per star, while the others advance
				// by 1.
				GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeCollectHappystarSingle>(5, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
				break;
			case Resource.Petal:
				GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeCollectPetals>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
				GlobalGameObjects.ChallengeController.OnChallengeProgress<GemChallengeCollectPetals>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
				GlobalGameObjects.ChallengeController.OnChallengeProgress<ItemChallengeCollectPetals>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
				
                break;
			case Resource.Wood:
				GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeCollectWood>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
				GlobalGameObjects.ChallengeController.OnChallengeProgress<GemChallengeCollectWood>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
				GlobalGameObjects.ChallengeController.OnChallengeProgress<ItemChallengeCollectWood>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
				
                break;
			case Resource.Wool:
				GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeCollectWool>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
				GlobalGameObjects.ChallengeController.OnChallengeProgress<GemChallengeCollectWool>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
				GlobalGameObjects.ChallengeController.OnChallengeProgress<ItemChallengeCollectWool>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
				
                break;
			}
		}
    }

    protected virtual void PlayOnHitAnimation()
    {
        // Stopping DestroyLater keeps an earlier at-limit hit from removing the object mid-flight.
        if (DestroyCoroutine != null)
		{
			StopCoroutine(DestroyCoroutine);
		}
        
        // Adds a new FlyTowardsRessourceDisplay component on each call.
        FlyTowardsRessourceDisplay _flyTowardsResourceDisplay = gameObject.AddComponent<FlyTowardsRessourceDisplay>();
        _flyTowardsResourceDisplay.Init(resourceType);
    }
	
	protected override IEnumerator BounceAndActivate (bool isInput)
	{
		// Skips any bounce: the hit is handled at once and the coroutine ends.
		OnHit(isInput);
		yield break;
	}

	public override bool CanBeAttracted ()
	{
		// Attraction is refused while storage for this resource is full.
		return !GlobalGameObjects.ResourceManager.IsAtResourceLimit(resourceType);
	}
	
	public virtual int GetHighlightMask ()
	{
		return mIsCollected ? HighlightProperties.HIGHLIGHT_RESOURCE_COLLECTED : HighlightProperties.HIGHLIGHT_RESOURCE;
	}

	#endregion
	
	#region override ISavegameSerializeable
	
	public void OnLoad (List<System.Type> attributes)
	{
		
	}

    #endregion
    #region implement abstract member of ActivateOnTap
    public override void OnActivated()
	{
		base.OnActivated();
        // Pooled reuse clears the flag and restores the 0.8 scale and a 0.5 shadow that may have
        // changed earlier.
        mIsCollected = false;
        transform.localScale = Constant.Vector3.one * 0.8f;

        ShadowMeshGenerator shadow = GetComponent<ShadowMeshGenerator>();
		if(shadow != null)
		{
	        shadow.shadowSize = new Vector2(0.5f, 0.5f);
			shadow.SetDirty();
		}
	}
    #endregion

    protected virtual Vector3 GetPositionForSaveGame()
	{
		Vector3 pos = transform.position;
		// Saves the ground height rather than the current y, so a reloaded pickup sits on the
		// ground.
		pos.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(pos);
		return pos;
	}
}
