using System;
using UnityEngine;

/// <summary>
/// Put on props that may stand beyond the pasture's fence. Such a prop does not count as being on
/// the pasture and cannot be used until the pasture grows over it; then OnUnlock is raised.
/// </summary>
[AddComponentMenu("CloudsAndSheep/World/PastureLimitCheck")]
public class PastureLimitCheck : MonoBehaviour
{
	public event Action OnUnlock;

	private bool mOutsidePasture = false;
	private bool mChecked = false;

	public bool isOutsidePasture
	{
		get
		{
			// Before the first check (a prop placed in the scene) its position tells.
			if (!mChecked)
			{
				return !GlobalGameObjects.WorldConstraints.IsInWorldBounds(transform.position);
			}
			return mOutsidePasture;
		}
	}

	/// <summary>
	/// Looks whether the prop stands inside the world bounds. A prop that comes inside joins the
	/// pasture's object list and is unlocked; one outside leaves it.
	/// </summary>
	public void CheckInsideLimits()
	{
		bool outside = !GlobalGameObjects.WorldConstraints.IsInWorldBounds(transform.position);
		bool wasOutside = mOutsidePasture;
		bool firstCheck = !mChecked;
		mChecked = true;
		mOutsidePasture = outside;
		SetUsable(!outside);

		if (!firstCheck && outside == wasOutside)
		{
			return;
		}
		SaveGameObjectPool pool = GetComponent<SaveGameObjectPool>();
		if (!outside)
		{
			if (pool != null)
			{
				ObjectPool.GetInstance().AddObjectToObjectsInPasture(gameObject, pool.type);
			}
			// Only a prop that stood outside before is unlocked; one loaded inside simply is there.
			if (!firstCheck && OnUnlock != null)
			{
				OnUnlock();
			}
		}
		else if (!firstCheck && pool != null)
		{
			ObjectPool.GetInstance().GetObjectsInPasture(pool.type).Remove(gameObject);
		}
	}

	/// <summary>
	/// The prop's input handlers only take input while it stands on the pasture.
	/// </summary>
	private void SetUsable(bool usable)
	{
		InputHandler[] handlers = GetComponents<InputHandler>();
		for (int i = 0; i < handlers.Length; i++)
		{
			handlers[i].enabled = usable;
		}
	}
}
