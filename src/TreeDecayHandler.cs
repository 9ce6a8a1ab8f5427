/*
 * Handles decay for a tree: each item its ResourceSpawner produces and each lightning strike wears
 * it down, and the repair price comes from a configured seedling shop item. Rebuilding either
 * replaces the tree with a pooled, freshly growing seedling of that kind or, when the shop item is
 * not a seedling, falls back to the base rebuild and refills its fruits. Decay resets any
 * ItemSpawner on the object.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class TreeDecayHandler : DecayHandler
{
    public ItemEnum seedlingItem = ItemEnum.PlaceHolder;
    public float durabilityLossPerLightning;
	
    protected override void Init()
    {
        base.Init();

        // Each spawned item counts as one use of the tree, feeding the base decay logic.
        GetComponent<ResourceSpawner>().OnItemSpawned += OnObjectUse;

		GetComponent<ThunderTarget>().lightningHitCallback += OnHitByLightning;
    }

	/// <summary>
	/// This override does nothing, so the base rebuild request is never run for trees.
	/// </summary>
	protected override void RequestRebuild(Vector3 screenPosition)
	{
	}
	
	public override void OnDestroy()
    {
        base.OnDestroy();

        ResourceSpawner rs = GetComponent<ResourceSpawner>();
        if (rs != null)
        {
            rs.OnItemSpawned -= OnObjectUse;
        }

		ThunderTarget tt = GetComponent<ThunderTarget>();
		if(tt != null) {
			tt.lightningHitCallback -= OnHitByLightning;
		}
	}
	
	// override base to calculate the cost on request to allow up-to-date accessor info
	protected override List<ShopItem.CurrencyPrices> GetObjectPrice()
    {
        if (seedlingItem != ItemEnum.PlaceHolder)
        {
            List<ShopItem.CurrencyPrices> price = null;
            ShopItem item = ShopItemHolder.GetInstance().GetItem(seedlingItem);
            if (item != null)
            {
                // Only currencies with a positive amount are listed. The method returns null when
                // no seedling is configured or the shop has no such item.
                price = item.itemPrice.Where(x => x.amount > 0).ToList();
            }
            return price;
        }
        return null;
    }
	
	protected override string GetPopupDescription()
	{
		return galrerel.Language.Get("T_POPUP_PLANT_MORE");
	}
	
    protected override void OnRebuild()
    {
        // With no seedling configured, rebuilding does nothing.
        if (seedlingItem != ItemEnum.PlaceHolder)
        {
            SaveGameObjectPool savegameObject = GetComponent<SaveGameObjectPool>();
            ItemSeedling seedlingItemEquivalent = ShopItemHolder.GetInstance().GetItem(seedlingItem) as ItemSeedling;
            if (seedlingItemEquivalent != null)
            {
                // A random variation of the seedling's target type is spawned here, while the
                // seedling is told to grow into this tree's saved variation, so the replacement
                // keeps the tree's look. This tree then returns to the pool.
                GameObject go = ObjectPool.GetInstance().GetObject(seedlingItemEquivalent.targetType, Random.Range(0, ObjectPool.GetInstance().GetVariationCount(seedlingItemEquivalent.targetType)), false, true, transform.position);
                go.GetComponent<GrowingObject>().SetFinalObjectIndex(savegameObject.variation);
                ObjectPool.GetInstance().PoolObject(this.gameObject, savegameObject.type, savegameObject.variation);
                seedlingItemEquivalent.UpdateChallenges(1, this.gameObject);
            }
            else
            {
                base.OnRebuild();  // DO NOT REMOVE THIS

                FruitTree fruitTree = GetComponent<FruitTree>();
                if (fruitTree != null)
                {
                    fruitTree.InitFruits();
                }
            }
        }
    }
	
	protected void OnHitByLightning() {
		ObjectLostDurability(durabilityLossPerLightning);
	}
	
	/// <summary>
	/// Resets any item spawner so that a decayed tree starts its spawning over.
	/// </summary>
	protected override void OnDecayed()
	{
		ItemSpawner rs = GetComponent<ItemSpawner>();
		if(rs != null) {
			rs.Reset();
		}
	}
	
	protected override void OnWillBeRemoved()
	{
	}
}
