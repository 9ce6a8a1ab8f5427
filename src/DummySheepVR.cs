using UnityEngine;
using System.Collections;

/// <summary>
/// Demo sheep driven by one coroutine chain: Idle leads to MoveRandomly or EatGrass, and each of
/// those starts Idle or MoveRandomly again before it ends. Starting another chain would make two
/// loops fight over the same transform.
/// </summary>
public class DummySheepVR : MonoBehaviour
{
	public bool isBaby = false;

	// Animations
	public string idleAnimationName = string.Empty;
	public string walkingAnimationName = string.Empty;
	public string eatingAnimationName = string.Empty;
	public string turning01AnimationName = string.Empty;
	public string turning02AnimationName = string.Empty;

	// Total size of allowed play area
	private float mMinX = -5f;
	private float mMaxX = 5f;
	/// <summary>
	/// Left at 0, so random z spans 0 to 5 while x spans -5 to 5.
	/// </summary>
	private float mMinZ;
	private float mMaxZ = 5f;

	// Animation
	private Animator mAnimator;

	void Start ()
	{
		mAnimator = GetComponent<Animator> ();

		// Place sheep at random initial position
		transform.position = new Vector3 (Random.Range (mMinX, mMaxX), 0, Random.Range (mMinZ, mMaxZ));

		// Randomly start with idling/moving
		if (Random.value < 0.5f)
			StartCoroutine (Idle ());
		else
			StartCoroutine (MoveRandomly ());
	}

	// Idle for a couple of seconds, then either change to random movement or start eating next to the closest grass patch
	IEnumerator Idle ()
	{
		mAnimator.CrossFade (idleAnimationName, 0.1f);

		// Idles for 5 to 10 seconds.
		yield return new WaitForSeconds (Random.Range (5f, 10f));
		Transform targetTransform = null;
		// Half the time, looks for the first collider named exactly "Grass" within 2 units.
		if (Random.value < 0.5f)
		{
			Collider[] hits = Physics.OverlapSphere (transform.position, 2f);
			for (int i = 0; i < hits.Length && targetTransform == null; i++)
			{
				if (hits [i].name.Equals ("Grass"))
					targetTransform = hits [i].transform;
			}
		}

		if (targetTransform != null)
			StartCoroutine (EatGrass (targetTransform));
		else
			StartCoroutine (MoveRandomly ());
	}

	// Move to target Vector3Position
	IEnumerator MoveToTarget (Vector3 target)
	{
		// Facing is stored in the sign of localScale.x. The same sign as the direction to the
		// target means the sheep faces away, so it turns first.
		if (Mathf.Sign ((target - transform.position).x) == Mathf.Sign (transform.localScale.x))
			yield return StartCoroutine (TurnAround ());

		mAnimator.CrossFade (walkingAnimationName, 0.1f);
		// Stops within about 0.22 units (the square root of 0.05), walking at 0.5 units per
		// second.
		while ((target - transform.position).sqrMagnitude > 0.05f)
		{
			Vector3 direction = (target - transform.position).normalized;
			Vector3 motion = transform.position + direction * 0.5f * Time.deltaTime;
			// Keeps the sheep on the ground plane.
			motion.y = 0f;
			transform.position = motion;
			yield return null;
		}
	}

	// Move to a random target
	IEnumerator MoveRandomly ()
	{
		yield return StartCoroutine (MoveToTarget (FindTargetPosition ()));

		// After moving, change to idle
		StartCoroutine (Idle ());
	}

	// Move to a target grass patch and eat from it
	IEnumerator EatGrass (Transform targetTransform)
	{
		// rig for adjusting
		Vector3 offset = new Vector3 (
			                 transform.position.x < targetTransform.position.x
				                 ? -0.75f
				                 : 0.75f, 0f, 0f);

		// Stops 0.75 units from the grass on the side the sheep came from.
		Vector3 target = targetTransform.position + offset;
		target.y = 0f;

		yield return StartCoroutine (MoveToTarget (target));

		// turn around to face the grass
		if (Mathf.Sign ((targetTransform.position - transform.position).x) == Mathf.Sign (transform.localScale.x))
			yield return StartCoroutine (TurnAround ());

		// eat
		mAnimator.CrossFade (eatingAnimationName, 0.1f);
		// Babies eat for 6 seconds, adults for 4.5.
		float delay = isBaby ? 6f : 4.5f;
		yield return new WaitForSeconds (delay);

		// go back to moving around
		StartCoroutine (MoveRandomly ());
	}

	// Turn around
	IEnumerator TurnAround ()
	{
		mAnimator.CrossFade (turning01AnimationName, 0.1f);
		float t = 0f;
		float duration = 0.25f;
		while (t < duration)
		{
			t = Mathf.Min (t + Time.deltaTime, duration);
			yield return null;
		}

		// The flip happens between the two 0.25 second halves, so a full turn takes 0.5 seconds.
		transform.localScale = new Vector3 (-transform.localScale.x, transform.localScale.y, transform.localScale.z);

		mAnimator.CrossFade (turning02AnimationName, 0.1f);
		t = 0f;
		duration = 0.25f;
		while (t < duration)
		{
			t = Mathf.Min (t + Time.deltaTime, duration);
			yield return null;
		}
	}

	// Find a new random target to move to
	Vector3 FindTargetPosition ()
	{
		Vector3 target = new Vector3 (Random.Range (mMinX, mMaxX), 0f, Random.Range (mMinZ, mMaxZ));
		return target;
	}
}
