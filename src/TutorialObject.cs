/*
 * Registers the object with TutorialSystem while it qualifies: tutorialName is non-empty, isValid
 * holds, and, when checkInsidePastureX is set, its x lies strictly within the WorldConstraints
 * bounds. Update rechecks this every frame, adding or removing the registration, and mRegistered
 * keeps each add or remove from repeating. Pool deactivation and destruction unregister it and
 * report the object as removed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialObject : MonoBehaviour, IPoolable, ISavegameSerializeable
{
	[SerializeField]
	private bool checkInsidePastureX;

	[SerializeField]
	private string _tutorialName = string.Empty;

	private bool mRegistered;

	protected bool isValid = true;

	[SaveGameValue]
	public string tutorialName
	{
		get
		{
			return _tutorialName;
		}
		set
		{
			_tutorialName = value;
		}
	}

	protected virtual void OnDestroy()
	{
		RemoveTutorialObject();
		TutorialSystem instance = TutorialSystem.GetInstance();
		if (instance != null)
		{
			instance.OnObjectRemoved(base.gameObject, null);
		}
	}

	protected virtual void Start()
	{
		if (CheckInsidePastureX())
		{
			AddTutorialObject();
		}
	}

	private void RemoveTutorialObject()
	{
		if (mRegistered)
		{
			TutorialSystem instance = TutorialSystem.GetInstance();
			if (instance != null)
			{
				// Cleared before the system calls, so each registration is removed only once.
				mRegistered = false;
				instance.RemoveTutorialObject(this);
				instance.OnObjectRemoved(base.gameObject, null);
			}
		}
	}

	private void AddTutorialObject()
	{
		if (!string.IsNullOrEmpty(tutorialName) && !mRegistered && isValid)
		{
			TutorialSystem instance = TutorialSystem.GetInstance();
			if (instance != null)
			{
				TutorialSystem.GetInstance().AddTutorialObject(this);
				mRegistered = true;
			}
		}
	}

	public void OnLoad(List<Type> attributes)
	{
	}

	public void OnActivated()
	{
	}

	public void OnDeactivated()
	{
		RemoveTutorialObject();
	}

	public void OnCreated()
	{
	}

	public int GetPoolPriority()
	{
		return 1;
	}

	private bool CheckInsidePastureX()
	{
		if (checkInsidePastureX)
		{
			WorldConstraints worldConstraints = GlobalGameObjects.WorldConstraints;
			if (worldConstraints != null)
			{
				// The bounds are strict: with worldMin.x at -10 and worldMax.x at 10, x = 10
				// counts as outside. If the flag is off or WorldConstraints is null, the check
				// passes.
				return base.transform.position.x > worldConstraints.worldMin.x && base.transform.position.x < worldConstraints.worldMax.x;
			}
		}
		return true;
	}

	private void Update()
	{
		if (CheckInsidePastureX())
		{
			AddTutorialObject();
		}
		else
		{
			RemoveTutorialObject();
		}
	}
}
