using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This is used to manage the item descriptions across the shop, to determine what timing they should have in other words,
/// which can not be done in the individual menu items since they are stateless.
/// </summary>
public class ItemDescriptionManager : MonoBehaviour
{
	private List<ItemDescription> mShownDescriptions;

	void Start ()
	{
		mShownDescriptions = new List<ItemDescription>();
		// Any shop movement or open or close hides all shown descriptions.
		GlobalGameObjects.ShopHud.shopMoved += RemoveItemDescriptions;
		GlobalGameObjects.ShopHud.shopOpenStateChangedCallback += RemoveItemDescriptions;
	}

	private void RemoveItemDescriptions()
	{
		for (int i = 0; i < mShownDescriptions.Count; ++i)
		{
			if (mShownDescriptions[i] != null)
			{
				mShownDescriptions[i].Remove();
			}
		}
		mShownDescriptions.Clear();
	}

	void OnDestroy()
	{
		ShopHud shopHud = GlobalGameObjects.ShopHud;
		if( shopHud != null )
		{
			shopHud.shopMoved -= RemoveItemDescriptions;
			shopHud.shopOpenStateChangedCallback -= RemoveItemDescriptions;
		}
	}

	public void OnDisplay( ItemDescription sid )
	{
		// Only one description is tracked at a time: earlier ones fade out before the new one is
		// added.
		for (int i = 0; i < mShownDescriptions.Count; ++i)
		{
			if (mShownDescriptions[i] != null)
			{
				mShownDescriptions[i].Remove();
			}
		}
		mShownDescriptions.Clear();

		mShownDescriptions.Add( sid );
	}
}
