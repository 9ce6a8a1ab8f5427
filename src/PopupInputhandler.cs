/*
 * Base handler for popups: it activates itself on start, adds the handlers from the popup's
 * gamepad module to its navigable set, and passes each gamepad frame first to the base navigation
 * and then to that module. On destruction it releases its inputs unless the application is
 * quitting or a scene is loading.
 */
using UnityEngine;

public class PopupInputhandler : GamepadUIBaseInputHandler
{
	public		Popup					popup;
	public		PopupGamePadModule		module;

	private		bool		mAllowResourceShopToBeOpened						= false;
	
	protected override void Start ( )
	{
		base.Start();
		
		Activate( );
	}

	protected override void OnDestroy()
	{
		if ( !Config.applicationHasQuit && !SceneManager.isLoadingScene )
		{
			// this release the gamepad input
			ReleaseInputs();
		}
	}
	
	public override void FindInputHandlers()
	{
		base.FindInputHandlers();
		
		// Passed by ref so the module can replace or grow the handler array found by the base
		// class.
		module.FindInputHandler( ref mInputHandlers );
	}

	protected override void GamePadUpdate ( GamePadDevice gamePad, Vector3 movement )
	{
		// do base stuff
		base.GamePadUpdate( gamePad, movement );

		// handle regular buttons
		module.GamePadUpdate( gamePad, movement );
	}

	public void CanOpenResourceShop ( bool canOpenResourceShop )
	{
		mAllowResourceShopToBeOpened = canOpenResourceShop;
	}
	
	protected override bool AllowResourceShopToBeOpened()
	{
		// Both the popup's readiness and the flag (false until CanOpenResourceShop sets it) must
		// hold.
		return popup.CanProcessInputs() && mAllowResourceShopToBeOpened;
	}

}
