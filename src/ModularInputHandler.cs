/*
 * Acts as a composite input handler that passes mouse, touch and gamepad events to a list of
 * attached IInputModule components, kept sorted with List.Sort. Events go to the modules from the
 * end of the list backwards. Begin and update events stop at the first module that returns true,
 * while end, hit, release and back-button events reach every module. Each dispatch copies the list
 * into mTempInputModules first, so a module that adds or removes modules inside a callback does
 * not upset the loop index. Input can be blocked from outside, and the handler registers as a
 * back-button receiver while it holds a controller.
 */
using UnityEngine;
using System.Collections.Generic;

public class ModularInputHandler : InputHandler, IBackButtonReceiver, INullableUnityObject, IInputModuleDispatcher
{
	public enum InputMode
	{
		kModeNone = 0,
		kModeSheepMove,
		kModeSheepRoll,
		kModeSheepThrow,
		kModeSheepToy
	}

	/// <summary>
	/// Sorted after each add. The module sorted last is offered each event first.
	/// </summary>
	private	List<IInputModule> mInputModules;
	/// <summary>
	/// Scratch snapshot reused by every dispatch loop so that no new list is allocated per event.
	/// </summary>
	private List<IInputModule> mTempInputModules;
	
	private bool mInitialized								= false;
	private	bool mBlockInput								= false;
	
	public delegate void OnInputBlocked();
	/// <summary>
	/// Raised from WantsToClaim only when the handler is enabled and initialized but blocked.
	/// </summary>
	public OnInputBlocked onInputBlocked;
	
	public InputMode inputMode;

	protected override void Start()
	{
		base.Start();
		Init();
	}
	
	public override bool WantsToClaim()
	{
		// Any of disabled, blocked or not yet initialized refuses the claim. The callback fires
		// only in the blocked case.
		if ( !enabled || mBlockInput || !mInitialized )
		{
			if ( mBlockInput && enabled && mInitialized && onInputBlocked != null )
			{
				onInputBlocked();
			}

			return false;
		}

		// iterate over the list in reverse because if multiple modules
		// expect claiming, the one with the highest priority will get it
		bool retVal = false;
		for ( int i = mInputModules.Count - 1; i >= 0; --i )
		{
			// |= does not short-circuit, so every module's WantsToClaim runs even after one has
			// returned true.
			retVal |= mInputModules[i].WantsToClaim();
		}


		// if pause quit, check wether the input module wants to continue even if the pause feature is active
		return retVal && ( !GlobalGameObjects.PauseHandler.IsPaused() || ContinueOnPause() );
	}
	
	private void Init ()
	{
		// this little test makes it possible to call it both from start and wherever else
		// that is needed. Currently it is called in map popup, where at the time the initialization inside
		// start was not still doen, so the popup initialized it itself before the popup inputmodule searched
		// for all inputmodules at start
		if ( mInitialized )
		{
			return;
		}

		mInitialized = true;

		// Init also allocates both lists, so any public method that touches them first makes sure
		// Init has run.
		inputMode = InputMode.kModeNone;
		
		mInputModules = new List<IInputModule>();
		mTempInputModules = new List<IInputModule>();
	}

	public void FindInputModules()
	{
		IInputModule[] modules = GetComponents<IInputModule>();
		
		for ( int a = 0; a < modules.Length; ++a )
		{
			AddInputModule( modules[a] );
		}
	}
	
	protected override float GetInputValue(Vector3 screenPosition)
	{
		float claimResult = 0.0f;
		for ( int a = 0; a < mInputModules.Count; ++a )
		{
			if ( mInputModules[a].WantsToClaim() )
			{
				// Takes the largest value among modules that want to claim. For example, values of
				// 0.4 and 1.0 give 1.0. When no claiming module returns more than 0, the base
				// class value is used.
				claimResult = Mathf.Max( claimResult, mInputModules[a].GetInputValue( screenPosition ) );
			}
		}
		
		if ( claimResult > 0.0f )
		{
			return claimResult;
		}
		else
		{
			return base.GetInputValue( screenPosition );
		}
	}
	
	public void AddInputModule ( IInputModule module )
	{
		if ( !mInitialized )
		{
			Init ();
		}

		// Duplicates are ignored, so calling FindInputModules again is harmless.
		if ( mInputModules.Contains( module ) )
		{
			return;
		}
		
		mInputModules.Add( module );
		// Re-sorting after every add keeps the dispatch order right no matter when modules are
		// added. Removal keeps the existing order and needs no sort.
		mInputModules.Sort();
	}
	
