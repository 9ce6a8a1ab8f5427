/*
 * Shearing drops the wool at once: the size is read, the sheep is set naked, and one wool pickup
 * per size step appears, while the long bleat plays. The challenge only counts the shorn amount
 * once the clip has finished.
 */
using UnityEngine;

/// <summary>
/// The sheep is shorn: its wool becomes wool resources, one per size, and it stands naked.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/States/StateShearWool")]
public class StateShearWool : StatePlayClip
{
	private int mShornSize;

	protected override void BeginState(ISheepState previousState)
	{
		GetComponent<SheepMover>().StopMovement();
		Play(Animations.FullBahLong);
		WoolSizeController woolSize = GetComponent<WoolSizeController>();
		// The wool size enum's numeric value sets how many pickups spawn.
		mShornSize = (int)woolSize.GetWoolSize();
		woolSize.SetWoolSize(WoolSizeController.WoolSize.kSizeNaked, false);
		for (int i = 0; i < mShornSize; i++)
		{
			// Each pickup lands 0.5 above the sheep, scattered ±0.5 sideways and ±0.2 in depth.
			Vector3 position = transform.position + new Vector3(Random.Range(-0.5f, 0.5f), 0.5f, Random.Range(-0.2f, 0.2f));
			ObjectPool.GetInstance().GetObject(ObjectPool.ObjectType.kDefaultResourceWool, 0, false, true, position);
		}
	}

	protected override void OnClipFinished()
	{
		GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeCollectWool>(mShornSize, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
	}
}
