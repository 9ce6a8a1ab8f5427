/*
 * Tracks objects with a ShadowObject that come within this object's collider and scales their
 * shadow casters' absorb modifier by distance from the collider centre. Objects join the list on
 * trigger entry, or through an overlap-sphere scan when the component is enabled, and leave it on
 * trigger exit. Each physics step sets the modifier to the squared distance over mMaxDist, clamped
 * to 0..1, so casters near the centre get values near 0. Exit, disable and destroy put the
 * modifier back to 1 before the object is dropped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AbsorbShadow : MonoBehaviour {
    /// <summary>
    /// Squared length of the smaller horizontal extent, compared against squared distances so no
    /// square root is needed.
    /// </summary>
    private float mMaxDist;
    private bool mDestroyed = false;

    private List<ShadowObject> mShadows = new List<ShadowObject>();

    private IEnumerator Start()
    {
        yield return null;
        yield return null;
        Bounds bounds = GetComponent<Collider>().bounds;
        // Example: extents x=2 and z=3 give min(4, 9) = 4, so a shadow 1 unit from the centre gets
        // 1/4 = 0.25.
        mMaxDist = Mathf.Min(bounds.extents.x * bounds.extents.x, bounds.extents.z * bounds.extents.z);
    }

    void OnTriggerEnter(Collider other)
    {
        CheckForNewObject(other);
    }
    void FixedUpdate()
    {
        if (mDestroyed)
        {
            return;
        }
        // Walking backwards lets RemoveAt drop an entry without skipping the one after it.
        for (int i = mShadows.Count - 1; i >= 0; i--)
        {
            // Unity's == null also matches destroyed objects, so those are removed here.
            if (mShadows[i] == null)
            {
                mShadows.RemoveAt(i);
                continue;
            }
            ShadowObject shadow = mShadows[i];
            Bounds bounds = GetComponent<Collider>().bounds;
            float dist = (bounds.center - shadow.transform.position).sqrMagnitude;

            float modifier = Mathf.Clamp01(dist / mMaxDist);
            shadow.shadowCaster.SetAbsorbModifier(modifier);
        }
    }
    void OnTriggerExit(Collider other)
    {
        ShadowObject shadow = other.GetComponent<ShadowObject>();
        if (shadow != null && mShadows.Contains(shadow))
        {
            shadow.shadowCaster.SetAbsorbModifier(1.0f);
            mShadows.Remove(shadow);
        }
    }

    void OnDestroy()
    {
        mDestroyed = true;
        ResetAllObjects();
    }
    void OnDisable()
    {
        ResetAllObjects();
    }
    void OnEnable()
    {
        Bounds bounds = GetComponent<Collider>().bounds;
        // The scan uses the larger horizontal extent, which is wider than the radius behind
        // mMaxDist.
        float maxRadius = bounds.extents.x > bounds.extents.z ? bounds.extents.x : bounds.extents.z;
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, maxRadius);
            
        foreach (Collider other in hitColliders)
        {
            CheckForNewObject(other);
        }
    }

    void CheckForNewObject(Collider other)
    {
        ShadowObject shadow = other.GetComponent<ShadowObject>();
        // Ignores duplicates, this object's own caster, and casters on the CollisionObject3D
        // layer.
        if (shadow != null && !mShadows.Contains(shadow) && shadow.shadowCaster.gameObject.GetInstanceID() != gameObject.GetInstanceID() && shadow.shadowCaster.gameObject.layer != LayerID.CollisionObject3D)
        {
            mShadows.Add(shadow);
        }
    }

    void ResetAllObjects()
    {
        for (int i = mShadows.Count - 1; i >= 0; i--)
        {
            mShadows[i].shadowCaster.SetAbsorbModifier(1.0f);
        }
        mShadows.Clear();
    }
}
