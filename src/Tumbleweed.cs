/*
 * Rolls a pooled tumbleweed with the wind. Below the controller's maxSpeed it is pushed by
 * movementFactor per second, and its shadow is refreshed each frame. It deactivates 7.5 units
 * beyond the world's x bounds.
 */
using UnityEngine;

public class Tumbleweed : MonoBehaviour
{
    WorldConstraints mConstraints;
    ShadowMeshGenerator mShadowMeshGen;
    public TumbleweedController mController;
    private PhysicObject mPhysicObject;

    void Start()
    {
        mConstraints = GlobalGameObjects.WorldConstraints;
        mShadowMeshGen = GetComponent<ShadowMeshGenerator>();
        mController = GlobalGameObjects.EnvironmentsManager.GetComponent<TumbleweedController>();
        mPhysicObject = GetComponent<PhysicObject>();
    }

    void Update()
    {
        if (Mathf.Abs(mPhysicObject.GetVelocity().x) < mController.maxSpeed)
        {
            mPhysicObject.AddForce(new Vector3(mController.movementFactor*Time.deltaTime, 0, 0));
        }

        mShadowMeshGen.SetDirty();

        // Larger than the controller's 7-unit spawn offset, so a fresh weed is not deactivated on
        // its first frame.
        float offset = 7.5f;

        if (transform.position.x > mConstraints.worldMax.x + offset || transform.position.x < mConstraints.worldMin.x - offset)
        {
            gameObject.SetActive(false);
            return;
        }
    }
}
