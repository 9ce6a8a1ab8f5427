/*
 * Switches a fire on and off as one unit: light zone heat, light mesh, sprite renderers, 3D sounds
 * on a separate sound transform, and activate/deactivate callbacks that other components such as a
 * decay handler hook into. The pool calls OnCreated first, which caches components and creates the
 * sound object. OnActivated then subscribes to game state changes and lights the fire, and
 * OnDeactivated reverses both. The burning loop only plays in the Game state; outside it a pending
 * flag defers the loop until the state becomes Game again.
 */
using UnityEngine;
using System.Collections.Generic;

public class FireController : MonoBehaviour, IPoolable, ISavegameSerializeable
{
	public delegate void ActivateFireCallback();
	public delegate void DeactivateFireCallback();

	private LightZone	mLightZone;
	private LightMeshGenerator mLightMeshGenerator;

	/// <summary>
	/// Starts true, so an ActivateFire before the first deactivation passes no guard and changes
	/// nothing.
	/// </summary>
	private bool			_fireIsActive = true;
	/// <summary>
	/// Setting this only flips the flag; light, renderers and sound are changed only by
	/// ActivateFire and DeactivateFire, which is why OnLoad replays deactivation.
	/// </summary>
	[SaveGameValue()]
	public bool fireIsActive
	{
		get
		{
			return  this._fireIsActive;
		}
		set
		{
			this._fireIsActive = value;
		}
	}
	
	public ActivateFireCallback activateFireCallback;
	public DeactivateFireCallback deactivateFireCallback;

	public const float	FIRE_HEAT = 2.0f;

	public float stateChangeDuration = 0.0f;
	bool	mFireWasActive = false;
	
	public SpriteRenderer[] fireRenderer;

	Transform mSound;	
	FireDecayHandler mDecayHandler;
	private bool mPlayFireLoopOnStateChange;
	
	protected virtual void Init()
	{
		mLightZone = GetComponentInChildren<LightZone>();
		mLightMeshGenerator = GetComponent<LightMeshGenerator>();
		mDecayHandler = GetComponent<FireDecayHandler>();

		GameObject soundObject = new GameObject(name + "_Sound");
		mSound = soundObject.transform;
		mSound.parent = Helper.GetSoundRoot();
	}
	
	#region MonoBehaviour

	/// <summary>
	/// ActivateFire only sets heat while isActiveAndEnabled, so a fire lit while disabled gets its
	/// heat here once enabled.
	/// </summary>
	public void OnEnable() 
	{ 
		if (mLightZone != null)
		{
			mLightZone.heat = (fireIsActive) ? FIRE_HEAT : 0.0f;
		}
	}
	
	/// <summary>
	/// Heat is dropped while disabled but fireIsActive is kept, so OnEnable can restore the right
	/// value.
	/// </summary>
	public void OnDisable() 
	{ 
		if (mLightZone != null)
		{
			mLightZone.heat = 0.0f;
		}
	}
		
	#endregion
	
	public void ActivateFire()
	{
		if (fireIsActive == false)
		{
			// A decayed fire cannot be relit; without a decay handler this check always passes.
			if (mDecayHandler == null || !mDecayHandler.isDecayed)
			{
				mLightZone.SetEnabled(true);

				if (isActiveAndEnabled)
				{
					mLightZone.heat = FIRE_HEAT;
				}

				if (fireRenderer != null)
				{
					for (int i = 0; i < fireRenderer.Length; i++)
					{
						fireRenderer[i].enabled = true;
					}
				}

				mLightMeshGenerator.SetEnabled(true, stateChangeDuration);
				ActivateFireSound();

				// Set before the callback so listeners already see the fire as burning.
				fireIsActive = true;
				
				
				if (activateFireCallback != null)
				{
					activateFireCallback();
				}
			}
		}
	}
	
	public void DeactivateFire()
	{
		if (fireIsActive == true)
		{
			mLightZone.heat = 0;
			mLightZone.SetEnabled(false);
			mLightMeshGenerator.SetEnabled(false, stateChangeDuration);
			
			if (fireRenderer!=null)
			{
				for (int i = 0; i < fireRenderer.Length; i++)
					fireRenderer[i].enabled = false;
			}
			
			fireIsActive = false;
				
			// The callback runs before the extinguish sound, and FireDecayHandler may react to it
			// by calling OnObjectUse.
			if(deactivateFireCallback!=null)
				deactivateFireCallback();

			DeactivateFireSound();
		}
	}
	
	void DeactivateFireSound()
	{
		DarkTonic.MasterAudio.MasterAudio.StopAllSoundsOfTransform(mSound);
		
		// Clears any deferred loop so a later switch to Game does not restart the burning sound on
		// a dead fire.
		mPlayFireLoopOnStateChange = false;
		
		if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
		{
			mSound.position = transform.position;
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("Fire", mSound, 1f, null, 0f, "sfx_fire_extinguish");
		}
	}
	
	void ActivateFireSound()
	{
		if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Game)
		{
			// The sound transform is not a child of the fire, so it is moved onto the fire before
			// each play.
			mSound.position = transform.position;
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("Fire", mSound, 1f, null, 0f, "sfx_fire_ignite");
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("Fire", mSound, 1f, null, 0f, "sfx_fire_burning_loop");

			mPlayFireLoopOnStateChange = false;
		}
		else
		{
			// Nothing plays outside the Game state; OnGameStateChanged starts the loop once the
			// state becomes Game.
			mPlayFireLoopOnStateChange = true;
		}
	}
	
	void OnGameStateChanged(StateHandler.State previous, StateHandler.State current) 
	{
		if (mPlayFireLoopOnStateChange && current == StateHandler.State.Game)
		{
			DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("Fire", mSound, 1f, null, 0f, "sfx_fire_burning_loop");
		}
		
		// Leaving Game while burning silences the fire and arms the flag, so the loop resumes on
		// return to Game.
		if (previous == StateHandler.State.Game && fireIsActive == true)
		{
			DarkTonic.MasterAudio.MasterAudio.StopAllSoundsOfTransform(mSound);
			mPlayFireLoopOnStateChange = true;
		}
	}
	
	#region ISavegameSerializeabel implementation
	
	public void OnLoad(List<System.Type> attributes)
	{
		// force deactivation
		if(!fireIsActive)
		{
			// Forcing the flag back to true lets DeactivateFire pass its guard and switch off
			// light, renderers and sound for a fire saved as extinguished.
			fireIsActive = true;
			DeactivateFire();
		}
	}
	
	#endregion
	
	#region Highlightable implemenation

	public void OnActivated() 
	{
		// Subscribed here and removed in OnDeactivated, so only fires in use react to state
		// changes.
		GlobalGameObjects.StateHandler.OnStateChanged += OnGameStateChanged;
		ActivateFire();
	}
	
	public void OnDeactivated() 
	{
		DeactivateFire();
		GlobalGameObjects.StateHandler.OnStateChanged -= OnGameStateChanged;
	}
	
	#endregion
	
	#region IPooling implementation
	
	public void OnCreated() 
	{
		Init();
	}

	public int GetPoolPriority() { return 1; }
	
	#endregion
}
