/*
 * A placeable that spawns objects of targetType instead of its own pool type. With amount 1 it
 * places one at the target's spot. Otherwise it scatters up to amount objects at random points
 * around the target, making at most 25 attempts and skipping spots that are blocked by colliders.
 * The count placed is the purchase result, and challenge and social-quest events fire only when at
 * least one object was placed.
 */
using System;
using UnityEngine;
using ObjectPoolEnum = ObjectPool.ObjectType;
using DarkTonic.MasterAudio;

public class ItemSeedling : ItemPlaceable
{
	/// <summary>
	/// kNone spawns nothing, so the result is 0.
	/// </summary>
	public ObjectPoolEnum targetType;
	/// <summary>
	/// Any value other than 1 uses the scatter path.
	/// </summary>
	public int amount = 2;
	
	public override void ActivateItem(InputHandler target, bool isForFree = false)
	{
		ActivateItem(target, null, null);
	}
	
	public override void ActivateItem(InputHandler target, Action successCallback, Action failCallback)
	{
		if (itemType == ShopItemType.kTypePlaceableItem)
		{
			Vector3 position = target.transform.position;

			ShopItemSuccess OnSeeding = delegate() {
				int placedAmount = 0;

				if(targetType != ObjectPoolEnum.kNone) {
					PlaceableObjectData other = target.GetComponent<PlaceableObjectData>();
					// The scatter radius is the larger of the target's two footprint sizes, or 1
					// if it has no PlaceableObjectData.
					float otherSize = (other == null) ? 1.0f : Mathf.Max(other.size.x, other.size.y);

					WorldGenerator generator = GlobalGameObjects.WorldGenerator;

					if (amount == 1)
					{
						position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);
					
						ObjectPool pool = ObjectPool.GetInstance();
						pool.GetObject(targetType,
							UnityEngine.Random.Range(0, ObjectPool.GetInstance().GetVariationCount(targetType)),
							position: position);
						if (targetType == ObjectPoolEnum.kPropConiferSeedling) {
							GlobalGameObjects.AchievementManager.AddProgress ("grp.com.hg.cloudsandsheep2.conifers", 1);
						}

						placedAmount = 1;
					} 
					else
					{
						int iterations = 0;
						int collisionCheckLayerMask = LayerMask.GetMask("CollideWithSheep", "Items", "CollisionObject3D");
						// The 25-attempt cap means crowded areas can end with fewer than amount
						// objects placed, or none.
						while (placedAmount < amount && iterations < 25) {
							// Randomize direction
							Vector3 randomDirection = new Vector3(UnityEngine.Random.value - 0.5f, 0.0f, UnityEngine.Random.value - 0.5f);
							randomDirection.Normalize();
							
							// The distance is a random fraction of the radius: with a size of 2
							// and a random value of 0.4, the point lies 0.8 units from the target.
							Vector3 end = position + randomDirection * otherSize * UnityEngine.Random.value;
							end = GlobalGameObjects.WorldConstraints.ClampToBounds(end);
							end.y = generator.GetGroundHeight(end);
							
							// A spot is used only if no collider on the three layers lies within
							// 0.5 units.
							if(!Physics.CheckSphere(end, 0.5f, collisionCheckLayerMask)) {
								ObjectPool pool = ObjectPool.GetInstance();
								GameObject newSeedling = pool.GetObject(targetType,
									UnityEngine.Random.Range(0, ObjectPool.GetInstance().GetVariationCount(targetType)),
									position: end);

								if (newSeedling != null) {
									placedAmount++;

									if(targetType == ObjectPoolEnum.kConsumableFlowerSeedling) {
										// The flower tutorial is finished at the position of each
										// flower seedling that is placed.
										TutorialSystem.GetInstance().FinishTutorial<TutorialPlantFlowers>(position: newSeedling.transform.position + Checkmark.OFFSET_PLANT);
									}
								}
							}

							iterations++;
						}
					}
				}
				
				if(placedAmount > 0) {
					GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengePlantRandom>(1, true, ItemEnum.PlaceHolder, target.transform.position + Checkmark.OFFSET_PLANT);

					SocialQuestManager.CallEvent(new SocialQuestManager.PlantASeedlingEvent());
				}
				
				return placedAmount;
			};
			
			ShopItemSuccess OnPlaceItem = delegate() {
				// This local amount is the placed count, not the field. Seeding runs before
				// successCallback.
				int amount = OnSeeding();
				if (successCallback != null)
				{
					successCallback();
				}
				return amount;
			};

			BuyItem(OnPlaceItem, delegate() {if(failCallback != null){failCallback();}}, false, target.gameObject);
		}
	}
}
