/*
 * Makes an object bounce on any tap, click, controller hit or input begin, all of which call
 * TriggerBounce. The bounce pulses the local y and z scale along a cosine curve, run by a
 * TweenComponent. When the bounce comes from the user and the object has an Item, the nearest
 * available PlanController within 2 units is interrupted and sent toward that item. When a sound
 * group is set, a 3D sound also plays at the object.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

[AddComponentMenu("CloudsAndSheep/Interact/InputHandler/BounceOnTap")]
public class BounceOnTap : IInputModule
{
	public string soundGroup = string.Empty;

	/// <summary>
	/// Fetched or added in Start, and re-added in TriggerBounce if still null, so a bounce works
	/// even when it comes before Start.
	/// </summary>
	private TweenComponent mTweenComponent;
	private float mBounceDuration = 0f;
	private float mBounceScale = 0f;

	/// <summary>
	/// Base scale that each bounce multiplies; captured in Awake, so it is the scale before any
	/// bounce, and SetDefaultScale can replace it.
	/// </summary>
	private Vector3 mDefaultScale = Constant.Vector3.zero;

	protected override void Start ()
	{
		base.Start();
		mTweenComponent = GetComponent<TweenComponent>();
		if (mTweenComponent == null)
		{
			mTweenComponent = gameObject.AddComponent<TweenComponent>();
		}
	}
	
	void Awake()
	{
		mDefaultScale = transform.localScale;

	}
	
	public void TriggerBounce(bool byUserInteraction, float duration = 0.25f, float maxScale = 1.1f)
	{
		// Ends any running bounce and every coroutine on this behaviour before the new one starts,
		// so two bounces never write the scale at once.
		StopBounce();
		mBounceDuration = duration;
		mBounceScale = maxScale;

		if (byUserInteraction)
		{
			Item item = GetComponent<Item>();
			if (item != null)
			{
				Collider[] colliders = Physics.OverlapSphere(transform.position, 2f);
				PlanController closestPlanController = null;
				float closestSquaredicstance = float.MaxValue;
				Vector3 targetPosition = Constant.Vector3.zero;

				foreach (Collider collider in colliders)
				{
					PlanController planController = collider.GetComponent<PlanController>();
					if (planController != null && planController.IsAvailable())
					{
						// Squared distance keeps the same ordering as true distance without a
						// square root.
						float distance = (transform.position - planController.transform.position).sqrMagnitude;
						// GetTargetPosition is only asked for candidates nearer than the current
						// best, thanks to the short-circuit, and it fills targetPosition through
						// ref.
						if (distance < closestSquaredicstance && item.GetTargetPosition(planController, ref targetPosition))
						{
							closestSquaredicstance = distance;
							closestPlanController = planController;
						}
					}
				}

				if (closestPlanController != null)
				{
					closestPlanController.InterruptPlan(new TargetedItem<Item>(item, targetPosition));
				}
			}

			if (!string.IsNullOrEmpty(soundGroup)) {
				MasterAudio.PlaySound3DAtVector3AndForget(soundGroup, transform.position);
			}
		}

        if (mTweenComponent == null)
        {
            mTweenComponent = gameObject.AddComponent<TweenComponent>();
        }
		
		// Kept alive after finishing so later bounces can reuse the same component.
		mTweenComponent.destroyOnFinish = false;
        StartCoroutine(mTweenComponent.Run(new Tween[]
                                                               {
			          new TweenValueCustom(UpdateScale, mBounceDuration, Tween.TweenType.kTweenLinear)
		}));
    }

	public void StopBounce()
	{
		if (mTweenComponent != null)
		{
			mTweenComponent.Skip();
		}

		StopAllCoroutines();
	}

	private void UpdateScale(float value)
	{
		// Cosine pulse that starts and ends at 1: with maxScale 1.1, value 0 gives 1, value 0.5
		// gives 1 + 0.1·(1-(-1))/2 = 1.1, and value 1 gives 1 again.
		float currentScale = 1f + (mBounceScale - 1f) * (1f - Mathf.Cos(value * 2 * Mathf.PI)) / 2f;
		// x keeps the default scale; only y and z stretch.
		transform.localScale = new Vector3(1f * mDefaultScale.x, currentScale * mDefaultScale.y, currentScale * mDefaultScale.z);
	}

    public override void HitTouch(int fingerId)
	{
		TriggerBounce(true, 0.25f, 1.1f);
	}

	public override void HitControllerInput(int number)
	{
		TriggerBounce(true, 0.25f, 1.1f);
	}

	public override void HitMouseInput(int buttonNumber)
	{
		TriggerBounce(true, 0.25f, 1.1f);
	}

	public override bool GamePadBegin(int index)
	{
		TriggerBounce(true, 0.25f, 1.1f);
		return false;
	}

	public override bool MouseBegin(int mouseBtn)
	{
		TriggerBounce(true, 0.25f, 1.1f);
		return false;
	}

	public override bool TouchBegin(int fingerId)
	{
		TriggerBounce(true, 0.25f, 1.1f);
		return false;
	}

	public void SetDefaultScale(Vector3 scale)
	{
		mDefaultScale = scale;
	}

}
