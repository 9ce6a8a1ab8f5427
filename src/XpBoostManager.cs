using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The XP boost: after a watched boost video, experience counts double for a while. The end of the
/// boost is saved, so it runs on after a restart.
/// </summary>
public class XpBoostManager : MonoBehaviour, ISavegameSerializeable
{
	private const string kInterstitialModule = "AdColonyXpBoost";
	private const int kBoostFactor = 2;
	private static readonly TimeSpan kBoostDuration = TimeSpan.FromMinutes(30);

	public static event Action OnXpBoostSuccess;
	public static event Action OnXpBoostFailed;

	private bool mVideoStarted = false;
	private bool mShownActive = false;

	/// <summary>
	/// UTC ticks at which the running boost ends; 0 when none ran yet.
	/// </summary>
	[SaveGameValue]
	public long boostEndTicks { get; set; }

	public bool boostActive
	{
		get { return DateTime.UtcNow.Ticks < boostEndTicks; }
	}

	/// <summary>
	/// The experience display reads boostActive when it starts; later changes are shown by Update.
	/// </summary>
	public void OnLoad(List<Type> attributes)
	{
		mShownActive = boostActive;
	}

	/// <summary>
	/// Drops the listeners of the popups of a torn-down scene.
	/// </summary>
	public static void Reset()
	{
		OnXpBoostSuccess = null;
		OnXpBoostFailed = null;
	}

	public int GetBoostedExperience(int experience)
	{
		return boostActive ? experience * kBoostFactor : experience;
	}

	/// <summary>
	/// A boost can be offered when none runs and there is a video service for it.
	/// </summary>
	public bool CanStartXpBoost()
	{
		return !boostActive && galrerel.InterstitialManager.Instance.GetModuleType(kInterstitialModule) != "dummy";
	}

	public void XpBoostInterstitialStarted()
	{
		mVideoStarted = true;
	}

	public void XpBoostInterstitialSucceeded()
	{
		if (!mVideoStarted)
		{
			return;
		}
		mVideoStarted = false;
		boostEndTicks = (DateTime.UtcNow + kBoostDuration).Ticks;
		UpdateDisplay();
		GoogleAnalyticsHandler.LogEvent("XP_BOOST_VIDEO", "XP_BOOST_STARTED", (long)kBoostDuration.TotalMinutes);
		if (OnXpBoostSuccess != null)
		{
			OnXpBoostSuccess();
		}
	}

	public void XpBoostInterstitialFailed()
	{
		mVideoStarted = false;
		if (OnXpBoostFailed != null)
		{
			OnXpBoostFailed();
		}
	}

	private void Update()
	{
		// The experience display follows the boost when it starts or runs out.
		if (mShownActive != boostActive)
		{
			UpdateDisplay();
		}
	}

	private void UpdateDisplay()
	{
		mShownActive = boostActive;
		if (GlobalGameObjects.ExperienceDisplay != null)
		{
			GlobalGameObjects.ExperienceDisplay.SetXpBoost(mShownActive);
		}
	}
}
