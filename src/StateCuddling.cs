using UnityEngine;

/// <summary>
/// The two sheep cuddle; a heart rises between them and their love is answered.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateCuddling")]
public class StateCuddling : StatePlayClip
{
	public Vector3 heartSpawnPosition;

	protected override void BeginState(ISheepState previousState)
	{
		GetComponent<SheepMover>().StopMovement();
		Play(mFlockSheep.gender == FlockSheep.SheepGender.Male ? Animations.FullLoveMale : Animations.FullLoveFemale);
		GameObject heart = ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kSheepHeart, 0, false, true, heartSpawnPosition);
		if (heart != null)
		{
			heart.transform.position = heartSpawnPosition;
		}
	}

	protected override void OnClipFinished()
	{
		mFlockSheep.love.value = SheepValue.LIMIT_MAX;
		mFlockSheep.mood = Mathf.Max(mFlockSheep.mood, 60f);
	}
}
