/*
 * Adds stick or D-pad navigation to a popup whose buttons sit in a scroll area. Each push
 * highlights the neighbouring handler, and when that handler is a scrollable button, the scroll
 * area moves it into view within the given padding.
 */
using UnityEngine;

public class ScrollablePopupInputHandler : PopupInputhandler
{
	public		float		paddingTop		= 0.1f;
	public		float		paddingBottom	= 0.1f;
	public		float		paddingLeft		= 0.1f;
	public		float		paddingRight	= 0.1f;

	private		ScrollAreaModule	mScrollModule;
	
	protected override void Start()
	{
		base.Start();
		
		mScrollModule = GetComponentInChildren<ScrollAreaModule>();
	}
	
	protected override void OnDirectionalInput(float x, float y)
	{
		// Ignores neutral input, repeat moves until the parent clears mAlreadyMoved, and popups
		// with no handlers.
		if ( x == 0 && y == 0 || mAlreadyMoved || mInputHandlers.Length == 0 )
		{
			return;
		}
		
		InputHandler inputHandler = GetInputHandlerWithGamepadInput ( x, y );
		
		if ( inputHandler != null )
		{
			HighlightInputHandler( inputHandler );
			
			mAlreadyMoved = true;

			if ( inputHandler.GetComponent<ScrollableButton>() != null )
			{
				mScrollModule.MoveOnScreen( inputHandler, paddingTop, paddingBottom, paddingLeft, paddingRight );
				
				// Highlights again after scrolling so the highlight follows the button's new
				// position.
				HighlightInputHandler( mHighlightedInputHandler );
				return;
			}
		}
	}
}
