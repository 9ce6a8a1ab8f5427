using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Singleton that instantiates every shop item, indexes items by identifier and by category, and
/// caches the unlocked items per category.
/// </summary>
public class ShopItemHolder : MonoBehaviour
{	
	/// <summary>
	/// The m instance.
	/// </summary>
	private static ShopItemHolder mInstance;

	/// <summary>
	/// The category icon.
	/// </summary>
	[System.Serializable]
	public class CategoryIcon
	{
		/// <summary>
		/// The category.
		/// </summary>
		public ShopItem.ShopItemCategory category;
		/// <summary>
		/// The icon.
		/// </summary>
		public Sprite icon;
		/// <summary>
		/// the modal back icon
		/// </summary>
		public Sprite backIcon;
		/// <summary>
		/// The description headline.
		/// </summary>
		public string descriptionHeadline;
		/// <summary>
		/// The description content.
		/// </summary>
		public string descriptionContent;
		/// <summary>
		/// The related environment.
		/// </summary>
		public Environments relatedEnvironment;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ShopItemHolder+CategoryIcon"/> class.
		/// </summary>
		/// <param name='_category'>
		/// _category.
		/// </param>
		/// <param name='_icon'>
		/// _icon.
		/// </param>
		public CategoryIcon( ShopItem.ShopItemCategory _category, Sprite _icon, Sprite _backIcon, string _descriptionHeadline, string _descriptionContent, Environments _relatedEnvironment )
		{
			category = _category;
			icon = _icon;
			backIcon = _backIcon;
			descriptionHeadline = _descriptionHeadline;
			descriptionContent = _descriptionContent;
			relatedEnvironment = _relatedEnvironment;
		}
	}

	/// <summary>
	/// The btn accept.
	/// </summary>
	[HideInInspector]
	public Sprite btnAccept;
	/// <summary>
	/// The btn cancel.
	/// </summary>
	[HideInInspector]
	public Sprite btnCancel;
	/// <summary>
	/// The btn dust bin.
	/// </summary>
	[HideInInspector]
	public Sprite btnDustBin;
	/// <summary>
	/// The btn randomize.
	/// </summary>
	[HideInInspector]
	public Sprite btnRandomize;
	/// <summary>
	/// The default material.
	/// </summary>
	[HideInInspector]
	public Material defaultMaterial;
	/// <summary>
	/// The desaturated material.
	/// </summary>
	[HideInInspector]
	public Material desaturatedMaterial;
	/// <summary>
	/// The Shop Categories
	/// Assets like category icons
	/// </summary>
	[HideInInspector]
	public List<CategoryIcon> categoryIcons;
	/// <summary>
	/// The m dict category icons.
	/// </summary>
	private Dictionary<ShopItem.ShopItemCategory, CategoryIcon> mDictCategoryIcons;
	/// <summary>
	/// The move object overlay material.
	/// </summary>
	[HideInInspector]
	public Material moveObjectOverlayMaterial;
	/// <summary>
	/// The m items.
	/// </summary>
	private Dictionary<ItemEnum, ShopItem> mItems = new Dictionary<ItemEnum, ShopItem>( new ItemEnumComparer() );
	/// <summary>
	/// The m category items.
	/// </summary>
	private Dictionary< ShopItem.ShopItemCategory, List< ShopItem > > mCategoryItems = new Dictionary< ShopItem.ShopItemCategory, List<ShopItem> >( new ShopItem.ShopItemCategoryComparer() );
	/// <summary>
	/// Rebuilt in full by OnItemUnlocked; stays empty until that first runs.
	/// </summary>
	private Dictionary< ShopItem.ShopItemCategory, List< ShopItem > > mUnlockedCategoryItems = new Dictionary< ShopItem.ShopItemCategory, List<ShopItem> >( new ShopItem.ShopItemCategoryComparer() );
	
	/// <summary>
	/// get the only instance of this class
	/// </summary>
	/// <returns>
	/// The instance.
	/// </returns>
	public static ShopItemHolder GetInstance()
	{
		// On first request the holder comes from the "prefabShopItemHolder" prefab in the
		// "prefabs" bundle, and Awake loads all items before the instance is returned.
		if( mInstance == null )
		{
			GameObject yetiPrefab = AssetBundleManager.instance.GetAssetFromBundle<GameObject>("prefabs", "prefabShopItemHolder");
			GameObject prefabGameObject = (GameObject) GameObject.Instantiate( yetiPrefab, Constant.Vector3.zero, Constant.Quaternion.identity );
			mInstance = prefabGameObject.GetComponent<ShopItemHolder>();
		}
		return( mInstance );
	}
	
