using UnityEngine;
using System.Linq;

/// <summary>
/// Shop subcategory entry whose size comes from its background sprite and which keeps its own
/// locked flag.
/// </summary>
public class SubCategoryShopItem : HighlightableCategory
{
	/// <summary>
	/// The _renderer.
	/// </summary>
	private SpriteRenderer _renderer;

	/// <summary>
	/// Gets or sets the m renderer.
	/// </summary>
	/// <value>
	/// The m renderer.
	/// </value>
	private SpriteRenderer mRenderer
	{
		get
		{
			if( _renderer == null )
			{
				// Searches inactive children too and takes the first "subcategoryBackground"; if
				// no child has that name, indexing the empty array throws.
				_renderer = this.gameObject.GetComponentsInChildren<Transform>(true).Where( x => x.name == "subcategoryBackground" ).ToArray()[0].GetComponent<SpriteRenderer>();
			}
			return ( _renderer );
		}
		set { _renderer = value; }
	}

	public override Vector3 GetAbsoluteSize()
	{
		// Size comes from the sprite bounds, so it ignores the transform's scale.
		return( mRenderer.sprite.bounds.size );
	}
	
	/// <summary>
	/// retrieves whether or not to display an unlock icon for this category, if something is unlocked
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is allowed to display unlock; otherwise, <c>false</c>.
	/// </returns>
	protected override bool IsAllowedToDisplayUnlock()
	{
		return( true );
	}
	
	/// <summary>
	/// The m locked.
	/// </summary>
	private bool mLocked = false;
	
	/// <summary>
	/// Determines if is locked
	/// </summary>
	/// <returns>
	/// The if is locked.
	/// </returns>
	public bool IsLocked()
	{
		return( mLocked );
	}
	
	/// <summary>
	/// Sets the locked.
	/// </summary>
	/// <param name='locked'>
	/// If set to <c>true</c> locked.
	/// </param>
	public void SetLocked( bool locked )
	{
		// Only stores the flag; nothing here redraws or refreshes the entry.
		mLocked = locked;
	}
}
