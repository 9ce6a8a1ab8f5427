/*
 * Provides the base for a sheep's behaviour plans as components on the sheep's game object. Awake
 * runs Init, which caches the PlanController and SheepStateMachine from the same object. Start
 * then calls the subclass's ExecutePlan, so a plan begins acting on the frame after it is added.
 * GetTargetPosition gives subclasses a standing spot beside an item that avoids 3D collision
 * objects.
 */
using UnityEngine;

/// <summary>
/// A plan describes a behaviour of the current sheep.
/// This base class handles the different phases of a plan.
/// </summary>
[AddComponentMenu("")]
public abstract class Plan : MonoBehaviour
{
	public TargetedItem<Item> targetedItem;
	protected PlanController mPlanController;
	protected SheepStateMachine mSheepStateMachine;
	protected bool mInitialized = false;
    
    public bool fromGuessIntention; //true if this plan was started from guess intention

    public delegate void OnPlanSuccess();
    public OnPlanSuccess OnPlanSucceded;
    public delegate void OnPlanFailure();
    public OnPlanFailure OnPlanFailed;
    
    #region unity functions
    void Awake()
    {
        Init();
	}
	
	protected Item target {
		get
		{
			return (targetedItem != null ? targetedItem.targetObject : null);
		}
	}
	
	void Start()
	{
		ExecutePlan();
	}

	#endregion

	public abstract void ExecutePlan();

	public SheepStateMachine GetStateMachine()
	{
		return mSheepStateMachine;
    }


	/// <summary>
	/// The mInitialized flag makes repeated calls harmless, so the components are fetched once.
	/// </summary>
	protected void Init()
	{
        if (mInitialized)
        {
            return;
        }
        mInitialized = true;

		mPlanController = GetComponent<PlanController>();
		mSheepStateMachine = GetComponent<SheepStateMachine>();
	}

	/// <summary>
	/// Starts from a default offset of (0.95, 0.3), or the item's PlanTarget offset for adult or
	/// baby, laid out as x and z around the item.
	/// </summary>
	protected Vector3 GetTargetPosition(Item targetObject)
	{
		BaseAnimationController anim = this.GetComponent<BaseAnimationController>();
		bool isBaby = (anim != null ? anim.isBaby : false);

		float xOffset = 0.95f;
		float yOffset = 0.3f;
		PlanTarget targetPlan = targetObject.GetComponent<PlanTarget>();
        if (targetPlan != null)
		{
			Vector2 offset = targetPlan.GetOffset(isBaby);
			xOffset = offset.x;
			yOffset = offset.y;
        }

		Vector3 relativePosition = new Vector3(xOffset, 0, yOffset);
		// The offset signs are flipped so the spot lies on the sheep's own side of the item; for
		// example, a sheep at x=2 and an item at x=5 gives an x offset of -0.95.
		if (transform.position.x < targetObject.transform.position.x)
		{
			relativePosition.x *= -1;
		}
        
		// Tossable items keep the positive z offset whatever side the sheep is on.
		if (transform.position.z < targetObject.transform.position.z && (targetObject.GetComponent<TossableItem>() == null))
		{
			relativePosition.z *= -1;
		}

		// The probe point sits 0.5 further out on x than the returned spot. In the example above
		// it lands at 5 - 1.45 = 3.55.
		Vector3 pos = targetObject.transform.position + new Vector3(relativePosition.x + 0.5f * Mathf.Sign(relativePosition.x), relativePosition.y, relativePosition.z);
		// The ray starts 10 units above the probe and runs 10 units down, hitting only the
		// CollisionObject3D layer. A hit means that side is blocked, so the x side is mirrored and
		// tested once more.
		if (Physics.Raycast(pos + Constant.Vector3.up * 10, Constant.Vector3.down, 10.0f, LayerMask.GetMask("CollisionObject3D")))
		{
			relativePosition.x *= -1;
			pos = targetObject.transform.position + new Vector3(relativePosition.x + 0.5f * Mathf.Sign(relativePosition.x), relativePosition.y, relativePosition.z);
			if (Physics.Raycast(pos + Constant.Vector3.up * 10, Constant.Vector3.down, 10.0f, LayerMask.GetMask("CollisionObject3D")))
			{
				// When both sides are blocked, callers get Constant.Vector3.zero instead of a
				// position.
				return Constant.Vector3.zero;
			}
		}

		return targetObject.transform.position + relativePosition;
	}

	public virtual void DestroyPlan()
	{
		//Can be overwritten in childs
	}
}
