/*
 * Handles gamepad input for a popup with a scrollbar: vertical stick or D-pad input scrolls the
 * content, and directional navigation only gets vertical input once the scrollbar is at an end.
 * The scrollbar is looked up the first time it is needed, and the A button activates the
 * highlighted element.
 */
using UnityEngine;

public class InfoInputHandler : PopupInputhandler
{
	private	const	float	SCROLL_SPEED	= 2;

	private	const	float	THRESHOLD		= 0.5f;

	private Scrollbar mScrollbar;

	protected override void GamePadUpdate(GamePadDevice gamePad, Vector3 movement)
	{
		if ( mScrollbar == null )
		{
			mScrollbar = transform.GetComponentInChildren<Scrollbar>();
		}

		float scroll = mScrollbar.GetValue();

		// D-pad and left analog values are added and then clamped, so pressing both the same way
		// still gives at most 1.
		float x = Mathf.Clamp(gamePad.GetAxis (GamePadAxis.kAxisDPadX) + gamePad.GetAxis (GamePadAxis.kAxisLeftAnalogX), -1.0f, 1.0f);
		float y = Mathf.Clamp(gamePad.GetAxis (GamePadAxis.kAxisDPadY) + gamePad.GetAxis (GamePadAxis.kAxisLeftAnalogY), -1.0f, 1.0f);

		mTimeSinceLastMove += RealTimesystem.RealDeltaTime;

		// Clears the one-move-per-push lock when the stick is neutral or 0.3 seconds have passed,
		// so holding a direction repeats the move.
		if ( ( x == 0 && y == 0 ) || mTimeSinceLastMove > 0.3f )
		{
			mAlreadyMoved = false;
			mTimeSinceLastMove = 0;
		}

		if ( Mathf.Abs ( y ) > THRESHOLD )
		{
			// Scroll speed scales with thumb size. For example, y = 1, delta 0.016 and thumb 0.25
			// move the value 1 × 0.016 × 0.25 × 2 = 0.008 per frame.
			mScrollbar.SetValue( scroll + ( y * RealTimesystem.RealDeltaTime * mScrollbar.GetThumbSize() * SCROLL_SPEED ), false );
		}

		if ( Mathf.Abs ( x ) <= THRESHOLD )
		{
			x = 0;
		}


		// scroll holds the value read before this frame's scrolling. Vertical input reaches
		// navigation only when scroll is exactly 0 with y not positive, or exactly 1 with y not
		// negative.
		if ( scroll > 0 && scroll < 1 )
		{
			y = 0;
		}
		else if ( scroll == 0 && y > 0 )
		{
			y = 0;
		}
		else if ( scroll == 1 && y < 0 )
		{
			y = 0;
		}


		OnDirectionalInput( x, y );

		if (gamePad.GetButtonDown (GamePadButton.kButtonA) && mHighlightedInputHandler != null)
		{
			mHighlightedInputHandler.HitControllerInput (gamePad.GetIndex ());
		}
	}
}
