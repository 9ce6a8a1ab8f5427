/*
 * A sheep state that walks the sheep toward a ground target until its squared horizontal distance
 * falls inside the [min, max] band, then reports success or failure when it ends. BeginState picks
 * or corrects the target and subscribes to the SheepEventController collision feed. Update steers
 * the SheepMover every frame. OnCollisionUpdate may insert a short detour point away from recent
 * contacts, which Update follows before resuming toward the real target. After more than five
 * detours, the state ends once a full second of real time passes without contacts.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("CloudsAndSheep/Sheep/States/StateMove")]
public class StateMove : ISheepState
{
    private Vector3 mDirection;
    private Vector3 mAlternativeTargetPosition = Constant.Vector3.zero;
    /// <summary>
    /// Squared horizontal distance to the real target, refreshed each Update; it starts at
    /// float.MaxValue so OnCollisionUpdate does not treat the sheep as already near the target
    /// before the first Update.
    /// </summary>
    private float mSqrDistanceToTarget = float.MaxValue;

    public GameObject targetObject;

    private Vector3 mTarget = Vector3.zero;
    /// <summary>
    /// Assigning through this setter marks the target as set, so BeginState keeps it instead of
    /// choosing a random one; writes to mTarget alone leave the flag unchanged.
    /// </summary>
    public Vector3 target
    {
        get { return mTarget; }
        set { mTarget = value; mHasTarget = true; }
    }

    private Vector3 mLookTarget = Vector3.zero;
    public Vector3 lookTarget
    {
        get { return mLookTarget; }
        set { mLookTarget = value; mHasLookTarget = true; }
    }

    private bool mHasTarget = false;
    private bool mHasLookTarget = false;

    /// <summary>
    /// These are squared distances, so the defaults stop the sheep within 0.1 units of the target;
    /// a nonzero minimum makes Update back away when the sheep is too close.
    /// </summary>
    public float minSqrDistanceToTarget = 0f;
    public float maxSqrDistanceToTarget = 0.01f;

    private SheepMover mSheepMover;
    private float mWalkSpeed = SheepMover.MOVEMENT_SPEED_DEFAULT;

    public void SetWalkSpeed(float speed)
    {
        mWalkSpeed = speed;
    }

    private float xMin = 0f;
    private float xMax = 0f;
    private float zMin = 0f;
    private float zMax = 0f;

    private bool mAlternativeTarget = false;

    private int mChangedTargetTimes = 0;

    /// <summary>
    /// Replaces the target with a random nearby point when the sheep or the current target lies
    /// outside the world rectangle, or when radius exceeds 3, and returns whether it did. The
    /// offsets are clamped so the random direction leans away from nearby edges: at x = 0 with
    /// radius 3 and world x range [-2, 10], x1 = -2 and x2 = 3.
    /// </summary>
    public bool ClampTarget(float radius)
    {
        Vector2 min = GlobalGameObjects.WorldConstraints.worldMin;
        Vector2 max = GlobalGameObjects.WorldConstraints.worldMax;

        bool clamp = transform.position.x > max.x || 
            transform.position.x < min.x ||
            transform.position.z > max.y || 
            transform.position.z < min.y ||
            (mHasTarget && (target.x > max.x || target.x < min.x || target.z > max.y || target.z < min.y));

        if (radius > 3f || clamp)
        {
            float x1 = Mathf.Clamp(transform.position.x - radius, min.x, max.x) - transform.position.x;
            float x2 = Mathf.Clamp(transform.position.x + radius, min.x, max.x) - transform.position.x;
            float z1 = Mathf.Clamp(transform.position.z - radius, min.y, max.y) - transform.position.z;            
            float z2 = Mathf.Clamp(transform.position.z + radius, min.y, max.y) - transform.position.z;

            Vector3 result = new Vector3(Mathf.Lerp(x1, x2, Random.value), 0, Mathf.Lerp(z1, z2, Random.value));
            result.Normalize();
            if (clamp)
            {
                result *= (float)Random.Range(1, 2);
            }
            else
            {
                result *= radius * Random.Range(0.25f, 1f);
            }

            // The final clamp keeps the point inside the world even when the normalized step would
            // cross an edge.
            result += transform.position;
            result.x = Mathf.Clamp(result.x, min.x, max.x);
            result.z = Mathf.Clamp(result.z, min.y, max.y);

            // Goes through the setter, so mHasTarget becomes true.
            target = result;
            return true;
        }
        return false;
    }

    protected override void BeginState(ISheepState previousState)
    {
        mSheepMover = GetComponent<SheepMover>();
        mSheepMover.speed = mWalkSpeed;
        mSheepEventController = GetComponent<SheepEventController>();
        mSheepEventController.OnCollisionUpdate += OnCollisionUpdate;
        mLastSecondsCollisions = new List<CollisionHelper>();
        mLatestCollisionTime = Time.realtimeSinceStartup;

        xMin = GlobalGameObjects.WorldConstraints.worldMin.x;
        xMax = GlobalGameObjects.WorldConstraints.worldMax.x;
        zMax = GlobalGameObjects.WorldConstraints.worldMax.y;
        zMin = GlobalGameObjects.WorldConstraints.worldMin.y;

        // Up to eight random points across the whole world are tried, keeping the first one
        // reachable by a straight Default-layer linecast; if none is reachable, the last try stays
        // as the target.
        if (!mHasTarget)
        {
            bool foundTarget = false;
            for (int i = 0; !foundTarget && i < 8; i++)
            {
                mTarget = new Vector3(Random.Range(xMin, xMax), 0, Random.Range(zMin, zMax));
                foundTarget = !Physics.Linecast(transform.position, mTarget, LayerMask.GetMask("Default"));
            }
        }
        else
        {
            // With radius 3, only an out-of-bounds sheep or target triggers a replacement. The new
            // point is checked for overlap with CollisionObject3D geometry using half the plan
            // size, and an overlapping point ends the state at once.
            if (ClampTarget(3f))
            {
                PlanController c = GetComponent<PlanController>();
                if (Physics.CheckSphere(target, c.GetSize().x * 0.5f, LayerMask.GetMask("CollisionObject3D")))
                {
                    mSheepStateMachine.EndState();
                    return;
                }
            }
        }

        if (mHasLookTarget)
        {
            mSheepMover.SetTarget(mTarget, mLookTarget);
        }

        // Colliders of the target object on these two layers are kept so that OnCollisionUpdate
        // can ignore contacts with the object being walked to.
        if (targetObject != null)
        {
            int layerMask = LayerMask.GetMask(
                "CollideWithSheep",
                "CollisionObject3D");

            List<Collider> targetColliders = new List<Collider>(targetObject.GetComponentsInChildren<Collider>());
            for (int i = targetColliders.Count-1; i >= 0; i--)
            {
                // Layer bit test: a collider whose layer is not in the mask is dropped; the loop
                // runs backwards so RemoveAt skips nothing.
                if (((1 << targetColliders[i].gameObject.layer) & layerMask) == 0)
                {
                    targetColliders.RemoveAt(i);
                }
            }

            if (targetColliders != null && targetColliders.Count > 0)
            {
                mTargetObjectCollider = targetColliders.ToArray();                    
            }
        }

        // The direction flips when the sheep starts closer than the midpoint of the two distance
        // roots; with the defaults that is (0 + 0.1) / 2 = 0.05 units, compared against the plain
        // magnitude.
        mDirection = mTarget - transform.position;
        float mSqrMagnitude = mDirection.magnitude;
        if (mSqrMagnitude < (Mathf.Sqrt(minSqrDistanceToTarget) + Mathf.Sqrt(maxSqrDistanceToTarget)) * 0.5f)
        {
            mDirection *= -1f;
        }

        mDirection.Normalize();

        mSheepAnimationController.ForcePlayAnimation(Animations.BodyWalkingSeparated);
    }

    /// <summary>
    /// Inclusive band on squared distances; Update uses it to stop, and EndState uses it to decide
    /// success.
    /// </summary>
    private bool InRange(float sqrDistance)
    {
        return sqrDistance <= maxSqrDistanceToTarget && sqrDistance >= minSqrDistanceToTarget;
    }

    protected override void EndState(ISheepState nextState)
    {
        SheepMover sheepMover = GetComponent<SheepMover>();
        sheepMover.StopMovement();
        sheepMover.ResetTarget();
        sheepMover.speed = SheepMover.MOVEMENT_SPEED_DEFAULT;

        if (mSheepEventController != null)
        {
            mSheepEventController.OnCollisionUpdate -= OnCollisionUpdate;
        }

        // Horizontal distance to the real target, not to any detour point, decides whether success
        // or failure is raised.
        Vector3 directionToTarget = mTarget - this.transform.position;
        directionToTarget.y = 0;
        if (InRange(directionToTarget.sqrMagnitude))
        {
            if (OnStateSucceded != null)
            {
                OnStateSucceded();
            }
        }
        else
        {
            if (OnStateFailed != null)
            {
                OnStateFailed();
            }
        }
    }

    /// <summary>
    /// Unsubscribes here as well, because the component can be destroyed without EndState running.
    /// </summary>
    private void OnDestroy()
    {
        if (mSheepEventController != null)
        {
            mSheepEventController.OnCollisionUpdate -= OnCollisionUpdate;
        }
    }

    /// <summary>
    /// Remembers one contacted object and when it was last touched, measured in level time.
    /// </summary>
    private class CollisionHelper
    {
        public CollisionHelper(GameObject _other)
        {
            other = _other;
            lastCollision = Time.timeSinceLevelLoad;
        }

        public GameObject other { get; private set; }

        public float lastCollision { get; private set; }

        public void SetCollision()
        {
            lastCollision = Time.timeSinceLevelLoad;
        }
    }

    /// <summary>
    /// Linear search by object reference; returns null when the object is not tracked.
    /// </summary>
    private CollisionHelper GetCollision(GameObject other)
    {
        for (int i = 0; i < mLastSecondsCollisions.Count; i++)
        {
            if (mLastSecondsCollisions[i].other == other)
            {
                return mLastSecondsCollisions[i];
            }
        }

        return null;
    }

    private List<CollisionHelper> mLastSecondsCollisions;

    private void OnCollisionUpdate(List<CollisionInformation> collisions)
    {
        if (mEnded)
        {
            return;
        }

        // Within 1 unit of the target, contacts no longer cause detours and any active detour is
        // dropped.
        if (mSqrDistanceToTarget < 1f)
        {
            mAlternativeTarget = false;
            return;
        }

        PlanController planController = GetComponent<PlanController>();
        PlanInteraction planInteraction = planController.GetCurrentPlan() as PlanInteraction;

        bool collisionInterference = false;
        for(int i =0;i<collisions.Count;i++)
        {
            // A contact with the target object's own colliders discards the whole batch, including
            // the timestamp update below.
            if (mTargetObjectCollider != null && mTargetObjectCollider.Length > 0)
            {
                for (int ii = 0; ii < mTargetObjectCollider.Length; ii++)
                {
                    if (collisions[i].gameObject == mTargetObjectCollider[ii].gameObject)
                    {
                        return;
                    }
                }
            }

            // The interaction partner is ignored only when it is the sole contact in the batch.
            if (planInteraction != null && collisions.Count == 1)
            {
                if (collisions[i].gameObject == planInteraction.GetOtherPartner())
                {
                    return;
                }
            }

            // Only contacts not already tracked, or not touched within the last second, trigger a
            // new avoidance target; repeat contacts just keep their entry alive.
            CollisionHelper existingCollision = GetCollision(collisions[i].gameObject);
            if (existingCollision == null)
            {
                mLastSecondsCollisions.Add(new CollisionHelper(collisions[i].gameObject));
                collisionInterference = true;
            }
            else
            {
                if (existingCollision.lastCollision < Time.timeSinceLevelLoad - 1f)
                {
                    collisionInterference = true;
                }
                existingCollision.SetCollision();
            }
        }

        // Real time, which Update checks for the one-second quiet period once more than five
        // detours have happened.
        mLatestCollisionTime = Time.realtimeSinceStartup;

        if (collisionInterference)
        {
            Vector3 myPosition = transform.position;
            Vector3 avoidenceVector = Constant.Vector3.zero;
            // Sums horizontal vectors pointing from each contact to the sheep, pruning entries
            // that were destroyed or not touched within a second and refreshing the rest.
            for (int i = mLastSecondsCollisions.Count - 1; i >= 0; i--)
            {      
                if (mLastSecondsCollisions[i].other == null || mLastSecondsCollisions[i].lastCollision < Time.timeSinceLevelLoad - 1f)
                {
                    mLastSecondsCollisions.RemoveAt(i);
                    continue;
                }
                Vector3 otherPosition = mLastSecondsCollisions[i].other.transform.position;
                avoidenceVector += new Vector3(myPosition.x - otherPosition.x, 0, myPosition.z - otherPosition.z);
                mLastSecondsCollisions[i].SetCollision();
            }

            // Components that would carry the sheep outside the world are zeroed before
            // normalizing.
            EvaluateCollisionAvoidanceDirection(ref avoidenceVector);
            avoidenceVector.Normalize();

            // A zero result, from contacts cancelling out or from both axes being zeroed, is
            // replaced by a random unit direction on the ground plane.
            if (avoidenceVector.sqrMagnitude < 0.5f)
            {
                float angle = UnityEngine.Random.value * 2f * Mathf.PI;
                avoidenceVector.x = Mathf.Cos(angle);
                avoidenceVector.z = Mathf.Sin(angle);
            }

            // Adds a small random yaw of up to 5 either way, so repeated detours do not retrace
            // the same line.
            avoidenceVector = avoidenceVector.RotateVectorAroundPivot(
                Constant.Vector3.zero,
                new Vector3(0f, UnityEngine.Random.Range(-5f, 5f), 0f));

            // Each detour raises the count, which lengthens later detours and, once above five,
            // arms the give-up check in Update.
            mChangedTargetTimes++;
             
            // calculate avoidence target
            mAlternativeTarget = true;
            // Example: on the third detour with Random.value 0.4, the point lies 1 + 0.4 * 3 * 0.5
            // = 1.6 units along the avoidance direction.
            mAlternativeTargetPosition =
                myPosition +
                avoidenceVector * (1f + UnityEngine.Random.value * (float)mChangedTargetTimes * 0.5f);            
        }
    }

    /// <summary>
    /// Tests the unnormalized summed direction added to the current position, so a large sum can be
    /// zeroed even well away from an edge.
    /// </summary>
    private void EvaluateCollisionAvoidanceDirection(ref Vector3 direction)
    {
        Vector2 min = GlobalGameObjects.WorldConstraints.worldMin;
        Vector2 max = GlobalGameObjects.WorldConstraints.worldMax;

        // clamp to moveable area
        if ((this.transform.position.z + direction.z) < min.y)
        {
            direction.z = 0;
        }
        if ((this.transform.position.z + direction.z) > max.y)
        {
            direction.z = 0;
        }
        if ((this.transform.position.x + direction.x) < min.x)
        {
            direction.x = 0f;
        }
        if ((this.transform.position.x + direction.x) > max.x)
        {
            direction.x = 0f;
        }
    }

    private Collider[] mTargetObjectCollider;

    private float mLatestCollisionTime = 0f;

    private void Update()
    {
        if (!HasEnded())
        {
            if (mChangedTargetTimes > 5)
            {
                // wait one second without collisions before stopping
                if (mLatestCollisionTime + 1f < Time.realtimeSinceStartup)
                {
                    mSheepStateMachine.EndState();
                    return;
                }
            }

            // just making sure none of the following will be null objects
            if (mSheepMover == null)
            {
                mSheepMover = GetComponent<SheepMover>();
                if (mSheepMover == null)
                {
                    return;
                }
            }
            if (mSheepStateMachine == null)
            {
                mSheepStateMachine = GetComponent<SheepStateMachine>();
                if (mSheepStateMachine == null)
                {
                    return;
                }
            }            

            // Distance to the real target is computed first, so the stop check below uses it even
            // while a detour is being followed.
            Vector3 directionToTarget = mTarget - this.transform.position;
            directionToTarget.y = 0;
            mSqrDistanceToTarget = directionToTarget.sqrMagnitude;

            if (mAlternativeTarget)
            {
                directionToTarget = mAlternativeTargetPosition - this.transform.position;
                directionToTarget.y = 0;

                Debug.DrawLine(this.transform.position, mAlternativeTargetPosition, Constant.Color.red, Time.deltaTime);
                Debug.DrawLine(mAlternativeTargetPosition, mTarget, Constant.Color.white, Time.deltaTime);
                
                // The detour is dropped once the sheep is within 0.1 units of its point.
                if (directionToTarget.sqrMagnitude <= 0.01f)
                {
                    mAlternativeTarget = false;
                }
            }
            else
            {
                // When closer than the minimum, the sheep steers directly away from the target.
                if (mSqrDistanceToTarget < minSqrDistanceToTarget)
                {
                    directionToTarget *= -1f;
                }

                Debug.DrawLine(this.transform.position, this.transform.position + directionToTarget, Constant.Color.white, Time.deltaTime);
            }

            // Reaching the band ends the state, even in the middle of a detour; EndState then
            // reports success.
            if (InRange(mSqrDistanceToTarget))
            {
                mSheepStateMachine.EndState();
                return;
            }

            directionToTarget.Normalize();
                        
            mSheepMover.SetDirection(directionToTarget);

            UpdateHeadAnimation();
        }
    }

    public override bool SupportsSmoothFlip()
    {
        return true;
    }    
}