	public void RemoveInputModule ( IInputModule module )
	{
		if ( !mInitialized )
		{
			Init ();
		}

		mInputModules.Remove( module );
	}
	
	public List<IInputModule> GetModules()
	{
		// Returns the live list, not a copy, so callers that change it change the dispatch set.
		return mInputModules;
	}
	
	public T GetModule<T>() where T : IInputModule
	{
		for ( int i = 0; i < mInputModules.Count; ++i )
		{
			// Matches the exact runtime type only, so a subclass of T is not found. When several
			// modules share the type, the first one in sorted order is returned.
			if ( mInputModules[i].GetType() == typeof( T ) )
			{
				return (T)mInputModules[i];
			}
		}
		
		return null;
	}
	
	protected override void MouseBegin ( int mouseBtn )
	{
		mTempInputModules.Clear();
		mTempInputModules.AddRange( mInputModules );
		
		for ( int a = mTempInputModules.Count - 1; a >= 0; --a )
		{
			// Only enabled modules are offered a begin event. The first one that accepts it stops
			// the rest from seeing it.
			if ( mTempInputModules[a].enabled && mTempInputModules[a].MouseBegin( mouseBtn ) )
			{
				break;
			}
		}
	}
	
	protected override void MouseUpdate ( int btnId, Vector3 movement )
	{
		mTempInputModules.Clear();
		mTempInputModules.AddRange( mInputModules );
		
		for ( int a = mTempInputModules.Count - 1; a >= 0; --a )
		{
			if ( mTempInputModules[a].MouseUpdate( btnId, movement ) )
			{
				break;
			}
		}
	}
	
	protected override void MouseWheelUpdate ( float wheel )
	{
		mTempInputModules.Clear();
		mTempInputModules.AddRange( mInputModules );
		
		for ( int a = mTempInputModules.Count - 1; a >= 0; --a )
		{
			if ( mTempInputModules[a].MouseWheelUpdate( wheel ) )
			{
				break;
			}
		}
	}
	
	protected override void MouseEnded ( int mouseBtn )
	{
		bool done = false;
		
		mTempInputModules.Clear();
		mTempInputModules.AddRange( mInputModules );
		
		for ( int a = mTempInputModules.Count - 1; a >= 0; --a ) 
		{
			// Every module is called. done tells later modules whether an earlier one already
			// handled the end, so they can clean up only.
			done |= mTempInputModules[a].MouseEnded( mouseBtn, done );
		}
		
		inputMode = InputMode.kModeNone;
	}
	
	protected override void TouchBegin (int fingerId)
	{
		mTempInputModules.Clear();
		mTempInputModules.AddRange( mInputModules );
		
		for ( int a = mTempInputModules.Count - 1; a >= 0; --a )
		{
			if ( mTempInputModules[a].enabled && mTempInputModules[a].TouchBegin( fingerId ) )
			{
				break;
			}
		}
	}
	
	protected override void TouchUpdate ( int fingerId, Vector3 movement, Touch touch )
	{
		mTempInputModules.Clear();
		mTempInputModules.AddRange( mInputModules );
		
		for ( int a = mTempInputModules.Count - 1; a >= 0; --a )
		{
			if ( mTempInputModules[a].TouchUpdate( fingerId, movement, touch ) )
			{
				break;
			}
		}
	}
	
	protected override void TouchEnded ( int fingerId, Touch t )
	{
		bool readyToClean = false;

		mTempInputModules.Clear();
		mTempInputModules.AddRange( mInputModules );
		
		for ( int a = mTempInputModules.Count - 1; a >= 0; --a ) 
		{
			readyToClean |= mTempInputModules[a].TouchEnded ( fingerId, t, readyToClean );
		}

		// The mode resets only while at most one touch is still claimed, so ending one finger of a
		// multi-touch keeps the current mode.
		if ( mClaimedTouches.Count <= 1 )
		{
			inputMode = InputMode.kModeNone;
		}
	}
	
	protected override void GamePadBegin (int index)
	{
		mTempInputModules.Clear();
		mTempInputModules.AddRange( mInputModules );
		
		for ( int a = mTempInputModules.Count - 1; a >= 0; --a )
		{
			if ( mTempInputModules[a].enabled && mTempInputModules[a].GamePadBegin( index ) )
			{
				break;
			}
		}
	}
	
