using UnityEngine;

/// <summary>
/// Plays the shop chest's animations on the Animator of the chest prefab: it unrolls its band as the
/// shop opens and rolls it in as it closes (ShopHud follows the band), and keeps its "new item" state,
/// which the chest shows until every unlocked item has been seen.
/// </summary>
public class ChestAnimationController : MonoBehaviour
{
	private const string kNewItemParameter = "new_item";

	private Animator mAnimator;
	private bool mNewItemAvailable;

	private void Awake()
	{
		mAnimator = GetComponentInChildren<Animator>(true);
		GetComponentInParent<ShopHud>().shopOpenStateChangedCallback += OnShopOpenStateChanged;
	}

	private void OnShopOpenStateChanged()
	{
		PlayAnimation(GetComponentInParent<ShopHud>().shopVisible ? "chest_open" : "chest_close");
	}

	public void PlayAnimation(string animationName)
	{
		if (mAnimator != null && mAnimator.isActiveAndEnabled)
		{
			mAnimator.Play(animationName);
		}
	}

	public void SetNewItemAvailable()
	{
		SetNewItem(true);
	}

	public void ResetNewItem()
	{
		SetNewItem(false);
	}

	private void SetNewItem(bool available)
	{
		mNewItemAvailable = available;
		if (mAnimator != null)
		{
			mAnimator.SetBool(kNewItemParameter, available);
		}
	}
}
