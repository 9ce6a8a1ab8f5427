using UnityEngine;

/// <summary>
/// How much wool an adult sheep carries, and which wool sprites of its rig show that size.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/WoolSizeController")]
public class WoolSizeController : MonoBehaviour, IPoolable
{
	public enum WoolSize
	{
		kSizeNaked = 0,
		kSizeSmallest = 1,
		kSizeSmall = 2,
		kSizeMedium = 3,
		kSizeBig = 4,
		kSizeMaximum = 5,

		// Other names of a naked sheep.
		kNaked = kSizeNaked,
		kSizeNone = kSizeNaked
	}

	public enum WoolPart
	{
		kPartWoolMain,
		kPartWool1,
		kPartWool2,
		kPartWool3,
		kPartHead,
		kPartShoulder,
		kPartBody,
		kPartLegLeftBackThigh,
		kPartLegLeftFrontThigh
	}

	/// <summary>
	/// The size a new adult sheep starts with.
	/// </summary>
	public WoolSize startSize = WoolSize.kSizeSmallest;

	private WoolSize mWoolSize;

	[SaveGameValue]
	public WoolSize saveWoolSize
	{
		get { return mWoolSize; }
		set { SetWoolSize(value, false); }
	}

	public WoolSize GetWoolSize()
	{
		return mWoolSize;
	}

	public bool IsMaximum()
	{
		return mWoolSize >= WoolSize.kSizeMaximum;
	}

	/// <summary>
	/// One size more wool (up to the maximum).
	/// </summary>
	public void Grow()
	{
		if (!IsMaximum())
		{
			SetWoolSize(mWoolSize + 1, true);
		}
	}

	public void SetWoolSize(WoolSize size, bool playSound)
	{
		WoolSize old = mWoolSize;
		mWoolSize = (WoolSize)Mathf.Clamp((int)size, (int)WoolSize.kSizeNaked, (int)WoolSize.kSizeMaximum);
		UpdateVisual();

		if (playSound && mWoolSize > old)
		{
			SheepSoundController sound = GetComponent<SheepSoundController>();
			if (sound != null)
			{
				sound.PlaySound(SheepSoundController.SheepSoundType.kGrow);
			}
		}
	}

	/// <summary>
	/// Shows the wool sprites of the current size and hides the others.
	/// </summary>
	public void UpdateVisual()
	{
		SheepWoolSprite[] woolSprites = GetComponentsInChildren<SheepWoolSprite>(true);
		for (int i = 0; i < woolSprites.Length; i++)
		{
			// The big sprite also serves the maximum size.
			woolSprites[i].spriteRenderer.enabled = woolSprites[i].woolSize == mWoolSize ||
				(woolSprites[i].woolSize == WoolSize.kSizeBig && mWoolSize == WoolSize.kSizeMaximum);
		}

		WoolSpriteProvider provider = GlobalGameObjects.WoolSpriteProvider;
		SheepWoolPart[] parts = GetComponentsInChildren<SheepWoolPart>(true);
		for (int i = 0; i < parts.Length; i++)
		{
			SpriteRenderer renderer = parts[i].spriteRenderer;
			if (renderer == null)
			{
				continue;
			}

			switch (parts[i].woolPart)
			{
			case WoolPart.kPartWoolMain:
				if (provider != null)
				{
					renderer.sprite = provider.GetSpriteForWoolSize(mWoolSize);
				}
				renderer.enabled = mWoolSize != WoolSize.kSizeNaked;
				break;
			case WoolPart.kPartWool1:
			case WoolPart.kPartWool2:
			case WoolPart.kPartWool3:
				renderer.enabled = mWoolSize == WoolSize.kSizeMaximum;
				break;
			case WoolPart.kPartHead:
			case WoolPart.kPartShoulder:
			case WoolPart.kPartBody:
				renderer.enabled = mWoolSize == WoolSize.kSizeNaked;
				break;
			case WoolPart.kPartLegLeftBackThigh:
			case WoolPart.kPartLegLeftFrontThigh:
				renderer.enabled = mWoolSize <= WoolSize.kSizeSmall;
				break;
			}
		}

		ColorizableSheep colorizable = GetComponent<ColorizableSheep>();
		if (colorizable != null)
		{
			colorizable.UpdateSprites();
		}
	}

	#region IPoolable implementation
	public void OnActivated()
	{
		SetWoolSize(startSize, false);
	}

	public void OnDeactivated()
	{
		// A pooled sheep keeps its sprites until it is handed out again.
		mWoolSize = startSize;
	}

	public void OnCreated()
	{
		mWoolSize = startSize;
	}

	public int GetPoolPriority()
	{
		return (int)PoolController.ePoolPersistence.kSceneObjectsHighPriority;
	}
	#endregion
}
