using UnityEngine;

/// <summary>
/// Shows the sheep's most pressing need in its thought bubble while it holds an attention slot,
/// and takes it away when the need is answered (OnNeedSolved) or gone.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/SheepNeedHandler")]
public class SheepNeedHandler : MonoBehaviour, IPoolable
{
	// Needs below this value ask for attention.
	private const float kAttentionThreshold = SheepValue.LIMIT_LOW;
	private const float kCheckInterval = 1f;
	private const float kBubbleHeight = 1.6f;

	/// <summary>
	/// One icon per FlockSheep.Needs, in the order of the enum.
	/// </summary>
	public Sprite[] needIcons = new Sprite[0];

	private FlockSheep mFlockSheep;
	private SheepStateMachine mStateMachine;
	private ThoughtBubble mBubble;
	private float mCheckTimer;

	private void Start()
	{
		OnCreated();
	}

	/// <summary>
	/// Something was done for the sheep: if it answers the need shown, the need is satisfied.
	/// </summary>
	public void OnNeedSolved(SheepNeedSolution.Solution solution)
	{
		if (mFlockSheep == null || mFlockSheep.attentionValue == null)
		{
			return;
		}

		if (SheepNeedSolution.Solves(solution, mFlockSheep.attentionValue.need))
		{
			ReleaseAttention();
		}
	}

	private void Update()
	{
		mCheckTimer -= Time.deltaTime;
		if (mCheckTimer > 0f || mFlockSheep == null)
		{
			return;
		}
		mCheckTimer = kCheckInterval;

		SheepValue shown = mFlockSheep.attentionValue;
		if (shown != null && shown.value >= kAttentionThreshold)
		{
			ReleaseAttention();
			shown = null;
		}

		if (shown == null)
		{
			System.Collections.Generic.List<FlockSheep.Needs> needs = mFlockSheep.GetNeedsByImportance(kAttentionThreshold);
			if (needs != null && GlobalGameObjects.SheepNeedManager != null && GlobalGameObjects.SheepNeedManager.RequestAttentionSlot(this))
			{
				shown = mFlockSheep.GetValue(needs[0]);
				shown.hasAttentionSlot = true;
				mFlockSheep.attentionValue = shown;
			}
		}

		UpdateBubble(shown);
	}

	private void UpdateBubble(SheepValue shown)
	{
		if (mBubble == null)
		{
			return;
		}

		ISheepState state = mStateMachine != null ? mStateMachine.GetCurrentState() : null;
		bool show = shown != null && (state == null || state.AllowThoughtBubble());
		if (!show)
		{
			mBubble.Hide();
			return;
		}

		int index = (int)shown.need;
		mBubble.Init(index < needIcons.Length ? needIcons[index] : null);
		mBubble.SetPosition(transform.position + Vector3.up * kBubbleHeight);
		mBubble.SetFlip(transform.localScale.x < 0f);
		mBubble.SetAlarm(shown.value < SheepValue.LIMIT_LETHAL);
		mBubble.Show();
	}

	private void ReleaseAttention()
	{
		if (mFlockSheep != null && mFlockSheep.attentionValue != null)
		{
			mFlockSheep.attentionValue.hasAttentionSlot = false;
			mFlockSheep.attentionValue = null;
		}
		if (GlobalGameObjects.SheepNeedManager != null)
		{
			GlobalGameObjects.SheepNeedManager.ReleaseAttentionSlot(this);
		}
		if (mBubble != null)
		{
			mBubble.Hide();
		}
	}

	#region IPoolable implementation
	public void OnActivated()
	{
		mCheckTimer = kCheckInterval;
	}

	public void OnDeactivated()
	{
		ReleaseAttention();
	}

	public void OnCreated()
	{
		mFlockSheep = GetComponent<FlockSheep>();
		mStateMachine = GetComponent<SheepStateMachine>();
		mBubble = GetComponentInChildren<ThoughtBubble>(true);
	}

	public int GetPoolPriority()
	{
		return (int)PoolController.ePoolPersistence.kSceneObjectsHighPriority;
	}
	#endregion
}
