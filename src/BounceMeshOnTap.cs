/*
 * Plays a short bounce on this object whenever it is hit by touch, mouse or controller, without
 * claiming the input. Each hit cancels any running bounce and may interrupt the nearest available
 * plan controller within 2 units, sending it toward this item's target position. It then plays the
 * configured sound. Puddle meshes run their own bounce, while other meshes get a 0.25 second tween
 * that scales the shadow and, if enabled, child sprites.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/BounceMeshOnTap")]
public class BounceMeshOnTap : InputHandler
{
	public bool bounceChildren = false;
	public string soundGroup;
	
	TweenComponent mTweenComponent;
	MeshGenerator mMeshGenerator;
	Vector2 mShadowsize;

	protected override void Start()
	{
		base.Start();
		mPriority = 100f; // High priority. So it's preferred to all other input handlers

		mMeshGenerator = GetComponent<MeshGenerator>();
		mShadowsize = mMeshGenerator.GetDefaultSize();

		mTweenComponent = gameObject.GetComponent<TweenComponent>();
		if(mTweenComponent == null)
			mTweenComponent = gameObject.AddComponent<TweenComponent>();
	}
	
	public override bool WantsToClaim()
	{
		// Never claims input, so other handlers still receive the same hit.
		return false;
	}
	
	private void UpdateScale(float value)
	{
		// Raised cosine curve: value 0 gives 1.0, 0.5 gives the peak of 1.2, and 1 returns to 1.0.
		float bounce = 1f + 0.2f * (1.0f - Mathf.Cos(value * 2.0f * Mathf.PI)) / 2.0f;
		
		if (mMeshGenerator != null)
		{
			mMeshGenerator.shadowSize = bounce * mShadowsize;
			mMeshGenerator.SetDirty();
		}

		if(bounceChildren)
		{
			Vector3 scaleVec = new Vector3(1.0f, bounce, 1.0f);
			SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
			foreach(var sprite in sprites)
			{
				// GetComponentsInChildren includes this object itself, so it is skipped and only
				// children stretch vertically.
				if(sprite.gameObject == gameObject)
					continue;

				sprite.transform.localScale = scaleVec;
			}
		}
	}

	public void TriggerBounce()
	{
		// Cancels a tween still running from an earlier hit, so two bounces never write the scale
		// at once.
		StopAllCoroutines();

		Item item = GetComponent<Item>();
		if (item != null)
		{
			Collider[] colliders = Physics.OverlapSphere(transform.position, 2f);

			PlanController planController = null;
			float distance = float.MaxValue;
			Vector3 targetPos = Constant.Vector3.zero;
			foreach(Collider collider in colliders)
			{
				PlanController pC = collider.GetComponent<PlanController>();
				if(pC != null && pC.IsAvailable())
				{
					float sqrDist = (transform.position - pC.transform.position).sqrMagnitude;
					// Squared distances are compared, which avoids a square root and keeps the
					// same order; a controller is kept only if the item yields a target position
					// for it.
					if(sqrDist < distance && item.GetTargetPosition(pC, ref targetPos))
					{
						distance = sqrDist;
						planController = pC;
					}
				}
			}

			if(planController != null)
			{
				planController.InterruptPlan(new TargetedItem<Item>(item, targetPos));
			}
		}

		if(!string.IsNullOrEmpty(soundGroup))
		{
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget(soundGroup, transform.position);
		}

		// Keeps the tween component alive after the tween ends so later hits can reuse it.
		mTweenComponent.destroyOnFinish = false;
	
		if(mMeshGenerator == null)
			mMeshGenerator = GetComponent<MeshGenerator>();
		
		PuddleMeshGenerator puddle = mMeshGenerator as PuddleMeshGenerator;
		if(puddle != null)
		{
			puddle.Bounce();
		}
		else
		{
			// The default shadow size is the base, so a bounce that restarts mid-tween does not
			// grow the shadow.
			mShadowsize = mMeshGenerator.GetDefaultSize();

			// UpdateScale is fed by the tween for 0.25 seconds, linearly.
			StartCoroutine(mTweenComponent.Run(new Tween[]{ new TweenValueCustom(UpdateScale, 0.25f, Tween.TweenType.kTweenLinear) }));
		}
	}
	
	public override void HitTouch(int fingerId)
	{	
		TriggerBounce();
	}
	
	public override void HitMouseInput(int buttonNumber)
	{
		TriggerBounce();
	}

	public override void HitControllerInput(int number)
	{
		TriggerBounce();
	}
}
