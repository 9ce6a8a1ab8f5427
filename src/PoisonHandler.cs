using UnityEngine;

/// <summary>
/// On a stand-in body (the trampoline sheep) shows the poison bubbles while the sheep that it
/// stands for is poisoned.
/// </summary>
public class PoisonHandler : MonoBehaviour
{
	/// <summary>
	/// The bubbles shown while poisoned.
	/// </summary>
	public GameObject poisonEffect;

	private FlockSheep mFlockSheep;

	public void SetFlockSheep(FlockSheep flockSheep)
	{
		mFlockSheep = flockSheep;
		UpdateEffect();
	}

	private void Update()
	{
		UpdateEffect();
	}

	private void UpdateEffect()
	{
		if (poisonEffect == null)
		{
			return;
		}

		bool poisoned = mFlockSheep != null && mFlockSheep.poison.isPoisoned;
		if (poisonEffect.activeSelf != poisoned)
		{
			poisonEffect.SetActive(poisoned);
		}
	}
}
