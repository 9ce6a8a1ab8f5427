/*
 * Ties a fire's decay to its burning state: through FireController's callbacks, decay only
 * advances while the fire burns. It puts the fire out when decayed or while being built, and
 * lights it again after building or rebuilding.
 */
using UnityEngine;

public class FireDecayHandler : DecayHandler, IPoolable 
{	
	private FireController mFireController;
	
	private bool mIsInPasture = false;
	
	/// <summary>
	/// True from creation until OnBuildDone, so the DeactivateFire call in OnBuild does not trigger
	/// OnObjectUse.
	/// </summary>
	private bool mBuildAnimationRunning = true;
	
	#region DecayHandler implementation
	protected override void Init()
	{
		base.Init();
		mFireController = GetComponent<FireController>();
		mFireController.activateFireCallback += OnFireActivated;
		mFireController.deactivateFireCallback += OnFireDeactivated;
      	mDecayOverTime = true;
		
	}
	
	void OnFireActivated()
	{
		mDecayOverTime = true;
	}
	
	void OnFireDeactivated()
	{
		mDecayOverTime = false;
		
		// Pickup object, when deactivated
		if (!mBuildAnimationRunning && mIsInPasture)
		{
			OnObjectUse();
		}
	}

	protected override void OnDecayed()
	{
		TutorialSystem.GetInstance().ShowTutorial<TutorialFireWood>(gameObject);
		
		if (mFireController.fireIsActive)
		{
			mFireController.DeactivateFire();
		}
	}
	
	public override void OnBuild ()
	{
		base.OnBuild ();
		// Set before DeactivateFire so OnFireDeactivated sees the build running and skips the
		// pickup.
		mBuildAnimationRunning = true;
		mFireController.DeactivateFire();
	}
	
	protected override void OnBuildDone ()
	{
		base.OnBuildDone ();
		mFireController.ActivateFire();
		mBuildAnimationRunning = false;
	}

	protected override void OnWillBeRemoved() 
	{
	}
	
	protected override string GetPopupDescription ()
	{
		return galrerel.Language.Get("T_POPUP_REBUILD_CAMPFIRE");
	}
	
	public override void OnDestroy()
	{
		base.OnDestroy();
		
		ThunderTarget thunderTarget = GetComponentInChildren<ThunderTarget>();
		if (thunderTarget != null)
		{
			thunderTarget.lightningHitCallback -= OnObjectUse;
		}
		
		if (mFireController != null)
		{
			mFireController.activateFireCallback -= OnFireActivated;
			mFireController.deactivateFireCallback -= OnFireDeactivated;
		}
	}
	
	protected override void OnRebuild ()
	{
		base.OnRebuild();

		// The firewood tutorial shown on decay is closed once the fire is rebuilt.
		TutorialSystem.GetInstance().FinishTutorial<TutorialFireWood>();
		
		mFireController.ActivateFire();
	}
	#endregion
	
	#region Highlightable implementation

	public override void OnActivated ()
	{
		base.OnActivated ();
		mIsInPasture = true;
		// Activation and deactivation both reset decayValue to 1, so each use of a pooled fire
		// starts from the same value.
		decayValue = 1f;
	}
	
	public override void OnDeactivated ()
	{
		base.OnDeactivated ();

		mIsInPasture = false;
		decayValue = 1f;
	}
	#endregion
}
