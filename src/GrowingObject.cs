using UnityEngine;

/// <summary>
/// A seedling that grows over Duration seconds (rain makes it grow faster, see PlantRainTarget)
/// and then turns into the grown object of grownPoolType.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Items/GrowingObject")]
public class GrowingObject : MonoBehaviour
{
	public ObjectPool.ObjectType grownPoolType = ObjectPool.ObjectType.kNone;
	[SerializeField]
	private float mDuration = 120f;
	// The seedling starts at this share of its full size.
	public float startScale = 0.3f;

	private float mProgress = 0f;
	// Variation of the grown object; -1 picks one at random.
	private int mFinalObjectIndex = -1;
	private Vector3 mFullScale = Constant.Vector3.one;

	public float Duration
	{
		get { return mDuration; }
	}

	/// <summary>
	/// 0 for a new seedling, 1 when grown.
	/// </summary>
	public float Progress
	{
		get { return mProgress; }
		set
		{
			mProgress = Mathf.Clamp01(value);
			transform.localScale = mFullScale * Mathf.Lerp(startScale, 1f, mProgress);
		}
	}

	public void SetFinalObjectIndex(int index)
	{
		mFinalObjectIndex = index;
	}

	void Awake()
	{
		mFullScale = transform.localScale;
	}

	void Update()
	{
		if (mDuration > 0f && mProgress < 1f)
		{
			Progress += Time.deltaTime / mDuration;
		}
		if (mProgress >= 1f)
		{
			GrowUp();
		}
	}

	/// <summary>
	/// Puts the grown object where the seedling stood and takes the seedling away.
	/// </summary>
	private void GrowUp()
	{
		ObjectPool pool = ObjectPool.GetInstance();
		if (grownPoolType != ObjectPool.ObjectType.kNone)
		{
			bool randomVariant = mFinalObjectIndex < 0;
			pool.GetObject(grownPoolType, randomVariant ? 0 : mFinalObjectIndex, randomVariant, true, transform.position);
		}
		mProgress = 0f;
		mFinalObjectIndex = -1;
		transform.localScale = mFullScale;
		pool.TryToPoolObject(gameObject);
	}
}