	/// <summary>
	/// Gets the category icon.
	/// </summary>
	/// <returns>
	/// The category icon.
	/// </returns>
	/// <param name='category'>
	/// Category.
	/// </param>
	public Sprite GetCategoryIcon( ShopItem.ShopItemCategory category )
	{
		// Throws KeyNotFoundException for a category without an entry in categoryIcons; the same
		// holds for the other category getters.
		return( mDictCategoryIcons[ category ].icon );
	}

	/// <summary>
	/// Gets the back icon.
	/// </summary>
	/// <returns>
	/// The back icon.
	/// </returns>
	/// <param name='category'>
	/// Category.
	/// </param>
	public Sprite GetBackIcon( ShopItem.ShopItemCategory category )
	{
		return( mDictCategoryIcons[ category ].backIcon );
	}

	/// <summary>
	/// Gets the category headline.
	/// </summary>
	/// <returns>
	/// The category headline.
	/// </returns>
	/// <param name='category'>
	/// Category.
	/// </param>
	public string GetCategoryHeadline( ShopItem.ShopItemCategory category )
	{
		// The stored headline is a language key, translated on every call.
		return( galrerel.Language.Get( mDictCategoryIcons[ category ].descriptionHeadline ) );
	}
	
	/// <summary>
	/// Gets the category content.
	/// </summary>
	/// <returns>
	/// The category content.
	/// </returns>
	/// <param name='category'>
	/// Category.
	/// </param>
	public string GetCategoryContent( ShopItem.ShopItemCategory category )
	{
		return( galrerel.Language.Get( mDictCategoryIcons[ category ].descriptionContent ) );
	}
	
	/// <summary>
	/// Gets the category environment.
	/// </summary>
	/// <returns>
	/// The category environment.
	/// </returns>
	/// <param name='category'>
	/// Category.
	/// </param>
	public Environments GetCategoryEnvironment( ShopItem.ShopItemCategory category )
	{
		return( mDictCategoryIcons[ category ].relatedEnvironment );
	}

	/// <summary>
	/// checks unlocks for all items. 
	/// </summary>
	/// <returns>
	/// the new unlocks IIconSuppliers
	/// </returns>
	public List<IIconSupplier> CheckUnlocks()
	{
		// Only items whose CheckUnlock returns true in this pass are returned, so an empty list
		// means nothing changed.
		List<IIconSupplier> newUnlocks = new List<IIconSupplier>();
		foreach( ShopItem item in mItems.Values )
		{
			if( item.CheckUnlock() )
			{
				newUnlocks.Add(item);
			}
		}
		return newUnlocks;
	}

	private void Awake()
	{
		GlobalGameObjects.ResourceManager.OnResourceChanged += OnResourceChanged;
		// Moves the holder and its item children far above the scene so they stay out of view.
		transform.position = new Vector3( 0.0f, 10000.0f, 0.0f );

		mDictCategoryIcons = new Dictionary<ShopItem.ShopItemCategory, ShopItemHolder.CategoryIcon>( new ShopItem.ShopItemCategoryComparer() );
		for( int i = 0; i < categoryIcons.Count; ++i )
		{
			// Dictionary.Add throws if two categoryIcons entries share a category.
			mDictCategoryIcons.Add( categoryIcons[i].category, categoryIcons[i] );
		}
		
		GameObject[] allShopItems = AssetBundleManager.instance.GetAllAssetsFromBundle<GameObject>( "shopitems" );
		for( int i = 0; i < allShopItems.Length; ++i )
		{
			GameObject itemGameObject = (GameObject) GameObject.Instantiate( allShopItems[i] );
			// Removes the "(Clone)" suffix so the object name matches the asset name again.
			itemGameObject.name = itemGameObject.name.Replace( "(Clone)", string.Empty );

			itemGameObject.transform.parent = transform;
			itemGameObject.transform.localPosition = Constant.Vector3.zero;

			// Every item object gets a SaveGameObjectItem component here when it is created.
			itemGameObject.AddComponent<SaveGameObjectItem>();
		
			ShopItem shopItem = itemGameObject.GetComponent<ShopItem>();
			shopItem.OnItemUnlocked += OnItemUnlocked;
			// Two assets with the same itemIdentifier make Add throw, which stops the loading of
			// the rest.
			mItems.Add( shopItem.itemIdentifier, shopItem );
			ShopItem.ShopItemCategory category = shopItem.category;
			// Adds the item to its own category and then to each ancestor until kNone, so parent
			// categories list all items of their subcategories.
			while( category != ShopItem.ShopItemCategory.kNone )
			{
				if( mCategoryItems.ContainsKey( category ) == false )
				{
					mCategoryItems.Add( category, new List<ShopItem>() );
				}			
				mCategoryItems[ category ].Add( shopItem );
				category = ShopItemCategoryRelations.GetParentCategoryFor( category );
			}
		}
		// With a save game manager present, the unlocked cache is rebuilt once loading finishes,
		// after the saved lock states are applied.
		if(GlobalGameObjects.SaveGameManager != null)
			GlobalGameObjects.SaveGameManager.OnFinishedLoading += OnItemUnlocked;
	}
	
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy()
	{
		foreach( ShopItem item in mItems.Values )
		{
			item.OnItemUnlocked -= OnItemUnlocked;
		}
	}
	
