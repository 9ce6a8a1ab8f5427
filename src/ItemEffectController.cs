using UnityEngine;

/// <summary>
/// Plays the animated effect of an item (bottle, injection, zzz, brush …) on the sheep: the
/// effect prefab of that name from the "itemeffects" bundle is put on the sheep (or on one of its
/// wool parts) and removed when its clip has played, unless it loops.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/ItemEffectController")]
public class ItemEffectController : MonoBehaviour
{
	public const string kBundle = "itemeffects";

	private GameObject mEffect;
	private float mRemainingTime;
	private bool mLooping;

	public GameObject PlayItemEffect(string effectName, Vector3 offset)
	{
		return PlayItemEffect(effectName, offset, transform, false);
	}

	public GameObject PlayItemEffect(string effectName, Vector3 offset, bool loop)
	{
		return PlayItemEffect(effectName, offset, transform, loop);
	}

	/// <summary>
	/// The effect sits on the given wool part of the sheep (on the sheep if it has no such part).
	/// </summary>
	public GameObject PlayItemEffect(string effectName, Vector3 offset, WoolSizeController.WoolPart part)
	{
		Transform parent = transform;
		SheepWoolPart[] parts = GetComponentsInChildren<SheepWoolPart>(true);
		for (int i = 0; i < parts.Length; i++)
		{
			if (parts[i].woolPart == part)
			{
				parent = parts[i].transform;
				break;
			}
		}
		return PlayItemEffect(effectName, offset, parent, false);
	}

	/// <summary>
	/// The sprites of the effect named in coloredSprites are tinted with the colour.
	/// </summary>
	public GameObject PlayItemEffect(string effectName, Vector3 offset, Color color, string[] coloredSprites)
	{
		GameObject effect = PlayItemEffect(effectName, offset, transform, false);
		if (effect != null && coloredSprites != null)
		{
			SpriteRenderer[] renderers = effect.GetComponentsInChildren<SpriteRenderer>(true);
			for (int i = 0; i < renderers.Length; i++)
			{
				if (System.Array.IndexOf(coloredSprites, renderers[i].gameObject.name) >= 0)
				{
					renderers[i].color = color;
				}
			}
		}
		return effect;
	}

	private GameObject PlayItemEffect(string effectName, Vector3 offset, Transform parent, bool loop)
	{
		StopItemEffect();

		GameObject template = AssetBundleManager.instance.GetAssetFromBundle<GameObject>(kBundle, effectName);
		if (template == null)
		{
			return null;
		}

		mEffect = Instantiate(template) as GameObject;
		mEffect.transform.parent = parent;
		mEffect.transform.localPosition = offset;
		// The effect is drawn the way the sheep faces.
		Vector3 scale = mEffect.transform.localScale;
		mEffect.transform.localScale = new Vector3(Mathf.Abs(scale.x), scale.y, scale.z);

		mLooping = loop;
		mRemainingTime = AnimationLoader.GetAnimationDuration(effectName);
		return mEffect;
	}

	public void StopItemEffect()
	{
		if (mEffect != null)
		{
			Destroy(mEffect);
		}
		mEffect = null;
	}

	private void Update()
	{
		if (mEffect == null || mLooping)
		{
			return;
		}

		mRemainingTime -= Time.deltaTime;
		if (mRemainingTime <= 0f)
		{
			StopItemEffect();
		}
	}

	private void OnDisable()
	{
		StopItemEffect();
	}
}
