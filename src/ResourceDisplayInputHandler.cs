/*
 * Makes a resource bar entry tappable. A tap closes any open popup, opens the resource shop for
 * gems, and asks for more storage for resources that are not unlimited. The entry registers with
 * ResourceBarManager on start and unsubscribes and unregisters on destroy. It also tells the bar
 * whether it is visible, where it sits in the display order, and whether the open shop popup
 * belongs to its resource.
 */
using UnityEngine;

public class ResourceDisplayInputHandler : ButtonInputHandler, IResourceBarElement
{
	public	Resource		resource;
	
	private PopupQueue.PopupParameters currentPopup;
	
	protected override void Start()
	{
		base.Start();
	
		// default input handler
		mHandler.SetPriority( 12000.0f );
		
		ResourceBarManager.AddElement( this );

		OnInputEnd += OnTapped;
	}

	protected void OnDestroy()
	{
		OnInputEnd -= OnTapped;

		if ( !Config.applicationHasQuit )
		{
			ResourceBarManager.RemoveObject( this );
		}
	}
	
	public override bool WantsToClaim()
	{
		return IsAvailable() && base.WantsToClaim();
	}
	
	private bool IsAvailable()
	{
		// Called before claiming and tapping, so currentPopup always holds the popup that was open
		// at that moment.
		currentPopup = PopupQueue.currentlyOpenPopupParameters;
		
		return true;
	}
	
	
	private void OnTapped()
	{
		if ( IsAvailable() )
		{
			if ( currentPopup != null )
			{
				// Any open popup is closed before a shop is opened, so two popups are never queued
				// from one tap.
				PopupQueue.CloseCurrentPopup();
			}
			
			ResourceManager manager = GlobalGameObjects.ResourceManager;
			if (resource == Resource.Gem)
			{
				PopupQueue.CreatePopup<PopupResourceShop>( new PopupQueue.PopupResourceShopParameters () 
                                                      { 
	                                                     Resource = resource ,
	                                                     AddBackgroundPlane = true,
	                                                      ShopVisibility = PopupQueue.Visibility.kHide,
	                                                     ResourceDisplayVisibility = PopupQueue.Visibility.kOpen
                                                      } );
			}
			
			// This runs for every resource, gems included, so a gem tap can both open the shop and
			// request storage.
			if ( !manager.IsResourceUnlimited( resource ) )
			{
				manager.RequestStorageIncrease( resource, false );
			}
		}
	}

	public void ActivateElement ( )
	{
		OnTapped();
	}
	
	public bool BelongsToCurrentPopup()
	{
		if ( PopupQueue.GetCurrentPopup () != null )
		{
			PopupResourceShop popup = PopupQueue.GetCurrentPopup () as PopupResourceShop;
			
			// True only when the current popup is a resource shop for this exact resource.
			if ( popup != null && popup.GetResourceType () == resource )
			{
				return true;
			}
		}
		
		return false;
	}

	public bool IsActive()
	{
		return GlobalGameObjects.ResourceDisplay.IsVisible( resource );
	}

	public int GetOrder()
	{
		// Indexes the display order by this element's resource, so the resource must have an entry
		// there.
		return GlobalGameObjects.ResourceDisplay.GetResourceDisplayOrder()[ resource ];
	}
	
	public InputHandler GetInputHandler()
	{
		return mHandler;
	}
}
