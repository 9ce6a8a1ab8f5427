/*
 * Chooses the state class an agent uses for this target. A type named by defaultState's asset name
 * wins. Otherwise a consumable maps to eating or drinking from its values, and anything else is
 * investigated.
 */
using UnityEngine;
using System;

public class PlanTarget : MonoBehaviour
{
    public TextAsset defaultState;
    private Type defaultStateType;

	public virtual Type GetDefaultAction(bool isBaby) {
        if (defaultState != null && defaultStateType == null) {
            // Resolved once and cached. A name Type.GetType cannot resolve stays null and is
            // looked up again on each call.
            defaultStateType = Type.GetType(defaultState.name);
        }

        if (defaultStateType != null) {
            return defaultStateType;
        }

        Consumable consumable = this as Consumable;
		if(consumable != null && !consumable.forceInvestigate) {
			// Eating applies only when food exceeds water. A baby skips eating love-giving food
			// until the heart tutorial is finished and falls through to drinking or investigating.
			if(consumable.foodValue > 0f && consumable.foodValue > consumable.waterValue) {
				if(!isBaby || consumable.loveValue <= 0f || TutorialSystem.GetInstance().IsTutorialFinished<TutorialHeart>()) {
					return typeof(StateEating);
				}
			}
			
			if(consumable.waterValue > 0f) {
				if(consumable.poolType == ObjectPool.ObjectType.kDefaultWaterBucket) {
					return typeof(StateDrinkFromWaterbucket);
				} else {
					return typeof(StateDrinking);
				}
			}
		}

		return typeof(StateInvestigateObject);
	}
	
	public virtual Vector2 GetOffset(bool isBaby) {
		return new Vector2(isBaby ? 0.475f : 0.95f, 0.3f);
	}
}
