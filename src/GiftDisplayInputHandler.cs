/*
 * A button registered in the resource bar at priority 12000 and removed on destroy; activating it
 * from the bar fires its tap as gamepad input.
 */
using UnityEngine;

public class GiftDisplayInputHandler : ButtonInputHandler, IResourceBarElement 
{	
    protected override void Start()
	{
        base.Start();
        mHandler.SetPriority(12000);
		
        ResourceBarManager.AddElement(this);
    }
	
	void OnDestroy()
	{
		ResourceBarManager.RemoveObject(this);
	}

    public override bool WantsToClaim()
    {
        return IsAvailable() && base.WantsToClaim();
    }

    private bool IsAvailable()
    {
        return true;
    }

    public void ActivateElement()
    {
        OnTap(ActivateOnTap.ActivatedByInputMethod.kGamePad);
    }

    public bool BelongsToCurrentPopup()
    {
        // True only when the current popup is exactly the gift overview type, not a subclass.
        return PopupQueue.GetCurrentPopup() != null && PopupQueue.GetCurrentPopup().GetType() == typeof(PopupGoogleGiftOverview);
    }

    public bool IsActive()
    {
        return RequestManager.GOOGLE_GIFTS && RequestPositionHandler.IsVisible;
    }

    public int GetOrder()
    {
        return 6;
    }

    public InputHandler GetInputHandler()
    {
        return mHandler;
    }
}
