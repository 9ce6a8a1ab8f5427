/*
 * Handles a sheep using a fountain target. It snaps the sheep next to the fountain facing it,
 * plays the baby grow-up or adult rejuvenate clip, adds water each frame and plays one fountain
 * sound. When the timer runs out it spawns a sheep of the other age at the same spot, copies name,
 * stats and looks to it, forces it into StateUseFountainFinish and returns this sheep to the
 * object pool. On end, a third of the consumed amount is reported to the fountain's DecayHandler.
 */
using UnityEngine;

public class StateUseFountainStart : TargetState
{
	private float 		mTimer;
	private GameObject 	mNewSheep;
    /// <summary>
    /// Set once the replacement sheep is spawned; it blocks a second spawn and any later abort.
    /// </summary>
    private bool        mStartedSpawning;
    private float       mSoundTimer;
    /// <summary>
    /// Running total of animationConsumeFactor times frame time, the amount drawn from the
    /// fountain.
    /// </summary>
    private float       consumedValue;

    /// <summary>
    /// Input or shop-item aborts are allowed only before spawning and once the love tutorial is
    /// finished; forced and other aborts are refused.
    /// </summary>
    public override bool CanBeAborted(ISheepState.AbortType abortType)
    {
        if (!mStartedSpawning)
        {
            if (abortType == ISheepState.AbortType.kAbortByInput ||
                abortType == ISheepState.AbortType.kAbortByShopItem)
            {
                if (TutorialSystem.GetInstance().IsTutorialFinished<TutorialLove>())
                {
                    return true;
                }
            }
        }

        return false;
    }
	
	protected override void BeginState(ISheepState previousState)
    {
        AnimationData anim = Animations.FullSheepFountainRejuvenate;

        if (mFlockSheep.IsBaby())
        {
            anim = Animations.BabyFullFountainGrowUp;
        }
		
        mSheepAnimationController.PlayAnimation(anim);

		mTimer = mSheepAnimationController.GetAnimationDuration(anim);

        // The timer ends 0.1 s early, so the spawn happens just before the clip completes.
        mTimer = mTimer - 0.1f;

        // Delay until the single fountain sound: 4.5 s for a baby, 3.1 s for an adult.
        mSoundTimer = mFlockSheep.IsBaby() ? 4.5f : 3.1f;

        // align sheep with fountain
        if (target != null)
        {
            float newFountainPosX = target.transform.position.x;

            float maxDelta = mFlockSheep.IsBaby() ? 0.8f : 1.1f;

            // x is clamped to within maxDelta of the fountain: with the fountain at x = 10 and an
            // adult at 12, the sheep moves to 11.1. y starts at 0, and z sits 0.1 below the
            // fountain's z.
            Vector3 beginPos = new Vector3(Mathf.Clamp(transform.position.x, newFountainPosX - maxDelta, newFountainPosX + maxDelta), 0, target.transform.position.z - 0.1f);
            
            // Lifts the sheep to the ground height when that is above 0.
            beginPos.y = Mathf.Max(beginPos.y, GlobalGameObjects.WorldGenerator.GetGroundHeight(beginPos));
            
            transform.position = beginPos;

            // make sheep face the fountain
            SheepMover parentMover = mFlockSheep.GetComponent<SheepMover>();

            bool flipped = false;

            if (parentMover != null)
            {
                flipped = parentMover.IsFlipped();
                // flipped is compared with whether the sheep is left of the fountain; on a
                // mismatch it is toggled and the turn applied with the second argument true.
                if (flipped != mFlockSheep.transform.position.x < target.transform.position.x)
                {
                    flipped = !flipped;
                    parentMover.TurnAround(flipped, true, null);
                }
            }

            ShadowMeshGenerator mesh = GetComponent<ShadowMeshGenerator>();
            if (mesh != null)
            {
                mesh.SetDirty();
            }
        }
	}
	
	protected override void EndState(ISheepState nextState)
    {
		if (mTimer <= 0.0f)
        {
			if (OnStateSucceded != null)
            {
				OnStateSucceded();
            }
		} 
        else
        {
			if (OnStateFailed != null)
            {
				OnStateFailed();
            }
		}

        DecayHandler decay = target.GetComponent<DecayHandler>();
        if (decay != null)
        {
            // Only a third of the consumed amount is passed on to wear down the fountain.
            decay.OnObjectUse(consumedValue * 0.33f);
        }
	}
	
