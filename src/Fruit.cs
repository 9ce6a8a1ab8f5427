/*
 * One fruit on a tree, with its whole state encoded in mNumHarvests: -1 means growing, 0 up to
 * maxAmount-1 means ripe and pickable, and maxAmount or more means harvested. Init, Grow and
 * Harvest move between these states and swap the sprite, and UpdateAnimation sways a ripe fruit.
 */
using UnityEngine;

[System.Serializable]
public class Fruit
{
	public enum FruitState 
	{
		kGrowing = 0,
		kGrown,
		kHarvested,
	}

	public Vector3 position
	{
		get
		{
			if (spriteRenderer == null)
			{
				return Constant.Vector3.zero;
			}
			
			return spriteRenderer.transform.position;
		}
	}

	[SerializeField]
	SpriteRenderer spriteRenderer;
	
	[SerializeField]
	Sprite	growing;
	[SerializeField]
	Sprite	final;
	float		mTimer = 0.0f;
	
	[SerializeField]
	int			maxAmount = 1;
	int			mNumHarvests = -1; 
	
	#region Fruits helper methods
	
	public FruitState GetState()
	{
		if (mNumHarvests < 0) return FruitState.kGrowing;
		if (mNumHarvests < maxAmount) return FruitState.kGrown;
		return FruitState.kHarvested;
	}
	
	/// <summary>
	/// A saved count inside the pickable range goes through Grow, which keeps it because it only
	/// raises negative values to 0.
	/// </summary>
	public void Init (bool animateParent, bool regrow, int numHarvests = -1)
	{
		mNumHarvests = numHarvests;
		if (numHarvests < 0)
		{
			spriteRenderer.enabled = true;
			spriteRenderer.sprite = growing;
		}
		else if (numHarvests < maxAmount)
		{
			Grow(0.01f);
		}
		else
		{
			Harvest(animateParent, regrow);
		}
	}
	
	public void UpdateAnimation (float dt, bool animateParent, float maxRotation) 
	{
		// While mTimer is negative it counts real seconds as a pause; from 0 it runs about 6.7
		// times faster, so the swing from 0 to 6 lasts 0.9 seconds.
		float delayFactor = mTimer >= 0 ? 0.15f : 1.0f;
		mTimer += dt / delayFactor;
		if (mTimer >= 0)
		{
			float rot = 0.0f;
			if (mTimer >= 6.0f)
			{
				// start a new cycle with delay
				mTimer = GetAnimationDelay();
			}
			else if (mTimer < 1 || mTimer > 5.0f)
			{
				rot = 0.5f * (Mathf.Cos(1 * Mathf.PI * mTimer) - 1.0f);
			}
			else
			{
				rot = Mathf.Cos(Mathf.PI * mTimer);
			}
			// The envelope rises from 0 at mTimer 0 to 1 at 3 and falls back to 0 at 6; at 3 the
			// inner term cos(3π) is -1, giving -maxRotation.
			rot *= maxRotation * (1 - Mathf.Cos(mTimer * Mathf.PI * (1/3.0f))) / 2.0f;
			if (animateParent)
			{
				spriteRenderer.transform.parent.localRotation = Quaternion.Euler(0.0f, 0.0f, rot);
			}
			else
			{
				spriteRenderer.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, rot);
			}
		}
	}
	
	private float GetAnimationDelay()
	{
		return Random.Range(-5.0f, -3.0f);
	}
	
	public void Grow(float depth)
	{
		spriteRenderer.enabled = true;
		spriteRenderer.sprite = final;
		mTimer = GetAnimationDelay();
		mNumHarvests = Mathf.Max(0, mNumHarvests);
		
		Vector3 localPosition = spriteRenderer.transform.localPosition;
		localPosition.z = depth;
		spriteRenderer.transform.localPosition = localPosition;
	}
	
	public bool Harvest (bool animateParent, bool regrow) 
	{
		if (mNumHarvests < maxAmount)
		{
			mNumHarvests++;
		}
		// With maxAmount 3, counts 0 to 1 and 1 to 2 return false and 2 to 3 returns true; a count
		// already at maxAmount returns true again without rising.
		if (mNumHarvests >= maxAmount)
		{
			if (regrow)
			{
				spriteRenderer.sprite = growing;
				mNumHarvests = -1;
			}
			else
			{
				spriteRenderer.enabled = false;
			}
			if (animateParent)
			{
				spriteRenderer.transform.parent.localRotation = Constant.Quaternion.identity;
			}
			else
			{
				spriteRenderer.transform.localRotation = Constant.Quaternion.identity;
			}
			Vector3 localPosition = spriteRenderer.transform.localPosition;
			localPosition.z = 0.0f;
			spriteRenderer.transform.localPosition = localPosition;
			return true;
		}
		return false;
	}
	
	public int GetNumHarvests()
	{
		return mNumHarvests;
	}
	public int GetMaxAmount()
	{
		return maxAmount;
	}
	#endregion
	
}
