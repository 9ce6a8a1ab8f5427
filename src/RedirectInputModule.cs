/*
 * Forwards the start of a mouse or touch press on this object to a target InputHandler. It also
 * registers this object's collider with the target's IObjectHandler<Collider> components, such as
 * ButtonInputHandler, so that a release over this collider counts as a hit on the target.
 * SetTarget replaces any earlier registration. OnDisable withdraws it.
 */
using UnityEngine;

public class RedirectInputModule : UIInputModule
{	
	private InputHandler mInputHandler;
	private InputHandler mTargetInputHandler;
    private Collider mCollider;
    /// <summary>
    /// The target components that this collider is registered with; null when nothing is
    /// registered.
    /// </summary>
    private IObjectHandler<Collider>[] mColliderReferenceList;
    
	protected override void Start ()
	{
		base.Start ();
		mInputHandler = GetComponent<InputHandler> ();
	}
	
	public override bool WantsToClaim ()
	{
		return true;
	}
	
	public void SetTarget(GameObject target)
	{
        // GetComponentInChildren also checks the target object itself; parents are searched only
        // when nothing is found there.
        mTargetInputHandler = target.GetComponentInChildren<InputHandler>();
		if(mTargetInputHandler == null)
		{
			mTargetInputHandler = target.GetComponentInParent<InputHandler>();
		}
        if(mTargetInputHandler != null)
        {
            // Unregisters from the previous target before registering with the new one, so that
            // the old target stops treating this collider as its own.
            CleanUpColliderReferenceList();
            CreateColliderReferenceList();
        }
    }

    /// <summary>
    /// Removes this collider from the target while this object is disabled, so the target no longer
    /// accepts hits on it.
    /// </summary>
    private void OnDisable()
    {
        CleanUpColliderReferenceList();
    }

    private void CleanUpColliderReferenceList()
    {
        if(mColliderReferenceList != null)
        {
            if (mCollider == null)
            {
                mCollider = GetComponent<Collider>();
            }
            if (mCollider != null)
            {
                for (int i = 0; i < mColliderReferenceList.Length; i++)
                {
                    if (!mColliderReferenceList[i].IsNull())
                    {
                        mColliderReferenceList[i].RemoveObject(mCollider);
                    }
                }
                // Cleared only when a collider was found to remove; otherwise the list is kept.
                mColliderReferenceList = null;
            }
        }
    }

    private void CreateColliderReferenceList()
    {
        if (mCollider == null)
        {
            mCollider = GetComponent<Collider>();
        }
        if (mCollider != null)
        {
            mColliderReferenceList = mTargetInputHandler.GetComponents<IObjectHandler<Collider>>();
            for (int i = 0; i < mColliderReferenceList.Length; i++)
            {
                mColliderReferenceList[i].AddObject(mCollider);
            }
        }
    }

    public override bool MouseBegin(int mouseBtn)
    {
        if (mInputHandler != null && mTargetInputHandler != null)
        {
            // Both handlers must exist; the claim then moves to the target, and this module
            // returns false like the other handlers.
            mInputHandler.GiveInputsToHandler(mTargetInputHandler);
        }
        return false;
    }

    public override bool TouchBegin(int fingerId)
	{
        if (mInputHandler != null && mTargetInputHandler != null)
        {
            mInputHandler.GiveInputsToHandler(mTargetInputHandler);
        }
        return false;
	}
}
