/*
 * Drives a pooled beam effect. On activation it schedules its own cleanup after 3.75 seconds, arms
 * its sound for the next Update and excludes itself from saving. Each frame it marks its light
 * mesh dirty. While a sheep is assigned and the colour zone is not forced to default, it lights
 * that sheep more strongly as the beam's x scale shrinks.
 */
using UnityEngine;

public class ResurrectionBeam : MonoBehaviour, IPoolable {
	private LightMeshGenerator mGen = null;
	private ColorizableSheep colorSheep = null;
	private ColorZone cZone;
	public GameObject tombstoneFx = null;
	public GameObject sheep = null;
	public bool cancelCleanup = false;
	public string soundName = "ResurrectionBeam";
	
	/// <summary>
	/// Starts true so no sound plays until OnActivated clears it.
	/// </summary>
	private bool soundPlayed = true;

	void Update() {
		mGen.SetDirty();

		if(!soundPlayed)
		{
			soundPlayed = true;
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget(soundName, transform.position, 1f, null, 0.5f);
		}

		if(sheep != null && cZone != null)
		{
			if(colorSheep == null)
				colorSheep = sheep.GetComponent<ColorizableSheep>();

			if(!cZone.forceDefault)
			{
				// Strength is 1 minus the clamped x scale: scale 0.25 gives 0.75, and scale 1 or
				// more gives 0.
				colorSheep.SetLight(gameObject, new Color(0.1f, 0.1f, 0.1f, 1f), 1f - Mathf.Clamp01(transform.localScale.x));
				colorSheep.UpdateColor(true);
			}
		}
	}

	void CleanUp() {
		if(cancelCleanup) return;
		Destroy(tombstoneFx);
		ObjectPool.GetInstance().PoolObject(gameObject, ObjectPool.ObjectType.kPropResurrection);
	}

	public void OnActivated() {
		Invoke("CleanUp", 3.75f);
		soundPlayed = false;
		GetComponent<SaveGameObjectPool>().save = false;
	}

	public void OnDeactivated() {
		colorSheep = null;
		sheep = null;
		cancelCleanup = false;
		// The pending Invoke is dropped and cleanup runs at once; cancelCleanup was just cleared,
		// so it is not skipped.
		CancelInvoke("CleanUp");
		CleanUp();
	}

	public void OnCreated() {
		// Cached on creation; Update uses mGen without a null check.
		mGen = GetComponent<LightMeshGenerator>();
		cZone = GetComponent<ColorZone>();
	}

	public int GetPoolPriority() {
		return 1;
	}
}
