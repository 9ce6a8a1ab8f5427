using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Carries the exclamation mark of a waiting quest on a sheep. The ChallengeController chooses a
/// sheep for its next quest (AddExclamationMark); a tap on that sheep opens the quest, and the
/// sheep bleats at the player meanwhile. A sheep that a tutorial points at (hasTutorial) gets no
/// mark and keeps its taps for the tutorial. The mark is saved with the sheep.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/SheepChallengeHandler")]
public class SheepChallengeHandler : IInputModule, IPoolable, ISavegameSerializeable
{
	// Height of the mark above the head (or above the feet for a sheep without head part).
	private const float kMarkAboveHead = 0.7f;
	private const float kMarkAboveFeet = 1.8f;
	private const float kBobAmplitude = 0.06f;
	private const float kBobSpeed = 4f;
	// A press that moves further than this (pixels) is no tap, as for ActivateOnTap.
	private const float kTapMovementLimit = 30f;

	/// <summary>
	/// The mark shown over the sheep; made from the ChallengeController's sprite if not set.
	/// </summary>
	public GameObject exclamationMark;

	private bool mHasTutorial;
	private bool mHasChallenge;
	private bool mRegistered;
	private float mInputStartTime;
	private Vector3 mInputStartPosition;
	private float mBobTime;
	private SheepStateMachine mStateMachine;
	private Transform mHead;

	/// <summary>
	/// A tutorial points at this sheep; its mark is hidden meanwhile.
	/// </summary>
	public bool hasTutorial
	{
		get { return mHasTutorial; }
		set
		{
			mHasTutorial = value;
			UpdateMark();
		}
	}

	/// <summary>
	/// The sheep carries the exclamation mark of a quest that waits to be opened.
	/// </summary>
	public bool hasChallenge
	{
		get { return mHasChallenge; }
	}

	[SaveGameValue]
	public bool saveHasExclamationMark
	{
		get { return mHasChallenge; }
		set { mHasChallenge = value; }
	}

	protected override void Init()
	{
		CacheComponents();
		priority = (int)InputPriorities.kPrioritySheepChallengeHandler;
		Register();
		UpdateMark();
	}

	private void CacheComponents()
	{
		if (mStateMachine == null)
		{
			mStateMachine = GetComponent<SheepStateMachine>();
			SheepPartHead head = GetComponentInChildren<SheepPartHead>(true);
			mHead = head != null ? head.transform : null;
		}
	}

	private void Register()
	{
		ChallengeController controller = GlobalGameObjects.ChallengeController;
		if (!mRegistered && controller != null)
		{
			controller.AddSheepChallengeHandler(this);
			mRegistered = true;
		}
	}

	private void Unregister()
	{
		if (mRegistered)
		{
			mRegistered = false;
			ChallengeController controller = GlobalGameObjects.ChallengeController;
			if (controller != null)
			{
				controller.RemoveSheepChallengeHandler(this);
			}
		}
	}

	/// <summary>
	/// Puts the quest's mark on this sheep. Fails if it has one already, a tutorial points at it
	/// or it is not on the pasture (pooled or dying).
	/// </summary>
	public bool AddExclamationMark()
	{
		CacheComponents();
		if (mHasChallenge || mHasTutorial || !gameObject.activeInHierarchy)
		{
			return false;
		}
		if (mStateMachine != null && mStateMachine.IsSheepDying())
		{
			return false;
		}

		mHasChallenge = true;
		mBobTime = 0f;
		UpdateMark();
		return true;
	}

	private void RemoveExclamationMark()
	{
		mHasChallenge = false;
		UpdateMark();
	}

	private void UpdateMark()
	{
		bool show = mHasChallenge && !mHasTutorial;
		if (show && exclamationMark == null)
		{
			CreateMark();
		}
		if (exclamationMark != null && exclamationMark.activeSelf != show)
		{
			exclamationMark.SetActive(show);
		}
		if (show)
		{
			PlaceMark();
		}
	}

	private void CreateMark()
	{
		exclamationMark = new GameObject("ExclamationMark");
		exclamationMark.transform.SetParent(transform, false);
		SpriteRenderer markRenderer = exclamationMark.AddComponent<SpriteRenderer>();
		ChallengeController controller = GlobalGameObjects.ChallengeController;
		markRenderer.sprite = controller != null ? controller.GetExclamationMark() : null;
	}

