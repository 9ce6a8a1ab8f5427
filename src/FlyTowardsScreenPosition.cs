/*
 * Moves an object from where it stands to a screen-space target over a random duration of about
 * one second, along a sideways arc while it shrinks and its shadow fades. Init must run first: it
 * records the start, scale and shadow size and turns physics off. Update then advances a
 * normalised timer and calls Arrive at 1. Arrive runs only once: it turns physics back on, calls
 * OnArrived, and then destroys the whole object for HUD flights, or only this component for world
 * flights before offering the object to the pool. The flight state is stored as save-game values
 * so a flight can resume.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FlyTowardsScreenPosition : MonoBehaviour, ISavegameSerializeable
{
	/// <summary>
	/// The timer runs from 0 to 1 because each step is divided by mDuration.
	/// </summary>
	[SaveGameValue]
	public float		mTimer 						{ get; set; }

	[SaveGameValue]
	public float		mDuration					{ get; set; }

	[SaveGameValue]
	public Vector3		mStartingPosition			{ get; set; }

	[SaveGameValue]
	public Vector3 		mTargetPosition				{ get; set; }

	[SaveGameValue]
	public Vector3		mStartScale					{ get; set; }

	[SaveGameValue]
	public Vector2		mShadowSize					{ get; set; }

	[SaveGameValue]
	public float		mMotionOffset				{ get; set; }

	protected Vector3 		mTargetScreenPosition 	= Constant.Vector3.zero;

	private ShadowMeshGenerator mShadow;
	public bool			isInHud;
	private PhysicObject mPhysicObject;
	private bool		mHasArrived;

	public Action arriveCallback;

	public void Init(Vector3 targetScreenPosition)
	{
		mTimer = 0f;
		mDuration = UnityEngine.Random.Range(0.85f, 1.15f);
		if (isInHud) 
		{
			// HUD flights are a quarter shorter, so a duration of 1.0 becomes 0.75 seconds.
			mDuration *= 0.75f;	
		}

		mMotionOffset = UnityEngine.Random.Range(-0.3f, 0.3f);
		mStartingPosition = transform.position;
		mTargetScreenPosition = targetScreenPosition;
		UpdateTargetPosition();

		mStartScale = transform.localScale;

		mShadow = GetComponent<ShadowMeshGenerator>();
		if (mShadow != null)
		{
			mShadowSize = mShadow.shadowSize;
		}

		mPhysicObject = GetComponent<PhysicObject>();
		if (mPhysicObject != null)
		{
			mPhysicObject.enabled = false;
		}
	}

	virtual protected void Update()
	{
		// World flights pause while the time scale is zero; HUD flights use real delta time and
		// keep moving.
		if (!isInHud && Time.timeScale <= 0f)
			return;

		if (isInHud) 
		{
			mTimer += RealTimesystem.RealDeltaTime / mDuration;
		}
		else
		{
			mTimer += Time.deltaTime / mDuration;
		}
			
		UpdateTargetPosition();
		
		// Adding 90 degrees to the path's angle makes the offset perpendicular to the straight
		// line from start to target.
		float direction = Mathf.Atan2(mTargetPosition.y - mStartingPosition.y, mTargetPosition.x - mStartingPosition.x) + Mathf.PI / 2.0f;
		// sin(timer·π) is 0 at both ends and peaks halfway, so an offset of 0.2 gives 0.2 units
		// sideways at timer 0.5 (0.06 in the HUD).
		float maxOffset = mMotionOffset * Mathf.Sin(mTimer * Mathf.PI);
		if (isInHud) 
		{
			maxOffset *= 0.3f;	
		}
		Vector3 motionOffset = new Vector3(Mathf.Cos(direction) * maxOffset, Mathf.Sin(direction) * maxOffset, 0f);
		
		// Vector3.Lerp clamps t to [0,1], so a timer that overshoots still lands exactly on the
		// target.
		transform.position	= Vector3.Lerp(mStartingPosition, mTargetPosition, mTimer) + motionOffset;
		// The timer is already normalised by the duration, so the scale reaches its end on arrival.
		transform.localScale= Vector3.Lerp(mStartScale, isInHud ? mStartScale * 0.05f : Constant.Vector3.one * 0.2f, isInHud ? mTimer : mTimer * mTimer); 

		if (mShadow != null)
		{
			mShadow.shadowSize = Vector2.Lerp(mShadowSize, Constant.Vector2.zero, mTimer);
			mShadow.SetDirty();
		}

		if (mTimer >= 1.0f)
		{
			Arrive();
		}
	}

	protected virtual void UpdateTargetPosition()
	{
		// World targets take the object's depth from the main camera, so ScreenToWorldPoint lands
		// in the object's plane; HUD targets use a fixed depth instead.
		mTargetScreenPosition.z = transform.position.z - Camera.main.transform.position.z;

		if (isInHud) 
		{
			mTargetScreenPosition.z = -5f;
			mTargetPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(mTargetScreenPosition);	
		}
		else
		{
			mTargetPosition = Camera.main.ScreenToWorldPoint(mTargetScreenPosition);
		}
	}

	virtual protected void OnArrived()
	{
		if (arriveCallback != null) {
			arriveCallback();
		}
	}

	public void Arrive(bool tryToPool = true)
	{
		// The flag blocks a second run, for example when Arrive is called directly and the timer
		// then reaches 1.
		if (!mHasArrived)
		{
			mHasArrived = true;
			if (mPhysicObject != null) 
			{
				mPhysicObject.enabled = true;
			}
			OnArrived();

			if (isInHud) {
				Destroy(this.gameObject);	
			} else {
				// Only this component is destroyed, so the object stays in the world with physics
				// back on and can be pooled.
				Destroy(this);

				if(tryToPool)
				{
					ObjectPool.GetInstance().TryToPoolObject(this.gameObject, true);
				}
			}
		}
	}

	public void OnLoad(List<Type> attributes)
	{
		mShadow = GetComponent<ShadowMeshGenerator>();
	}
}
