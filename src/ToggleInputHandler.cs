/*
 * Input module that flips a Toggle component when input begins. It accepts touch, mouse and
 * gamepad input, and gamepad positions come from the object's projected screen position. Update
 * and end steps never consume input, so dispatch carries on to other modules. A frame stamp makes
 * sure a controller hit and a gamepad begin in the same frame flip the toggle only once. The
 * module always wants to claim and unregisters as a back-button receiver when destroyed.
 */
using UnityEngine;

public class ToggleInputHandler : UIInputModule, IBackButtonReceiver, INullableUnityObject
{
	private ModularInputHandler mInputHandler;
	public		float		HEIGHT_CHANGE_MIN = 10.0f;
	public		float 		DEPTH_CHANGE_MAX = 20.0f;
	private		Toggle		mToggle;

	public		float		minHeightOnDrag = 0.8f;
	public		float		fingerOffset	= 1.5f;
	public		Vector3		touchPosition	= Constant.Vector3.zero;

	public		bool		inputIsGamePad;

	private		int			mControllerFlipFrame = -1;

	private struct MoveDelta
	{
		public Vector3	vector;		// delta
		public float	time;		// time delta occured
	}
	
	protected override void Start()
	{
		base.Start();
	
		// cache started components
		mInputHandler = GetComponent<ModularInputHandler>();
		// Copies the owning handler's float priority as an int. Whichever of Init (300) or Start
		// runs later decides the priority.
		priority = (int)mInputHandler.GetPriority();

		mToggle = GetComponent<Toggle>();
		// The module keeps the gamepad after A is released, so ModularInputHandler's release check
		// does not pass while this module is present.
		releaseGamepadOnAButtonRelease = false;
	}

	protected override void Init()
	{
		base.Init();
		priority = 300;
	}

	public override bool TouchBegin(int fingerId)
	{
		Touch t;
		// An unknown finger id gives false and no flip.
		if ( Helper.GetTouchByFingerId(fingerId, out t) )
		{
			Vector3 screenPos = new Vector3( (float)t.position.x, (float)t.position.y, 0 );
			return InputBegin( screenPos );
		}

		return false;
	}

	public override bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
	{
		return InputEnd( t.position, justCleanUp );
	}

	public override bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
	{
		return InputUpdate( movement, new Vector3( touch.position.x, touch.position.y, 0.0f ), InputHandler.InputHeightMode.kModeDynamic );
	}

	public override bool MouseBegin (int buttonNumber)
	{
		return InputBegin( Input.mousePosition );
	}

	public override bool MouseEnded (int mouseBtn, bool justCleanUp)
	{
		return InputEnd( Input.mousePosition, justCleanUp );
	}

	public override bool MouseUpdate (int mouseBtn, Vector3 movement)	
	{
		return InputUpdate(movement, Input.mousePosition, InputHandler.InputHeightMode.kModeDynamic );
	}

	public override void HitControllerInput(int number)
	{
		base.HitControllerInput( number );
		// A controller hit flips the toggle as well, at most once per frame together with GamePadBegin.
		if ( mControllerFlipFrame != Time.frameCount )
		{
			mControllerFlipFrame = Time.frameCount;
			mToggle.SetValue( !mToggle.GetValue() );
		}
	}

	public override bool GamePadUpdate(GamePadDevice gamePad, Vector3 movement)
	{
		return UpdateRegularGamepadInput( gamePad, movement );
	}

	public override bool GamePadBegin (int number)
	{
		inputIsGamePad = true;

		Vector3 pos = Camera.main.WorldToScreenPoint( transform.position );
		
		// If HitControllerInput already flipped this frame, this returns false without flipping
		// again. Otherwise it stamps the frame, so a later hit in the same frame is skipped.
		if ( mControllerFlipFrame == Time.frameCount )
			return false;
		mControllerFlipFrame = Time.frameCount;
		return InputBegin( pos );
	}

	public override bool GamePadEnd(int number, bool justCleanUp)
	{
		inputIsGamePad = false;

		Vector3 pos = Camera.main.WorldToScreenPoint ( transform.position );
		return InputEnd ( pos, justCleanUp );
	}

	private bool UpdateRegularGamepadInput (GamePadDevice gamePad, Vector3 movement)
	{
		// A held right shoulder, either as a button or as an axis past Config.AxisPressedRatio,
		// selects the fixed-Z height mode. Otherwise fixed-Y is used.
		if (gamePad.GetButton(GamePadButton.kButtonRightShoulderUpper) || Mathf.Abs(gamePad.GetAxis(GamePadAxis.kAxisShoulderRight)) > Config.AxisPressedRatio)
			return InputUpdate(movement, Camera.main.WorldToScreenPoint( transform.position ) + movement, InputHandler.InputHeightMode.kModeFixZ);
		else
			return InputUpdate(movement, Camera.main.WorldToScreenPoint( transform.position ) + movement, InputHandler.InputHeightMode.kModeFixY);
	}

	public bool InputBegin (Vector3 screenPos, object touchOffset = null)
	{
		// Every begin flips the value. Returning false lets the event go on to lower modules.
		mToggle.SetValue( !mToggle.GetValue() );
		return false;
	}

	private bool InputUpdate(Vector3 delta, Vector3 screenPos, InputHandler.InputHeightMode heightMode)
	{
		return false;
	}

	private bool InputEnd (Vector3 screenPos, bool justCleanUp)
	{
		return false;
	}

	public HighlightProperties GetHighlightProperties()
	{
		return new HighlightProperties ( gameObject, HighlightProperties.HIGHLIGHT_TOYS, transform.position, false );
	}

	public override bool WantsToClaim()
	{
		return true;
	}

	public int GetBackButtonPriority()
	{
		return 4;
	}

	private void OnDestroy()
	{
		if ( GlobalGameObjects.InputMaster != null )
		{
			GlobalGameObjects.InputMaster.RemoveBackButtonReceiver( this );
		}
	}
}
