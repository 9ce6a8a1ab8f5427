/*
 * After a delay, spawns one grass or flower at ground height beneath the puddle, reports challenge
 * progress for it and shrinks the puddle through PuddleMeshGenerator. Clearing mCanSpawnObjects
 * allows one spawn per cycle. The delay is a fixed four seconds while the small-puddle tutorial is
 * active and random otherwise. Reset re-arms the flag and schedules a new delay, while ForbidSpawn
 * cancels the pending spawn.
 */
using UnityEngine;
using System.Collections;

public class PuddleController : MonoBehaviour, IResetable
{
	public float minTimeToSpawnObject;
	public float maxTimeToSpawnObject;
	public float flowerSpawnProbability;
    private WorldGenerator mWorldgen;

	private float tutorialTimeToSpawnObject = 4f;
	
	private bool mCanSpawnObjects = true;

	void Start()
	{
		if (TutorialSystem.GetInstance().IsTutorialActive<TutorialPuddlesSmall>()) {
			StartCoroutine(SpawnObjectInSeconds(tutorialTimeToSpawnObject));
		} else {
			// Picks a delay between the minimum and maximum: min 10, max 20 and Random.value 0.25
			// give 12.5 seconds.
			StartCoroutine(SpawnObjectInSeconds (minTimeToSpawnObject + ((maxTimeToSpawnObject - minTimeToSpawnObject) * Random.value)));
		}
        // Assigning this after starting the coroutine is fine, because the coroutine waits before
        // it reaches SpawnObject.
        mWorldgen = GlobalGameObjects.WorldGenerator;
	}

	private IEnumerator SpawnObjectInSeconds(float time)
	{
		yield return new WaitForSeconds(time);
        if (mCanSpawnObjects) {
        	SpawnObject();
        }
	}
	
	private void SpawnObject()
	{	
		// Flowers can only appear after the tutorial is finished; before that every spawn is
		// grass.
		if (Random.value < flowerSpawnProbability && TutorialSystem.GetInstance().IsTutorialFinished<TutorialPuddlesSmall>()) {
			SpawnFlower();
		} else {
			SpawnGrass();
		}
		mCanSpawnObjects = false;
		
		GetComponent<PuddleMeshGenerator>().Shrink();
	}
	
	private void SpawnGrass()
	{
		// A grass spawn marks the tutorial finished, so later cycles may produce flowers.
		TutorialSystem.GetInstance().FinishTutorial<TutorialPuddlesSmall>();
		
		Vector3 spawnPosition = transform.position;
		spawnPosition.y = mWorldgen.GetGroundHeight(transform.position);
		// Progress is only reported when the world generator actually returns a spawned object.
		if (mWorldgen.SpawnGrass(spawnPosition, false) != null) {
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeGrowGrass>(1, true, ItemEnum.PlaceHolder, (transform.position + Checkmark.OFFSET_PLANT));
		}
	}

    private void SpawnFlower()
	{		
		Vector3 spawnPosition = transform.position;
		spawnPosition.y = mWorldgen.GetGroundHeight(transform.position);
		if (mWorldgen.SpawnFlower(spawnPosition, false) != null) {
			GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeGrowFlowers>(1, true, ItemEnum.PlaceHolder, (transform.position + new Vector3(0f, 1f, 0f)));
		}
	}
	
    public void ForbidSpawn()
    {
        mCanSpawnObjects = false;
    }

	public void Reset() 
	{
		mCanSpawnObjects = true;
		// Cancels any delay still pending from an earlier cycle, so only one spawn timer runs.
		StopAllCoroutines();
		
		if (TutorialSystem.GetInstance().IsTutorialActive<TutorialPuddlesSmall>()) {
			StartCoroutine(SpawnObjectInSeconds(tutorialTimeToSpawnObject));
		} else {
			StartCoroutine(SpawnObjectInSeconds (minTimeToSpawnObject + ((maxTimeToSpawnObject - minTimeToSpawnObject) * Random.value)));
		}
	}
}
