/*
 * Runs a trampoline toy whose elliptical surface mesh is pressed down by a user through SetHeight
 * and then springs back through a four-phase bounce coroutine, which also launches nearby airborne
 * sheep. Taps arrive through ActivateOnTap. Each one plays a short wobble of the surface and poles
 * and asks the current StateUseTrampoline whether it was well timed. SetUser marks the toy as
 * occupied, which blocks CanBeUsed, highlighting and long press. When the user leaves, it charges
 * wear to the decay handler. SetHeight, StartBounce, Bounce and MoveSurface share mIsBouncing,
 * mFlying and mBounceAction to decide when a bounce may start or must be cut off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class TrampolineController : Toy, Highlightable, IActivatableOnTap
{
	public float bonusOnTimedTap;
	public float lossOnBadTap;
    public float defaultLoss;


    class BounceHelper {
		public BounceHelper(float _duration, float _start, float _end) {
			duration = _duration;
			start = _start;
			end = _end;
		}
		public float duration { get; private set; }
		public float start { get; private set; }
		public float end { get; private set; }
	}
	
	private Ellipse mEllipse;
	private int mFrame;
	private float _mHeight;
	/// <summary>
	/// Within one frame only the lowest value written is kept, so if several writers press the
	/// surface in the same frame, the deepest dip wins. The first write in a new frame replaces the
	/// value outright.
	/// </summary>
	private float mHeight {
		set {
			if (Time.frameCount > mFrame) {
				mFrame = Time.frameCount;
				_mHeight = value;
			} else {
				_mHeight = Mathf.Min(_mHeight, value);
			}
		}
		get {
			return _mHeight;
		}
	}
	private Vector3 mSurfaceDefaultPosition = Vector3.zero;
	private bool mFlying;
	private StateUseTrampoline mUser;
	private bool mIsBouncing;
	private IEnumerator mBounceAction;
	private bool mHasUserInput;
	private LongPressable mLongPressable;
	
	
	private float mLastSoundPlayed;
	
	void Awake() {
		mEllipse = GetComponentInChildren<Ellipse>();
		// One shared 8-sided collider mesh is sized 10% larger than the ellipse radii and its
		// local height. It is also assigned to inactive mesh colliders, because the `true`
		// argument includes them.
		Mesh cylinderMesh = Cylinder.CreateCylinder(8, mEllipse.radiusX * 1.1f, mEllipse.radiusY * 1.1f, mEllipse.gameObject.transform.localPosition.y * 1.1f);
		MeshCollider[] mcArray = GetComponentsInChildren<MeshCollider>(true);
		for(int i = 0; i < mcArray.Length; i++) {
			mcArray[i].sharedMesh = cylinderMesh;
		}
		// This is recorded before MoveSurface ever offsets the surface, so MoveSurface can always
		// return the surface to this rest position.
		mSurfaceDefaultPosition = mEllipse.transform.localPosition;
		CreateInputMesh(cylinderMesh);
		
		PastureLimitCheck plc = GetComponent<PastureLimitCheck>();
		if(plc != null) {
			plc.OnUnlock += OnUnlock;
		}
		
	}
	
	/// <summary>
	/// Builds a child trigger on the RaycastOnly layer that shares the cylinder mesh and forwards
	/// hits to this object's InputHandler, so taps register on the whole volume.
	/// </summary>
	private void CreateInputMesh(Mesh cylinderMesh) {
		GameObject gameObject = new GameObject("InputMesh");
		gameObject.layer = LayerID.RaycastOnly;
		gameObject.transform.parent = transform;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;
		MeshCollider collider = gameObject.AddComponent<MeshCollider>();
		collider.convex = true;
		collider.isTrigger = true;
		collider.sharedMesh = cylinderMesh;
		InputCollider inputCollider = gameObject.AddComponent<InputCollider>();
		inputCollider.handler = GetComponent<InputHandler>();
	}

	void OnUnlock() {
		TutorialSystem.GetInstance().ShowTutorial<TutorialTrampoline>(this.gameObject);
	}
	
	protected override void Start() {
		base.Start();
		
		mLongPressable = GetComponent<LongPressable>();
		
		ActivateOnTap aot = GetComponent<ActivateOnTap>();
		if(aot != null) {
			aot.RegisterActivatable(this);
		}
	}
	
	void OnDestroy() {
		ActivateOnTap aot = GetComponent<ActivateOnTap>();
		if(aot != null) {
			aot.UnregisterActivatable(this);
		}
	}
	
	public void SetHeight(float height) {
		// The target is measured relative to the surface's world height and clamped to [-0.2,
		// 0.1]. For example, a user 0.5 below the surface yields -0.2.
		float newHeight = height - mEllipse.transform.position.y;
		newHeight = Mathf.Clamp(newHeight, -0.2f, 0.1f);
		// A lower target means the user is pressing in. Any running bounce is cut off and the
		// surface follows the user. Setting mIsBouncing keeps StartBounce from starting over the
		// press.
		if(newHeight < mHeight) {
			if(mBounceAction != null) {
				StopCoroutine(mBounceAction);
				mBounceAction = null;
			}
			mHeight = newHeight;
			mFlying = false;
			mEllipse.UpdateMesh (mHeight);
			mIsBouncing = true;
		} else if(!mFlying) {
			mIsBouncing = false;
			mFlying = true;
			mBounceAction = Bounce(0.3f);
			StartCoroutine(mBounceAction);
		}
	}
	
	public void StartBounce() {
		if(!mIsBouncing) {
			mBounceAction = Bounce(0);
			StartCoroutine(mBounceAction);
		}
	}
	
	/// <summary>
	/// The bounce eases through four segments: from the current height up to 0.1 in 0.15s, down to
	/// -0.15 in 0.12s, up to 0.075 in 0.1s, and settling to 0 in 0.08s, for about 0.45s in all.
	/// </summary>
	IEnumerator Bounce(float delay) {
		if(mIsBouncing) {
			yield break;
		}
		mIsBouncing = true;
		
		// The bounce sound is throttled to once per 0.5s. OnTapped also stamps mLastSoundPlayed,
		// so the bounce that MoveSurface starts about 0.125s after a tap stays silent.
		if(Time.timeSinceLevelLoad - 0.5f > mLastSoundPlayed) {
			MasterAudio.PlaySound3DAtVector3AndForget("TrampolineBounce", transform.position);
			mLastSoundPlayed = Time.timeSinceLevelLoad;
		}

		BounceHelper[] bounce = new BounceHelper[]{
			new BounceHelper(0.15f, mHeight, 0.1f), 
			new BounceHelper(0.12f, 0.1f, -0.15f), 
			new BounceHelper(0.1f, -0.15f, 0.075f),  
			new BounceHelper(0.08f, 0.075f, 0)};
		
		BounceOffSheep();
		
		for(int i = 0; i < bounce.Length; i++) {
			float timer = 0;
			float t = 0;
			while(timer < 1) {
				timer += Time.deltaTime / bounce[i].duration;
				// This is cosine easing: timer 0 gives t=0, timer 0.5 gives t=0.5 and timer 1
				// gives t=1, so each segment starts and ends slowly.
				t = ((Mathf.Sin(3*Mathf.PI/2 + timer * Mathf.PI) + 1) / 2);
				mHeight = Mathf.Lerp(bounce[i].start, bounce[i].end, t);
				mEllipse.UpdateMesh (mHeight);
				yield return null;
			}
		}
		
		mIsBouncing = false;
		mBounceAction = null;
	}
	
	/// <summary>
	/// A sheep is launched only if all of these hold: it is inside the ellipse, not held by user
	/// input, not grounded, and its current state is null or agrees to BounceOffTrampoline.
	/// </summary>
	private void BounceOffSheep() {
		Collider[] cArray = Physics.OverlapSphere(transform.position + Constant.Vector3.up * mHeight, Mathf.Max(mEllipse.radiusX, mEllipse.radiusY) * 0.95f, LayerMask.GetMask("CollideWithSheep"));
		for(int i = 0; i < cArray.Length; i++) {
			if(cArray[i].CompareTag("Sheep") && Helper.CheckEllipse(transform.position, new Vector2(mEllipse.radiusX, mEllipse.radiusY), cArray[i].transform.position)) {
				ModularInputHandler inputHandler = cArray[i].GetComponent<ModularInputHandler>();
				if(inputHandler != null && !inputHandler.HasUserInput()) {
					SheepMover sheepMover = cArray[i].GetComponent<SheepMover>();
					if(sheepMover != null && !sheepMover.isGrounded) {
						SheepStateMachine ssm = cArray[i].GetComponent<SheepStateMachine>();
						ISheepState currentState = ssm != null ? ssm.GetCurrentState() : null;
						
						if(ssm != null && (currentState == null || currentState.BounceOffTrampoline())) {
							StateFalling state = ssm.gameObject.AddComponent<StateFalling>();
							
							float f = Mathf.Clamp(ssm.transform.position.x - transform.position.x, -mEllipse.radiusX, mEllipse.radiusX);
							float f2 = Mathf.Clamp(ssm.transform.position.z - transform.position.z, -mEllipse.radiusY, mEllipse.radiusY);
							// The push grows toward the centre. With both radii 1 and an offset of
							// (0.3, 0.2), upForce = min(2 - 0.5, 1) = 1 and the force is (0.6, 4,
							// 0.4). At an offset of (0.9, 0.8), upForce is 0.3 and the force is
							// (1.8, 1.2, 1.6).
							float upForce = Mathf.Min(mEllipse.radiusX + mEllipse.radiusY - (Mathf.Abs(f) + Mathf.Abs(f2)), 1f);
							state.force = new Vector3(f * 2, upForce * 4, f2 * 2);
							
							ssm.ForceState(state);
						}
					}
				}
			}
		}
	}
	
	private IEnumerator MoveSurface() {
        // While this is true, OnTapped ignores further taps, so wobbles never overlap.
        mHasUserInput = true;
		bool startedBounce = false;
		float t = 0;
		
		List<Transform> poles = new List<Transform>();
		FindPoles(transform, ref poles);
		
		while(t < 1) {
			t += Time.deltaTime / 0.25f;
			// Over 0.25s the surface dips up to 0.03 below its rest position, deepest at t=0.5,
			// and returns.
			mEllipse.transform.localPosition = mSurfaceDefaultPosition + Constant.Vector3.up * Mathf.Sin(Mathf.PI + Mathf.PI * (t)) * 0.03f;
			for(int i = 0; i < poles.Count; i++) {
				Transform pole = poles[i];
				Vector3 newRotation = pole.localRotation.eulerAngles;
				// Each pole tilts in proportion to its offset from the centre: x around a
				// 12-degree base against the z offset, and z with the x offset.
				newRotation.x = 12.0f + Mathf.Sin(Mathf.PI + Mathf.PI * t) * (transform.position.z - pole.position.z) * -12;
				newRotation.z = Mathf.Sin(Mathf.PI + Mathf.PI * t) * (transform.position.x - pole.position.x) * 4;
				pole.localRotation = Quaternion.Euler(newRotation);
			}
			
			// The bounce starts at the deepest point of the dip, unless one is already running.
			if(t >= 0.5f && !startedBounce) {
				startedBounce = true;
				if(!mIsBouncing) {
					mBounceAction = Bounce(0);
					StartCoroutine(mBounceAction);
				}
			}
			yield return null;
		}
		
		mEllipse.transform.localPosition = mSurfaceDefaultPosition;
        mHasUserInput = false;
	}
	
	/// <summary>
	/// Collects this transform and all active descendants tagged AnimatedObject. An inactive object
	/// hides its whole subtree.
	/// </summary>
	private void FindPoles(Transform t, ref List<Transform> poles) {
		if(t.gameObject.activeSelf) {
			if(t.CompareTag("AnimatedObject")) {
				poles.Add(t);
			}
			for(int i = 0; i < t.childCount; i++) {
				FindPoles(t.GetChild(i), ref poles);
			}
		}
	}
	
	public void SetUser(StateUseTrampoline user) {
		var lastUser = mUser;
		mUser = user;
		
		// Each non-null call starts another UpdateWithUser loop, and every such loop ends once the
		// user is cleared.
		if(user != null) {
			mLongPressable.EnableLongpress(false);
			StartCoroutine(UpdateWithUser());
		} else {
			mLongPressable.EnableLongpress(true);
			if(mDecayHandler != null && lastUser != null) {
				// Wear scales with how long the leaving user stayed. A duration of 10 gives 0.5.
				mDecayHandler.OnObjectUse(lastUser.GetCurrentDuration() / 20f);
			}
		}
	}

	IEnumerator UpdateWithUser() {
		// Long press is disabled again at the end of every frame while a user is present, then
		// re-enabled when the user leaves.
		while(mUser != null) {
			mLongPressable.EnableLongpress(false);
			yield return new WaitForEndOfFrame();
		}
		mLongPressable.EnableLongpress(true);
	}
	
	public void JumpEnded() {
		CaptureAnalyticsState();
	}
	
	public void StateEnded(bool success = false) {
		LogAnalyticsEvents("TOY_TRAMPOLINE", !success);
	}
	
	/// <summary>
	/// A tap plays the timed or plain sound, but it changes the tap state only when a user is on
	/// the trampoline.
	/// </summary>
	private void OnTapped() {
		if(!mHasUserInput) {
			bool tappedInTime = false;
			if(mUser != null) {
				tappedInTime = mUser.OnTrampolineTapped();
			}
			if(tappedInTime) {
				MasterAudio.PlaySound3DAtVector3AndForget("TouchedTrampolineTimed", transform.position);
				if(mUser != null) {
					SetTapState(TapState.kSuccess);
				}
			} else {
				MasterAudio.PlaySound3DAtVector3AndForget("TouchedTrampoline", transform.position);
				if(mUser != null) { 
					SetTapState(TapState.kFail);
				}
			}
			
			mLastSoundPlayed = Time.timeSinceLevelLoad;
			
			StartCoroutine(MoveSurface());
		}

	}
	
	public override bool CanBeUsed(Vector3 position)
    {
		return base.CanBeUsed(position) && mUser == null;
	}
	
	public override Vector2 GetOffset(bool isBaby)
	{
		return new Vector2(isBaby ? 2.2f : 2.7f, 0.05f);
	}
	
	/// <summary>
	/// Returns the point on the ellipse edge facing the user, pushed a further 0.9 along the
	/// direction to the user and dropped to ground height. For a user due +x with radiusX 1.5, the
	/// point lies about 2.4 from the centre.
	/// </summary>
	public override Vector3 GetPositionToPlay(Vector3 userPosition)
	{
		Vector3 diff = userPosition - transform.position;
		float angle = Mathf.Atan2(diff.z, diff.x);
		Vector3 ret = transform.position;
		
		ret += new Vector3(
			Mathf.Cos(angle) * mEllipse.radiusX,
			0.0f, 
			Mathf.Sin(angle) * mEllipse.radiusY);
		ret += diff.normalized * 0.9f;
		ret.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(ret);
		return ret;
	}
	
	public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		return false;
	}
	
	public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		// On a clean-up pass the tap is not acted on.
		if(!justCleanUp) {
			OnTapped();
		}
		return false;
	}
	
	public int GetPriority()
	{
		return 0;
	}
	
	public bool ReceiveHitEvents()
	{
		return false;
	}
	
	public int GetHighlightMask()
	{
		// The toy is not highlighted while it is disabled, occupied or decayed.
		return !enabled || mUser != null || (mDecayHandler != null && mDecayHandler.isDecayed) ? 0 : HighlightProperties.HIGHLIGHT_TOYS;
	}
}
