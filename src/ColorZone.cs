/*
 * Base for spherical zones that tint ColorizableObjects inside their SphereCollider, with each
 * subclass supplying SetColor for its effect. Objects are collected on trigger entry and by an
 * overlap scan on enable; ShadowZone and LightZone skip objects whose receiveShadows or
 * receiveLight is off. Objects are pushed back to 0 when they exit or the zone is disabled. Update
 * passes the zone's heat to every tracked object. It recomputes a distance-based strength when the
 * zone moved, resized or was toggled, or when the object reports it needs an update.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("")]
public abstract class ColorZone : MonoBehaviour
{

    private SphereCollider mSphere = null;
    
    private List<ColorizableObject> mObjects = new List<ColorizableObject>();
    
    protected bool mIsEnabled = true;

    private Vector3 mLastPosition = Constant.Vector3.zero;
    private float mLastRadius = 1f;
    private bool mForceUpdate = false;

    private bool mDestroyed = false;

    public float heat = 0.0f;
    public bool forceDefault = false;

    void Start()
    {
        mSphere = GetComponent<SphereCollider>();
    }
    void OnTriggerEnter(Collider other)
    {
        CheckForNewObject(other);
    }

    void CheckForNewObject(Collider other)
    {
        ColorizableObject obj = other.GetComponent<ColorizableObject>();
        if (obj == null)
        {
            return;
        }
        if (mObjects.Contains(obj))
        {
            return;
        }
        if ((GetType() == typeof(ShadowZone) && !obj.receiveShadows) || (GetType() == typeof(LightZone) && !obj.receiveLight))
        {
            return;
        }
        mObjects.Add(obj);
        obj.SetRequiresUpdate();
    }

    void OnTriggerExit(Collider other)
    {
        ColorizableObject obj = other.gameObject.GetComponent<ColorizableObject>();
        if (obj == null || !mObjects.Contains(obj))
        {
            return;
        }
        SetObjectColor(obj, 0);
        mObjects.Remove(obj);
    }

    void Update()
    {
        if (mDestroyed)
            return;
        // This is the radius scaled by the x scale alone; it is squared below.
        float sqrRadius = mSphere.radius * transform.localScale.x;
        // Zone movement, a radius change or a SetEnabled call makes every object recolour, even
        // ones that did not move.
        bool update = mLastPosition != transform.position || mLastRadius != sqrRadius || mForceUpdate;
        for (int i = mObjects.Count - 1; i >= 0; i--)
        {
            ColorizableObject obj = mObjects[i];
            if (obj == null)
            {
                mObjects.Remove(obj);
                continue;
            }
            obj.UpdateHeat(heat);
            if (update || obj.RequiresUpdate())
            {
                float targetSqrRadius = sqrRadius * sqrRadius;
                // A zero radius would divide by zero below, so the object is left as is.
                if (targetSqrRadius == 0)
                {
                    continue;
                }
                float dist = (mSphere.bounds.center - obj.transform.position).sqrMagnitude;

                // Example: radius 2 gives 4; at squared distance 2 the strength is 1 - 2/4 * 1.5 =
                // 0.25. Anything beyond squared distance 4/1.5, about 2.67, clamps to 0, and only
                // the centre reaches 1.
                dist = Mathf.Clamp01(1.0f - Mathf.Min(dist, targetSqrRadius) / targetSqrRadius * 1.5f);
                // A disabled or forceDefault zone pushes 0 but keeps the objects tracked.
                SetColor(obj, !mIsEnabled || forceDefault ? 0 : dist);
                obj.UpdateColor(update);
            }
        }
        // Stored so the next frame can detect a change.
        mLastPosition = transform.position;
        mLastRadius = sqrRadius;
        mForceUpdate = false;
    }

    void SetObjectColor(ColorizableObject obj, float value)
    {
        if (obj != null)
        {
            SetColor(obj, value);
            obj.UpdateColor(true);
            obj.SetRequiresUpdate();
        }
    }
    protected abstract void SetColor(ColorizableObject obj, float value);

    void OnDestroy()
    {
        mDestroyed = true;
    }

    void OnDisable()
    {
        DecolorizeAllObjects();
    }

    void OnEnable()
    {
        if (mIsEnabled)
        {
            if (mSphere == null)
            {
                mSphere = GetComponent<SphereCollider>();
                if (mSphere == null)
                {
                    return;
                }
            }

            // The scan uses the collider's unscaled radius, unlike Update.
            Collider[] hitColliders = Physics.OverlapSphere(transform.position, mSphere.radius);
            
            foreach (Collider other in hitColliders)
            {
                CheckForNewObject(other);
            }
        }
    }

    void DecolorizeAllObjects()
    {
        for (int i = mObjects.Count - 1; i >= 0; i--)
        {
            ColorizableObject obj = mObjects[i];
            // Inactive or destroyed objects are not recoloured, but the list is cleared anyway.
            if (obj != null && obj.isActiveAndEnabled)
            {
                SetObjectColor(obj, 0);
            }
        }
        mObjects.Clear();
    }

    public void SetEnabled(bool val)
    {
        mIsEnabled = val;
        // Forces the next Update to recolour every tracked object with the new state.
        mForceUpdate = true;
    }

    protected void OnDrawGizmos()
    {
        Color c = Constant.Color.gray;
        c.a = 0.5f;
        Gizmos.color = c;
        SphereCollider collider = GetComponent<SphereCollider>();
        if (collider != null)
        {
            Gizmos.DrawSphere(collider.bounds.center, collider.radius * transform.localScale.x);
        }
    }
}
