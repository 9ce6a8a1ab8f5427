using UnityEngine;

/// <summary>
/// Decorative grass that hides under objects standing on it. Several objects can cover the same
/// grass; it shows again only when the last of them has gone.
/// </summary>
[AddComponentMenu("CloudsAndSheep/World/DekoGrass")]
public class DekoGrass : MonoBehaviour
{
	private int mHideRequests = 0;

	public void Hide()
	{
		mHideRequests++;
		SetVisible(false);
	}

	public void Show()
	{
		mHideRequests = Mathf.Max(0, mHideRequests - 1);
		if (mHideRequests == 0)
		{
			SetVisible(true);
		}
	}

	private void SetVisible(bool visible)
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = visible;
		}
	}
}
