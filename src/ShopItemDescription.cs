using UnityEngine;

/// <summary>
/// Shows the shop item's name, and in place of its description, the unmet unlock requirements while
/// it is locked.
/// </summary>
public class ShopItemDescription : ItemDescription
{
	
	/// <summary>
	/// The references ShopItem.
	/// </summary>
	public ShopItem shopItem;
	
	/// <summary>
	/// Retrieves the unfulfilled requirements of the item.
	/// </summary>
	/// <returns>
	/// The requirements.
	/// </returns>
	private  string GetRequirements()
	{
		string requirements = string.Empty;
		if( shopItem.isLocked )
		{
			// Requirements are listed only when the item has no charges left or its environment
			// locks it; a locked item with charges keeps its normal description.
			if( 0 >= (shopItem.charges ) || shopItem.IsLockedByEnvironment() )
			{
				// A longer minimum display time leaves room to read the requirement lines.
				mDescriptionMinTimer = 4.5f;
				for( int i = 0; i < shopItem.Requirements.Length; ++i )
				{				
					if( shopItem.Requirements[i].IsFulfilled() == false )
					{
						// Each unmet requirement takes its own line, so the text ends with a
						// trailing newline.
						requirements += shopItem.Requirements[i].GetUnlockMessage() + "\n";
					}
				}
			}
		}
		
		return( requirements );
	}
	
	/// <summary>
	/// Retrieves the description.
	/// </summary>
	/// <returns>
	/// The description.
	/// </returns>
	protected override string GetDescription()
	{
		string text = shopItem.GetLocalizedDescription();
		string textReqs = GetRequirements();
		// Any requirement text replaces the description outright; the two are never shown
		// together.
		if( string.IsNullOrEmpty( textReqs ) == false)
			return textReqs;
		return ( text );
	}
	
	/// <summary>
	/// Retrieves the name.
	/// </summary>
	/// <returns>
	/// The name.
	/// </returns>
	protected override string GetName()
	{
		return( shopItem.GetLocalizedDisplayName() );
	}
}
