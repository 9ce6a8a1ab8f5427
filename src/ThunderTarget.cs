/*
 * Base for objects that react to lightning. OnHitByThunder filters repeat strikes by identifier,
 * runs the subclass's HitByThunder, optionally schedules a chain strike and then fires
 * lightningHitCallback. Chain strikes reuse the identifier, so a target that already took that
 * strike is skipped.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("")]
public abstract class ThunderTarget : MonoBehaviour
{
	protected const float CHAIN_LIGHTNING_RADIUS = 1.5f;
	protected const float CHAIN_LIGHTNING_DELAY = 0.2f;
	
	/// <summary>
	/// Only the latest identifier is kept, so an identifier is rejected only while it is the most
	/// recent one seen.
	/// </summary>
	protected int mLastLightningIdentifier = -1;
	
	public LightningHitCallback lightningHitCallback;
	public bool startChainLightning;

	public virtual void Start () {}

	public virtual void OnHitByThunder(int identifier)
	{
		if (mLastLightningIdentifier != identifier)
		{
			mLastLightningIdentifier = identifier;
			HitByThunder(identifier);

			if (startChainLightning)
			{
				StartCoroutine(InvokeChainLightning(identifier));
			}
			if(lightningHitCallback != null){
				lightningHitCallback();
			}
		}
	}
	
	protected abstract void HitByThunder(int identifier);

	public bool IsValidTargetForThunder(int identifier)
	{
		return !(mLastLightningIdentifier == identifier);
	}

	public virtual bool HasAnimation()
	{
		return false;
	}

	public static ThunderTarget GetThunderTargetFromCollider(Collider hit)
	{
		ThunderTarget target = null;

		ThunderTargetCollider targetCollider = hit.GetComponent<ThunderTargetCollider>();
		if (targetCollider != null && targetCollider.target != null && targetCollider.target.enabled)
		{
			target = targetCollider.target;
		}

		return target;
	}

	private IEnumerator InvokeChainLightning(int identifier)
	{
		yield return new WaitForSeconds(CHAIN_LIGHTNING_DELAY);

		// After 0.2 seconds, every target within 1.5 units on the two named layers is struck with
		// the same identifier; each with startChainLightning set spreads it further.
		Collider[] hits = Physics.OverlapSphere(transform.position, CHAIN_LIGHTNING_RADIUS,
			LayerMask.GetMask("CollideWithSheep", "Default"));
		
		foreach (Collider hit in hits)
		{
			// A ThunderTarget directly on the collider's object is used without the enabled check
			// applied on the ThunderTargetCollider route.
			ThunderTarget tt = hit.gameObject.GetComponent<ThunderTarget>();
			if (tt == null)
			{
				tt = GetThunderTargetFromCollider(hit);
			}
			
			if (tt != null && tt != this && tt.IsValidTargetForThunder(identifier))
			{
				tt.OnHitByThunder(identifier);
			}
		}
	}

	public delegate void LightningHitCallback();
	
}