	/// <summary>
	/// Raises the item unlocked event.
	/// </summary>
	public void OnItemUnlocked()
	{
		// Builds the cache from scratch so that items locked again drop out of it.
		mUnlockedCategoryItems.Clear();
		foreach( KeyValuePair< ShopItem.ShopItemCategory, List<ShopItem> > categoryPair  in mCategoryItems )
		{
			ShopItem.ShopItemCategory category = categoryPair.Key;
			List<ShopItem> unlockedItems = new List<ShopItem>();
			
			for( int i = 0; i < categoryPair.Value.Count; ++i )
			{
				ShopItem item = categoryPair.Value[ i ];
				if( item.IsLocked() == false )
				{
					unlockedItems.Add( item );
				}
			}
			
			// Each known category gets an entry even when none of its items is unlocked, so such a
			// category returns an empty list, not null.
			mUnlockedCategoryItems.Add( category, unlockedItems );
		}
	}
	
	/// <summary>
	/// Gets the available items for category.
	/// </summary>
	/// <returns>
	/// The available items for category.
	/// </returns>
	/// <param name='category'>
	/// Category.
	/// </param>
	public List< ShopItem > GetAvailableItemsForCategory( ShopItem.ShopItemCategory category )
	{
		// Null only for categories that never held an item, or before the first rebuild.
		if( mUnlockedCategoryItems.ContainsKey( category ) )
		{
			// Returns the cached list itself, so callers who change it change the cache.
			return( mUnlockedCategoryItems[ category ] );
		}
		
		return( null );
	}
	
	/// <summary>
	/// Gets the number of available items for category.
	/// </summary>
	/// <returns>
	/// The number of available items for category.
	/// </returns>
	/// <param name='category'>
	/// Category.
	/// </param>
	public int GetNumberOfAvailableItemsForCategory( ShopItem.ShopItemCategory category )
	{
		List< ShopItem > items = GetAvailableItemsForCategory( category );
		if( items != null )
		{
			return( items.Count );
		}
		
		return ( 0 );
	}
	
	/// <summary>
	/// Retrieves all shop items.
	/// </summary>
	/// <returns>
	/// all shop items.
	/// </returns>
	public ShopItem[] GetAllShopItems()
	{
		return( mItems.Values.ToArray() );
	}
	
	/// <summary>
	/// Gets the item.
	/// </summary>
	/// <returns>
	/// The item.
	/// </returns>
	/// <param name='itemType'>
	/// Item type.
	/// </param>
	public ShopItem GetItem( ItemEnum itemType )
	{
		ShopItem item = null;
		mItems.TryGetValue( itemType, out item );
		return( item );
	}
	
	/// <summary>
	/// Determines whether the item of the specified itemType is locked.
	/// </summary>
	/// <returns>
	/// <c>true</c> if the item is locked or unknown; otherwise, <c>false</c>.
	/// </returns>
	/// <param name='itemType'>
	/// Item type.
	/// </param>
	public bool IsItemLocked( ItemEnum itemType )
	{
		ShopItem item = GetItem( itemType );
		// Unknown identifiers count as locked.
		return( item != null ? item.IsLocked() : true );
	}
	
	/// <summary>
	/// Refreshes all items.
	/// </summary>
	public void RefreshAllItems()
	{	
		foreach (ShopItem item in mItems.Values)
		{
			item.OnRefresh();
		}
	}
	
	/// <summary>
	/// Subscribed in Awake but does nothing, and is never unsubscribed in OnDestroy.
	/// </summary>
	public void OnResourceChanged(Resource resource)
	{
	}
	
}
