/*
 * Base for pickups that are collected by tap, gamepad press or an auto-collect countdown. A
 * collection starts BounceAndActivate, which disables the collider, scales the object up and back
 * over 0.3 seconds and then calls the subclass's OnHit. mWasTapped lets auto-collect fire only
 * once, while input can restart the bounce, and it freezes Translate. Gamepad attraction moves the
 * item toward the cursor each frame through Translate. Pooling support captures the inspector
 * timer on creation and restores it, with the flags, in OnActivated.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("")]
public abstract class CollectableInputHandler : IInputModule, IActivatableOnTap, IPoolable
{
	public bool autoCollect = true;
	public float autoCollectTimer = 5.0f;

	protected bool mWasTapped = false;
	private WorldGenerator mWorldGen;
	private bool mAttracted = false;
	private PauseHandler mPauseHandler;
	/// <summary>
	/// Holds the inspector value of autoCollectTimer, copied in OnCreated, because Update counts
	/// autoCollectTimer down and OnActivated must restore it.
	/// </summary>
	protected float mDefaultCollectTimer;

	protected System.Collections.IEnumerator DestroyCoroutine;

	private Vector3 mLastTickPosition = Constant.Vector3.zero;

	protected override void Start()
	{
		base.Start();
		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
		if(activateOnTap != null)
		{
			activateOnTap.RegisterActivatable(this);
		}

		mWorldGen = GlobalGameObjects.WorldGenerator;
		mPauseHandler = GlobalGameObjects.PauseHandler;
	}

	public override bool WantsToClaim()
	{
		// Claims input, unlike handlers that only react to it.
		return true;
	}

	protected virtual void OnDestroy()
	{
		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
		if(activateOnTap != null)
		{
			activateOnTap.UnregisterActivatable(this);
		}
	}

	private void OnTapped(Vector3 screenPosition)
	{
		UseObject(true);
	}

	public virtual void CollectWithGamepad(GamePadDevice gamePad)
	{
		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
		if(activateOnTap != null)
		{
			activateOnTap.UnregisterActivatable(this);
			activateOnTap.InvokeActivation(gamePad.GetCursorScreenPosition(), ActivateOnTap.ActivatedByInputMethod.kGamePad);
		}

		// Counts as input only if the cursor is close to the item and A was pressed; otherwise the
		// call is treated like auto-collect.
		UseObject(this.WasTapped(gamePad));
	}
	
	protected bool WasTapped(GamePadDevice gamePad)
	{
		// 500 is a squared screen distance, about 22 pixels; the cursor must also have nothing
		// highlighted under it.
		return (gamePad.GetCursorScreenPosition() - Camera.main.WorldToScreenPoint(transform.position)).sqrMagnitude < 500.0f
			&& gamePad.GetButtonDown(GamePadButton.kButtonA)
			&& GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(gamePad.GetCursorInputHandler()) == null;
	}

	protected void UseObject(bool isInput = false)
	{
		// Auto-collect calls are ignored once collection started; input calls start another
		// bounce.
		if(mWasTapped && !isInput)
		{
			return;
		}

		mWasTapped = true;

		StartCoroutine(BounceAndActivate(isInput));
	}

	public void Translate(Vector3 movement)
	{
		if(mWasTapped)
		{
			return;
		}

		Vector3 pos = transform.position + movement;
		Collider collider = GetComponent<Collider>();
		float yBounds = 0.0f;
		if(collider)
		{
			yBounds = collider.bounds.extents.y;
		}
		// Downward moves are allowed only while the collider's bottom stays above the ground: with
		// ground at 0, extent 0.5 and new y 0.4, 0 < -0.1 fails and the item stays.
		if(movement.y > 0.0f || mWorldGen.GetGroundHeight(pos.x, pos.z) < pos.y - yBounds)
		{
			transform.position += movement;
		}
	}

	protected virtual System.Collections.IEnumerator BounceAndActivate(bool isInput)
	{
		float timer = 0.0f;
		float duration = 0.3f;

		Vector3 startScale = transform.localScale;

		if(GetComponent<Collider>() != null)
		{
			// Disabling the collider stops further hits during the bounce.
			GetComponent<Collider>().enabled = false;
		}

		// Bounce
		while(timer < 1.0f)
		{
			timer = Mathf.Min(timer + Time.deltaTime / duration, 1.0f);
			// Scale peaks at 1.25 times the start scale halfway through and returns to 1.0 at the
			// end.
			float scale = 1.0f + Mathf.Sin(timer * Mathf.PI) * 0.25f;
			transform.localScale = startScale * scale;
			yield return new WaitForEndOfFrame();
		}

		OnHit(isInput);

		yield return null;
	}

	protected abstract void OnHit(bool isInput);

	private void Update()
	{
		// The countdown only runs while the item did not move since the last frame, so items being
		// attracted are not auto-collected.
		if (autoCollect && mLastTickPosition == transform.position)
		{
			autoCollectTimer -= Time.deltaTime;
		}

		if(!mPauseHandler.IsPaused() && autoCollect && autoCollectTimer <= 0.0f)
		{
			UseObject();
		}

		mLastTickPosition = transform.position;
	}

	protected System.Collections.IEnumerator DestroyLater()
	{
		float seconds = 60.0f;
		yield return new WaitForSeconds(seconds);

		DestroyCoroutine = null;
		// After 60 seconds the object is offered back to the pool.
		ObjectPool.GetInstance().TryToPoolObject(gameObject, true);
	}

	public void MoveTowards(GamePadDevice gamePad, float attractDistance)
	{
		// The flag keeps a single attraction coroutine; OnActivated clears it.
		if(!mAttracted)
		{
			mAttracted = true;
			base.StartCoroutine(MoveTowardsCoroutine(gamePad, attractDistance));
		}
	}

	protected System.Collections.IEnumerator MoveTowardsCoroutine(GamePadDevice gamePad, float attractDistance)
	{
		float speedMultiplier = 2.5f;
		while(CanBeAttracted())
		{
			speedMultiplier += Time.deltaTime;
			Ray screenRay = Camera.main.ScreenPointToRay(gamePad.GetCursorScreenPosition());

			// Intersects the cursor ray with the plane at the item's z, giving the cursor's world
			// point at the item's depth.
			float valZ = (transform.position.z - screenRay.origin.z) /
				screenRay.direction.z;

			Vector3 gamePadWorldPosition = screenRay.origin + valZ * screenRay.direction;
			Vector3 direction = gamePadWorldPosition - transform.position;

			// Speed is multiplier squared with at least 4: it starts at 2.5² = 6.25 units per
			// second and grows with elapsed time.
			Translate(direction.normalized * Time.deltaTime * Mathf.Clamp(speedMultiplier * speedMultiplier, 4.0f, float.MaxValue));

			yield return new WaitForEndOfFrame();
		}
	}

	public virtual bool CanBeAttracted()
	{
		return true;
	}

	#region IActivatableOnTap implementation

	public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		return false;
	}

	public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		OnTapped(screenPosition);

		return false;
	}

	public int GetPriority()
	{
		return 0;
	}

	public bool ReceiveHitEvents()
	{
		return true;
	}

	public virtual void OnActivated()
	{
		// Resets the state a pooled object carried from its last use.
		autoCollect = true;
		autoCollectTimer = mDefaultCollectTimer;
		mWasTapped = false;
		mAttracted = false;
	}

	public virtual void OnDeactivated()
	{
		FlyTowardsRessourceDisplay movement = GetComponent<FlyTowardsRessourceDisplay>();
		if(movement != null)
		{
			movement.Arrive();
		}
	}

	#endregion

	#region IPoolable implementation

	public void OnCreated()
	{
		mDefaultCollectTimer = autoCollectTimer;
	}

	public int GetPoolPriority()
	{
		return 1;
	}

	#endregion
}
