using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives gems once a day when the player enters the pasture. Days in a row make a streak of up to
/// kMaxDays; the reward grows with the streak, and a missed day starts it again. A watched video
/// doubles the day's reward.
/// </summary>
public class DailyRewardManager : MonoBehaviour, ISavegameSerializeable
{
	private const int kMaxDays = 7;
	private const int kGemsPerStreakDay = 1;

	// The streak day whose popup is open, 0 when none.
	private int mPendingDay = 0;
	private bool mDoubleStarted = false;
	private StateHandler mStateHandler;

	/// <summary>
	/// Local date (in days since 0001-01-01) of the last reward taken; 0 before the first.
	/// </summary>
	[SaveGameValue]
	public int lastRewardDay { get; set; }

	/// <summary>
	/// Streak day of the last reward taken, 1 to kMaxDays.
	/// </summary>
	[SaveGameValue]
	public int consecutiveDays { get; set; }

	public void OnLoad(List<Type> attributes)
	{
	}

	private void Start()
	{
		mStateHandler = GlobalGameObjects.StateHandler;
		if (mStateHandler != null)
		{
			mStateHandler.OnStateChanged += OnStateChanged;
		}
	}

	private void OnDestroy()
	{
		if (mStateHandler != null)
		{
			mStateHandler.OnStateChanged -= OnStateChanged;
		}
	}

	private void OnStateChanged(StateHandler.State oldState, StateHandler.State newState)
	{
		if (newState == StateHandler.State.Game)
		{
			CheckDailyReward();
		}
	}

	/// <summary>
	/// Opens the reward popup when today's reward was not taken yet.
	/// </summary>
	public void CheckDailyReward()
	{
		int today = Today();
		if (mPendingDay != 0 || lastRewardDay >= today)
		{
			return;
		}
		// Yesterday's reward continues the streak (after the last day it starts over).
		mPendingDay = (lastRewardDay == today - 1) ? (consecutiveDays % kMaxDays) + 1 : 1;
		OpenPopup(false);
	}

	/// <summary>
	/// The popup was closed with its reward: today's streak day is taken.
	/// </summary>
	public void UpdateConsecutiveDays()
	{
		if (mPendingDay == 0)
		{
			return;
		}
		consecutiveDays = mPendingDay;
		lastRewardDay = Today();
		mPendingDay = 0;
		mDoubleStarted = false;
		GoogleAnalyticsHandler.LogEvent("DAILY_REWARD", "STREAK_DAY", consecutiveDays);
	}

	public void DoubleDailyRewardStarted()
	{
		mDoubleStarted = true;
	}

	/// <summary>
	/// The video was watched: the open popup is replaced by one with the doubled reward.
	/// </summary>
	public void OnDoubleDailySucceeded()
	{
		if (!mDoubleStarted || mPendingDay == 0)
		{
			return;
		}
		mDoubleStarted = false;
		PopupDailyReward popup = PopupQueue.GetCurrentPopup() as PopupDailyReward;
		if (popup != null)
		{
			popup.ClosePopupWithoutReward();
		}
		OpenPopup(true);
	}

	public void OnDoubleDailyFailed()
	{
		mDoubleStarted = false;
	}

	private int GetGemAmount(int streakDay)
	{
		return streakDay * kGemsPerStreakDay;
	}

	private void OpenPopup(bool doubled)
	{
		PopupQueue.PopupDailyRewardParameters parameters = new PopupQueue.PopupDailyRewardParameters();
		parameters.maxDays = kMaxDays;
		parameters.consecutiveDay = mPendingDay;
		parameters.gemAmount = GetGemAmount(mPendingDay) * (doubled ? 2 : 1);
		parameters.doubledReward = doubled;
		PopupQueue.CreatePopup<PopupDailyReward>(parameters);
	}

	private static int Today()
	{
		return (int)(DateTime.Now.Date.Ticks / TimeSpan.TicksPerDay);
	}
}
