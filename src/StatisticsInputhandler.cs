/*
 * Scrolls a statistics popup straight from vertical gamepad input and passes the A button on to
 * the highlighted element, with no directional navigation.
 */
using UnityEngine;

public class StatisticsInputhandler : PopupInputhandler
{
	private	const	float	SCROLL_SPEED	= 2;
	
	private Scrollbar mScrollbar;
	
	protected override void GamePadUpdate(GamePadDevice gamePad, Vector3 movement)
	{
		if ( mScrollbar == null )
		{
			mScrollbar = transform.GetComponentInChildren<Scrollbar>();
		}
		
		float y = Mathf.Clamp(gamePad.GetAxis (GamePadAxis.kAxisDPadY) + gamePad.GetAxis (GamePadAxis.kAxisLeftAnalogY), -1.0f, 1.0f);
		
		// There is no dead zone here, unlike the info popup, so any stick tilt scrolls. The
		// scrollbar must exist as a child once the first frame runs.
		mScrollbar.SetValue( mScrollbar.GetValue() + ( y * RealTimesystem.RealDeltaTime * mScrollbar.GetThumbSize() * SCROLL_SPEED ), false );
		
		if (gamePad.GetButtonDown (GamePadButton.kButtonA) && mHighlightedInputHandler != null)
		{
			mHighlightedInputHandler.HitControllerInput ( gamePad.GetIndex () );
		}
	}
}
