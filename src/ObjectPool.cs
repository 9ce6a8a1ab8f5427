/*
 * Keeps pre-built, idle instances of every registered ObjectType so game code can take one out
 * with GetObject and hand it back with PoolObject instead of instantiating and destroying each
 * time. Initialize drives Init as a state machine, one step per call: it registers each type with
 * its prefab names, builds the roots and dictionaries, then fills the pools in time-sliced batches
 * through CreateObjectPools. ReloadObjectPool and RemovedUnusedObjects walk the same types with
 * the same stored dictionary enumerator. Handed-out objects are listed per type in
 * mObjectsInPasture for counting, and IPoolable components get OnCreated, OnActivated and
 * OnDeactivated calls in priority order as objects move in and out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text.RegularExpressions;

/// <summary>
/// Object Pool.
/// Initialize(...) needs to be called before GetObject(...) or PoolObject
/// </summary>
public class ObjectPool
{
	/// <summary>
	/// Time budget per call of CreateObjectPools and DestroyUnusedObjects; once a walk has run
	/// longer than this after finishing a type, it stops and reports partial progress.
	/// </summary>
	private const float MAX_TIME_TO_LOAD_PER_FRAME = 0.1f; //in seconds
	
	/// <summary>
	/// Steps of Init in the order it walks them; each call runs one step and moves mLoadingState to
	/// the next, except kCreateObjects, which repeats until every type is processed.
	/// </summary>
	private enum LoadingState
	{
		kNone = 0,
		kLoadPrefabs_01,
		kLoadPrefabs_02,		
		kInitDictionaries,
		kCreateObjects,
		kFinalize,
		kLoaded
	}
	private LoadingState mLoadingState = LoadingState.kNone;
	/// <summary>
	/// Maps a lowercased word of a type name to its holder Transform under mRoot, filled lazily by
	/// GetParentForType; every kProp type shares the key "prop".
	/// </summary>
	private Dictionary<string, Transform> mParents = null;
	private GameObject mRoot = null;
	/// <summary>
	/// Registry of every type: prefab names, instances per variation, save component type and load
	/// requirement. Registration uses Dictionary.Add, so keys are unique, and entries stay fixed
	/// after kLoadPrefabs_02 so the stored enumerator remains valid.
	/// </summary>
	private Dictionary<ObjectType, TypeToPrefab> mObjectTypeToPrefab = null;	
	/// <summary>
	/// Idle instances per type, one queue per variation, indexed like the prefab list. A null array
	/// means the type is not loaded, which GetObject reports and PoolObject answers by destroying
	/// the object.
	/// </summary>
	private Dictionary<ObjectType, Queue<GameObject>[]> mObjectPools = null;
	/// <summary>
	/// Objects currently handed out and counted, per type; a list is created for each registered
	/// type at registration, so lookups by a registered type do not miss.
	/// </summary>
	private Dictionary<ObjectType, List<GameObject>> mObjectsInPasture = null;
	/// <summary>
	/// Parent of idle instances, which are also moved to (100, 100, 100).
	/// </summary>
	private GameObject mDisabledRoot;
	/// <summary>
	/// Cursor shared by CreateObjectPools and DestroyUnusedObjects so a walk can resume on the next
	/// frame. Dictionary enumerators are structs, so it is advanced through this field; a local
	/// copy would lose its position between calls.
	/// </summary>
	private Dictionary<ObjectType, TypeToPrefab>.Enumerator mDictenumerator;
	/// <summary>
	/// Number of types the current walk has passed; divided by the type count to give progress,
	/// e.g. 30 of 120 types gives 0.25.
	/// </summary>
	private int mDictIndex;
	/// <summary>
	/// Static, so it outlives the instance; set at kFinalize and cleared by Reset. While it is
	/// true, Initialize returns 1 without running a step.
	/// </summary>
	public static bool isInitialized = false;
	
	/// <summary>
	/// Equality comparer for the ObjectType-keyed dictionaries: compares values directly and hashes
	/// by the underlying int, so kPropTree hashes to 18.
	/// </summary>
	public class ObjectTypeComparer : IEqualityComparer<ObjectType>
	{
		public bool Equals (ObjectType x, ObjectType y)
		{
			return x == y;
		}
		
		public int GetHashCode(ObjectType x)
		{
			return (int)x;
		}
	}
	
	/// <summary>
	/// Reload job returned by ReloadObjectPool. Its constructor rewinds the shared cursor, so the
	/// walk restarts at the first type; it must not run alongside RemovedUnusedObjects, which moves
	/// the same cursor.
	/// </summary>
	private class AsyncOperation_ReloadObjectPool : AsyncLoadOperation 
	{
        private ObjectPool mObjectPool;
        
        public AsyncOperation_ReloadObjectPool(ObjectPool objectPool)
        {
            mObjectPool = objectPool;
            mObjectPool.mDictenumerator = mObjectPool.mObjectTypeToPrefab.GetEnumerator();
            mObjectPool.mDictIndex = 0;
        }
        
        /// <summary>
        /// Runs one time-sliced CreateObjectPools walk per frame and maps it onto 0 to 0.8 of
        /// progress, then unloads unused assets for the last 0.2. Example: a walk at 0.5 reports
        /// 0.4; the unload at 0.5 reports 0.9.
        /// </summary>
        public override IEnumerator Update()
        {
            float methodProgress = 0.0f;
            while(methodProgress < 1.0f)
            {
                methodProgress = mObjectPool.CreateObjectPools();
                progress =  methodProgress * 0.8f;
                yield return null;
            }
            
            // GameObject.Destroy takes effect after the current frame, so waiting two frames lets
            // destroyed instances go before UnloadUnusedAssets looks for assets nothing
            // references.
            yield return null;
            yield return null;
            
            AsyncOperation asyncOperation = Resources.UnloadUnusedAssets();
            while (!asyncOperation.isDone)
            {
                progress = 0.8f + asyncOperation.progress * 0.2f;
                yield return null;
            }
            progress = 1.0f;
        }
    }
	
	/// <summary>
	/// Private, so the single instance comes only from GetInstance.
	/// </summary>
	private ObjectPool()
	{
	}
	private static ObjectPool instance = null;
	/// <summary>
	/// Creates the shared pool on first call; after Reset sets instance to null, the next call
	/// builds a fresh pool that starts again at kNone.
	/// </summary>
	public static ObjectPool GetInstance()
	{
		if(instance == null)
		{
			instance = new ObjectPool ();
		}
		return instance;
	}

	/// <summary>
	/// Adopts SaveGameObjectPool objects already present in the scene: each one not yet initialized
	/// gets OnCreated then OnActivated, is marked initialized so a later call skips it, and has its
	/// height adjusted. Needs mObjectsInPasture, which exists from the kLoadPrefabs_01 step on.
	/// These objects are not put into a queue here; they reach one only through PoolObject.
	/// </summary>
	public void ProcessStartObjects()
	{
		SaveGameObjectPool[] objects = GameObject.FindObjectsOfType<SaveGameObjectPool>();
		for(int i=0; i < objects.Length; i++)
		{
			if(objects[i].isInitialized)
				continue;
			
			InitializeObject(objects[i].gameObject);
			Activate(objects[i].gameObject);
			SaveGameObjectPool obj = objects[i];
			obj.SetInitialized();
			PlaceableObject placeableObject = obj.GetComponent<PlaceableObject>();
			if(placeableObject != null)
			{
				placeableObject.AdjustHeight();
			}
			// keep it to add it to total counts
			var pastureLimitCheck = obj.GetComponent<PastureLimitCheck>();
			// Objects flagged outside the pasture are still set up above but left out of the
			// pasture list, so GetObjectCount does not count them.
			if (pastureLimitCheck != null && pastureLimitCheck.isOutsidePasture)
			{
				continue;
			}
			mObjectsInPasture[objects[i].type].Add(objects[i].gameObject);
		}
	}
	
	/// <summary>
	/// Initialize the object pool. If the object pool has already been initialized this method won't do anything.
	/// </summary>
	/// <returns>Loading progress</returns>
	/// <param name="loadInstant">Load all in one frame if true</param>
	public float Initialize(bool loadInstant)
	{
		if(isInitialized)
		{
			return 1.0f;
		}
		
		// With loadInstant, Init is called until it reports 1, so every step, including all of
		// pool creation, runs in this one call regardless of the time budget.
		if (loadInstant)
		{
			float progress = 0f;
			while (progress < 1f)
			{
				progress = Init ();
			}
			return 1f;
		}
		
		// Otherwise one step runs per call and the caller keeps calling until 1 is returned.
		// Reported progress goes 0, 0.1, 0.2, 0.4, then 0.4 to 0.95 during pool creation, then 1.
		return Init ();
	}
	
	/// <summary>
	/// Runs the step named by mLoadingState, advances the state and returns overall progress
	/// between 0 and 1.
	/// </summary>
	private float Init()
	{
		Type saveGamePoolType = typeof(SaveGameObjectPoolGlobal);
		Type saveGameSpecificPoolType = typeof(SaveGameObjectPoolSpecific);
		switch(mLoadingState)
		{
		// The first call only advances the state, so the first reported progress is 0.
		case LoadingState.kNone:
		{
			mLoadingState = LoadingState.kLoadPrefabs_01;
			return 0f;
		}
		case LoadingState.kLoadPrefabs_01:
		{	
			//================ POOL CONFIGURATION HERE ================
			mObjectTypeToPrefab = new Dictionary<ObjectType, TypeToPrefab>(new ObjectTypeComparer());
			// Created here rather than in kInitDictionaries because each registration call below
			// also adds an empty pasture list for its type.
			mObjectsInPasture = new Dictionary<ObjectType, List<GameObject>>(new ObjectTypeComparer());
			
			// One requirement object is shared by all farm-only types; those types are pooled only
			// while the current environment is kFarm.
			var farmEnvOnly = new PoolLoadByEnvironmentRequirement(Environments.kFarm);
			
			//loads the consumable prefabs
			AddPrefabFromAssetBundle(ObjectType.kConsumableGrass, 1, saveGameSpecificPoolType,"prefabs",
			                         "prefGrass_01",
			                         "prefGrass_02",
			                         "prefGrass_03",
			                         "prefGrass_04");
			
			// Arguments are type, idle instances per variation, save component type, bundle name,
			// then asset names; the order of names fixes the variation indices, so for grass above
			// "prefGrass_03" is variation 2.
			AddPrefabFromAssetBundle(ObjectType.kPuddlePuddle, 1, saveGameSpecificPoolType,"prefabs",
			                         "prefPuddle");
			
			AddPrefabFromAssetBundle(ObjectType.kConsumableClover, 1, saveGameSpecificPoolType,"prefabs",
			                         "prefClover_01",
			                         "prefClover_02",
			                         "prefClover_03",
			                         "prefClover_04");
			
			AddPrefabFromAssetBundle(ObjectType.kConsumableFlower, 1, saveGameSpecificPoolType,"prefabs",
			                         "prefFlower_01",  
			                         "prefFlower_02");
			
			AddPrefabFromAssetBundle(ObjectType.kConsumableMushroom, 1, saveGameSpecificPoolType,"prefabs",
			                         "prefMushroom_01",
			                         "prefMushroom_02",
			                         "prefMushroom_03");
			
			AddPrefabFromAssetBundle(ObjectType.kConsumableHerb, 1, saveGameSpecificPoolType,"prefabs",
			                         "prefHerb_01",
			                         "prefHerb_02",
			                         "prefHerb_03",
			                         "prefHerb_04");
			

			//loads the adult sheep prefab
			AddPrefabFromAssetBundle(ObjectType.kSheepAdult,1,saveGamePoolType,"prefabs",
			                         "prefab_sheep_man");
			
			//loads the baby sheep prefab
			AddPrefabFromAssetBundle(ObjectType.kSheepBaby,1,saveGamePoolType,"prefabs",
			                         "prefab_sheep_baby");
			
			//loads the lightning_sheep prefabs
			AddPrefabFromAssetBundle(ObjectType.kSheepLightning,1,saveGameSpecificPoolType,"prefabs",
			                         "prefab_sheep_man_flashed");
			
			//loads the cloud prefab
			AddPrefabFromAssetBundle(ObjectType.kCloudCloud,1,saveGameSpecificPoolType,"prefabs",
			                         "Cloud");
			
			//loads the toy prefabs
			AddPrefabFromAssetBundle(ObjectType.kPropTrampoline,1,saveGameSpecificPoolType,"prefabs",
			                         "prefTrampolineDecay");
			
			AddPrefabFromAssetBundle(ObjectType.kPropSwing, 1, saveGameSpecificPoolType,"prefabs",
			                         "prefSwingDecay");
			
			AddPrefabFromAssetBundle(ObjectType.kPropSeesaw,1,saveGameSpecificPoolType,"prefabs",
			                         "prefSeeSawDecay");
			
			//load campfire prefab
			AddPrefabFromAssetBundle(ObjectType.kPropCampfire,1,saveGameSpecificPoolType,"prefabs",
			                         "prefFireDecay");
			
			//load stove prefab
			AddPrefabFromAssetBundle(ObjectType.kPropStove,1,saveGameSpecificPoolType,"prefabs",
			                         "pref_stove");
			
			//load appletree prefab
			AddPrefabFromAssetBundle(ObjectType.kPropAppleTree,1,saveGameSpecificPoolType, "prefabs",
			                         "prefTreeDecay_appletree");
			
			AddPrefabFromAssetBundle(ObjectType.kPropBananaTree,1,saveGameSpecificPoolType, "prefabs",
			                         "prefTreeDecay_bananatree");
			
			//load blackberrybush prefab
			AddPrefabFromAssetBundle(ObjectType.kPropBlackberryBush,1,saveGameSpecificPoolType, "prefabs",
			                         "prefBlackberryBush");
			
			//loads the blackberry bush bag prefab
			AddPrefabFromAssetBundle(ObjectType.kPropBlackberryBushBag,1,saveGameSpecificPoolType, "prefabs",
			                         "prefBlackberryBushBag");
			
			//loads the blackberry bush seedling prefab
			AddPrefabFromAssetBundle(ObjectType.kPropBlackberryBushSeedling,1,saveGameSpecificPoolType, "prefabs",
			                         "prefBlackberryBushSeedling");
			
			//====== Special Global load the obstacle prefabs ========
			AddPrefabFromAssetBundle(ObjectType.kPropTree, 1, saveGameSpecificPoolType, "prefabs",
			                         "prefTreeDecay_001",
			                         "prefTreeDecay_002",
			                         "prefTreeDecay_003",
			                         "prefTreeDecay_004",
			                         "prefTreeDecay_005");
			
			//load fence prefab
			AddPrefabFromAssetBundle(ObjectType.kPropFence,1,saveGameSpecificPoolType,"prefabs",
			                         "prefFenceComplete");
			
			//load ramp prefab
			AddPrefabFromAssetBundle(ObjectType.kPropRamp,1,saveGameSpecificPoolType,"prefabs",
			                         "prefRamp");
			
			//load stone prefabs
			AddPrefabFromAssetBundle(ObjectType.kPropStone,1,saveGameSpecificPoolType,"prefabs",
			                         "prefStoneComplete");
			
			//load seedling prefabs
			AddPrefabFromAssetBundle(ObjectType.kPropTreeSeedling,1,saveGameSpecificPoolType, "prefabs",
			                         "prefTreeSeedling");
			
			AddPrefabFromAssetBundle(ObjectType.kConsumableGrassSeedling,1,saveGameSpecificPoolType, "prefabs",
			                         "prefGrassSeedling");
			
			//load conifer seedling prefab
			AddPrefabFromAssetBundle(ObjectType.kPropConiferSeedling,1,saveGameSpecificPoolType, "prefabs",
			                         "prefConiferSeedling");
			
			//load conifer prefab
			AddPrefabFromAssetBundle(ObjectType.kPropConifer,1,saveGameSpecificPoolType, "prefabs",
			                         "pref_conifer_01");
			
			AddPrefabFromAssetBundle(ObjectType.kPropConiferBag,1,saveGameSpecificPoolType, "prefabs",
			                         "prefConiferBag");
			
			AddPrefabFromAssetBundle(ObjectType.kConsumableFlowerSeedling,1,saveGameSpecificPoolType, "prefabs", 
			                         "prefFlowerSeedling",
			                         "prefFlowerSeedlingBig");
			
			AddPrefabFromAssetBundle(ObjectType.kConsumableHerbSeedling, 1, saveGameSpecificPoolType, "prefabs", "prefHerbSeedling");
			
			//load appletree seedling prefab
			AddPrefabFromAssetBundle(ObjectType.kPropAppleTreeSeedling,1,saveGameSpecificPoolType, "prefabs",
			                         "prefAppleTreeSeedling");
			
			AddPrefabFromAssetBundle(ObjectType.kPropBananaTreeSeedling,1,saveGameSpecificPoolType, "prefabs",
			                         "prefBananaTreeSeedling");
			
			AddPrefabFromAssetBundle(ObjectType.kPropAppleTreeBag,1, saveGameSpecificPoolType, "prefabs",
			                         "prefAppleTreeBag");

			AddPrefabFromAssetBundle(ObjectType.kPropBananaTreeBag,1, saveGameSpecificPoolType, "prefabs",
			                         "prefBananaTreeBag");
			
			AddPrefabFromAssetBundle(ObjectType.kPropTreeBag,1, saveGameSpecificPoolType, "prefabs",
			                         "prefTreeBag");
			
			AddPrefabFromAssetBundle(ObjectType.kPropGrassBag,1, saveGameSpecificPoolType, "prefabs",
			                         "prefGrassBag");
			
			AddPrefabFromAssetBundle(ObjectType.kPropFlowerBag,1, saveGameSpecificPoolType, "prefabs",
			                         "prefFlowerBag");
			
			AddPrefabFromAssetBundle(ObjectType.kPropHerbBag,1, saveGameSpecificPoolType, "prefabs",
			                         "prefHerbBag");
			
			//load sheep shop
			AddPrefabFromAssetBundle(ObjectType.kSheepShop, 1, saveGameSpecificPoolType,"prefabs",
			                         "prefBuySheep");
			
			//load the exp bubble prefab
			AddPrefabFromAssetBundle(ObjectType.kDefaultExpBubble, 1, saveGameSpecificPoolType,"prefabs",
			                         "prefExpBubble");
			
			/////////// load the resource prefabs
			AddPrefabFromAssetBundle(ObjectType.kDefaultResourceGem, 1, saveGameSpecificPoolType,"prefabs",
			                         "GemResource");
			
			AddPrefabFromAssetBundle(ObjectType.kDefaultResourceStar, 1, saveGameSpecificPoolType,"prefabs",
			                         "StarResource");
			
			AddPrefabFromAssetBundle(ObjectType.kDefaultResourcePetal, 1, saveGameSpecificPoolType,"prefabs",
			                         "PetalResource");
			
			AddPrefabFromAssetBundle(ObjectType.kDefaultResourceWood, 1, saveGameSpecificPoolType,"prefabs",
			                         "WoodResource");
			
			AddPrefabFromAssetBundle(ObjectType.kDefaultResourceWool, 1, saveGameSpecificPoolType,"prefabs",
			                         "WoolResource");
			
			AddPrefabFromAssetBundle(ObjectType.kDefaultResourceStarFlying, 1, saveGameSpecificPoolType,"prefabs",
			                         "prefabHappyStar");
			
			AddPrefabFromAssetBundle(ObjectType.kPropWell, 1, saveGameSpecificPoolType,"prefabs",
			                         "prefWellDecay");

			AddPrefabFromAssetBundle(ObjectType.kDefaultWaterBucket, 1, saveGameSpecificPoolType,"prefabs",
			                         "prefBucket");
			
			//load the hit feedback particle prefab
			AddPrefabFromAssetBundle(ObjectType.kParticleHitFeedback, 1, saveGameSpecificPoolType,"particles",
			                         "prefabFeedbackParticle");
			
			AddPrefabFromAssetBundle(ObjectType.kParticleHitFeedbackNegative, 1, saveGameSpecificPoolType,"particles",
			                         "prefabFeedbackNegativeParticle");
			
			//load goblet particle
			AddPrefabFromAssetBundle(ObjectType.kParticleGoblet, 1, saveGameSpecificPoolType,"prefabs",
			                         "pref_goblet");
			
			//load sheep dying
			AddPrefabFromAssetBundle(ObjectType.kSheepDying, 1, saveGameSpecificPoolType,"prefabs", 
			                         "prefab_sheep_man_die");
			
			//load brokenbarrel prefab
			AddPrefabFromAssetBundle(ObjectType.kPropBrokenBarrel,1,saveGameSpecificPoolType,"prefabs",
			                         "prefBrokenBarrelComplete");
			
			//load barrow prefab
			AddPrefabFromAssetBundle(ObjectType.kPropBarrow,1,saveGameSpecificPoolType,farmEnvOnly,"prefabs",
			                         "pref_barrow");
			
			//load birdhouse prefab
			AddPrefabFromAssetBundle(ObjectType.kPropBirdhouse,1, saveGameSpecificPoolType, farmEnvOnly,"prefabs",
			                         "pref_birdhouse");
			
			//load brokenwheel prefab
			AddPrefabFromAssetBundle(ObjectType.kPropBrokenWheel,1, saveGameSpecificPoolType, farmEnvOnly,"prefabs",
			                         "pref_brokenwheel");
			
			AddPrefabFromAssetBundle(ObjectType.kPropHeylevers,1, saveGameSpecificPoolType, farmEnvOnly,"prefabs",
			                         "pref_heylevers");
			
			AddPrefabFromAssetBundle(ObjectType.kPropPinwheel,1,saveGameSpecificPoolType, farmEnvOnly,"prefabs",
			                         "pref_pinwheel");
			
			AddPrefabFromAssetBundle(ObjectType.kPropScarecrow,1, saveGameSpecificPoolType, farmEnvOnly,"prefabs",
			                         "pref_scarecrow");
			
			mLoadingState = LoadingState.kLoadPrefabs_02;
			return MAX_TIME_TO_LOAD_PER_FRAME; //dont calculate based on current time difference with previous load so that
			//DictIndex can be used
		}
		case LoadingState.kLoadPrefabs_02:
		{
			// Requirement objects for the pirate, wild-west and winter environments; types using
			// them are loaded only while that environment is current.
			var pirateEnvOnly 	= new PoolLoadByEnvironmentRequirement(Environments.kPirate);
			var westernEnvOnly 	= new PoolLoadByEnvironmentRequirement(Environments.kWildWest);
			var winterEnvOnly 	= new PoolLoadByEnvironmentRequirement(Environments.kWinter);
			
			//load bottle prefab
			AddPrefabFromAssetBundle(ObjectType.kPropBottle,1,saveGameSpecificPoolType,pirateEnvOnly,"prefabs",
			                         "bottle");
			
			AddPrefabFromAssetBundle(ObjectType.kPropSteeringWheel,1, saveGameSpecificPoolType,pirateEnvOnly,"prefabs",
			                         "steering wheel");
			
			AddPrefabFromAssetBundle(ObjectType.kPropFigurehead,1,saveGameSpecificPoolType,pirateEnvOnly,"prefabs",
			                         "figurehead");
			
			AddPrefabFromAssetBundle(ObjectType.kPropBarrel,1,saveGameSpecificPoolType,pirateEnvOnly, "prefabs",
			                         "BarrelComplete");
			
			AddPrefabFromAssetBundle(ObjectType.kPropSaber,1,saveGameSpecificPoolType,pirateEnvOnly, "prefabs",
			                         "SaberComplete");
			
			AddPrefabFromAssetBundle(ObjectType.kPropAxe,1,saveGameSpecificPoolType,westernEnvOnly,"prefabs",
			                         "pref_axe");
			
			AddPrefabFromAssetBundle(ObjectType.kPropGold,1,saveGameSpecificPoolType,westernEnvOnly,"prefabs",
			                         "pref_gold");
			
			AddPrefabFromAssetBundle(ObjectType.kPropLamp,1,saveGameSpecificPoolType,westernEnvOnly,"prefabs",
			                         "pref_lamp");
			
			AddPrefabFromAssetBundle(ObjectType.kPropStake,1,saveGameSpecificPoolType,westernEnvOnly,"prefabs",
			                         "pref_stake");
			
			AddPrefabFromAssetBundle(ObjectType.kPropSkeleton, 1, saveGameSpecificPoolType,westernEnvOnly, "prefabs",
			                         "prefSkeletonComplete");
			
			AddPrefabFromAssetBundle(ObjectType.kPropSkull, 1, saveGameSpecificPoolType, westernEnvOnly,"prefabs",
			                         "prefSkullComplete");
			
			AddPrefabFromAssetBundle(ObjectType.kPropCactus,1, saveGameSpecificPoolType, westernEnvOnly,"prefabs",
			                         "cacti");
			
			AddPrefabFromAssetBundle(ObjectType.kPropLeather,1,saveGameSpecificPoolType, westernEnvOnly, "prefabs",
			                         "prefLeatherComplete");
			
			AddPrefabFromAssetBundle(ObjectType.kPropSaddle,1,saveGameSpecificPoolType, westernEnvOnly,"prefabs",
			                         "pref_saddle");
			
			AddPrefabFromAssetBundle(ObjectType.kPropBottles,1, saveGameSpecificPoolType, westernEnvOnly,"prefabs",
			                         "pref_bottles");
			
			AddPrefabFromAssetBundle(ObjectType.kPropCactusSeedling,1,saveGameSpecificPoolType, westernEnvOnly,"prefabs",
			                         "prefCactusSeedling");
			
			AddPrefabFromAssetBundle(ObjectType.kPropCactusSeedlingBag,1,saveGameSpecificPoolType, westernEnvOnly,"prefabs",
			                         "prefCactusBag");
			
			AddPrefabFromAssetBundle(ObjectType.kPropAnchor, 1, saveGameSpecificPoolType, pirateEnvOnly, "prefabs", 
			                         "anker");
			
			//load balloon prefabs
			AddPrefabFromAssetBundle(ObjectType.kBalloonTutorial, 1, saveGamePoolType, "prefabs",
			                         "Tutorial_Balloon");

            AddPrefabFromAssetBundle(ObjectType.kBalloonChallenge, 1, saveGamePoolType, "prefabs",
                "Challenge_Balloon_01");

            //load heart
            AddPrefabFromAssetBundle(ObjectType.kSheepHeart, 1, saveGameSpecificPoolType, "prefabs",
			                         "prefab_heart_love");
			
			AddPrefabFromAssetBundle(ObjectType.kSheepTrampoline, 1, saveGameSpecificPoolType, "prefabs",
			                         "prefab_sheep_man_salto", "prefab_sheep_baby_salto");
			
			//load treasure prefab
			AddPrefabFromAssetBundle(ObjectType.kPropTreasure,1,saveGameSpecificPoolType, pirateEnvOnly, "prefabs",
			                         "pref_treasure");
			
			AddPrefabFromAssetBundle(ObjectType.kPropFishTrap,1,saveGameSpecificPoolType, pirateEnvOnly, "prefabs",
			                         "pref_fishtrap");
			
			AddPrefabFromAssetBundle(ObjectType.kPropBottleShip,1,saveGameSpecificPoolType, pirateEnvOnly, "prefabs",
			                         "pref_bottleship");
			
			AddPrefabFromAssetBundle(ObjectType.kPropReeling, 1, saveGameSpecificPoolType, pirateEnvOnly, "prefabs",
			                         "pref_reeling_complete");
			
			AddPrefabFromAssetBundle(ObjectType.kPropParrot, 1, saveGameSpecificPoolType, pirateEnvOnly, "prefabs",
			                         "pref_parrot");
			
			AddPrefabFromAssetBundle(ObjectType.kBalloonChallengeGem,1,saveGamePoolType, "prefabs",
			                         "Gem_Challenge_Balloon");

            AddPrefabFromAssetBundle(ObjectType.kBalloonChallengeItem, 1, saveGamePoolType, "prefabs",
                "Item_Challenge_Balloon");

            AddPrefabFromAssetBundle(ObjectType.kPropTombstone, 1, saveGameSpecificPoolType,"prefabs",
			                "pref_tombstone_normal_01",
			                "pref_tombstone_normal_02",
			                "pref_tombstone_normal_03",
			                "pref_tombstone_normal_04");
			
			AddPrefabFromAssetBundle(ObjectType.kPropTombstoneSpecial, 1, saveGameSpecificPoolType,"prefabs",
			                "pref_tombstone_special_01",
			                "pref_tombstone_special_02",
			                "pref_tombstone_special_03",
			                "pref_tombstone_special_04",
			                "pref_tombstone_special_05");
			
			AddPrefabFromAssetBundle(ObjectType.kConsumableWateringCan, 1, saveGameSpecificPoolType,"particles", "prefab_watercan_fx");
			
			// load Resurrection beam
			AddPrefabFromAssetBundle(ObjectType.kPropResurrection, 1, saveGameSpecificPoolType,"prefabs", "pref_ResurrectionBeam");
			
			// tumbleweed
			AddPrefabFromAssetBundle(ObjectType.kPropTumbleweed,1, saveGameSpecificPoolType, westernEnvOnly, "prefabs",
			                         "pref_tumbleweed");
			
			// load rewarded video balloon
			AddPrefabFromAssetBundle(ObjectType.kRewardedVideoBalloon, 1, saveGamePoolType,"prefabs", "Rewarded_Video_Balloon");
			
			// fruits
			AddPrefabFromAssetBundle(ObjectType.kFruitApple, 5, saveGameSpecificPoolType, "prefabs", "prefApple");
			// Each fruit type starts with 5 idle instances, so five can be handed out before
			// GetObject has to instantiate another.
			AddPrefabFromAssetBundle(ObjectType.kFruitBanana, 5, saveGameSpecificPoolType, "prefabs", "prefBanana");
			AddPrefabFromAssetBundle(ObjectType.kFruitBlackberry, 5, saveGameSpecificPoolType, "prefabs", "prefBlackBerry");
			
			// load winter prefabs
			AddPrefabFromAssetBundle(ObjectType.kSheepSnowball, 3, saveGameSpecificPoolType, winterEnvOnly, "prefabs",
			                         "prefab_snowball_big", "prefab_snowball_small");
			
			// 16 idle limiters are built up front; kSheepSnowball above has 3 per variation, 6 in
			// all across its two asset names.
			AddPrefabFromAssetBundle(ObjectType.kPropPastureLimitter,16,saveGameSpecificPoolType,"prefabs","prefStoneLimitter");
			AddPrefabFromAssetBundle(ObjectType.kPropIncreasePastureSign,1,saveGameSpecificPoolType,"prefabs","IncreasePastureSign");
			
			AddPrefabFromAssetBundle(ObjectType.kSheepSnowballPopoutParticle, 1, saveGameSpecificPoolType, winterEnvOnly,
			                         "particles", "Snow_fx_01");
			AddPrefabFromAssetBundle(ObjectType.kSheepSnowballRollParticle, 1, saveGameSpecificPoolType, winterEnvOnly,
			                         "particles", "snow_roll_particle");
			
			AddPrefabFromAssetBundle(ObjectType.kPropIceSculpture, 1, saveGameSpecificPoolType, winterEnvOnly, "prefabs",
			                         "pref_ice_sculptures");
			
			AddPrefabFromAssetBundle(ObjectType.kPropSki, 1, saveGameSpecificPoolType, winterEnvOnly, "prefabs", "pref_ski");
			AddPrefabFromAssetBundle(ObjectType.kPropSingingSanta, 1, saveGameSpecificPoolType, winterEnvOnly, "prefabs", "pref_santa");
			AddPrefabFromAssetBundle(ObjectType.kPropStreetLight, 1, saveGameSpecificPoolType, winterEnvOnly, "prefabs", "pref_streetlights");
			AddPrefabFromAssetBundle(ObjectType.kPropIlluminatedSheep, 1, saveGameSpecificPoolType, winterEnvOnly, "prefabs", "pref_lightdeko");
			
			//load cloud particle prefab
			AddPrefabFromAssetBundle(ObjectType.kCloudParticle, 3, saveGameSpecificPoolType,"particles_variants", "prefCloudParticle");
			
			// load sheep dust particle
			AddPrefabFromAssetBundle(ObjectType.kSheepDustParticle, 2, saveGameSpecificPoolType,"particles", "dustParticle_sheep", "dustParticle_baby");
			
			// load sledge
			AddPrefabFromAssetBundle(ObjectType.kPropSledge, 1, saveGameSpecificPoolType, winterEnvOnly, "prefabs", "pref_sledge");
			
			// menu scene
			AddPrefabFromAssetBundle(ObjectType.kPropMenuGrass, 4, saveGameSpecificPoolType,"prefabs", "prefab_grass_MainMenu");
			
			// sheep baby birth!
			AddPrefabFromAssetBundle(ObjectType.kSheepBabyBirth, 1, saveGamePoolType, "prefabs", "prefab_sheep_baby_birth");
			
			// goblet particle
			AddPrefabFromAssetBundle(ObjectType.kSheepGobletParticle, 5, saveGameSpecificPoolType,"particles", "prefabSheepGobletParticle");
			
			// easter eggs
			AddPrefabFromAssetBundle(ObjectType.kPropEasterEgg, 1, saveGameSpecificPoolType, "prefabs", "prefEasterEgg");
			
			// egg break particle
			AddPrefabFromAssetBundle(ObjectType.kEggBreakParticle, 1, saveGameSpecificPoolType, "particles", "EggBreakParticle");
			
			//load bigger bunny tree
			AddPrefabFromAssetBundle(ObjectType.kPropBunnyTree,1,saveGameSpecificPoolType, "prefabs",
			                         "pref_tree_bunny");
			
			AddPrefabFromAssetBundle(ObjectType.kPropEasterBasket, 1,saveGameSpecificPoolType,"prefabs",
                "pref_basket_complete");
			
			AddPrefabFromAssetBundle(ObjectType.kPropEasterIslandStatue,1,saveGameSpecificPoolType, "prefabs",
                "pref_statue_easter_island");
			
			AddPrefabFromAssetBundle(ObjectType.kPropFabergeEgg,1,saveGameSpecificPoolType, "prefabs",
                "pref_faberge");
			
			AddPrefabFromAssetBundle(ObjectType.kPropFountainOfYouth, 1,saveGameSpecificPoolType,"prefabs",
                "pref_fountain");
			
			AddPrefabFromAssetBundle(ObjectType.kPropMapPiece, 1, saveGameSpecificPoolType, "prefabs", "prefMapPiece");

			AddPrefabFromAssetBundle(ObjectType.kPropMenuSheep, 3, saveGameSpecificPoolType, "prefabs", "prefab_sheep_man_MainMenu");
			AddPrefabFromAssetBundle(ObjectType.kPropMenuCloud, 10, saveGameSpecificPoolType, "prefabs", "prefab_cloud_MainMenu");

			AddPrefabFromAssetBundle(ObjectType.kBalloonSocialQuest, 1, saveGamePoolType, "prefabs", "Social_Quest_Balloon");
			// Check if all types have at least one variation
			if (mObjectTypeToPrefab.Values.Where(x => x.GetVariationCount() == 0).Count() > 0)
			{
				List<ObjectType> invalidPaths = mObjectTypeToPrefab.Where(x => x.Value.GetVariationCount() == 0).Select(x => x.Key).ToList();
				string invalidString = string.Empty;
				for (int i = 0; i < invalidPaths.Count; i++)
				{
					invalidString += "\n" + invalidPaths[i].ToString();
				}
				throw new MissingComponentException("Make sure all objecttypes are adding at least one prefab path!\n" + invalidString);
			}
			
			mLoadingState = LoadingState.kInitDictionaries;
			return 0.2f;
		}
		// Builds the two root GameObjects and the group and pool dictionaries, and rewinds the
		// shared cursor to the first type for kCreateObjects.
		case LoadingState.kInitDictionaries:
		{
			//root GameObject
			mDisabledRoot = new GameObject("disabled_gameObjects");
			
			mRoot = new GameObject("pooled_objects");
			
			mParents = new Dictionary<string, Transform>();
			
			mObjectPools = new Dictionary<ObjectType, Queue<GameObject>[]>(new ObjectTypeComparer());
			
			mDictenumerator = mObjectTypeToPrefab.GetEnumerator();
			mDictIndex = 0;
			
			mLoadingState = LoadingState.kCreateObjects;
			return 0.4f;
		}
		// Runs one time-sliced walk per call and maps its fraction into 0.4 to 0.95; e.g. a walk
		// at 0.5 reports 0.4 + 0.275 = 0.675. The state moves to kFinalize only once the walk
		// reports 1.
		case LoadingState.kCreateObjects:
		{
            float methodProgress = 0.0f;
			if(methodProgress < 1.0f)
            {
                methodProgress = CreateObjectPools();
                if (methodProgress >= 1.0f)
                {
                    mLoadingState = LoadingState.kFinalize;
                }
            }

            return 0.4f + (0.55f * (methodProgress));
		}
		// Marks the pool ready; from now on Initialize returns 1 without calling Init.
		case LoadingState.kFinalize:
		{
			mLoadingState = LoadingState.kLoaded;

			isInitialized = true;
			return 1f;
		}
		// kLoaded and any unlisted state land here and report 0.
		default:
		{
			Debug.LogWarning ("Undefined loading step in ObjectPool!");
			return 0f;
		}
		}
	}

    /// <summary>
    /// Resources-based registration without a load requirement; paths are later loaded through
    /// Resources.Load.
    /// </summary>
    private void AddPrefabFromResources(ObjectType objectType, int instances, Type saveGameType, params string[] paths)
	{
		AddPrefabFromResources(objectType, instances, saveGameType, null, paths);
	}


    /// <summary>
    /// Dictionary.Add throws on a type registered twice, so each ObjectType can appear in only one
    /// registration call.
    /// </summary>
    private void AddPrefabFromResources(ObjectType objectType, int instances, Type saveGameType, PoolLoadRequirement requirement, params string[] paths)
	{
		mObjectTypeToPrefab.Add(objectType, new ResourceTypeToPrefab(saveGameType, instances, requirement, paths));
		mObjectsInPasture.Add(objectType, new List<GameObject>());
	}

	/// <summary>
	/// Registration without a load requirement, so the type loads whenever GlobalGameObjects.Config
	/// exists.
	/// </summary>
	private void AddPrefabFromAssetBundle(ObjectType objectType, int instances, Type saveGameType, string assetBundleName, params string[] assetNames)
	{
		AddPrefabFromAssetBundle(objectType, instances, saveGameType, null, assetBundleName, assetNames);
	}
	
	/// <summary>
	/// Adds the registry entry and an empty pasture list for one type; prefabs are not loaded here
	/// but later by AddObject.
	/// </summary>
	private void AddPrefabFromAssetBundle(ObjectType objectType, int instances, Type saveGameType, PoolLoadRequirement requirement, string assetBundleName, params string[] assetNames)
	{
		mObjectTypeToPrefab.Add(objectType, new AssetBundleTypeToPrefab(saveGameType, instances, requirement, assetBundleName, assetNames));
		mObjectsInPasture.Add(objectType, new List<GameObject>());
	}
	
	/// <summary>
	/// Returns a job the caller must drive; the cursor is rewound as soon as this is called, and
	/// the dictionaries from kInitDictionaries must already exist.
	/// </summary>
	public AsyncLoadOperation ReloadObjectPool()
	{
		return new AsyncOperation_ReloadObjectPool(this);
	}

	/// <summary>
	/// Walks types from the shared cursor and brings each pool in line with its requirement:
	/// rebuild when the bundle changed, build when it should be loaded, otherwise destroy. It stops
	/// after the type that pushes elapsed time past the budget, so one large type can overrun it,
	/// and returns the fraction done; the next call resumes at the following type.
	/// </summary>
	float CreateObjectPools()
    {
        float startTime = Time.realtimeSinceStartup;

		while (mDictenumerator.MoveNext())
		{
			var pair = mDictenumerator.Current;
			// Types seen for the first time get a null entry so AddObject and DestroyObject can
			// index mObjectPools without a missing-key exception.
			if (!mObjectPools.ContainsKey(pair.Key))
				mObjectPools.Add(pair.Key, null);

			// AddObject does nothing for a type whose queues already exist, so a loaded type is
			// rebuilt only after DestroyObject has cleared it.
			if (mObjectTypeToPrefab[pair.Key].ShouldBeReloaded())
			{
				DestroyObject(pair.Key);
				AddObject(pair.Key);
			}
			else if (mObjectTypeToPrefab[pair.Key].ShouldBeLoaded())
			{
				AddObject(pair.Key);
			}
			else
			{
				// Types whose requirement fails lose their idle instances and prefab references;
				// handed-out instances stay in the scene.
				DestroyObject(pair.Key);
			}

            mDictIndex++;
            if (Time.realtimeSinceStartup > startTime + MAX_TIME_TO_LOAD_PER_FRAME)
                return ((float) mDictIndex / (float)mObjectTypeToPrefab.Count);
        }
		// Reached when the cursor is exhausted, where mDictIndex equals the type count and the
		// result is 1.
		return ((float) mDictIndex / (float)mObjectTypeToPrefab.Count);
    }

	/// <summary>
	/// Coroutine that only tears down types no longer needed or needing a rebuild, one time slice
	/// per frame, then requests an unload of unused assets without waiting for it. It rewinds the
	/// same cursor as the reload job.
	/// </summary>
	public IEnumerator RemovedUnusedObjects()
    {
        mDictenumerator = mObjectTypeToPrefab.GetEnumerator();
        mDictIndex = 0;

        float progress = 0f;
        while (progress < 1f)
        {
            progress = DestroyUnusedObjects();
            yield return null;
        }
        
        yield return null;
        yield return null;
        Resources.UnloadUnusedAssets();
    }
    
    /// <summary>
    /// Same time slicing and progress as CreateObjectPools, but never builds a pool; types that
    /// should stay loaded and need no rebuild are left untouched.
    /// </summary>
    private float DestroyUnusedObjects()
    {
        float startTime = Time.realtimeSinceStartup;
		while (mDictenumerator.MoveNext())
		{
			var pair = mDictenumerator.Current;
			if (!mObjectPools.ContainsKey(pair.Key))
				mObjectPools.Add(pair.Key, null);

			if (!mObjectTypeToPrefab[pair.Key].ShouldBeLoaded() || mObjectTypeToPrefab[pair.Key].ShouldBeReloaded())
			{
				DestroyObject(pair.Key);
			}
            
            mDictIndex++;
            if (Time.realtimeSinceStartup > startTime + MAX_TIME_TO_LOAD_PER_FRAME)
                return ((float) mDictIndex / (float)mObjectTypeToPrefab.Count);
        }
        
        return ((float) mDictIndex / (float)mObjectTypeToPrefab.Count);
    }

    /// <summary>
    /// Builds a type's pool only when it has none: loads its prefabs, then fills one queue per
    /// variation with instancesToLoad instances parked under mDisabledRoot. Example: kSheepSnowball
    /// has 2 names and 3 instances, so 6 objects are created. If LoadPrefabs throws, the entry
    /// stays null.
    /// </summary>
    private void AddObject(ObjectType objectType)
    {
		if (mObjectPools[objectType] == null)
        {
			mObjectTypeToPrefab[objectType].LoadPrefabs();
			int variationCount = mObjectTypeToPrefab[objectType].GetVariationCount();
			mObjectPools[objectType] = new Queue<GameObject>[variationCount];
			for(int variation = 0; variation < variationCount; variation++)
			{
				int instances = mObjectTypeToPrefab[objectType].instancesToLoad;
				mObjectPools[objectType][variation] = new Queue<GameObject>(instances);
				// The queue was just created, so the loop starts at 0 and creates exactly
				// instancesToLoad objects.
				for(int j = mObjectPools[objectType][variation].Count; j < instances; j++)
				{
					GameObject go = CreateObject(objectType, variation);
					mObjectPools[objectType][variation].Enqueue(go);
					go.transform.parent = mDisabledRoot.transform;
				}
			}
        }
    }

    /// <summary>
    /// Destroys only the idle instances in the type's queues, drops its prefab references and sets
    /// the pool to null. Handed-out objects stay alive and in the pasture list; when pooled later
    /// they are destroyed because the pool is null. The type's key must already exist in
    /// mObjectPools.
    /// </summary>
    private void DestroyObject (ObjectType objectType)
    {
		if (mObjectPools[objectType] != null)
        {
			for (int i = 0; i < mObjectPools[objectType].Length; i++)
			{
				while (mObjectPools[objectType][i].Count > 0)
				{
					GameObject obj = mObjectPools[objectType][i].Dequeue();
					GameObject.Destroy(obj);
				}
			}
        }

		mObjectTypeToPrefab[objectType].UnloadPrefabs();
		mObjectPools[objectType] = null;
	}
	
	/// <summary>
	/// Instantiates one variation at the origin with the prefab's rotation, runs OnCreated on its
	/// IPoolable components while still active, then deactivates it and parks it at (100, 100,
	/// 100). The type's save component is added with save off; saveGameType must derive from
	/// SaveGameObjectPool or the cast yields null.
	/// </summary>
	private GameObject CreateObject(ObjectType type, int variation)
	{
		GameObject prefab = mObjectTypeToPrefab[type].prefabs[variation];
		if (prefab == null)
		{
			Debug.Log ("Prefab variation " + variation + " for type " + type + " is null.");
		}
		GameObject go = (GameObject)GameObject.Instantiate (prefab, Constant.Vector3.zero, Constant.Quaternion.identity);
		go.transform.eulerAngles = prefab.transform.rotation.eulerAngles;
		
		InitializeObject (go);
		
		//deactivate gameobject immediately and move them out of sight when max_instances is reached
		go.SetActive (false);
		go.transform.position = Constant.Vector3.one * 100f;

		SaveGameObjectPool sgop = go.AddComponent(mObjectTypeToPrefab[type].saveGameType) as SaveGameObjectPool;
		sgop.type = type;
		sgop.variation = variation;
		sgop.save = false;
		
		sgop.SetInitialized ();
		
		return go;
	}

	/// <summary>
	/// Hands out an instance of type t: reuses an idle one from the variant's queue, or
	/// instantiates a new one when the queue is empty, so the pool grows past instancesToLoad on
	/// demand. Requires Init to have passed kInitDictionaries, since mParents and mObjectPools are
	/// used.
	/// </summary>
	public GameObject GetObject(ObjectType t, int variant = 0, bool randomVariant = false, bool intoPasture = true, Vector3? position = null, Quaternion? rotation = null)
    {
		if (randomVariant)
		{
			// Random.Range with ints excludes the upper bound, so a type with 4 names yields
			// variants 0 to 3.
			variant = UnityEngine.Random.Range(0, mObjectTypeToPrefab[t].GetVariationCount());
		}
		
		// A variant past the last name is logged and replaced by 0, e.g. variant 5 of a 4-name
		// type becomes 0.
		if (variant >= mObjectTypeToPrefab[t].GetVariationCount())
		{
			Debug.Log ("Trying to access element " + variant + " of object \"" + t + "\", but the object only has " + mObjectTypeToPrefab[t].GetVariationCount() + " elements!");
			variant = 0;
		}
		
		GameObject go = null;
		
		// Null means the type is not loaded, for example an environment-only type while another
		// environment is current; the caller receives null and must handle it.
		if (mObjectPools[t] == null)
		{
			Environments e = GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
			Debug.LogError("Tried to load object type: " + t + " (" + variant + ") in environment: " + e + ", but the list is null");
			return null;
		}
		
		if (mObjectPools[t][variant].Count > 0)
		{
			go = mObjectPools[t][variant].Dequeue();
		}
		else
		{
			go = null;
		}
		
		if (go == null)
		{
			go = CreateObject(t, variant);
		}
		else
		{
			// Deactivate disabled every MonoBehaviour of a returned object, so they are switched
			// back on here; newly created objects keep their prefab's enabled states.
			foreach (var mb in go.GetComponentsInChildren<MonoBehaviour>())
			{
				mb.enabled = true;
			}
			foreach(var col in go.GetComponentsInChildren<Collider>())
			{
                col.enabled = true;
			}
		}
		
		// Position and rotation are set before parenting; assigning transform.parent keeps the
		// world placement, so the given values hold.
		if (position != null)
		go.transform.position = position.Value;
		if (rotation != null)
		go.transform.rotation = rotation.Value;

		go.transform.parent = GetParentForType(t);
        go.SetActive(true);
		
		SaveGameObjectPool sgop = go.GetComponent<SaveGameObjectPool>();
		
		// isDirty is set on every hand-out below, so an instance leaving the queue a second time
		// has its IResetable components reset before activation.
		if (sgop.isDirty)
		{
			Reset(go);
		}
		
		// OnActivated runs after Reset, highest pool priority first.
		Activate(go);

		sgop.save = true;
		sgop.isDirty = true;
		
		// Only counted objects join the pasture list; removing an uncounted one later through
		// PoolObject has no effect, since List.Remove just returns false when the item is absent.
		if (intoPasture)
		{
			mObjectsInPasture[t].Add(go);
		}

		return go;
    }

	/// <summary>
	/// Returns the group holder for a type, named by the first capitalised word after the leading
	/// character of the enum name, lowercased. Example: kPropTree captures "Prop", so every kProp
	/// type shares one holder "prop" under mRoot, and kFruitApple goes to "fruit". Holders are
	/// created on first use; when nothing is captured the prefix stays empty and mRoot itself is
	/// returned.
	/// </summary>
	private Transform GetParentForType(ObjectType type)
	{
		// create parent gameobjects for all different types
		// which are sorted by their second word
		// kPropTree ==> root/prop/tree(parent for all trees)
		GroupCollection gc = Regex.Match(type.ToString(), ".{1}([A-Z]{1}[a-z]+).*").Groups;
		string prefix = string.Empty;
		if (gc.Count >= 2)
		{
			prefix = gc[1].ToString();
			prefix = prefix.ToLower();
		}
		
		Transform parentTransform = mRoot.transform;
		if (!prefix.Equals(string.Empty))
		{
			if (!mParents.ContainsKey(prefix))
			{
				mParents[prefix] = new GameObject(prefix).transform;
				mParents[prefix].parent = mRoot.transform;
			}
			
			parentTransform = mParents[prefix];
		}
		return parentTransform;
	}

	/// <summary>
	/// Returns an instance to its queue: drops it from the pasture list when fromPasture, turns its
	/// save flag off, enqueues it and then runs Deactivate. The Contains check scans the whole
	/// queue.
	/// </summary>
	public void PoolObject(GameObject go, ObjectType type, int variant = 0, bool fromPasture = true)
	{
		// Null, or an object already in its queue, is ignored, so pooling twice does not enqueue a
		// duplicate. The variant must match the one the object was created with.
		// A type without a pool cannot queue the object, so it is destroyed as DestroyObject
		// does with pooled instances.
		if (go != null && mObjectPools[type] == null)
		{
			if (fromPasture)
			{
				mObjectsInPasture[type].Remove(go);
			}
			GameObject.Destroy(go);
			return;
		}
		if (go == null || mObjectPools[type][variant].Contains (go))
		{
			return;
		}
		
		if (fromPasture)
		{
			mObjectsInPasture[type].Remove(go);
		}
		
		var saveGamePool = go.GetComponent<SaveGameObjectPool>();
		saveGamePool.save = false;
		
		mObjectPools[type][variant].Enqueue(go);
		Deactivate (go);
	}
	
	/// <summary>
	/// Pools an object by the type and variation stored on its SaveGameObjectPool component, so
	/// callers need not know them; objects without that component are destroyed instead.
	/// </summary>
	public void TryToPoolObject(GameObject poolableObject, bool fromPasture = true)
	{
		var saveGamePool = poolableObject.GetComponent<SaveGameObjectPool>();
		
		if (saveGamePool != null)
		{
			PoolObject(poolableObject, saveGamePool.type, saveGamePool.variation, fromPasture);
		}
		else
		{
			Debug.Log ("Object could not be pooled: " + poolableObject.name);
			GameObject.Destroy(poolableObject);
		}
	}
	
	//poolt all SaveGameObjects of the type <T>
	public void PoolAllObjects<T>() where T : SaveGameObjectPool
	{
		T[] saveGameObjects = GameObject.FindObjectsOfType<T>();
		for (int i = 0; i < saveGameObjects.Length; i++)
		{
			// True for every registered type, because registration adds a pasture list for each
			// one.
			bool fromPasture = mObjectsInPasture.ContainsKey (saveGameObjects[i].type);
			
			PoolObject (saveGameObjects[i].gameObject, saveGameObjects[i].type, saveGameObjects[i].variation, fromPasture);
		}
	}

	/// <summary>
	/// Starts counting an object that was handed out with intoPasture false or adopted from the
	/// scene; adding the same object again only logs a warning.
	/// </summary>
	public void AddObjectToObjectsInPasture(GameObject go, ObjectType type)
	{
		if (mObjectsInPasture [type].Contains (go))
		{
			Debug.LogWarning ("Object is already in the pasture: " + go.name);
		}
		else
		{
			mObjectsInPasture [type].Add(go);
		}
	}
	
	//get number of active objects of a type
	public int GetObjectCount(ObjectType type)
	{
		// Once the pool exists, a type that was never registered throws KeyNotFoundException here.
		return mObjectsInPasture != null ? mObjectsInPasture[type].Count : 0; // none before the pool is loaded
	}

	/// <summary>
	/// Returns the dictionary's own list, so changes made by the caller alter the counts; null
	/// comes back before registration has run and, with a warning, for an unregistered type.
	/// </summary>
	public List<GameObject> GetObjectsInPasture(ObjectType type)
	{
		List<GameObject> result = null;
		if (mObjectsInPasture != null && !mObjectsInPasture.TryGetValue(type, out result))
		{
			Debug.LogWarning ("type not found: " + type);
		}
		
		return result;
	}
	
	/// <summary>
	/// Counts registered names, so it works before prefabs are loaded and for types not loaded in
	/// the current environment.
	/// </summary>
	public int GetVariationCount(ObjectType type)
	{
		return mObjectTypeToPrefab[type].GetVariationCount();
	}
	
	/// <summary>
	/// Calls Reset on every IResetable component of the object and its active children.
	/// </summary>
	private void Reset(GameObject go)
	{
		var components = go.GetComponentsInChildren<Component>().Where(x => x is IResetable);
		
		foreach (IResetable reset in components)
		{
			reset.Reset();
		}
	}

	/// <summary>
	/// Calls OnCreated on every IPoolable component once per instance, at creation or when
	/// ProcessStartObjects adopts a scene object.
	/// </summary>
	private void InitializeObject(GameObject go)
	{
		var components = go.GetComponentsInChildren<Component>().Where(x => x is IPoolable);
		
		foreach (IPoolable poolable in components)
		{
			poolable.OnCreated();
		}
	}
	
	/// <summary>
	/// Highest GetPoolPriority first; e.g. priorities 5, 1, 3 are activated as 5, 3, 1. Equal
	/// priorities have no fixed order, since List.Sort is not stable.
	/// </summary>
	private void Activate(GameObject go)
	{
		var poolables = go.GetComponentsInChildren<Component>().Where(x => x is IPoolable).Select(x => x as IPoolable).ToList();
		poolables.Sort(SortPoolableDESC);
		for (int i = 0; i < poolables.Count; i++)
		{
			poolables[i].OnActivated();
		}
	}
	
	/// <summary>
	/// Reverses Activate's order, lowest priority first, so 1, 3, 5 for the example there. The
	/// object stays active in the hierarchy; it is hidden by moving it under mDisabledRoot at (100,
	/// 100, 100) and disabling its scripts, which GetObject turns back on.
	/// </summary>
	private void Deactivate(GameObject go)
	{
		var poolables = go.GetComponentsInChildren<Component>().Where(x => x is IPoolable).Select(x => x as IPoolable).ToList();
		poolables.Sort(SortPoolableASC);
		for (int i = 0; i < poolables.Count; i++)
		{
			poolables[i].OnDeactivated();
		}
		
		//reset position and parent
		go.transform.parent = mDisabledRoot.transform;
		go.transform.position = Constant.Vector3.one * 100f;
		
		//reset monobehaviours
		var monos = go.GetComponentsInChildren<MonoBehaviour>();
		for (int i = 0; i < monos.Length; i++)
		{
			monos[i].enabled = false;
			monos[i].StopAllCoroutines();
			
			// Input handlers release any held inputs so none stay captured while the object sits
			// idle.
			InputHandler input = monos[i] as InputHandler;
			if (input != null)
			{
				input.ReleaseAllInputs(false);
			}
		}
	}
	
	/// <summary>
	/// Drops all registries and the singleton so the next GetInstance starts from kNone. The root
	/// GameObjects and their children are only dereferenced, not destroyed. Expects
	/// kInitDictionaries to have run, since mParents and mObjectPools are cleared.
	/// </summary>
	public void Reset()
	{
		mRoot = null;
		mDisabledRoot = null;
		
		mParents.Clear();
		mObjectTypeToPrefab.Clear();
		mObjectPools.Clear();
		mObjectsInPasture.Clear();

		instance = null;
		isInitialized = false;
	}
	
	/// <summary>
	/// Ascending comparer for List.Sort: -1 when a has the lower priority, 1 when it has the
	/// higher, 0 when equal.
	/// </summary>
	public static int SortPoolableASC(IPoolable a, IPoolable b)
	{
		int prioA = a.GetPoolPriority();
		int prioB = b.GetPoolPriority();
		if (prioA == prioB)
		{
			return 0;
		}
		else
		{
			return prioA > prioB ? 1 : -1;
		}
	}
	
	/// <summary>
	/// Descending mirror of SortPoolableASC: the operand with the higher priority sorts first.
	/// </summary>
	public static int SortPoolableDESC(IPoolable a, IPoolable b)
	{
		int prioA = a.GetPoolPriority();
		int prioB = b.GetPoolPriority();
		if (prioA == prioB)
		{
			return 0;
		}
		else
		{
			return prioA < prioB ? 1 : -1;
		}
	}

	/// <summary>
	/// Pool keys. Members up to kSheepDying have explicit values; each later member takes the
	/// previous value plus one, so kPropBananaTree is 40 and kPropBananaTreeBag 41, and inserting a
	/// member among them shifts every value after it, including the hash codes from
	/// ObjectTypeComparer.
	/// </summary>
	public enum ObjectType
	{
		[Path("None")] kNone = 0,
		
		[Path("Consumable/Grass")] kConsumableGrass = 1,
		[Path("Consumable/Flower")] kConsumableFlower = 2,
		[Path("Consumable/Mushroom")] kConsumableMushroom = 3,
		[Path("Consumable/Herb")] kConsumableHerb = 4,
		[Path("Consumable/Clover")] kConsumableClover = 5,
		
		[Path("Puddle/Puddle")] kPuddlePuddle = 6,
		
		[Path("Sheep/Adult")] kSheepAdult = 7,
		[Path("Sheep/Baby")] kSheepBaby = 8,
		[Path("Sheep/Lightning")] kSheepLightning = 9,
		[Path("Sheep/Shop")] kSheepShop = 10,
		
		[Path("Cloud/Cloud")] kCloudCloud = 11,
		
		// toys
		[Path("Prop/Toy/Trampoline")] kPropTrampoline = 12,
		[Path("Prop/Toy/Swing")] kPropSwing = 13,
		[Path("Prop/Toy/Seesaw")] kPropSeesaw = 14,
		
		// props
		[Path("Prop/Global/Campfire")] kPropCampfire = 15,
		[Path("Prop/Global/Stone")] kPropStone = 16,
		[Path("Prop/Global/Fence")] kPropFence = 17,
		[Path("Prop/Global/Tree")] kPropTree = 18,
		[Path("Prop/Global/AppleTree")] kPropAppleTree = 19,
		
		[Path("Consumable/Seedling/Grass")] kConsumableGrassSeedling = 20,
		[Path("Consumable/Seedling/Flower")] kConsumableFlowerSeedling = 21,
		[Path("Consumable/Seedling/Herb")] kConsumableHerbSeedling = 22,
		[Path("Prop/Seedling/Tree")] kPropTreeSeedling = 23,
		[Path("Prop/Seedling/AppleTree")] kPropAppleTreeSeedling = 24,
		
		[Path("Consumable/Seedling/Bag/Grass")] kPropGrassBag = 25,
		[Path("Consumable/Seedling/Bag/Flower")] kPropFlowerBag = 26,
		[Path("Consumable/Seedling/Bag/Herb")] kPropHerbBag = 27,
		[Path("Prop/Seedling/Bag/Tree")] kPropTreeBag = 28,
		[Path("Prop/Seedling/Bag/AppleTree")] kPropAppleTreeBag = 29,
		
		// exp bubble
		[Path("Default/ExpBubble")] kDefaultExpBubble = 30,
		[Path("Resource/Gem")] kDefaultResourceGem = 31,
		[Path("Resource/HappyStar")] kDefaultResourceStar = 32,
		[Path("Resource/Petal")] kDefaultResourcePetal = 33,
		[Path("Resource/Wood")] kDefaultResourceWood = 34,
		[Path("Resource/Wool")] kDefaultResourceWool = 35,
		
		// well
		[Path("Prop/Global/Well")] kPropWell = 36,
		
		[Path("Consumable/WaterBucket")] kDefaultWaterBucket = 37,
		
		// particle
		[Path("Particle/Feedback/HitPositive")] kParticleHitFeedback = 38,
		
		[Path("Sheep/Dying")] kSheepDying = 39,
		
		// cont : props
		[Path("Prop/Global/BananaTree")] kPropBananaTree,
		[Path("Prop/Seedling/Bag/BananaTree")] kPropBananaTreeBag,
		[Path("Prop/Seedling/BananaTree")] kPropBananaTreeSeedling,
		[Path("Prop/Global/BlackBerryBush")] kPropBlackberryBush,
		[Path("Prop/Farm/Barrow")] kPropBarrow,
		[Path("Prop/Farm/Birdhouse")] kPropBirdhouse,
		[Path("Prop/Farm/Axe")] kPropAxe,
		[Path("Prop/Farm/Barrel")] kPropBarrel,
		[Path("Prop/Pirate/Bottle")] kPropBottle,
		[Path("Prop/Global/BrokenBarrel")] kPropBrokenBarrel,
		[Path("Prop/Farm/BrokeWheel")] kPropBrokenWheel,
		[Path("Prop/Western/Cactus")] kPropCactus,
		[Path("Prop/Pirate/Figurehead")] kPropFigurehead,
		[Path("Prop/Western/Gold")] kPropGold,
		[Path("Prop/Farm/Heylevers")] kPropHeylevers,
		[Path("Prop/Farm/Pinwheel")] kPropPinwheel,
		[Path("Prop/Farm/Scarecrow")] kPropScarecrow,
		[Path("Prop/Western/Lamp")] kPropLamp,
		[Path("Prop/Western/Leather")] kPropLeather,
		[Path("Prop/Pirate/Saber")] kPropSaber,
		[Path("Prop/Western/Saddle")] kPropSaddle,
		[Path("Prop/Western/Skeleton")] kPropSkeleton,
		[Path("Prop/Western/Skull")] kPropSkull,
		[Path("Prop/Western/Stake")] kPropStake,
		[Path("Prop/Pirate/SteeringWheel")] kPropSteeringWheel,
		
		[Path("Prop/Seedling/Bag/BlackBerryBush")] kPropBlackberryBushBag,
		[Path("Prop/Seedling/BlackBerryBush")] kPropBlackberryBushSeedling,
		[Path("Prop/Pirate/Anchor")] kPropAnchor,
		[Path("Balloon/Tutorial")] kBalloonTutorial,
		[Path("Balloon/Challenge/Default")] kBalloonChallenge,
		
		[Path("Sheep/Heart")] kSheepHeart,
		[Path("Particle/Feedback/HitNegative")]  kParticleHitFeedbackNegative,
		
		[Path("Sheep/Trampoline")] kSheepTrampoline,
		[Path("Prop/Pirate/Treasure")] kPropTreasure,
		[Path("Prop/Pirate/FishTrap")] kPropFishTrap,
		[Path("Prop/Pirate/BottleShip")] kPropBottleShip,
		[Path("Prop/Pirate/Reeling")] kPropReeling,
		[Path("Prop/Pirate/Parrot")] kPropParrot,
		[Path("Balloon/Challenge/Gem")] kBalloonChallengeGem,
		[Path("Prop/Global/Tombstone")] kPropTombstone,
		[Path("Prop/Global/TombstoneSpecial")] kPropTombstoneSpecial,
		[Path("Prop/Global/WateringCan")] kConsumableWateringCan,
		[Path("Prop/Western/Bottles")] kPropBottles,
		
		// Resurrection
		[Path("Particle/Resurrection")] kPropResurrection,
		
		//western stuff
		[Path("Prop/Western/Tumbleweed")] kPropTumbleweed,
		
		// rewarded video
		[Path("Balloon/RewardedVideo")] kRewardedVideoBalloon,
		
		[Path("Prop/Seedling/Bag/Cactus")] kPropCactusSeedlingBag,
		[Path("Prop/Seedling/Cactus")] kPropCactusSeedling,
		
		// fruits
		[Path("Consumable/Fruit/Apple")] kFruitApple,
		[Path("Consumable/Fruit/Banana")] kFruitBanana,
		[Path("Consumable/Fruit/BlackBerry")] kFruitBlackberry,
		
		// conifer
		[Path("Prop/Seedling/Conifer")] kPropConiferSeedling,
		[Path("Prop/Global/Conifer")] kPropConifer,
		[Path("Prop/Seedling/Bag/Conifer")] kPropConiferBag,
		[Path("Prop/Toy/Ramp")] kPropRamp,
		[Path("Prop/Global/Stove")] kPropStove,
		
		// winter package
		[Path("Sheep/Snowball")] kSheepSnowball,
		[Path("Particle/Sheep/Snowball/Popout")] kSheepSnowballPopoutParticle,
		[Path("Particle/Sheep/Snowball/Roll")] kSheepSnowballRollParticle,

		// pasture limitter
		[Path("Prop/Global/PastureLimitter")] kPropPastureLimitter,
		[Path("Prop/Global/PastureSign")] kPropIncreasePastureSign,

		[Path("Prop/Winter/IceSculpture")] kPropIceSculpture,
		[Path("Prop/Winter/Ski")] kPropSki,
		
		[Path("Prop/Winter/Santa")] kPropSingingSanta,
		[Path("Prop/Winter/StreetLight")] kPropStreetLight,
		[Path("Prop/Winter/IlluminatedSheep")] kPropIlluminatedSheep,
		[Path("Particle/Cloud")] kCloudParticle,
		
		// sheep dust particles
		[Path("Particle/Sheep/Dust")] kSheepDustParticle,
		[Path("Prop/Winter/Sledge")] kPropSledge,
		
		//goblet
		[Path("Particle/Goblet")] kParticleGoblet,

		// additional menu characters
		[Path("Prop/Menu/Grass")] kPropMenuGrass,
		
		// baby birth celebration
		[Path("Sheep/BabyBirth")] kSheepBabyBirth,
		
		// particle
		[Path("Particle/Sheep/Goblet")] kSheepGobletParticle,
		
		[Path("Prop/EasterEgg")] kPropEasterEgg,
		
		[Path("Particle/EggBreak")] kEggBreakParticle,

		[Path("Prop/Easter/BunnyTree")] kPropBunnyTree,
		[Path("Prop/Easter/Basket")] kPropEasterBasket,
		[Path("Prop/Easter/EasterIslandStatue")] kPropEasterIslandStatue,
		[Path("Prop/Easter/FabergeEgg")] kPropFabergeEgg,
		[Path("Prop/Global/FountainOfYouth")] kPropFountainOfYouth,
		[Path("Prop/MapPiece")] kPropMapPiece,

		[Path("Prop/Menu/Sheep")] kPropMenuSheep,
		[Path("Prop/Menu/Cloud")] kPropMenuCloud,

		[Path("Balloon/SocialQuest")] kBalloonSocialQuest,
		
		[Path("Resource/HappyStar_Flying")] kDefaultResourceStarFlying,
		[Path("Balloon/Challenge/Item")] kBalloonChallengeItem,
	}
	
	/// <summary>
	/// Per-type registry entry: which save component to add, how many idle instances per variation,
	/// which requirement gates loading, and the loaded prefabs indexed by variation.
	/// </summary>
	private abstract class TypeToPrefab
	{
		public Type saveGameType;
		public List<GameObject> prefabs { get; private set; }
		public PoolLoadRequirement loadRequirement;
		public int instancesToLoad;
		/// <summary>
		/// Guards LoadPrefabs and UnloadPrefabs so repeated calls do nothing.
		/// </summary>
		protected bool mIsLoaded;
		
		/// <summary>
		/// Without GlobalGameObjects.Config nothing loads; with no requirement a type always loads;
		/// otherwise the requirement decides.
		/// </summary>
		public bool ShouldBeLoaded()
		{
			if (GlobalGameObjects.Config == null) return false;
			if (loadRequirement == null) return true;
			return loadRequirement.IsFulfilled();
		}
		
		/// <summary>
		/// Base entries never ask for a rebuild; only the asset bundle form can.
		/// </summary>
		public virtual bool ShouldBeReloaded()
		{
			return false;
		}
		
		public TypeToPrefab(Type _saveGameType, int _instancesToLoad, PoolLoadRequirement _loadRequirement)
		{
			saveGameType = _saveGameType;
			prefabs = new List<GameObject>();
			loadRequirement = _loadRequirement;
			instancesToLoad = _instancesToLoad;
			mIsLoaded = false;
		}
		
		public abstract void LoadPrefabs();
		public abstract void UnloadPrefabs();
		public abstract int GetVariationCount();
	}
	
	/// <summary>
	/// Entry whose prefabs come from Resources paths, one path per variation.
	/// </summary>
	private class ResourceTypeToPrefab : TypeToPrefab
	{
		public List<string> paths;
		
		public ResourceTypeToPrefab(Type _saveGameType, int _instancesToLoad, PoolLoadRequirement _loadRequirement, params string[] _paths) : base(_saveGameType, _instancesToLoad, _loadRequirement)
		{
			paths = new List<string>();
			
			for (int i = 0; i < _paths.Length; i++)
			{
				paths.Add(_paths[i]);
			}
		}
		
		public override int GetVariationCount()
		{
			return paths.Count;
		}
		
		/// <summary>
		/// Loads each path in order, so prefabs[i] is variation i; a path with no prefab throws
		/// MissingReferenceException naming it.
		/// </summary>
		public override void LoadPrefabs()
		{
			if (!mIsLoaded)
			{
				mIsLoaded = true;
				for (int i = 0; i < paths.Count; i++)
				{
					GameObject prefabe = Resources.Load<GameObject>(paths[i]);
					if (prefabe != null)
					{
						prefabs.Add (prefabe);
					}
					else
					{
						throw new MissingReferenceException("No prefab found at path: " + paths[i]);
					}
				}
			}
		}
		
		/// <summary>
		/// Forgets the prefab references so Resources.UnloadUnusedAssets can reclaim them once
		/// nothing else refers to them.
		/// </summary>
		public override void UnloadPrefabs()
		{
			if (mIsLoaded)
			{
				mIsLoaded = false;
				prefabs.Clear();
			}
		}
	}
	
	/// <summary>
	/// Entry whose prefabs come from one asset bundle, one asset name per variation, and which
	/// remembers the bundle variant it was loaded with.
	/// </summary>
	private class AssetBundleTypeToPrefab : TypeToPrefab
	{
		public string assetBundleName;
		public List<string> assetNames;
		private string mBundleVariantWhenLoaded = string.Empty;
		
		public AssetBundleTypeToPrefab(Type _saveGameType, int _instancesToLoad, PoolLoadRequirement _loadRequirement, string _assetBundleName, params string[] _assetNames) : base(_saveGameType, _instancesToLoad, _loadRequirement)
		{
			assetBundleName = _assetBundleName;
			assetNames = new List<string>();
			
			for (int i = 0; i < _assetNames.Length; i++)
			{
				assetNames.Add(_assetNames[i]);
			}
		}
		
		public override int GetVariationCount()
		{
			return assetNames.Count;
		}
		
		public override void LoadPrefabs()
		{
			if (!mIsLoaded)
			{
				mIsLoaded = true;
				// Recording the variant at load time lets ShouldBeReloaded detect a later variant
				// switch.
				mBundleVariantWhenLoaded = AssetBundleManager.instance.bundleVariant;
				for (int i = 0; i < assetNames.Count; i++)
				{
					GameObject prefab = AssetBundleManager.instance.GetAssetFromBundle<GameObject>(assetBundleName, assetNames[i]);
					if (prefab != null)
					{
						prefabs.Add (prefab);
					}
					else
					{
						throw new MissingReferenceException("No prefab found in assetBundle: " + assetBundleName + "/" + assetNames[i]);
					}
				}
			}
		}
		
		public override void UnloadPrefabs()
		{
			if (mIsLoaded)
			{
				mIsLoaded = false;
				prefabs.Clear();
			}
		}
		
		/// <summary>
		/// True only while loaded and while AssetBundleManager reports the bundle changed against
		/// the recorded variant; CreateObjectPools then destroys and rebuilds the pool.
		/// </summary>
		public override bool ShouldBeReloaded()
		{
			return mIsLoaded && AssetBundleManager.instance.BundleChanged(assetBundleName, mBundleVariantWhenLoaded);
		}
	}
	
	/// <summary>
	/// Condition that decides whether a type's pool should exist right now; checked for each type
	/// on every walk of CreateObjectPools and DestroyUnusedObjects.
	/// </summary>
	private abstract class PoolLoadRequirement
	{
		public abstract bool IsFulfilled();
	}
	
	private class PoolLoadByEnvironmentRequirement : PoolLoadRequirement
	{
		private Environments mEnvironment = Environments.kUndefined;
		public PoolLoadByEnvironmentRequirement(Environments environment)
		{
			mEnvironment = environment;
		}
		
		/// <summary>
		/// kUndefined always passes; without an environments manager nothing passes; otherwise only
		/// an exact match with the current environment does.
		/// </summary>
		public override bool IsFulfilled()
		{
			if (mEnvironment == Environments.kUndefined) return true;
			if (GlobalGameObjects.EnvironmentsManager == null) return false;
			return mEnvironment == GlobalGameObjects.EnvironmentsManager.CurrentEnvironment;
		}
	}
}
