/*
 * Shows exactly one of several child variants. When taken from the pool, it picks the variant
 * least common among same-type objects in the pasture, breaking ties at random. The current index
 * is saved. On load, a startIndex of zero or more wins once and is then reset to -1, so later
 * loads use the saved index. Returning to the pool resets the index to 0.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RandomizableObject : MonoBehaviour, IPoolable, ISavegameSerializeable {
	public GameObject[] objects = null;
	[UnityEngine.HideInInspector, SerializeField]
	private int mStartIndex = -1;
	private int mIndex = 0;

	[DefaultSaveGameValue]
	public int startIndex
	{
		get { return mStartIndex; }
		set { mStartIndex = value; }
	}

	[SaveGameValue]
	public int currentIndex
	{
		get { return mIndex; }
		set { mIndex = value; }
	}

	public void ActivateNextObject() {
		objects[mIndex].SetActive(false);
		// Wraps around: with three objects, index 2 advances to 0.
		mIndex = (mIndex+1 >= objects.Length)? 0 : mIndex+1;
		objects[mIndex].SetActive(true);
	}

	public void ActivateObjectByIndex(int index) {
		// Out-of-range indices are ignored, and the current variant stays shown.
		if(index < 0 || index >= objects.Length)
			return;

		objects[mIndex].SetActive(false);
		mIndex = index;
		objects[mIndex].SetActive(true);
	}

	public int GetIndex() {
		return mIndex;
	}

	public void OnActivated() {
		Item item = GetComponent<Item>();
		if(item != null) {
			// loop through all active pastures and get their ActiveObjects of the respective ObjectType
			List<GameObject> gameObjectsInRange = ObjectPool.GetInstance().GetObjectsInPasture(item.poolType);
			if(gameObjectsInRange != null) {
				// Counts how many other objects show each variant. This object is skipped because
				// its own index is being chosen.
				int[] objectCount = new int[objects.Length];
				for(int i = 0; i < gameObjectsInRange.Count; i++) {
					RandomizableObject other = gameObjectsInRange[i].GetComponent<RandomizableObject>();
					if(other != null && other != this) {
						++objectCount[other.GetIndex()];
					}
				}

				List<int> lowestObjects = new List<int>();
				// Keeps every index tied for the lowest count; counts {2,0,0} give {1,2}.
				for(int i = 0; i < objectCount.Length; i++) {
					if(lowestObjects.Count == 0)
					{
						lowestObjects.Add(i);
					} else {
						int lowest = objectCount[lowestObjects[0]];
						if(objectCount[i] <= lowest) {
							if(objectCount[i] < lowest)
							{
								lowestObjects.Clear();
							}
							lowestObjects.Add(i);
						}
					}
				}
				// The integer Range excludes its upper bound, so each tied index has an equal
				// chance.
				mIndex = lowestObjects[UnityEngine.Random.Range(0, lowestObjects.Count)];
			}
		}

		// Runs even with no Item or pasture list, so the previously held index is still shown.
		for(int i = 0; i < objects.Length; i++) {
			objects[i].SetActive(i == mIndex);
		}
	}

	public void OnDeactivated() {
		mIndex = 0;
	}
	
	public void OnCreated(){}
	public int GetPoolPriority(){ return 1; }

	public void OnLoad(List<Type> attributes) {
		int index = (startIndex >= 0)? startIndex : mIndex;
		for(int i = 0; i < objects.Length; i++) {
			objects[i].SetActive(i == index);
		}
		mIndex = index;
		startIndex = -1;
	}
}
