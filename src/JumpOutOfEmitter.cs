/*
 * Throws a pooled object in a short hop away from its emitter. After one frame it blocks
 * collection and puts physics to sleep, then moves the object for half a second along a sine arc
 * to a random landing point, and finally restores collection and wakes physics. The landing point
 * is offset, clamped to the world bounds and placed on a collision surface or the ground only in
 * the Game state; in any other state the object hops in place.
 */
using System.Collections;
using UnityEngine;

public class JumpOutOfEmitter : MonoBehaviour, IPoolable {
	ShadowMeshGenerator mShadow;
	/// <summary>
	/// x gives the sideways range and y the arc height; z is negated below, so the defaults land
	/// between 0.5 and 1 units toward negative z.
	/// </summary>
	private Vector3 mMinDelta = new Vector3(-1.0f, 0.5f, 0.5f);
	private Vector3 mMaxDelta = new Vector3(1.0f, 1.0f, 1.0f);

	void Start()
	{
		mShadow = GetComponent<ShadowMeshGenerator>();
	}

	IEnumerator	ThrowAway()
	{
		yield return new WaitForEndOfFrame();

		WorldGenerator wg = GlobalGameObjects.WorldGenerator;
		ResourceInputHandler rih = GetComponent<ResourceInputHandler>();
		if (rih != null)
		{
			rih.DoNotCollect = true;
		}
		PhysicObject po = GetComponent<PhysicObject>();
		if (po != null) 
		{
			po.Sleep();
		}

		Vector3 startPosition = transform.position;

		Vector3 endPosition = startPosition;
		if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game) {
			endPosition.x += mMinDelta.x + (mMaxDelta.x - mMinDelta.x) * UnityEngine.Random.value;
			endPosition.z += (mMinDelta.z + (mMaxDelta.z - mMinDelta.z) * UnityEngine.Random.value) * (-1.0f);

			endPosition = GlobalGameObjects.WorldConstraints.ClampToBounds(endPosition);

			//Try to emit on top of mountain
			RaycastHit hit;
			// The ray starts 10 units above and reaches 20, so it finds collision-object tops up
			// to 10 units above or below the landing point.
			if (Physics.Raycast(endPosition + Constant.Vector3.up * 10f, Constant.Vector3.down, out hit, 20f, LayerMask.GetMask("CollisionObject3D")))
			{
				endPosition.y = hit.point.y;
			}
			else
			{
				endPosition.y = wg.GetGroundHeight(endPosition);
			}
		}

		float deltaY = (mMinDelta.y + (mMaxDelta.y - mMinDelta.y) * UnityEngine.Random.value);

		float timer			= 0.0f;
		float duration 		= 0.5f;
		// The hop stops early if the resource gets collected mid-flight.
		while (timer < duration && (rih == null || !rih.isCollected))
		{
			yield return new WaitForEndOfFrame();
			
			float factor = timer / duration;
			Vector3 newPosition = Vector3.Lerp(startPosition, endPosition, factor);
			// The arc lift is deltaY at the halfway point and zero at both ends.
			newPosition.y += deltaY * Mathf.Sin(factor * Mathf.PI);
			transform.position = newPosition;

			timer += Time.deltaTime;
			if (mShadow != null)
			{
				mShadow.SetDirty();
			}
		}
		
		// The timer can overshoot or the loop can exit early, so the position is snapped to the
		// landing point.
		transform.position = endPosition;
		enabled = false;

		if (rih != null)
		{
			rih.DoNotCollect = false;
		}
		if (po != null) 
		{
			po.WakeUp();
		}
	}

	public void SetDeltas(Vector3 minDelta, Vector3 maxDelta)
	{
		mMinDelta = minDelta;
		mMaxDelta = maxDelta;
	}

	public void OnActivated () 
	{
		StartCoroutine(ThrowAway());
	}

	public void OnDeactivated ()
	{
		//Nothing to do
	}

	public void OnCreated ()
	{
		//Nothing to do
	}

	public int GetPoolPriority()
	{
		return 1;
	}
}
