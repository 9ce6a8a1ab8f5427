/*
 * Places a pooled object on the ground at the target's position once the purchase succeeds. It
 * copies the target's randomized variant and bounces objects that have a DecayHandler, with
 * sparkle particles. It also counts decoration-category placements toward challenges and an
 * achievement, and reports success as 1 or 0 based on whether the pool returned an object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ObjectPoolEnum = ObjectPool.ObjectType;
using DarkTonic.MasterAudio;

public class ItemPlaceable : ShopItem
{
	
	/// <summary>
	/// isForFree is ignored: the call goes to the callback overload with no callbacks, and that
	/// overload always buys.
	/// </summary>
	public override void ActivateItem(InputHandler target, bool isForFree = false)
	{
		ActivateItem(target, null, null);
	}

	/// <summary>
	/// A mask of 0 highlights nothing.
	/// </summary>
	public override int GetHighlightBitMask() {
		return 0;
	}

	public virtual void ActivateItem(InputHandler target, Action successCallback, Action failCallback)
	{
		// Other item types do nothing here, so no purchase is started.
		if (itemType == ShopItemType.kTypePlaceableItem)
		{
			// The position is captured when the item is activated. Only its y is changed later,
			// inside the success delegate, to the ground height.
			Vector3 position = target.transform.position;

			ShopItemSuccess OnPlaceItem = delegate() {
				position.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(position);
		
				ObjectPool pool = ObjectPool.GetInstance();
		
				GameObject item = pool.GetObject(poolType, poolVariation, position: position);
		
				DecayHandler decayHandler = item.GetComponent<DecayHandler>();
				if (decayHandler != null) {
					// Only objects with a DecayHandler bounce, and that handler's particle mesh
					// shapes the sparkles.
					StartCoroutine(Bounce(item, showHappyStars: true, mesh: decayHandler.particleMesh));
				}
		
				RandomizableObject itemRandomizable = item.GetComponent<RandomizableObject>();
				RandomizableObject placedRandomizable = target.GetComponent<RandomizableObject>();
				if (itemRandomizable != null && placedRandomizable != null) {
					// Gives the placed object the same variant index as the target.
					itemRandomizable.ActivateObjectByIndex(placedRandomizable.GetIndex());
				}
				DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("ShopItemPlace", position);
				
				if (successCallback != null)
				{
					successCallback();
				}
				if(category == ShopItemCategory.kDecoObjects || 
                   (ShopItemCategoryRelations.GetParentCategoryFor(category) == ShopItemCategory.kDecoObjects))
                {
					GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeDecoItems>(1, true, ItemEnum.PlaceHolder, target.transform.position + Constant.Vector3.up);
					GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeDecoCategory>(1, true, this.itemIdentifier, target.transform.position + Constant.Vector3.up);

					GlobalGameObjects.AchievementManager.AddProgress ("grp.com.hg.cloudsandsheep2.artcollector", 1);
				}

				UpdateChallenges(1, target.gameObject);

				// The purchase counts as successful only if the pool returned an object.
				if(item != null){
					return 1;
				}else{
					return 0;
				}
			};
			
			// The fail delegate only forwards to failCallback when one was given.
			BuyItem(OnPlaceItem, delegate() {if(failCallback != null){failCallback();}}, false, target.gameObject);
		}
	}

	/// <summary>
	/// Scales the object up to 1.2× over the first 0.125 s, then back over the next 0.125 s,
	/// spawning sparkles once at the turn. At 0.0625 s the lerp factor is 0.5, giving 1.1×. Lerp
	/// clamps its factor, so the last frame ends at the original scale even if the timer
	/// overshoots.
	/// </summary>
	public static IEnumerator Bounce(GameObject go, bool showHappyStars = false, Mesh mesh = null) {
		float maxExtends = 1.2f;
		float timer = 0.0f;
		float duration = 0.25f;
		Vector3 origin = go.transform.localScale;
		Vector3 max = go.transform.localScale * maxExtends;
		bool shownHappyStars = false;
		
		while(timer < duration) {
			timer += Time.deltaTime;
			if(timer < duration * 0.5f) {
				go.transform.localScale = Vector3.Lerp(origin, max, timer / (duration * 0.5f));
			} else {
				if(!shownHappyStars && showHappyStars) {
					SpawnHappyStars(go, mesh);
					shownHappyStars = true;
				}
				go.transform.localScale = Vector3.Lerp(max, origin, (timer - duration * 0.5f) / (duration * 0.5f));
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		yield return null;
	}

	public static void SpawnHappyStars(GameObject go, Mesh mesh) {
		int minAmountPerSquare = 20;
		
		GameObject particle = AssetBundleManager.instance.GetAssetFromBundle<GameObject> ("particles", "prefBuildFXBling");
		
		// The particle sits 0.3 above and 1 unit behind the object, at unit scale.
		GameObject buildParticle = Instantiate(particle, go.transform.position + Constant.Vector3.up * 0.3f + Constant.Vector3.back * 1.0f, Constant.Quaternion.identity) as GameObject;
		buildParticle.transform.localScale = Constant.Vector3.one;
		
		if(mesh != null) {
			buildParticle.GetComponent<MeshFilter>().mesh = mesh;
		
			// Emission grows with the mesh's x-y area at 20 per square unit. Bounds of 1.5 × 2
			// give floor(60) = 60, used as both the minimum and the maximum.
			int corrected_emission = Mathf.FloorToInt(mesh.bounds.size.x * mesh.bounds.size.y * minAmountPerSquare);
		
			buildParticle.GetComponent<ParticleEmitter>().minEmission = corrected_emission;
			buildParticle.GetComponent<ParticleEmitter>().maxEmission = corrected_emission;
		}
	}
}