	/// <summary>
	/// Above the sheep's head, bobbing gently.
	/// </summary>
	private void PlaceMark()
	{
		Vector3 anchor = mHead != null ? mHead.position + Vector3.up * kMarkAboveHead : transform.position + Vector3.up * kMarkAboveFeet;
		exclamationMark.transform.position = anchor + Vector3.up * (kBobAmplitude * Mathf.Sin(mBobTime * kBobSpeed));
	}

	private void LateUpdate()
	{
		if (mHasChallenge && !mHasTutorial && exclamationMark != null)
		{
			mBobTime += Time.deltaTime;
			PlaceMark();
		}
	}

	/// <summary>
	/// The sheep with the mark was tapped: the mark goes and the quest is offered. A sleeping
	/// sheep first wakes up.
	/// </summary>
	private void OpenChallenge()
	{
		RemoveExclamationMark();

		StateWakeUp wakeUp = GetComponent<StateWakeUp>();
		if (wakeUp != null)
		{
			wakeUp.OnWokeUp += OnSheepAwake;
			return;
		}

		StateSleeping sleeping = GetComponent<StateSleeping>();
		if (sleeping != null)
		{
			sleeping.WakeUpWhenReady(OnSheepAwake);
			return;
		}

		OnSheepAwake(GetComponent<InputHandler>());
	}

	private void OnSheepAwake(InputHandler sheep)
	{
		// The sheep addresses the player while the quest's popup opens; the ChallengeController
		// ends its state again when the popup is answered.
		if (mStateMachine != null && !mStateMachine.IsSheepDying())
		{
			mStateMachine.ForceState(gameObject.AddComponent<StateLookIntoCamera>());
		}
		GlobalGameObjects.ChallengeController.ActivateChallengeForSheep(gameObject);
	}

	#region input events
	public override bool MouseBegin(int mouseBtn)
	{
		InputBegin(Input.mousePosition);
		return false;
	}

	public override bool MouseEnded(int mouseBtn, bool justCleanUp)
	{
		return InputEnd(Input.mousePosition, justCleanUp);
	}

	public override bool TouchBegin(int fingerId)
	{
		Touch t;
		if (Helper.GetTouchByFingerId(fingerId, out t))
		{
			InputBegin(new Vector3(t.position.x, t.position.y, 0f));
		}
		return false;
	}

	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		return InputEnd(new Vector3(t.position.x, t.position.y, 0f), justCleanUp);
	}

	public override bool GamePadBegin(int index)
	{
		InputBegin(GamePadController.GetGamePad(index).GetCursorScreenPosition(true));
		return false;
	}

	public override bool GamePadEnd(int index, bool justCleanUp)
	{
		return InputEnd(GamePadController.GetGamePad(index).GetCursorScreenPosition(true), justCleanUp);
	}
	#endregion

	private void InputBegin(Vector3 screenPosition)
	{
		mInputStartTime = Time.timeSinceLevelLoad;
		mInputStartPosition = screenPosition;
	}

	/// <summary>
	/// A short press that stayed in place on a sheep with the mark opens the quest and keeps the
	/// other modules of the sheep from acting on it (they get justCleanUp).
	/// </summary>
	private bool InputEnd(Vector3 screenPosition, bool justCleanUp)
	{
		bool isTap = Time.timeSinceLevelLoad - mInputStartTime <= Config.TapDuration
			&& (screenPosition - mInputStartPosition).sqrMagnitude < kTapMovementLimit * kTapMovementLimit;

		if (justCleanUp || !isTap || !mHasChallenge || mHasTutorial)
		{
			return false;
		}

		OpenChallenge();
		return true;
	}

	#region ISavegameSerializeable implementation
	public void OnLoad(List<System.Type> attributes)
	{
		CacheComponents();
		Register();
		UpdateMark();
		if (mHasChallenge && GlobalGameObjects.ChallengeController != null)
		{
			GlobalGameObjects.ChallengeController.OnSheepLoadedWithExclamationMark(this);
		}
	}
	#endregion

	#region IPoolable implementation
	public void OnActivated()
	{
		Register();
	}

	public void OnDeactivated()
	{
		// A sheep that leaves the pasture takes its mark along: the controller places a new one.
		mHasChallenge = false;
		mHasTutorial = false;
		UpdateMark();
		Unregister();
	}

	public void OnCreated()
	{
		CacheComponents();
	}

	public int GetPoolPriority()
	{
		return (int)PoolController.ePoolPersistence.kSceneObjectsHighPriority;
	}
	#endregion

	private void OnDestroy()
	{
		if (!Config.applicationHasQuit && !SceneManager.isLoadingScene)
		{
			Unregister();
		}
	}
}
