/*
 * Ripens a tree's fruits one after another, drops a random ripe fruit as a pooled object when the
 * tree is tapped, and saves each fruit's harvest count. A single timer ripens one growing fruit
 * every timeToGrowFruit seconds, and while any fruit is ripe the input priority is raised so taps
 * reach the tree. The ItemSpawner stays paused while any fruit is not harvested and resumes once
 * all are. After a savegame load, fruit state comes from fruitHarvests and the spawner decision
 * waits until loading has finished.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FruitTree : MonoBehaviour, IActivatableOnTap, IPoolable, ISavegameSerializeable
{	
	public Fruit[]		fruits;
	public ObjectPool.ObjectType poolType;
	
	[SaveGameValue()]
	public List<int> fruitHarvests
	{
		get
		{
			List<int> harvests = new List<int>();
			
			for(int i = 0; i < fruits.Length; i++)
			{
				harvests.Add(fruits[i].GetNumHarvests());
			}
			
			return harvests;
		}
		
		set
		{				
			// Fruits beyond the saved list are reset to growing; extra saved entries are ignored.
			for (int i = 0; i < fruits.Length; i++)
			{
				if (i < value.Count)
				{
					fruits[i].Init(animateRendererParent, regrowFruit, value[i]);
				}
				else
				{
					fruits[i].Init(animateRendererParent, regrowFruit);
				}
			}
		}
	} 
    
	public float 		timeToGrowFruit			= 1.0f;
	public Vector3 		randomSpawnForceMin		= Constant.Vector3.zero;
	public Vector3 		randomSpawnForceMax		= Constant.Vector3.zero;
	
	public float		maxRotationWhenGrown	= 25.0f;
	
	ItemSpawner			mSpawner				= null;
	float 				mTimer					= 0.0f;
	
	bool 				mLoadedFromSavegame     = false;
	
	InputHandler 		mInputHandler;
	float 				mDefaultInputPriority;

	public bool 		animateRendererParent	= false;
	public bool 		regrowFruit				= false;
	#region MonoBehaviour
	IEnumerator InitOnLoadDelayed()
	{
		mSpawner = GetComponent<ItemSpawner>();
		// Paused at once, then kept paused after loading unless every fruit reads kHarvested.
		mSpawner.paused = true;
		
		// wait for savegame
		if (GlobalGameObjects.SaveGameManager != null)
		{
			while (!GlobalGameObjects.SaveGameManager.FinishedLoading())
			{
				yield return null;
			}
		}
		else
		{
			yield return null;
		}
		
		// reactivate spawning
		mSpawner.paused = false;
		for (int i = 0; i < fruits.Length; i++)
		{
			if (fruits[i].GetState() != Fruit.FruitState.kHarvested)
			{
				mSpawner.paused = true;
				break;
			}
		}
		
		yield break;
	}
	
	void Start()
	{
		mSpawner = GetComponent<ItemSpawner>();
		// OnLoad sets this flag; if it ran first, the fruits keep their loaded counts instead of
		// being reset.
		if (mLoadedFromSavegame == false)
		{
			InitFruits();
		}
		
		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
		if (activateOnTap != null)
		{
			activateOnTap.RegisterActivatable(this);
		}
		
		mInputHandler = GetComponent<InputHandler>();
		// Cached so SpawnFruit can restore it once no ripe fruit remains.
		mDefaultInputPriority = mInputHandler.GetPriority();
	}
	
	public void InitFruits()
	{
		for (int i = 0; i < fruits.Length; i++)
		{
			fruits[i].Init(animateRendererParent, regrowFruit);
		}

		// dont update spawner during init -> might animate twice
		if (mSpawner != null)
		{
			mSpawner.paused = true;
		}
	}
		
	void OnDestroy() 
	{ 
		ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
		if (activateOnTap != null)
		{
			activateOnTap.UnregisterActivatable(this);
		}
	}
	
	void Update() 
	{
		bool foundTile = false;
		for (int i = 0; i < fruits.Length; i++) 
		{
			// Only the first growing fruit advances the tree's single timer, so with
			// timeToGrowFruit 1.0 one fruit ripens per second however many are growing.
			if (!foundTile && fruits[i].GetState() == Fruit.FruitState.kGrowing)
			{
				foundTile = true;
				mTimer += Time.deltaTime;
				if (mTimer >= timeToGrowFruit)
				{
					// GrowFruit picks at random among all growing fruits, not necessarily fruit i.
					GrowFruit();
				}
			}
			else if (fruits[i].GetState() == Fruit.FruitState.kGrown)
			{
				fruits[i].UpdateAnimation(Time.deltaTime, animateRendererParent, maxRotationWhenGrown);
			}
		}
	}
	
	private void OnTapped(Vector3 screenPosition)
	{
		List<int> fruitList = GetFruitsWithState(Fruit.FruitState.kGrown);
		TreeDecayHandler decayHandler = GetComponent<TreeDecayHandler>();

		if (fruitList.Count > 0 && !decayHandler.isDecayed)
		{
			SpawnFruit(fruitList[Random.Range(0, fruitList.Count)]); 
		}

	}
	#endregion
	
	#region Fruits helper methods
	
	List<int> GetFruitsWithState(Fruit.FruitState state)
	{
		var fruitList = new List<int>();
		
		for (int i = 0; i < fruits.Length; i++) 
		{
			if (fruits[i].GetState() == state)
			{
				fruitList.Add(i);
			}
		}
		
		return fruitList;
	}
	
	#endregion
	
	// grows a fruit at a random position
	private void GrowFruit()
	{
		mTimer = 0.0f;
		
		var fruitList = GetFruitsWithState(Fruit.FruitState.kGrowing);
		// Never empty here, because Update only calls this after finding a growing fruit.
		int index = fruitList[Random.Range(0, fruitList.Count)];
		fruits[index].Grow(0.01f);
		
		// enable input
		mInputHandler.SetPriority(1000.0f);
	}

	private void SpawnFruit(int index)
	{
		Fruit fruit = fruits[index];
		int numHarvestsBefore = fruit.GetNumHarvests();
		// Harvest returns true only at maxAmount; with regrowFruit that fruit goes back to
		// growing, so allHarvested stays false and the spawner stays paused.
		bool didHarvest = fruit.Harvest(animateRendererParent, regrowFruit);
		if (didHarvest)
		{
			bool allHarvested = true;

			// enable spawner if needed
			for (int j = 0; j < fruits.Length; j++)
			{
				if (fruits[j].GetState() != Fruit.FruitState.kHarvested)
				{
					allHarvested = false;
					break;
				}
			}
	
			if (allHarvested && mSpawner != null)
			{
				mSpawner.paused = false;
			}
		}
	
		if(GetFruitsWithState(Fruit.FruitState.kGrown).Count == 0)
			mInputHandler.SetPriority(mDefaultInputPriority);
		
		// spawn the fruit object
		ObjectPool objectPool = ObjectPool.GetInstance();
		GameObject fruitObject = objectPool.GetObject(poolType, 0, false, true, fruit.position);
		fruitObject.transform.localScale = Vector3.one;
	
		// add offset and x-force
		PhysicObject physicalObject = fruitObject.GetComponent<PhysicObject>();
		if (physicalObject != null)
		{
			Vector3 treeCenter = transform.position;
			// take y into account
			float offsetnToCamera = (treeCenter.z - GlobalGameObjects.WorldConstraints.worldMin.y);
			if (offsetnToCamera < 3f)
				offsetnToCamera =  -1.5f - 0.5f * offsetnToCamera / 3f;
			else
				offsetnToCamera = Random.Range(-3.5f, -2f);
			
			// The x force range is split into one slice per harvest, chosen by the count before
			// this harvest: min.x -2, max.x 2 and maxAmount 4 give slices of 1, so the first pick
			// lies in -2 to -1 and the third in 0 to 1.
			float forceDeltaPerFruit = (randomSpawnForceMax.x - randomSpawnForceMin.x) / fruit.GetMaxAmount();
			
			float minRandomX = randomSpawnForceMin.x + numHarvestsBefore * forceDeltaPerFruit;
			float maxRandomX = minRandomX + forceDeltaPerFruit;
			float randomSpawnForceX =  Random.Range(minRandomX, maxRandomX);
			
			float randomSpawnForceY =  Random.Range(randomSpawnForceMin.y, randomSpawnForceMax.y);
			float randomSpawnForceZ =  Random.Range(randomSpawnForceMin.z, randomSpawnForceMax.z);
			// The fruit's x offset from the tree centre is added to the slice value.
			physicalObject.AddForce(new Vector3(fruitObject.transform.position.x - treeCenter.x + randomSpawnForceX, randomSpawnForceY, offsetnToCamera + randomSpawnForceZ));
		}
		else
		{
			// Objects without a PhysicObject get a jump behaviour instead of a force.
			fruitObject.AddComponent<JumpOutOfEmitter>();
		}
        
		Consumable consumable = fruitObject.GetComponent<Consumable>();
		if (consumable != null)
		{
			// Pooled fruit is refilled to its full consume value.
			consumable.consumeValue = consumable.maxConsumeValue;
		}
        
		TossableItem tossable = fruitObject.GetComponent<TossableItem>();
		if (tossable != null)
		{
			switch (tossable.itemType)
			{
			case ItemEnum.ItemApple :
				GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengePickApples>(1, true, ItemEnum.PlaceHolder, transform.position + new Vector3(0, 1, 0));
				break;
			}
		}
	}

	
	public void OnLoad(List<System.Type> attributes)
	{
		mLoadedFromSavegame = true;
		// Run as a coroutine because the spawner decision needs every fruit loaded first.
		StartCoroutine(InitOnLoadDelayed());
	}
	
	#region ActivateOnTap

	public bool OnTapBegan (Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		return false;
	}

	public bool OnTapSuccess (Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
	{
		if (!justCleanUp)
		{
			OnTapped(screenPosition);
		}
		return false;
	}

	public int GetPriority ()
	{
		return 0;
	}

	public bool ReceiveHitEvents ()
	{
		return true;
	}
	#endregion
	
	#region IPoolable implementation
	
	public void OnDeactivated () 
	{
		// Going back to the pool resets every fruit to growing and pauses the spawner.
		InitFruits();
	}
	
	public void OnActivated ()
	{
		// nothing to reactivate
	}

	public void OnCreated () 
	{
		// no early initialization needed
	}
	
	public int GetPoolPriority () { return 1; }
	#endregion
}
