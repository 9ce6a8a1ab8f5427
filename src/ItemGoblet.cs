/*
 * Sells a whole-flock restore whose gem price grows with the flock and which can also be given for
 * free. Using it plays a sound and starts a coroutine that lifts a pooled goblet particle in front
 * of the camera. Once the lift ends it raises every sheep's needs to at least their defaults and
 * adds mood, all in one frame. It then gives each sheep a particle and a random short delay, after
 * which a happy-star or look-into-camera plan may interrupt that sheep. After six more seconds the
 * goblet object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Linq;

public class ItemGoblet : ShopItemSheep
{
	private const float mStartHeight = 3.6f;
	private const float mEndHeight = 4.0f;
	private const float mDuration = 0.5f;

	/// <summary>
	/// The price is rebuilt before the base refresh so the base sees the new value: 2 gems plus the
	/// current sheep count, e.g. 5 sheep cost 7 gems. Listeners are told afterwards.
	/// </summary>
	public override void OnRefresh()
	{
		itemPrice.Clear();
		itemPrice.Add(new ShopItem.CurrencyPrices(Resource.Gem, 2 + GlobalGameObjects.FlockManager.GetSheepCount()));
		
		base.OnRefresh();
		
		if (OnPriceChanged != null)
		{
			OnPriceChanged();
		}
	}
	
	public override bool CanBeBought()
	{
		return base.CanBeBought();
	}
	
	/// <summary>
	/// Shown greyed out exactly when it cannot be bought.
	/// </summary>
	public override bool ShowGreyscaledInShop()
	{
		return !CanBeBought();
	}
	
	/// <summary>
	/// Only sheep are valid targets. A free use calls HandleSleepingSheep at once, while a paid use
	/// makes the same call from the purchase success callback, which reports 1.
	/// </summary>
	public override void ActivateItem(InputHandler target, bool isForFree = false)
	{
		SheepInputHandler sheep = target.GetComponent<SheepInputHandler> ();
		if(sheep != null)
		{
			if(isForFree)
			{
				HandleSleepingSheep(target, UseItem);
			}
			else
			{
				BuyItem(new ShopItemSuccess(() => { HandleSleepingSheep(target, UseItem); return 1; }), null, isForFree, target.gameObject);
			}
		}
	}

	/// <summary>
	/// The target is not used here, because the effect covers the whole flock.
	/// </summary>
	private void UseItem (InputHandler target) {
		MasterAudio.PlaySound3DAtVector3 ("ShopItemGobletOfHealth", gameObject.transform.position);

		StartCoroutine(Use ());
	}

	/// <summary>
	/// Nothing happens if the sheep has no PlanController or is already running one of the two
	/// listed plans.
	/// </summary>
	private void StartRandomAnimationOnSheep(FlockSheep sheep) {
		PlanController planController = sheep.GetComponent<PlanController>();
		if(planController != null) {
			// Don't interrupt plans we can't replay.
			System.Type currentPlanType = null;
			Plan currentPlan = planController.GetCurrentPlan();
			if(currentPlan != null) {
				// A single-state plan is compared by the state type it wraps, so a running
				// star-gain or look-into-camera state also blocks the interrupt.
				currentPlanType = currentPlan is PlanSingleState ? ((PlanSingleState)currentPlan).stateType : currentPlan.GetType();
			}
			System.Type[] disallowedPlans = {typeof(StateHappyStarGain), typeof(StateLookIntoCamera)};
			bool allowInterrupt = true;
			for(int i = 0; i < disallowedPlans.Length; i++) {
				if(currentPlanType == disallowedPlans[i]) {
					allowInterrupt = false;
					break;
				}
			}
			if(allowInterrupt) {
				// The array doubles as the list of candidates: index 1 is look-into-camera, the
				// default; index 0 is happy-star gain, picked about a third of the time and only
				// if the sheep can spawn a star.
				int stateToStart = 1;
				if(sheep.CanSpawnHappyStar()) {
					if(Random.value < 0.33f) {
						stateToStart = 0;
					}
				}
				planController.InterruptPlan(disallowedPlans[stateToStart]);
			}
		}
	}

	private IEnumerator Use () {
		ObjectPool pool = ObjectPool.GetInstance();
		Vector3 camPos = Camera.main.transform.position;
		// The spawn point follows the camera's x, at a fixed height of 3.6 and z of 1.
		Vector3? spawnPosition = new Vector3 (camPos.x, mStartHeight, 1.0f);
		GameObject goblet = pool.GetObject (ObjectPool.ObjectType.kParticleGoblet, 0, false, true, spawnPosition);
		Transform gobletTransform = goblet.transform;
		// The tween runs as its own coroutine, rising from 3.6 to 4.0 over 0.5 s with sine easing.
		TweenValueMoveAxis tween = new TweenValueMoveAxis(gobletTransform, new Vector3(goblet.transform.position.x, mStartHeight, goblet.transform.position.z), new Vector3(goblet.transform.position.x, mEndHeight, goblet.transform.position.z), mDuration, Tween.TweenType.kTweenSineOut);
		StartCoroutine(tween.Run());

		bool healed = false;

		float timer = 0.0f;
		List<float> sheepTimers = null;

		// The loop lasts 6.5 s in total: the 0.5 s lift plus six seconds.
		while(timer < mDuration + 6.0f) {
			// The restore runs once, on the first frame after the lift has finished.
			if(timer > mDuration && !healed) {
				healed = true;

				List<FlockSheep> sheeps = GlobalGameObjects.FlockManager.mSheeps;

				sheepTimers = new List<float>(sheeps.Count);

				for(int i = 0; i < sheeps.Count; i++) {
					FlockSheep sheep = sheeps[i];

					// Max only raises values that are below the default. If food's default is 50,
					// a value of 30 becomes 50, while 70 stays 70.
					sheep.food.value = Mathf.Max(sheep.food.defaultValue, sheep.food.value);
					sheep.water.value = Mathf.Max(sheep.water.defaultValue, sheep.water.value);
					sheep.heat.value = Mathf.Max(sheep.heat.defaultValue, sheep.heat.value);
					sheep.poison.value = Mathf.Max(sheep.poison.defaultValue, sheep.poison.value);
					sheep.health.value = Mathf.Max(sheep.health.defaultValue, sheep.health.value);
					sheep.energy.value = Mathf.Max(sheep.energy.defaultValue, sheep.energy.value);
					sheep.playValue.value = Mathf.Max(sheep.playValue.defaultValue, sheep.playValue.value);
					// Mood gains 10 but never ends below 10: -5 becomes 10, and 4 becomes 14.
					sheep.mood = Mathf.Max(10.0f, sheep.mood + 10.0f);

					ObjectPool sheepPool = ObjectPool.GetInstance();
					Vector3? sheepSpawnPosition = sheep.transform.position + Constant.Vector3.up;
					GameObject sheepParticle = sheepPool.GetObject (ObjectPool.ObjectType.kSheepGobletParticle, position: sheepSpawnPosition);
					sheepParticle.transform.SetParent(sheep.transform, true);
					sheepParticle.GetComponent<SaveGameObjectPool>().save = false;
					sheepParticle.GetComponent<ParticleSystem>().Play();
					// Each delay is random in [0, min(count × 0.25, 1)] seconds: up to 0.5 s for 2
					// sheep and up to 1 s for 4 or more. A delay of exactly 0 never fires, because
					// only positive timers are counted down.
					sheepTimers.Add(Random.Range(0.0f, Mathf.Min(sheeps.Count * 0.25f, 1.0f)));
				}
			}

			// Timers follow the sheep's index at restore time. The list is read again at each
			// expiry and bounds-checked, since the flock may shrink in the meantime.
			if(sheepTimers != null) {
				for(int i = 0; i < sheepTimers.Count; i++) {
					if(sheepTimers[i] > 0.0f) {
						sheepTimers[i] -= Time.deltaTime;
						if(sheepTimers[i] <= 0.0f) {
							List<FlockSheep> sheeps = GlobalGameObjects.FlockManager.mSheeps;
							if(i < sheeps.Count) {
								StartRandomAnimationOnSheep(sheeps[i]);
							}
						}
					}
				}
			}

			// The coroutine yields before the timer advances, so the first pass runs with the
			// timer at 0.
			yield return null;

			timer += Time.deltaTime;
		}

		Object.Destroy(goblet);
	}
}