	private void Update()
    {
		mTimer -= Time.deltaTime;

        // Water gains ten times the consumed amount: with a consume factor of 0.5 over 1 s,
        // consumedValue grows by 0.5, water by 5, and EndState passes 0.165 to the fountain.
        float addWater = mFlockSheep.animationConsumeFactor * Time.deltaTime;
        consumedValue += addWater;
        mFlockSheep.water.value += addWater * 10;
        
        mSoundTimer -= Time.deltaTime;
        if (mSoundTimer <= 0.0f)
        {
            if (mFlockSheep.IsBaby())
            {
                GetComponent<SheepSoundController>().PlaySound(SheepSoundController.SheepSoundType.kFountainGrowUp, string.Empty);
            }
            else
            {
                GetComponent<SheepSoundController>().PlaySound(SheepSoundController.SheepSoundType.kFountainShrink, string.Empty);
            }
            // Played once per visit.
            mSoundTimer = float.MaxValue;
        }

        // spawn new sheep when finished
        if (mTimer <= 0.0f && !mStartedSpawning)
        {
            // This sheep is pooled inside CreateNewSheep rather than ended through the state
            // machine.
            CreateNewSheep();
		}
	}

    private void CreateNewSheep()
    {
        bool parentIsBaby = mFlockSheep.IsBaby();

        // The flag makes any repeated call do nothing.
        if (!mStartedSpawning)
        {
            mStartedSpawning = true;

            SheepMover parentMover = mFlockSheep.GetComponent<SheepMover>();

            bool flipped = false;

            if (parentMover != null)
            {
                flipped = parentMover.IsFlipped();
            }

            // Offsets the spawn by 0.1 along x, towards negative x when the parent is flipped.
            float flipFactor = flipped ? -0.1f : 0.1f;

            Vector3 position = transform.position + Constant.Vector3.right * flipFactor;
            // The ages swap: a baby parent yields an adult, and an adult parent yields a baby.
            if (parentIsBaby)
            {
                mNewSheep = GlobalGameObjects.SheepSpawner.SpawnSheep(position, false);
            }
            else
            {
                mNewSheep = GlobalGameObjects.SheepSpawner.SpawnBabySheep(position, false);
            }

            BaseAnimationController newController = mNewSheep.GetComponent<BaseAnimationController>();

            newController.SetSheepColor(mSheepAnimationController.GetWoolColorType(), true);
            newController.SetHatSprite(mSheepAnimationController.GetHatSprite(), mSheepAnimationController.GetHatType());

            GameObject growUpParticle = AssetBundleManager.instance.GetAssetFromBundle<GameObject>("particles", "prefabGrowUpParticle");
    
            // The particle spawns one unit above the spawn point and 0.05 lower in z.
            Instantiate(growUpParticle, position - new Vector3(0, -1.0f, 0.05f), Constant.Quaternion.identity);

            mNewSheep.transform.position = position;
            mNewSheep.GetComponent<SheepMover>().TurnAround(flipped, true, null);

            FlockSheep newFlockSheep = mNewSheep.GetComponent<FlockSheep>();
            newFlockSheep.Name = mFlockSheep.Name;
            newFlockSheep.gender = mFlockSheep.gender;
            newFlockSheep.food.value = mFlockSheep.food.value;
            newFlockSheep.water.value = mFlockSheep.water.value;
            newFlockSheep.energy.value = mFlockSheep.energy.value;
            newFlockSheep.love.value = mFlockSheep.love.value;
            newFlockSheep.heat.value = mFlockSheep.heat.value;
            newFlockSheep.poison.value = mFlockSheep.poison.value;
            newFlockSheep.health.value = mFlockSheep.health.value;
            newFlockSheep.playValue.value = mFlockSheep.playValue.value;
            newFlockSheep.mood = mFlockSheep.mood;
            newFlockSheep.statisticsLifeTime = mFlockSheep.statisticsLifeTime;
            

            SheepStateMachine newMachine = mNewSheep.GetComponent<SheepStateMachine>();

            StateUseFountainFinish finishState = mNewSheep.AddComponent<StateUseFountainFinish>();
            // The new sheep starts in StateUseFountainFinish, which plays its own fountain clip.
            newMachine.ForceState(finishState);
            

            // Passes this sheep and its replacement to the tutorial system's removal handler.
            TutorialSystem.GetInstance().OnObjectRemoved(this.gameObject, mNewSheep);

            if (parentIsBaby)
            {
                ObjectPool.GetInstance().PoolObject(this.gameObject, ObjectPool.ObjectType.kSheepBaby);
            }
            else
            {
                // A baby made from an adult gets a lifetime of 300 times a random 0.25 to 0.75,
                // i.e. 75 to 225; this sheep goes to the pool matching its own age.
                newFlockSheep.SetLifeTime(300 * UnityEngine.Random.Range(0.25f, 0.75f));
                ObjectPool.GetInstance().PoolObject(this.gameObject, ObjectPool.ObjectType.kSheepAdult);
            }
        }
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
