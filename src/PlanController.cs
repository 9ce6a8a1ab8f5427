/*
 * Chooses and runs the behaviour plan of one sheep, tracking a current plan component on the
 * sheep's game object. Update counts down a delay while no plan runs and the current state can be
 * aborted. When the delay runs out, DecideNewPlan tries growing up, tutorials, happy stars, wool
 * growth and needs in that order, and falls back to a weighted random plan. Every start goes
 * through StopCurrentPlan, which ends the state and destroys the old plan component, then adds the
 * new one and subscribes to its success and failure callbacks. Interaction plans start the same
 * plan type on a partner controller and link the two through a connector.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Handles the plan for a specific sheep.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/AI/PlanController")]
public class PlanController : MonoBehaviour, IItemUser, IPoolable
{
	private const float PLAN_COOLDOWN = 15f;
	public const float MIN_SEARCH_RADIUS = 3f;
	public const float MAX_SEARCH_RADIUS = 6f;
	private const float SEARCH_RADIUS_INCREASE_INTERVAL = 0.5f;

	private const float DEFAULT_HAPPYSTAR_INTERVAL = 5; //if a sheep cannot spawn a happystar, it should check back soon

	private const float LONG_HAPPYSTAR_INTERVAL_MIN_SHEEP = 30f; //if there is only one sheep, it should take longer to spawn happystars
	private const float LONG_HAPPYSTAR_INTERVAL_MAX_SHEEP = 120f; //with a lot of sheep, they should spawn happystars more often
	private const int MAX_SHEEP_FOR_HAPPY_STAR_INTERVAL = 15;
	private const float SHORT_HAPPYSTAR_INTERVAL = 1f; //when the happystar tutorial is running, we want a lot of happystars quite fast

	private SheepStateMachine mSheepStateMachine;
	private SheepMover mSheepMover;
	private FlockSheep mSheep;
	private BaseAnimationController mAnimController;
	private InputHandler mInputHandler;

	/// <summary>
	/// When mCurrentPlan holds null, Update is allowed to count down toward a new plan.
	/// mPausedPlan, when set, is resumed after the current plan ends and makes the sheep
	/// unavailable to partners.
	/// </summary>
	private Plan mCurrentPlan;
	private float mTimeToNextPlan;
	private Plan mPausedPlan;

	/// <summary>
	/// Grows by 0.5 with each need-driven plan attempt, up to 6. It returns to 3 only on creation
	/// or when the sheep reports no needs.
	/// </summary>
	public float searchRadius { get; private set; } 
	private float mHappyStarSpawnTimer;
	

	#region unity functions
	/// <summary>
	/// Update depends on the components cached in OnCreated, so OnCreated must run first.
	/// </summary>
	private void Update()
	{
		ISheepState current = mSheepStateMachine.GetCurrentState();

		if (mCurrentPlan == null)
		{
			// An abortable state does not block the countdown, so an idle sheep can pick a new
			// plan.
			if (current == null || (current != null && current.CanBeAborted(ISheepState.AbortType.kAbortByState)))
			{
				mTimeToNextPlan -= Time.deltaTime;
		
				if (mTimeToNextPlan < 0f) {
					DecideNewPlan();
				}
			}
		}

		// The happy star timer ticks every frame, even while a plan runs, and can go negative.
		// CheckHappyStar treats any value of zero or less as due.
		mHappyStarSpawnTimer -= Time.deltaTime;

	}
	#endregion

	#region work stuff
	/// <summary>
	/// reset the time to next plan to 0, so a new plan will be decided on next update
	/// </summary>
	public void ResetTimeToNextPlan()
	{
		mTimeToNextPlan = 0f;
    }

	public void ResetHappystarSpawnTimer()
	{
		mHappyStarSpawnTimer = SHORT_HAPPYSTAR_INTERVAL;
    }


	/// <summary>
	/// let the sheep do nothing for some time and set timePassed accordingly
	/// </summary>
	private void WaitSomeTime()
	{

		// Enough wool and room to grow make the delay zero, so the next Update decides again at
		// once. A health value below -50 that is still falling gives a short 1 to 2 second pause.
		// Otherwise the pause is 2 to 5 seconds.
		if(mSheep.wool >= PLAN_COOLDOWN && this.GetComponent<WoolSizeController>().GetWoolSize() != WoolSizeController.WoolSize.kSizeMaximum)
		{
            mTimeToNextPlan = 0;
        } else if(mSheep.health.value < -50f && mSheep.health.value < mSheep.health.valueInLastFrame)
		{
			mTimeToNextPlan = Random.Range(1f, 2f);
		} else {
			mTimeToNextPlan = Random.Range(2f, 5f);
		}
		
		
	}

	public void SetMinimumDelayUntilNextPlan(float delay)
	{
		// This can only lengthen the pending delay and never shorten it.
		mTimeToNextPlan = Mathf.Max(mTimeToNextPlan, delay);
    }

	public bool CheckGrowUp()
	{
		// Only baby sheep with a lifetime of at least 300 grow up.
		if (mAnimController.isBaby && mSheep.GetLifeTime() >= 300f)
		{
			StartNewPlanWithState(typeof(StateGrowUpBaby));
			return true;
		}

		return false;
	}

	public bool CheckTutorial()
	{
		// Whichever tutorial is available first decides the result. The happy star check is not
		// reached while the wool tutorial is available.
		if(TutorialSystem.GetInstance().GetTutorialState<TutorialWool>() == Tutorial.TutorialState.kStateAvailable)
		{
			return CheckWoolGrowth();
		}

		if (TutorialSystem.GetInstance().GetTutorialState<TutorialHappyStars>() == Tutorial.TutorialState.kStateAvailable)
		{
			return CheckHappyStar();
		}

		return false;
	}

	private bool CheckResumePausedPlan()
	{
		return false;
	}

	private bool CheckHappyStar()
	{
		if(mHappyStarSpawnTimer <= 0)
		{
			Tutorial.TutorialState state = TutorialSystem.GetInstance().GetTutorialState<TutorialFirstHappyStar>();
			Tutorial.TutorialState happystarstate = TutorialSystem.GetInstance().GetTutorialState<TutorialHappyStars>();

			if (mSheep.CanSpawnHappyStar())
			{
				// A star is gained only while one of these tutorial states allows it.
				if (state == Tutorial.TutorialState.kStateAvailable || happystarstate == Tutorial.TutorialState.kStateAvailable || happystarstate == Tutorial.TutorialState.kStateDone)
				{
					StartNewPlanWithState(typeof(StateHappyStarGain));

					// t scales the sheep count from 1 to 15 onto 0 to 1; Mathf.Lerp clamps it, so
					// more than 15 sheep behave like 15. For example, 8 sheep give t = 0.5 and an
					// interval of 75 seconds. This is halved to 37.5 seconds until the happy star
					// tutorial is done.
					float t = (GlobalGameObjects.FlockManager.GetSheepCount() - 1) / (float)(MAX_SHEEP_FOR_HAPPY_STAR_INTERVAL - 1); //the timedelta between happystars depends on the number of sheep
					mHappyStarSpawnTimer = Mathf.Lerp(LONG_HAPPYSTAR_INTERVAL_MIN_SHEEP, LONG_HAPPYSTAR_INTERVAL_MAX_SHEEP, t);
					if(happystarstate != Tutorial.TutorialState.kStateDone)
					{
						mHappyStarSpawnTimer = mHappyStarSpawnTimer / 2;
					}
					return true;
				}
			}

			//reset timer if plan was not possible;
			mHappyStarSpawnTimer = DEFAULT_HAPPYSTAR_INTERVAL;
		}

		return false;
	}

	private bool CheckWoolGrowth()
	{
		if (!mAnimController.isBaby && TutorialSystem.GetInstance().IsTutorialFinished<TutorialSplitClouds>() && mSheep.wool >= PLAN_COOLDOWN && this.GetComponent<WoolSizeController>().GetWoolSize() != WoolSizeController.WoolSize.kSizeMaximum)
		{
			StartNewPlanWithState(typeof(StateGrowWool));
			return true;
		}

		return false;
	}

	private bool CheckNeeds()
	{
		bool planStarted = false;
		// The needs list is walked front to back, so earlier entries win.
		System.Collections.Generic.List<FlockSheep.Needs> needs = mSheep.GetNeedsByImportance(0f);
		if (needs != null)
		{
			// When health is falling and health is a need, only health, drink and heat needs are
			// tried.
			if (mSheep.health.value < mSheep.health.valueInLastFrame && needs.Contains(FlockSheep.Needs.kHealth))
			{
				for (int i = 0; i < needs.Count && !planStarted; ++i)
				{
					if (needs[i] == FlockSheep.Needs.kHealth || needs[i] == FlockSheep.Needs.kDrink || needs[i] == FlockSheep.Needs.kHeat)
					{
						planStarted = StartPlanForNeed(needs[i]);
                    }
				}

				// When none of those could start, one of three fallbacks runs: a tumble with 50%
				// chance, random moving with 30%, or a random plan with 20%. This branch therefore
				// always reports a started plan.
				if (!planStarted)
				{
					float n = Random.value;
					if(n < 0.5)
					{
						StartNewPlanWithState(typeof(StateTumble));
					} else if (n < 0.8)
					{
						StartNewPlan<PlanMoveRandomly>();
					} else
					{
						StartRandomPlan();
					}
						
					planStarted = true;
                }
            }
			else
			{
				for (int i = 0; i < needs.Count && !planStarted; ++i)
				{
					planStarted = StartPlanForNeed(needs[i]);
				}
			}
        }
		else
		{
			// With no needs at all, the widened search radius goes back to its minimum.
			searchRadius = PlanController.MIN_SEARCH_RADIUS;
		}

		return planStarted;
    }

	private bool StartPlanForNeed(FlockSheep.Needs need)
	{
		// The radius grows on every attempt, even failed ones, so starting from 3, six attempts
		// reach the cap of 6.
		searchRadius = Mathf.Min(searchRadius + SEARCH_RADIUS_INCREASE_INTERVAL, MAX_SEARCH_RADIUS);
		bool foundPlan = false;
		TargetedItem<Item> targetedItem = null;
		switch (need)
		{
		case FlockSheep.Needs.kEat:
			targetedItem = PlanEatFood.FindTarget(this, this.transform.position);
			if (targetedItem != null)
			{
				StartNewPlan<PlanEatFood>(false, targetedItem);
				foundPlan = true;
			}
			break;
		case FlockSheep.Needs.kDrink:
			targetedItem = PlanDrinkWater.FindTarget(this, this.transform.position, mSheep, false);
			if (targetedItem != null)
			{
				StartNewPlan<PlanDrinkWater>(false, targetedItem);
				foundPlan = true;
			}
			break;
		case FlockSheep.Needs.kHeat:
			targetedItem = PlanFindHeat.FindTarget(this, this.transform.position);
			if (targetedItem != null)
			{
				StartNewPlan<PlanFindHeat>(false, targetedItem);
				foundPlan = true;
			}
			break;
		case FlockSheep.Needs.kPoison:
			targetedItem = PlanFindAntidote.FindTarget(this, this.transform.position);
			if (targetedItem != null)
			{
				StartNewPlan<PlanFindAntidote>(false, targetedItem);
				foundPlan = true;
			}
			break;
		case FlockSheep.Needs.kEnergy:
			// Sleep needs energy below -60 and a position that PlanSleep accepts.
			if (mSheep.energy.value < -60f && PlanSleep.IsValidPositionForPlan(mSheepMover))
			{
				StartNewPlan<PlanSleep>();
				foundPlan = true;
			}
			break;
		case FlockSheep.Needs.kLove:
			System.Func<PlanController, bool> condition = delegate(PlanController other)
			{
				return CheckLoveValue(other) && CheckGender(other, mSheep.gender);
			};
			// The candidates are sorted nearest first, so the closest matching partner of the
			// other gender with love below -50 is chosen.
			PlanController[] available = FindAvailableController(searchRadius, this.transform.position, condition);
			if (available != null && available.Length > 0)
			{
				StartNewInteractionPlan<PlanMakeLove, MakeLoveConnector>(available[0]);
				foundPlan = true;
			}
			break;
		case FlockSheep.Needs.kPlay:
			if (mSheep.playValue.value < -50f)
			{
				targetedItem = PlanPlayWithToy.FindTarget(this, this.transform.position);
				if (targetedItem != null)
				{
					StartNewPlan<PlanPlayWithToy>(false, targetedItem);
					foundPlan = true;
				}
			}
			break;
		}

		return foundPlan;
    }
	
	/// <summary>
	/// start a new random plan
	/// </summary>
	private void StartRandomPlan()
	{
		// The cumulative thresholds give eat 7.5%, drink 7.5%, talk 15%, move 20%, investigate
		// 15%, heat 10% and idle 25%.
		float randomChoice = Random.value;
		if (randomChoice < 0.075f)
		{
			StartNewPlan<PlanEatFood>();
		}
		else if (randomChoice < 0.15f)
		{
			StartNewPlan<PlanDrinkWater>();
		}
		else if (randomChoice < 0.3f)
		{
			StartNewInteractionPlan<PlanTalkToSheep, TalkToSheepConnector>();
		}
		else if (randomChoice < 0.50f)
		{
			StartNewPlan<PlanMoveRandomly>();
		}
		else if (randomChoice < 0.65f)
		{
			StartNewPlan<PlanInvestigateObject>();
		}
		else if (randomChoice < 0.75f)
		{
			StartNewPlan<PlanFindHeat>();
		}
		else
		{
			ISheepState idleState = mSheepStateMachine.GetCurrentState();
			// Idle is forced only when a state is active and is not already idle, so no state at
			// all stays as it is.
			if (idleState != null && !(idleState is StateIdle))
			{
				mSheepStateMachine.ForceState(gameObject.AddComponent<StateIdle>());
			}
		}
	}

	/// <summary>
	/// A weighed plan for the sheep to do.
	/// The more it wants to do something, the more likely it is that the sheep will actually decide to do it
	/// </summary>
	public void DecideNewPlan()
	{
		// This early return leaves the delay negative, so Update tries again on the next frame.
		if (mSheepStateMachine.IsSheepDying() || mSheepMover.IsTurning())
			return;

		//decide to wait for a while ==========================================
		//this has to happen for every sheep so that they wont start new plans every frame
		WaitSomeTime();

		//have a closer look at how badly it needs things ==========================================

		if (CheckGrowUp())
			return;

		// Each check that starts a plan returns true and ends the decision; the order sets the
		// priority.
		if (CheckTutorial())
			return;

		if (CheckResumePausedPlan())
			return;

		if (CheckHappyStar())
			return;

		if (CheckWoolGrowth())
			return;

		if (CheckNeeds())
			return;
        
		//there's no need for the sheep => start random plan
		StartRandomPlan();
	}
	
	/// <summary>
	/// Called when the current plan failed. Will then wait some time
	/// </summary>
	void OnCurrentPlanFailed()
	{
		// mCurrentPlan is not cleared here. Unity's Destroy takes effect at the end of the frame,
		// after which the reference compares equal to null and Update can count down again.
		if (mCurrentPlan != null)
		{
			mCurrentPlan.DestroyPlan();
			Destroy(mCurrentPlan);

		}

		// A paused plan is resumed directly by calling ExecutePlan again, without waiting for a
		// delay.
		if (mPausedPlan != null)
		{
			mCurrentPlan = mPausedPlan;
			mCurrentPlan.enabled = true;
			mCurrentPlan.ExecutePlan();
			mPausedPlan = null;
		}
		else
		{
			WaitSomeTime();
		}
    }

	void OnCurrentPlanSucceded()
	{
		// A finished talk is removed with DestroyImmediate, so StartNewPlan's StopCurrentPlan sees
		// no plan and does not call DestroyPlan a second time; the sheep then moves randomly.
		if (mCurrentPlan != null && (mCurrentPlan is PlanTalkToSheep))
		{
			mCurrentPlan.DestroyPlan();
			DestroyImmediate(mCurrentPlan);
			StartNewPlan<PlanMoveRandomly>();
		}
		else
		{
			if (mCurrentPlan != null)
			{
				mCurrentPlan.DestroyPlan();
				Destroy(mCurrentPlan);

			}

			if (mPausedPlan != null)
			{
				mCurrentPlan = mPausedPlan;
				mCurrentPlan.enabled = true;
				mCurrentPlan.ExecutePlan();
				mPausedPlan = null;
			}
			else
			{
				WaitSomeTime();
			}
		}

    }


	
	private void StopCurrentPlan()
	{
		// The state is ended before the plan component is destroyed.
		ISheepState sheepState = mSheepStateMachine.GetCurrentState();
		if (sheepState != null)
		{
			mSheepStateMachine.EndState();
		}
		
		if (mCurrentPlan != null)
		{
			mCurrentPlan.DestroyPlan();
			Destroy(mCurrentPlan);
			mCurrentPlan = null;
		}
	}
	
	public Plan GetCurrentPlan()
	{
		return mCurrentPlan;
	}

	public void StartNewPlanWithState(System.Type stateType, TargetedItem<Item> target = null)
	{
		StopCurrentPlan();

		// A single state type is wrapped in a PlanSingleState. The state type and target are set
		// here before its Start runs ExecutePlan.
		PlanSingleState planSingleState = gameObject.AddComponent<PlanSingleState>();
		planSingleState.stateType = stateType;
		planSingleState.targetedItem = target;
		mCurrentPlan = planSingleState;
		mCurrentPlan.OnPlanSucceded += OnCurrentPlanSucceded;
		mCurrentPlan.OnPlanFailed += OnCurrentPlanFailed;
    }

	public T StartNewPlan<T>(bool fromGuessIntention = false, TargetedItem<Item> target = null) where T : Plan
	{
		return StartNewPlan(typeof(T), fromGuessIntention, target) as T;
    }

	public Plan StartNewPlan(System.Type planType = null, bool fromGuessIntention = false, TargetedItem<Item> target = null)
	{
		StopCurrentPlan();
		// Unity runs Awake inside AddComponent but calls Start later, so the target and flag set
		// below are already in place when ExecutePlan runs.
		Plan plan = (Plan)gameObject.AddComponent(planType);

		mCurrentPlan = plan;
		mCurrentPlan.targetedItem = target;
		mCurrentPlan.fromGuessIntention = fromGuessIntention;
		mCurrentPlan.OnPlanSucceded += OnCurrentPlanSucceded;
		mCurrentPlan.OnPlanFailed += OnCurrentPlanFailed;

		return plan;
	}

	public bool StartNewInteractionPlan<T, C>(PlanController other = null, bool fromGuessIntention = false) 
		where T : PlanInteraction
		where C : InteractionConnector, new()
	{
		StopCurrentPlan();
		
		if (other == null)
		{
			// With no partner given, the nearest available sheep within 3 units is used.
			PlanController[] available = FindAvailableController(MIN_SEARCH_RADIUS, this.transform.position);
			if (available != null && available.Length > 0)
			{
				other = available[0];
			}
		}

		if (other != null)
		{
			PlanInteraction myPlan = StartNewPlan<T>(fromGuessIntention);
			// Starting the plan on the partner stops whatever the partner was doing.
			PlanInteraction theirPlan = other.StartNewPlan<T>(fromGuessIntention);

			InteractionConnector connector = new C();
			// Init stores the connector on both plans and puts the shared target midway between
			// the two sheep.
			connector.Init(myPlan, theirPlan);
			return true;
		}
		else
		{
			// Without a partner the sheep is forced idle and false is returned.
			mSheepStateMachine.ForceState(gameObject.AddComponent<StateIdle>());
			return false;
		}
	}

	public bool StartNewInteractionPlan<T, C>(System.Func<PlanController, bool> condition, PlanController other = null, bool fromGuessIntention = false) 
		where T : PlanInteraction
		where C : InteractionConnector, new()
	{
		StopCurrentPlan();
		
		if (other == null)
		{
			// This overload searches a wider 10-unit radius and keeps only partners that pass the
			// condition.
			PlanController[] available = FindAvailableController(10f, this.transform.position, condition);
			if (available != null && available.Length > 0)
			{
				other = available[0];
			}
		}

		if (other != null)
		{
			PlanInteraction myPlan = StartNewPlan<T>(fromGuessIntention);
			PlanInteraction theirPlan = other.StartNewPlan<T>(fromGuessIntention);

			InteractionConnector connector = new C();
			connector.Init(myPlan, theirPlan);
			return true;
		}
		else
		{
			mSheepStateMachine.ForceState(gameObject.AddComponent<StateIdle>());
			return false;
		}
	}

	public void StartGuessIntention(TargetedItem<Item> planTarget = null)
	{
		//start guess intention depending on which item to choose
		if (planTarget != null)
		{
			//interupt current plan and observe this
			Plan plan = StartNewPlan<PlanGuessIntention>(true);
			// The target is assigned after AddComponent but before the plan's Start, so
			// ExecutePlan sees it.
			plan.targetedItem = planTarget;
		} 
		else
		{
			//start closest thing to check out
			//find a new target. 3 is the default value for search radius, we will not interrupt plans if nothing closer is found

			if(mSheep.attentionValue == null || !mSheep.attentionValue.IsImportant())
			{
				// Happy stars and wool growth take priority unless the sheep's attention value is
				// important.
				if (CheckHappyStar())
					return;

				if (CheckWoolGrowth())
					return;
			}

			TargetedItem<Item> targetedSphere = Item.FindClosest<Item>(MIN_SEARCH_RADIUS, this.transform.position, this);
			PlanController other = null;
			PlanController[] available = FindAvailableController(MIN_SEARCH_RADIUS, this.transform.position);
			if (available != null && available.Length > 0)
			{
				other = available[0];
			}
			
			// Squared distances are compared, and a missing candidate counts as the maximum float.
			// If both are present at equal distance, the partner is chosen.
			float itemDist = (targetedSphere != null && targetedSphere.targetObject != null ? (targetedSphere.targetObject.transform.position - this.transform.position).sqrMagnitude : System.Single.MaxValue);
			float otherDist = (other != null ? (other.transform.position - this.transform.position).sqrMagnitude : System.Single.MaxValue);
			
			// When neither an item nor a partner is near, the sheep is given a delay and forced
			// idle.
			if (targetedSphere == null || targetedSphere.targetObject == null)
			{
				if (other == null)
				{
					WaitSomeTime();
					mSheepStateMachine.ForceState(gameObject.AddComponent<StateIdle>());
					return;
				}
			}
			
			if (itemDist < otherDist)
			{
				//interupt current plan and observe this
				Plan plan = StartNewPlan<PlanGuessIntention>(true);
				plan.targetedItem = targetedSphere;
			}
			else
			{
				// Love needs both sheep below -50 and different genders; otherwise the two sheep
				// talk.
				if (CheckLoveValue(other) && CheckLoveValue(this) && CheckGender(other, mSheep.gender))
				{
					StartNewInteractionPlan<PlanMakeLove, MakeLoveConnector>(other, true);
				} else
				{
					StartNewInteractionPlan<PlanTalkToSheep, TalkToSheepConnector>(other, true);
				}
			}
		}
	}

	/// <summary>
	/// interrupts the current plan and handles that item
	/// </summary>
	public void InterruptPlan(TargetedItem<Item> newTarget)
	{
		if (newTarget == null)
		{
			return;
		}

		//just to be sure that we are not just about to start a new plan
		if (mCurrentPlan != null && mCurrentPlan is PlanGuessIntention && mCurrentPlan.targetedItem.targetObject != null && mCurrentPlan.targetedItem.targetObject == newTarget.targetObject)
		{
			return;
		}

		StopCurrentPlan();
     	StartGuessIntention(newTarget);



	}

	/// <summary>
	/// Removes the paused plan
	/// </summary>
	public void RemovePausedPlan()
	{
		if (mPausedPlan != null)
		{
			mPausedPlan.DestroyPlan();
			Destroy(mPausedPlan);
			mPausedPlan = null;
		}
	}

	/// <summary>
	/// interrupts the current plan and starts the new plan
	/// </summary>
	public void InterruptPlan(System.Type newPlan)
	{
		if (newPlan == null)
		{
			return;
		}

		StopCurrentPlan();
		// StartNewPlanWithState stops the current plan again, which then finds nothing left to
		// stop.
		StartNewPlanWithState(newPlan);
	}
	
	public bool IsAvailable()
	{
		ISheepState current = mSheepStateMachine.GetCurrentState();
		// A sheep with a paused plan is never offered as a partner.
		if (mPausedPlan == null)
		{
			if (current == null || (current != null && current.CanBeAborted(ISheepState.AbortType.kAbortByState)))
			{
				return true;
			}
		}
		return false;
	}
	
	public PlanController[] FindAvailableController(float radius, Vector3 startingPoint)
	{
		return FindAvailableController(radius, startingPoint, null);
	}
	
	public PlanController[] FindAvailableController(float radius, Vector3 startingPoint, System.Func<PlanController, bool> condition)
	{
		List<Helper.ObjectWithSqrDistance<PlanController>> sortedList = new List<Helper.ObjectWithSqrDistance<PlanController>>();
		
		List<FlockSheep> sheepList = GlobalGameObjects.FlockManager.mSheeps;
		for (int i = 0; i < sheepList.Count; ++i)
		{
			float distSqr = (sheepList[i].transform.position - startingPoint).sqrMagnitude;
			// Comparing squared values avoids a square root; for a radius of 3, a sheep counts
			// only if its squared distance is under 9.
			if (distSqr < radius * radius)
			{
				PlanController pc = sheepList[i].GetComponent<PlanController>();
				if (pc != null && pc != this && pc.IsAvailable())
				{
					if (condition == null || condition(pc))
					{
						bool inserted = false;
						// This is an insertion sort by squared distance, nearest first. The strict
						// comparison keeps sheep at equal distances in flock order.
						for (int j = 0; j < sortedList.Count && !inserted; ++j)
						{
							if (distSqr < sortedList[j].distSqr)
							{
								sortedList.Insert(j, new Helper.ObjectWithSqrDistance<PlanController>(distSqr, pc));
								inserted = true;
							}
						}
						
						if (!inserted)
						{
							sortedList.Add(new Helper.ObjectWithSqrDistance<PlanController>(distSqr, pc));
						}
					}
				}
			}
		}
		
		// When nothing matches, an empty array is returned rather than null.
		PlanController[] planControllerList = new PlanController[sortedList.Count];
		for (int i = 0; i < sortedList.Count; ++i)
		{
			planControllerList[i] = sortedList[i].obj;
		}
		return planControllerList;
	}

	public bool CheckLoveValue(PlanController pc)
	{
		// This reads the love value of the given controller's sheep, not of this sheep.
		return (pc.mSheep.love.value < -50f);
	}
	
	public bool CheckGender(PlanController pc, FlockSheep.SheepGender gender)
	{
		return (pc.mSheep.gender != gender);
	}

	public void forceHappyStar()
	{
		// A zero timer makes the next CheckHappyStar due, and a mood of 100 is set on the sheep as
		// well.
		mHappyStarSpawnTimer = 0;
		if(mSheep != null)
		{
			mSheep.mood = 100f;
		}
	}
	#endregion

	#region IPoolable implementation
	
	public void OnActivated()
	{
	}
	
	public void OnDeactivated()
	{
		// A pooled sheep drops its plan and ends its state when it is deactivated.
		StopCurrentPlan();
	}

	public void OnCreated()
	{
		mSheepStateMachine = GetComponent<SheepStateMachine>();
		mSheepMover = GetComponent<SheepMover>();
		mSheep = GetComponent<FlockSheep>();
		mAnimController = GetComponent<BaseAnimationController>();
		mInputHandler = GetComponent<InputHandler>();

        searchRadius = MIN_SEARCH_RADIUS;

		// The first plan is picked only after an initial WaitSomeTime delay.
		WaitSomeTime();
	}
	
	public int GetPoolPriority()
	{
		return (int)PoolController.ePoolPersistence.kSceneObjectsHighPriority;
	}
	
	#endregion
	
	
	#region IItemUser implementation
	public Vector3 GetPosition()
	{
		return gameObject.transform.position;
	}
	
	public Vector3 GetOffset(Item item)
	{
		return item.GetOffset(mAnimController.isBaby);
	}
	
	public Vector3 GetSize()
	{
		return mInputHandler.colliderSize;
	}
	#endregion
}
