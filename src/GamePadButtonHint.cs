/*
 * Shows a sprite for one gamepad button as a child of this object while a gamepad is active, and
 * enlarges it while that button is held. Start subscribes to the pad's activity callbacks and
 * OnDestroy removes them. The callbacks keep a count of active pads: the first activation creates
 * or re-enables the child sprite, and it is hidden when the count returns to zero. Update polls
 * the pressed-button mask each frame, and the offset and scale properties reach the child as soon
 * as it exists.
 */
using UnityEngine;

public class GamePadButtonHint : MonoBehaviour 
{
	private int mActiveGamepadCount = 0;
	private Vector3 _scale = Constant.Vector3.one;
	private Vector3 _offset = new Vector3();
	private GameObject mSpriteCarrier;
	public GamePadButton button;


	/// <summary>
	/// Stored so AddGamePadButton can apply it when the child is created later; set after that, it
	/// moves the existing child at once.
	/// </summary>
	public Vector3 spriteOffset 
	{
		get
		{
			return _offset;
		}
		set
		{
			_offset = value;
			if (mSpriteCarrier != null)
				mSpriteCarrier.transform.localPosition = value;
		}
	}
	public Vector3 scale
	{
		get
		{
			return _scale;
		}
		set
		{
			if (mSpriteCarrier != null)
				mSpriteCarrier.transform.localScale = value;
			_scale = value;
		}
	}

	private void Start()
	{
		// Only pad index 0 is consulted. If it is already active, the callback is called by hand,
		// because subscribing alone would not report the current state.
		for (int i=0; i < 1; i++)
		{
			GamePadDevice gamePad = GamePadController.GetGamePad(i);
			gamePad.becomeActiveCallback += OnGamePadBecameActive;
			gamePad.becomeInactiveCallback += OnGamePadBecameInactive;

			if (gamePad.IsActive())
			{
				OnGamePadBecameActive();
			}
		}
	}

	private void OnDestroy()
	{
		for (int i=0; i < 1; i++)
		{
			GamePadDevice gamePad = GamePadController.GetGamePad(i);
			// A game reload resets the pads before the scene is destroyed.
			if (gamePad != null)
			{
				gamePad.becomeActiveCallback -= OnGamePadBecameActive;
				gamePad.becomeInactiveCallback -= OnGamePadBecameInactive;
			}
		}
	}

	private void OnGamePadBecameActive()
	{
		// Only the step up from zero creates or shows the sprite; further activations just raise
		// the count.
		if (mActiveGamepadCount <= 0)
		{
			AddGamePadButton();
		}
		mActiveGamepadCount++;
	}
	
	private void OnGamePadBecameInactive()
	{
		mActiveGamepadCount--;
		
		if (mActiveGamepadCount <= 0)
		{
			RemoveGamePadButton();
		}
	}

	private void AddGamePadButton()
	{
		// The child is built once and afterwards only toggled, so later offset or scale changes
		// reach it through the property setters rather than here.
		if (mSpriteCarrier == null)
		{
			mSpriteCarrier = new GameObject("gamepad_button_hint_carrier");
			SpriteRenderer renderer = mSpriteCarrier.AddComponent<SpriteRenderer>();
			renderer.sprite = GlobalGameObjects.GamePadHints.GetSpriteForButton(button);
			mSpriteCarrier.transform.parent = gameObject.transform;
			mSpriteCarrier.transform.localScale = scale;
			mSpriteCarrier.transform.localPosition = spriteOffset;
			mSpriteCarrier.layer = gameObject.layer;
		}
		else
		{
			mSpriteCarrier.SetActive(true);
		}
	}

	private void RemoveGamePadButton()
	{
		if (mSpriteCarrier != null)
		{
			mSpriteCarrier.SetActive(false);
		}
	}

	private void Update()
	{
		// button is treated as a bit in the pressed mask; a scale of (1,1,1) becomes (1.2,1.2,1.2)
		// while the button is held and returns when it is released.
		if ((GamePadController.GetPressedButtons() & (int) button) != 0)
		{
			if (mSpriteCarrier != null)
			{
				mSpriteCarrier.transform.localScale = (scale * 1.2f);
			}
		}
		else
		{
			if (mSpriteCarrier != null)
			{
				mSpriteCarrier.transform.localScale = scale;
			}
		}
	}
}
