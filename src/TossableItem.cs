/*
 * Implements a draggable, tossable item that hands off to a PhysicObject. While it is held,
 * physics sleeps. Once a drag passes about 0.3 inch the item asks for highlights. On release it is
 * used on the highlighted InputHandler, or it falls back to physics. After a drop it waits until
 * physics sleeps and then hands itself to the nearest available PlanController within 2 units.
 * mGrabbed holds the earliest level time at which AutoRemove may remove the item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TossableItem : DragAndTossable, INullableUnityObject, IHighlightRequester, IResetable
{
	protected PhysicObject mPhysicObject = null;
	[HighlightPropertiesAttribute]
	public int highlightProperties;
    private bool mRequestsHighlights = false;
    [EnumHierarchy]
    public ItemEnum itemType = ItemEnum.PlaceHolder;
    public float timeForAutoRemove = -1;
    /// <summary>
    /// -1 lets AutoRemove act at once; float.MaxValue while the item is held blocks it; a toss sets
    /// now + 5 s and a release sets now + 2 s.
    /// </summary>
    protected float mGrabbed = -1.0f;
    private static float MIN_TIME_BETWEEN_LETTING_GO_AND_REMOVAL = 5.0f;

    protected override void Start()
    {
		base.Start();
        mPhysicObject = GetComponent<PhysicObject>();
		Reset();
    }

    IEnumerator AutoRemove(float delay)
    {
        yield return new WaitForSeconds(delay);
        while (true)
        {
            // Removes the item only when the grace time has passed and physics is asleep; e.g.
            // tossed at t = 10, it stays until at least t = 15.
            if (mGrabbed < Time.timeSinceLevelLoad && mPhysicObject.isSleeping)
            {
                this.gameObject.AddComponent<Die>();
                // Turning off the collider stops further hit tests while the added Die component
                // takes over.
                this.GetComponent<Collider>().enabled = false;
                break;
            }
            yield return null;
        }
    }

    protected override bool InputUpdate(Vector3 delta, Vector3 screenPos, InputHandler.InputHeightMode heightMode)
	{
        bool returnvalue = base.InputUpdate(delta, screenPos, heightMode);
        Vector3 movement = (screenPos - mInputStart);
        // Threshold in pixels for 0.3 inch; e.g. 160 dpi gives 48 px; if Screen.dpi reports 0 the
        // threshold is 0, so any movement requests highlights.
        float scaleFactor = Screen.dpi * 0.3f;
        // The flag ensures the item is registered as a highlight requester at most once per drag.
        if (!mRequestsHighlights && movement.sqrMagnitude > scaleFactor * scaleFactor)
        {
            GlobalGameObjects.ObjectHighlightHandler.AddHighlightRequester(this);
            mRequestsHighlights = true;
        }

        return returnvalue;
	}

	protected override bool InputEnd(Vector3 screenPos)
	{
        bool returnvalue = base.InputEnd(screenPos);
        GlobalGameObjects.ObjectHighlightHandler.RemoveHighlightRequester(this);
        mRequestsHighlights = false;

        // Started after every release, so a thrown item is checked once it comes to rest.
        StartCoroutine(CheckMotion());
        return returnvalue;
    }

    protected virtual IEnumerator CheckMotion()
    {
        while (!mPhysicObject.isSleeping)
        {
            yield return new WaitForEndOfFrame();
        }
        Item item = GetComponent<Item>();
        if (item != null)
        {
            // Among colliders within radius 2, the closest available PlanController by squared
            // distance wins, but only if the item can give a target position for it.
            Collider[] hits = Physics.OverlapSphere(transform.position, 2);

            PlanController p = null;
            float bestDist = float.MaxValue;
            Vector3 targetPosition = Constant.Vector3.zero;
            foreach (Collider c in hits)
            {
                PlanController pc = c.GetComponent<PlanController>();
                if (pc != null && pc.IsAvailable())
                {
                    float dist = (this.transform.position - pc.transform.position).sqrMagnitude;
                    if (dist < bestDist
                        && item.GetTargetPosition(pc, ref targetPosition))
                    {
                        bestDist = dist;
                        p = pc;
                    }
                }
            }
            if (p != null)
            {
                p.InterruptPlan(new TargetedItem<Item>(item, targetPosition));
            }
        }
        yield return null;
    }

    void OnDestroy()
	{
        StopAllCoroutines();
	}

	protected override float GetCollisionHeight(Vector3 obstacle)
	{
		return mPhysicObject.GetCollisionHeight(obstacle);
	}

	protected override void OnObjectGrabbed()
	{
        // While held, the item can never satisfy the auto-remove time check.
        mGrabbed = float.MaxValue;
        mPhysicObject.Sleep();
		mPhysicObject.PerformUpdate(false);
	}

	protected override void OnObjectTossed(Vector3 force)
	{
        mGrabbed = Time.timeSinceLevelLoad + MIN_TIME_BETWEEN_LETTING_GO_AND_REMOVAL;
		mPhysicObject.PerformUpdate(true);
		mPhysicObject.WakeUp();
		// The toss force is amplified by 1.5 before it is applied.
		mPhysicObject.AddForce(force * 1.5f);
    }

    public void UseItem(GameObject target)
    {
        InputHandler inputHandler = target.GetComponent<InputHandler>();
        // Nothing happens when the type is PlaceHolder or the target has no InputHandler; the item
        // then stays where it was dropped.
        if (itemType != ItemEnum.PlaceHolder && inputHandler != null)
        {
            ShopItem item = ShopItemHolder.GetInstance().GetItem(itemType);
            item.ActivateItem(inputHandler);
            item.UpdateChallenges(1, target);
            SaveGameObjectPool pool = GetComponent<SaveGameObjectPool>();
            // Pooled items are handed back to the ObjectPool with their saved type and variation;
            // everything else is destroyed.
            if(pool != null && pool.type != ObjectPool.ObjectType.kNone)
            {
                ObjectPool.GetInstance().PoolObject(this.gameObject, pool.type, pool.variation, true);
            }
            else
            {
                Destroy(this.gameObject);
            }
        }
    }

    protected override void OnObjectReleased()
	{
        mGrabbed = Time.timeSinceLevelLoad + 2;
        // A highlighted target takes the item; otherwise physics resumes from where it was let go.
        InputHandler highlightedObject = GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(this);
        if (highlightedObject != null)
        {
            UseItem(highlightedObject.gameObject);
        }
        else
        {
            mPhysicObject.PerformUpdate(true);
            mPhysicObject.WakeUp();
        }
    }

    protected override void OnObjectTapped()
    {
        // A tap is treated exactly like a release.
        OnObjectReleased();
    }

    protected override void OnObjectDragged()
	{
	}

    public HighlightProperties GetHighlightProperties()
    {
        return new HighlightProperties(this.gameObject, highlightProperties, transform.position, false);
    }

    public void Reset()
    {
        // Each call starts a new AutoRemove when the timeout is positive, and sets mGrabbed back
        // so removal is not delayed.
        if(timeForAutoRemove > 0)
        {
            StartCoroutine(AutoRemove(timeForAutoRemove));
        }
        mGrabbed = -1.0f;
    }
}