	protected override void GamePadUpdate ( GamePadDevice gamePad, Vector3 movement )
	{
		// do base stuff (for releasing pads to other)
		base.GamePadUpdate( gamePad, movement );

		mTempInputModules.Clear();
		mTempInputModules.AddRange( mInputModules );
		
		for ( int a = mTempInputModules.Count - 1; a >= 0; --a )
		{
			if ( mTempInputModules[a].GamePadUpdate( gamePad, movement ) )
			{
				break;
			}
		}

		
		// check any module for releasing gamepads on 'a' button being released
		if ( gamePad.GetButtonUp( GamePadButton.kButtonA ) )
		{
			bool release = true;

			mTempInputModules.Clear();
			mTempInputModules.AddRange( mInputModules );
			
			for ( int a = mTempInputModules.Count - 1; a >= 0; --a )
			{
				// Release needs agreement from all modules. &= does not short-circuit, so each one
				// is asked, and an empty list means release.
				release &= mTempInputModules[a].ShouldReleaseGamePadInputWhenButtonAIsReleased();
			}
			
			if ( release )
			{
				ReleaseControllerInput( gamePad.GetIndex() );
			}
		}
	}
	
	protected override void GamePadEnd (int index)
	{
		bool readyToClean = false;
		
		mTempInputModules.Clear();
		mTempInputModules.AddRange( mInputModules );
		
		for ( int a = mTempInputModules.Count - 1; a >= 0; --a ) 
		{
			readyToClean |= mTempInputModules[a].GamePadEnd( index, readyToClean );
		}
		
		inputMode = InputMode.kModeNone;
	}
	
	public override void HitTouch(int fingerId)
	{
		// Hits are broadcast to all modules with no early stop, but only while input is not
		// blocked and the handler is enabled and initialized.
		if ( !mBlockInput && mInitialized && enabled )
		{
			mTempInputModules.Clear();
			mTempInputModules.AddRange( mInputModules );
			
			for ( int a = mTempInputModules.Count - 1; a >= 0; --a )
			{
				mTempInputModules[a].HitTouch (fingerId);
			}
		}
	}

	public override void HitMouseInput(int buttonNumber)
	{
		if ( !mBlockInput && mInitialized && enabled )
		{
			mTempInputModules.Clear();
			mTempInputModules.AddRange(mInputModules);
			
			for (int a = mTempInputModules.Count - 1; a >= 0; --a)
			{
				mTempInputModules[a].HitMouseInput(buttonNumber);
			}
		}
	}

	public override void HitControllerInput(int number)
	{
		if ( !mBlockInput && mInitialized && enabled )
		{
			mTempInputModules.Clear();
			mTempInputModules.AddRange(mInputModules);
			
			for (int a = mTempInputModules.Count - 1; a >= 0; --a)
			{
				mTempInputModules[a].HitControllerInput(number);
			}
		}
	}
	
	public void SetHeightMode ( InputHeightMode heightMode )
	{
		mHeightMode = heightMode;
	}
	
	/// <summary>
	/// These three getters hand out the inherited lists themselves, not copies.
	/// </summary>
	public List<int> GetClaimedControllerInputs()
	{
		return mClaimedControllerInput;
	}
	
	public List<int> GetClaimedTouches()
	{
		return mClaimedTouches;
	}
	
	public List<int> GetClaimedMouseInputs()
	{
		return mClaimedMouseInputs;
	}
	
	public override void ClaimControllerInput(int number)
	{
		base.ClaimControllerInput( number );
		// Holding a controller makes this handler a back-button receiver. ReleaseControllerInput
		// and OnDestroy unregister it.
		GlobalGameObjects.InputMaster.AddBackButtonReceiver( this );
	}
	
	protected override bool AllowResourceShopToBeOpened()
	{
		bool retVal = false;
		
		for ( int a = mInputModules.Count - 1; a >= 0; --a )
		{
			// The shop may open if any module allows it.
			retVal |= mInputModules[a].AllowResourceShopToBeOpened();
		}
		
		return retVal;
	}
	
	public override void ReleaseMouseInput(int mouseBtn)
	{
		base.ReleaseMouseInput(mouseBtn);
		
		mTempInputModules.Clear();
		mTempInputModules.AddRange( mInputModules );
		
		for ( int a = mTempInputModules.Count - 1; a >= 0; --a )
		{
			mTempInputModules[a].ReleaseMouseInput( mouseBtn );
		}
	}
	
