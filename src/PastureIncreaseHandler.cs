/*
 * Turns a tap on this object into a request to enlarge the pasture on its configured side. In
 * Start it registers with an ActivateOnTap on the same object, and in OnDestroy it unregisters. A
 * successful tap reaches OnClicked, which asks PastureLimitter to open the increase popup unless
 * the pasture is already being updated.
 */
using UnityEngine;

public class PastureIncreaseHandler : IInputModule, Highlightable, IActivatableOnTap
{    
    private PastureLimitter mLimitter;

    /// <summary>
    /// The pasture side this handler passes when it opens the popup.
    /// </summary>
    public PastureLimitter.PastureSide side;

    protected override void Start()
    {
        base.Start();
        // Cached after base.Start so OnClicked can check the update state without going through
        // GlobalGameObjects each time.
        mLimitter = GlobalGameObjects.PastureLimitter;

        var activateOnTap = GetComponent<ActivateOnTap>();
        // Registration is optional. Without an ActivateOnTap on the same object, OnTapSuccess is
        // never called through it.
        if (activateOnTap != null)
        {
            activateOnTap.RegisterActivatable(this);
        }
    }

    public override bool WantsToClaim()
    {
        return true;
    }

    private void OnDestroy()
    {
        var activateOnTap = GetComponent<ActivateOnTap>();
        if (activateOnTap != null)
        {
            activateOnTap.UnregisterActivatable(this);
        }
    }

    void OnClicked(Vector3 screenPosition)
    {
        // While PastureGetsUpdated reports true, the tap is ignored and no popup opens.
        if (!mLimitter.PastureGetsUpdated())
        {
            // Opens the popup for this handler's side, passing null as the second argument.
            GlobalGameObjects.PastureLimitter.OpenPastureIncreasePopup(side, null);
        }
    }

    public int GetHighlightMask()
    {
        // Puts this object in the props highlight group.
        return HighlightProperties.HIGHLIGHT_PROPS;
    }

    //PRIORITY-SYSTEM
    public bool OnTapBegan(Vector3 screenPosition, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        // Nothing happens when a tap starts; all the handling waits for OnTapSuccess.
        return false;
    }

    public bool OnTapSuccess(Vector3 screenPosition, bool justCleanUp, ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        // With justCleanUp set, the tap is dropped and no popup opens. The method returns false in
        // both cases.
        if (!justCleanUp)
        {
            OnClicked(screenPosition);
        }
        return false;
    }

    public int GetPriority()
    {
        // Fixed priority of 0 for this activatable.
        return 0;
    }

    public bool ReceiveHitEvents()
    {
        return true;
    }
}
