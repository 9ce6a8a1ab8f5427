/*
 * Base for states where a sheep uses a toy. It doubles the energy factor and adds 50 to the flock
 * sheep's play value on every exit, after the base cleanup has run. Tap handling is left empty for
 * subclasses, and toy-using sheep report that they can't be crashed or bounced off a trampoline.
 */
using UnityEngine;

public abstract class StateUseToy : TargetState
{
	private const float PLAY_VALUE_CHANGE = 50f;

	protected override void SetEnergyFactor()
	{
		mFlockSheep.energyFactor = 2f;
	}
	
	protected override void EndState(ISheepState nextState)
	{
		base.EndState(nextState);

		GetComponent<FlockSheep>().playValue.value += PLAY_VALUE_CHANGE;
	}
	
	public virtual void Tapped(Vector3 screenPos, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
	}
	
	public override bool CanBeCrashed()
	{
		return false;
	}
	
	public override bool BounceOffTrampoline()
	{
		return false;
	}
}