	public override void ReleaseTouchInput(int fingerId)
	{
		base.ReleaseTouchInput(fingerId);
		
		mTempInputModules.Clear();
		mTempInputModules.AddRange( mInputModules );
		
		for ( int a = mTempInputModules.Count - 1; a >= 0; --a )
		{
			mTempInputModules[a].ReleaseTouchInput( fingerId );
		}
	}
	
	public override void ReleaseControllerInput(int number)
	{
		base.ReleaseControllerInput(number);
		
		mTempInputModules.Clear();
		mTempInputModules.AddRange( mInputModules );
		
		for ( int a = mTempInputModules.Count - 1; a >= 0; --a )
		{
			mTempInputModules[a].ReleaseControllerInput( number );
		}
		
		// Unregisters after the modules have been told about the release.
		GlobalGameObjects.InputMaster.RemoveBackButtonReceiver( this );
	}
	
	public override bool ContinueOnPause()
	{
		bool retVal = false;
		
		mTempInputModules.Clear();
		mTempInputModules.AddRange( mInputModules );

		for ( int a = mTempInputModules.Count - 1; a >= 0; --a )
		{
			// Input continues during pause if any module asks for it.
			retVal |= mTempInputModules[ a ].ContinueOnPause();
		}
		
		return retVal;
	}
	
	public void BlockInput ( bool block )
	{
		mBlockInput = block;
	}
	
	public override Vector3 GetHighlightedPosition ()
	{
	  // check all input modules for returning a position, when there already is one found
	  // with higher priority, that one gets ignored 
		if ( mInputModules != null )
		{
			System.Func<Vector3> methodPointer = null;
			// Starting at 0 with a strict < comparison means a module with priority 0 or lower is
			// never picked. With equal priorities, the one met first in the reverse walk (later in
			// the list) wins.
			int	highestPriority = 0;
			
			for( int a = mInputModules.Count - 1; a >= 0; --a )
			{
			  System.Func<Vector3> modulePointer = mInputModules[ a ].GetHighlightPositionMethodPointer();
				int modulePriority = mInputModules[ a ].priority;
				
				if ( modulePointer != null && highestPriority < modulePriority )
				{
					methodPointer = modulePointer;
					highestPriority = modulePriority;
				}
			}

			// Falls back to the base position when there is no pointer or when mInputModules is
			// still null before Init.
			if ( methodPointer != null )
			{
				return methodPointer ();
			}
		}
	  
	  // nothing returned, return info for standard method
		return base.GetHighlightedPosition();
	}
	
	public override Vector3 GetHighlightedSize ()
	{
	  // check all input modules for returning a size, when there already is one found
	  // with higher priority, that one gets ignored 
		if ( mInputModules != null )
		{
			System.Func<Vector3> methodPointer = null;
			// Uses the same selection as GetHighlightedPosition: a strictly higher priority than 0
			// is needed, and later list entries win ties.
			int	highestPriority = 0;
			
			for( int a = mInputModules.Count - 1; a >= 0; --a )
			{
			  System.Func<Vector3> modulePointer = mInputModules[ a ].GetHighlightSizeMethodPointer();
				int modulePriority = mInputModules[ a ].priority;
				
				if ( modulePointer != null && highestPriority < modulePriority )
				{
					methodPointer = modulePointer;
					highestPriority = modulePriority;
				}
			}

			if ( methodPointer != null )
			{
				return methodPointer ();
			}
		}
	  
	  // nothing returned, return info for standard method
		return base.GetHighlightedSize();
	}
	
	public void OnBackButtonPressed()
	{
		mTempInputModules.Clear();
		mTempInputModules.AddRange(mInputModules);
		
		for ( int a = mTempInputModules.Count - 1; a >= 0; --a )
		{
			mTempInputModules[a].OnBackButtonPressed();
		}
	}
	
	public int GetBackButtonPriority()
	{
		return 6;
	}

	protected override void OnDestroy()
	{  
		base.OnDestroy();

		// InputMaster may already be gone during teardown, hence the null check.
		if ( GlobalGameObjects.InputMaster != null )
		{
			GlobalGameObjects.InputMaster.RemoveBackButtonReceiver( this );
		}
	}
	
	public void SortModules()
	{
		// Lets callers restore dispatch order after a module's sort key changes, since the list is
		// only sorted automatically on add.
		mInputModules.Sort();
	}
}
