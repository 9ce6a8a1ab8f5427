/*
 * Drags an object across a sloped cloud layer and lets it drift and float afterwards. Each begin
 * handler records a grab offset and resets motion. Each update casts the pointer ray onto the
 * plane y = mLayerBase + mLayerGradient * z, clamps the result to the world's depth range and
 * screen, and keeps about 0.2 s of deltas. On release those deltas add up to mForce. While there
 * is no input, Update slides the object sideways, easing the force off, and raises it toward the
 * layer height at its depth.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlyingObjectModule : IInputModule, Highlightable, IResetable{
	/// <summary>
	/// Scales mForce into sideways speed: a force of 1 moves 2 units per second at first.
	/// </summary>
	protected const float DRAG_FORCE_MODIFIER = 2f;

	protected bool mAtHighestPoint = false;
	protected bool mHasInput = false;
	
	protected float mPositionZ = 0f;
	/// <summary>
	/// Height of the cloud layer at the current depth. Despite the name, Update raises the object
	/// up to this height and stops there.
	/// </summary>
	protected float mMinPosY;
	
	protected InputHandler mHandler;
	protected ShadowMeshGenerator mShadow;
	protected WorldConstraints mConstraints;

	protected float mInputTimer = 0f;

	private bool mReady = false;
	
	/// <summary>
	/// Base and slope of the cloud plane y = mLayerBase + mLayerGradient * z, read once in Init.
	/// </summary>
	private float mLayerBase;
	private float mLayerGradient;
	
	private float mDragTimer = 0f;
	
	protected Vector3 mForce = Constant.Vector3.zero;
	protected float mSpeedFactor = 1f;
	
	protected Vector3 mDelta = Constant.Vector3.zero;
	
	/// <summary>
	/// The object's screen position minus the grab point, so the object keeps its place under the
	/// finger. Gamepad input leaves it zero.
	/// </summary>
	private Vector3 mInputOffset = Constant.Vector3.zero;
	
	private Vector3 mInputStart = Constant.Vector3.zero;
	
	/// <summary>
	/// Recent deltas with their frame times, trimmed to about 0.2 s. They are summed into the
	/// release force.
	/// </summary>
	private Queue<TrackDelta> mDragBuffer = new Queue<TrackDelta>();
	
	protected override void Start(){
		base.Start();
		// Must follow base.Start, because Init inside it assigns mHandler.
		mHandler.SetPriority(100f);
	}
	
	public override bool WantsToClaim () {
		return true;
	}
	
	protected override void Init(){
		// InputBegin can run before Start, so Init guards itself and runs only once.
		if (!mReady){
			mReady = true;
			
			mHandler = GetComponent<InputHandler>();
			mShadow = GetComponent<ShadowMeshGenerator>();
			mConstraints = GlobalGameObjects.WorldConstraints;
			
			mLayerBase = mConstraints.GetCloudLayerBase();
			mLayerGradient = mConstraints.GetCloudLayerGradient();
			
			mMinPosY = mLayerGradient * transform.position.z + mLayerBase;
			
			mPositionZ = transform.position.z;
			
		}
	}
	
	public override bool MouseBegin (int mouseBtn){
		
		InputBegin(Input.mousePosition);
		
		return false;
	}
	public override bool GamePadBegin(int index){
		
		InputBegin(GamePadController.GetGamePad(index).GetCursorScreenPosition(), true);
		
		return false;
	}
	
	public override bool TouchBegin (int fingerId){
		
		Touch touch;
		
		if (Helper.GetTouchByFingerId(fingerId, out touch)){
			InputBegin (touch.position);
		} else {
			Debug.LogError ("Touch with index (" + fingerId + ") not found in class: " + this);		
		}
		
		return false;
	}	
	
	protected virtual void InputBegin(Vector3 screenPos, bool isGamePad = false){
		if (!mReady){
			Init();
		}
		
		mInputTimer = 0;
		if (!isGamePad){
			Vector3 wantedPosition = Camera.main.WorldToScreenPoint(transform.position);
			mInputOffset = wantedPosition - screenPos;
		}
		mInputStart = screenPos;
		mHasInput = true;
		mDragBuffer.Clear();
		mDragTimer = 0;
		mForce = Constant.Vector3.zero;
		mDelta = Constant.Vector3.zero;
	}

	public override bool MouseUpdate (int btnId, Vector3 movement) {
		
		InputUpdate(Input.mousePosition + mInputOffset, movement);
		
		return false;
	}
	
	public override bool TouchUpdate (int fingerId, Vector3 movement, Touch touch) {
		InputUpdate(new Vector3(touch.position.x, touch.position.y, 0f) + mInputOffset, movement);
		
		return false;
	}
	
	public override bool GamePadUpdate (GamePadDevice gamePad, Vector3 movement) {
		
		base.GamePadUpdate(gamePad, movement);
		
		// Stretches horizontal stick movement and damps vertical movement before it is added to
		// the object's own screen position.
		movement.y *= 0.6f;
		movement.x *= 1.3f;
		
		InputUpdate(Camera.main.WorldToScreenPoint(transform.position) + movement, movement);
		
		if (gamePad.GetButtonUp(GamePadButton.kButtonA)){
			ReleaseControllerInput(gamePad.GetIndex());
		}
		
		return false;
	}
	

	
	
	protected virtual void InputUpdate(Vector3 screenPosition, Vector3 delta){
		
		// UnityEngine.Object's equality reports a destroyed component as null, so a late call
		// returns early.
		if (this == null){
			return;
		}
		
		mInputTimer += Time.deltaTime;
		
		Ray ray = Camera.main.ScreenPointToRay(screenPosition);
		
		//finding intersect point with sky plane
		float mDirAngle = ray.direction.y / ray.direction.z;
		
		// Along the ray in the y-z plane, y = b_ray + mDirAngle * z. Setting this equal to the
		// layer plane gives new_z. Example: base 2, gradient 0.5, b_ray 5, slope -1 gives z =
		// (2-5)/(-1-0.5) = 2, and y = 3 on both lines.
		float b_ray = ray.origin.y - ray.origin.z * mDirAngle;
		
		// A ray parallel to the layer never meets it. The object then stays put, but the buffer
		// and scrolling still update.
		if (mDirAngle - mLayerGradient != 0f){
			float new_z = (mLayerBase - b_ray) / (mDirAngle - mLayerGradient);
			
			// worldMin.y and worldMax.y hold the allowed depth range, which here is z.
			if (new_z > mConstraints.worldMax.y){
				new_z = mConstraints.worldMax.y;
			}
			if (new_z < mConstraints.worldMin.y){
				new_z = mConstraints.worldMin.y;
			}
			
			float new_t = (new_z - ray.origin.z)/ray.direction.z;
			Vector3 newPoint = ray.origin + new_t * ray.direction;
			
			
			// At the far limit the clamped point would leave the layer, so y is put back onto the
			// plane. At the near limit y is only kept at 1 or above.
			if (new_z >= mConstraints.worldMax.y){
				newPoint.y = mLayerGradient * new_z + mLayerBase;
			}
			if (new_z <= mConstraints.worldMin.y){
				if (newPoint.y < 1f){
					newPoint.y = 1f;
				}
			}
			
			newPoint = mHandler.ClampInScreenBounds(newPoint, true, true);
			
			// Last frame's world movement, cleared on release.
			mDelta = newPoint - transform.position;
			
			transform.position = newPoint;

			mPositionZ = transform.position.z;
			
		}
		
		
		mDragBuffer.Enqueue(new TrackDelta(delta, Time.deltaTime));
		mDragTimer += Time.deltaTime;
		
		// Example: with 0.05 s frames, the fifth frame brings the total to 0.25. One entry is
		// dropped, leaving 0.2, which is not above the limit, so four frames remain.
		while (mDragTimer > 0.2f){
			TrackDelta dum = mDragBuffer.Dequeue();
			mDragTimer -= dum.deltaTime;
		}
		
		if (mShadow != null){
			mShadow.SetDirty();
		}
		
		// The offset is removed again so camera scrolling follows the real pointer, not the
		// object.
		mHandler.ApplyCameraScrolling(screenPosition - mInputOffset, mInputStart);

	}
	
	public override bool MouseEnded (int mouseBtn, bool justCleanUp) {
		InputEnd();
		return false;
	}
	
	public override bool TouchEnded (int fingerId, Touch t, bool justCleanUp) {
		InputEnd();
		
		return false;
	}
	
	public override bool GamePadEnd (int index, bool justCleanUp) {
		InputEnd();
		return false;
	}
	
	protected virtual void InputEnd(){
		if (this != null){
			mHasInput = false;
			
			mAtHighestPoint = false;
			
			mMinPosY = mLayerGradient * transform.position.z + mLayerBase;
			
			mPositionZ = transform.position.z;
			
			mDelta = Constant.Vector3.zero;
			
			mInputOffset = Constant.Vector3.zero;
			
			Vector3 scrDragDelta = Constant.Vector3.zero;
			
			// Dequeues every entry, emptying the buffer, and sums the world deltas into the fling
			// force.
			for (int i = mDragBuffer.Count-1; i >= 0; --i){
				scrDragDelta += mDragBuffer.Dequeue().worldDelta;
			}
			
			mForce = scrDragDelta;
			
		}
	}
	
	
	
	
	protected virtual void Update(){
		
		
		if (!mHasInput){
			Vector3 toSetPosition = transform.position;
			bool positionChanged = false;
			
			if (Mathf.Abs(mForce.x) > 0){
				
				positionChanged = true;
				
				toSetPosition.x += mForce.x * Time.deltaTime * DRAG_FORCE_MODIFIER;
				
				// Decay depends on frame rate. At dt 0.02 a force of 1 becomes 0.96, and below
				// 0.001 it snaps to zero so drifting ends.
				mForce.x = Mathf.Lerp (mForce.x, 0f, Time.deltaTime * 2f);
				
				mForce.x = Mathf.Abs (mForce.x) < 0.001f ? 0f : mForce.x;
			}
			
			if (!mAtHighestPoint){
				
				mMinPosY = mLayerBase + transform.position.z * mLayerGradient;
				
				mPositionZ = transform.position.z;
				
				positionChanged = true;
				
				float distToMax = mMinPosY - transform.position.y;
				
				// Speed is 1.5 at a distance of 1 or more and falls to 0.3 at the layer. Example:
				// a distance of 0.5 gives 0.9, which is then multiplied by mSpeedFactor.
				float speed = Mathf.Lerp(1.5f, 0.3f, Mathf.Clamp01(1f - distToMax));
				
				toSetPosition.y += Time.deltaTime * speed * mSpeedFactor;
				
				if (toSetPosition.y > mMinPosY){
					toSetPosition.y = mMinPosY;
					distToMax = 0f;
				}
				
				// Once set, rising stops until InputEnd or Reset clears the flag.
				mAtHighestPoint = distToMax < 0.01f;
			}
			
			
			
			if (positionChanged){
				transform.position = toSetPosition;
				if (mShadow != null){
					mShadow.SetDirty();
				}
			}
		}
		
		
	}

	public Vector3 GetInputOffset(){
		return mInputOffset;
	}
	
	public InputHandler GetHandler(){
		return mHandler;
	}
	
	public int GetHighlightMask(){
		return HighlightProperties.HIGHLIGHT_CLOUD;
	}
	
	public void Reset(){
		mForce = Constant.Vector3.zero;
		mAtHighestPoint = false;
	}
	
}

/// <summary>
/// One frame of drag, stored as a screen delta divided by screen height, its frame time and its
/// world-space equivalent.
/// </summary>
public struct TrackDelta{
	public Vector3 relativeDelta;
	public float deltaTime;
	
	public Vector3 worldDelta;
	
	public TrackDelta(Vector3 screenDelta, float timeDelta, bool isUI = false){
		relativeDelta = screenDelta/Screen.height;
		deltaTime = timeDelta;
		
		Camera cam = isUI ? GlobalGameObjects.UICamera : Camera.main;
		
		// Projects the delta at depth 10 from the screen centre. The UI flag picks which camera
		// does the projection.
		Vector3 screenCenter = new Vector3 (Screen.width * 0.5f, Screen.height * 0.5f, 10);
		
		var before = cam.ScreenToWorldPoint(screenCenter);
		var after = cam.ScreenToWorldPoint(screenCenter + new Vector3(screenDelta.x, screenDelta.y, 0f));
		
		worldDelta = after - before;
	}
	
	/// <summary>
	/// Adds each field separately, so summed entries give total movement and total time.
	/// </summary>
	public static TrackDelta operator+(TrackDelta a, TrackDelta b){
		TrackDelta ret = new TrackDelta();
		
		ret.relativeDelta = a.relativeDelta + b.relativeDelta;
		ret.deltaTime = a.deltaTime + b.deltaTime;
		ret.worldDelta = a.worldDelta + b.worldDelta;
		
		return ret;
	}
}
