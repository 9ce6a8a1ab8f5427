using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Knows every sheep on the pasture. Sheep register themselves when the pool hands them out and
/// leave when they go back.
/// </summary>
[AddComponentMenu("CloudsAndSheep/Sheep/FlockManager")]
public class FlockManager : MonoBehaviour
{
	public delegate void SheepAmountChanged();

	public event SheepAmountChanged OnSheepAmountChanged;

	/// <summary>
	/// The flock may not grow beyond this many sheep.
	/// </summary>
	public int maxSheep = 20;

	[System.NonSerialized]
	public List<FlockSheep> mSheeps = new List<FlockSheep>();

	public int GetSheepCount()
	{
		return mSheeps.Count;
	}

	public bool IsNewSheepAllowed()
	{
		return mSheeps.Count < maxSheep;
	}

	public void AddSheep(FlockSheep sheep)
	{
		if (sheep == null || mSheeps.Contains(sheep))
		{
			return;
		}
		mSheeps.Add(sheep);
		NotifyAmountChanged();
	}

	public void RemoveSheep(FlockSheep sheep)
	{
		if (mSheeps.Remove(sheep))
		{
			NotifyAmountChanged();
		}
	}

	private void NotifyAmountChanged()
	{
		if (OnSheepAmountChanged != null)
		{
			OnSheepAmountChanged();
		}
	}

	public void ShowTooManySheepPopup()
	{
		PopupQueue.PopupOKTextParameters param = new PopupQueue.PopupOKTextParameters();
		param.Text = galrerel.Language.GetStringWithParams(Strings.T_TOO_MANY_SHEEP, "amount", maxSheep.ToString());
		param.ShouldPause = true;
		param.AddBackgroundPlane = true;
		param.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
		param.XpBarVisibility = PopupQueue.Visibility.kHide;
		PopupQueue.CreatePopup<PopupOKText>(param);
	}
}
