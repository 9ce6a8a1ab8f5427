/// <summary>
/// Offers the book purchase again after a decline. A down arrow's callback reopens the wood price
/// popup, and declining once more fails this tutorial.
/// </summary>
public class AdventureBookPurchaseFailed : AdventurePurchaseBook
{
	public AdventureBookPurchaseFailed()
	{
	}

	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			this.mArrow = new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 2f, true, false, default(UnityEngine.Vector3));
			this.mArrow.SetCallback(new TutorialElement.Callback(base.ShowWoodPopup));
			this.mTutorialElements.Enqueue(this.mArrow);
			return true;
		}
		return false;
	}

	public override void OnTargetRemoved(UnityEngine.GameObject newTarget = null)
	{
		// Detaches ShowWoodPopup before the base handling, so the arrow can no longer open the
		// popup.
		if (this.mArrow != null)
		{
			this.mArrow.SetCallback(null);
		}
		base.OnTargetRemoved(newTarget);
	}

	protected override void OnFailed()
	{
		// The inherited OnFailed would show this same tutorial again, so this override fails it
		// instead.
		TutorialSystem.GetInstance().FailTutorial<AdventureBookPurchaseFailed>(true);
	}

	private TutorialElement mArrow;
}
