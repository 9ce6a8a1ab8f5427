using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Switches an object and all its children on or off for a while and puts each one back into
/// the state it had before.
/// </summary>
public class GameObjectActivator
{
	private GameObject mRoot;
	private Dictionary<GameObject, bool> mPreviousStates = new Dictionary<GameObject, bool>();

	public GameObjectActivator(GameObject root)
	{
		mRoot = root;
	}

	public void SetState(bool active)
	{
		mPreviousStates.Clear();
		Transform[] transforms = mRoot.GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < transforms.Length; i++)
		{
			GameObject go = transforms[i].gameObject;
			mPreviousStates[go] = go.activeSelf;
			go.SetActive(active);
		}
	}

	public void RevertState()
	{
		foreach (KeyValuePair<GameObject, bool> entry in mPreviousStates)
		{
			if (entry.Key != null)
			{
				entry.Key.SetActive(entry.Value);
			}
		}
		mPreviousStates.Clear();
	}
}
