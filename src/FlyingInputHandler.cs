/*
 * Drags its object along a sloped cloud layer with mouse, touch or gamepad. InputBegin records the
 * offset from the pointer to the object's screen position. InputUpdate casts a camera ray through
 * the offset pointer, meets the layer y = gradient·z + base, clamps z to the world constraints,
 * moves the object and scrolls the camera. The gamepad moves a virtual pointer from the object's
 * own screen position.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/FlyingInputHandler")]
public class FlyingInputHandler : InputHandler 
{
	protected bool  mReady;
	protected float mLayerBase;
	protected float mLayerGradient;
	protected WorldConstraints mConstraints = null;
	
	protected float mInputTimer =  0.0f;
	protected Vector3 mDelayedForce = Vector3.zero;
	public Vector3 mInputOffset = Vector3.zero;
	protected Vector3 mInputStart = Vector3.zero;

	// helpers
	protected virtual void init()
	{
		// Runs once, guarded by mReady; InputBegin also calls it in case input arrives before
		// Start.
		if(mReady) return;
		mReady = true;
		mConstraints = GlobalGameObjects.WorldConstraints;
		mLayerBase = mConstraints.GetCloudLayerBase();
		mLayerGradient = mConstraints.GetCloudLayerGradient();
	}

	// implement base interface
	protected override void Start() 
	{
		base.Start();
		init();
	}

	public override bool WantsToClaim()
	{
		// Refuses new input while already holding any touch, mouse or controller claim, or while
		// time is paused.
		if (HasTouchesClaimed() || HasControllerInputClaimed() || HasMouseInputsClaimed())
		{
			return false;
		}
		if (Time.timeScale <= 0.0f)
		{
			return false;
		}
		return true;
	}
	
	protected virtual void InputBegin(Vector3 screenPos, bool isGamePad = false)
	{
		if(!mReady)
			init();
		mDelayedForce = Constant.Vector3.zero;
		mInputTimer = 0.0f;
		Vector3 screenObjectPos = Camera.main.WorldToScreenPoint(this.transform.position);
		
		// Keeps the object from jumping to the pointer, for example object at (500,300) and touch
		// at (480,290) give offset (20,10).
		mInputOffset = screenObjectPos - screenPos;
		mInputStart = screenPos;
	}
	
	protected virtual void  InputEnd()
	{
		mInputOffset = Constant.Vector3.zero;
	}
	
	protected virtual void InputUpdate(Vector3 screenPosition)
	{
		if(this == null) return;
		mInputTimer += Time.deltaTime;
		screenPosition += mInputOffset;
		
		Ray ray = Camera.main.ScreenPointToRay(screenPosition);
		// Along the ray y = yorigin + ydir·z; setting this equal to the layer line gives z below.
		// For example base 2, gradient 0.1, yorigin 10, ydir -0.4 give z = (-8)/(-0.5) = 16.
		// Parallel slopes skip the move.
		float ydir = ray.direction.y / ray.direction.z;
		float yorigin = ray.origin.y - (ray.origin.z * ydir);
		if(ydir - mLayerGradient != 0)
		{
			float z = (mLayerBase - yorigin)/(ydir - mLayerGradient);
			if(z > mConstraints.worldMax.y) z = mConstraints.worldMax.y;
			if(z < mConstraints.worldMin.y) z = mConstraints.worldMin.y;

			float t = (z - ray.origin.z) / ray.direction.z;  
			//get the y value at that point
			Vector3 pos = ray.origin + t * ray.direction;
			
			//if we are at the max, confine to the y constraint
			if(z >= mConstraints.worldMax.y)
			{
				pos.y = mLayerGradient * z + mLayerBase;
			}
			if(z <= mConstraints.worldMin.y && pos.y < 1.0f)
			{
				pos.y = 1.0f;
			}
			pos = ClampInScreenBounds(pos);
			transform.position = pos;
		}

        // Scrolling uses the raw pointer, without the offset, measured against where input began.
        ApplyCameraScrolling(screenPosition - mInputOffset, mInputStart);
	}

	//--------------------- mouse ---------------------------
	protected override void MouseBegin(int mouseBtn)
	{
		InputBegin(Input.mousePosition);
	}
	
	protected override void MouseUpdate(int button, Vector3 delta)
	{
		InputUpdate(Input.mousePosition);
	}
	
	protected override void MouseEnded(int mouseBtn)
	{
		InputEnd();
	}
	
	//------------------ touch ------------------------------
	protected override void TouchBegin(int fingerId)
	{
		foreach (Touch t in Input.touches)
		{
			if (t.fingerId == fingerId)
			{
				Vector3 pos = new Vector3(t.position.x,t.position.y, 0);
				InputBegin(pos);
			}	
		}
	}
	
	protected override void TouchUpdate (int fingerId, Vector3 delta, Touch touch)
	{
		Vector3 pos = new Vector3(touch.position.x,touch.position.y, 0);
		InputUpdate(pos);
	}
	
	protected override void TouchEnded (int fingerId, Touch t)
	{
		InputEnd();
	}

	public bool HasTouchesClaimed()
	{
		return mClaimedTouches.Count > 0;
	}

	public bool HasMouseInputsClaimed()
	{
		return mClaimedMouseInputs.Count > 0;
	}

	public List<int> GetClaimedControllerInput()
	{
		return mClaimedControllerInput;
	}

	public bool HasControllerInputClaimed()
	{
		return mClaimedControllerInput.Count != 0;
	}

	protected override void GamePadBegin(int number)
	{
		InputBegin(Camera.main.WorldToScreenPoint(transform.position), true);
	}

	protected override void GamePadUpdate(GamePadDevice gamePad, Vector3 movement)
	{
		base.GamePadUpdate(gamePad, movement);
		// Stick input is scaled 1.3 horizontally and 0.6 vertically, for example (10,10) becomes
		// (13,6), then added to the object's screen position.
		movement.y *= 0.6f;
		movement.x *= 1.3f;
		InputUpdate(Camera.main.WorldToScreenPoint(transform.position) + movement);
		// Releasing A ends this handler's claim on the pad.
		if(gamePad.GetButtonUp(GamePadButton.kButtonA))
		{
			ReleaseControllerInput(gamePad.GetIndex());
		}

	}
	
	protected override void GamePadEnd(int number)
	{
		InputEnd();
	}
}
