/*
 * Connects a see-saw's input handler to its SeeSawController. Successful taps reported through
 * ActivateOnTap are forwarded to the controller. The handler drops all of its inputs when the back
 * button is pressed or when the controller raises OnToyFree. Start subscribes to both sources and
 * OnDestroy removes both, so the two must stay paired.
 */
using UnityEngine;

public class SeeSawInputModule : IInputModule, Highlightable, IActivatableOnTap
{
    private SeeSawController mSeeSaw;
    private ModularInputHandler mInputHandler;

    protected override void Start ()
    {
        base.Start();

        mInputHandler = GetComponent<ModularInputHandler>();
        mSeeSaw = GetComponent<SeeSawController>();

        ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
        if(activateOnTap != null)
        {
            activateOnTap.RegisterActivatable(this);
        }

        mSeeSaw.OnToyFree += new Toy.ToyDelegate(OnSeeSawBecameVacant);
    }

    void OnDestroy()
    {
        ActivateOnTap activateOnTap = GetComponent<ActivateOnTap>();
        if(activateOnTap != null)
        {
            activateOnTap.UnregisterActivatable(this);
        }
        
        if(mSeeSaw != null)
        {
            // A new delegate for the same instance method compares equal, so this removes the one
            // added in Start; the null check covers Start never having run.
            mSeeSaw.OnToyFree -= new Toy.ToyDelegate(OnSeeSawBecameVacant);
        }
    }

    public override bool WantsToClaim()
    {
        return true;
    }

    private void OnTapped(Vector3 screenPosition)
    {
        mSeeSaw.OnTapped(screenPosition);
    }

    public int GetHighlightMask()
    {
        return HighlightProperties.HIGHLIGHT_PROPS;
    }

    /// <summary>
    /// Clears the input mode and the gamepad cursor before releasing inputs; an index of -1 means
    /// no gamepad is claimed.
    /// </summary>
    public override void OnBackButtonPressed()
    {
        mInputHandler.inputMode = ModularInputHandler.InputMode.kModeNone;
        int index = mInputHandler.GetClaimedGamepadIndex();

        if (index != -1)
        {
            GamePadController.GetGamePad(index).SetCursorOver(null);
        }

        mInputHandler.ReleaseAllInputs();
    }
    void OnSeeSawBecameVacant()
    {
        mInputHandler.ReleaseAllInputs();
    }

    public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
		return false;
	}

    public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        // Cleanup callbacks do not count as taps.
        if(!justCleanUp)
        {
            OnTapped(screenPosition);
        }
		return false;
	}

    public int GetPriority()
    {
        return 0;
	}

	public bool ReceiveHitEvents()
	{
        return false;
    }
}
