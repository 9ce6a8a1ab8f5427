/*
 * Tutorial balloon that saves its description, animation name and XP reward through SaveGameValue
 * properties. Tapping plays the tutorial board animation. Progress shows as percentage text, and
 * at completion the text is swapped for the icon. On success it spawns boosted XP bubbles after
 * the base destroy.
 */
using UnityEngine;
using System;

public class TutorialBalloon : BalloonModule
{
	public GameObject icon;

	/// <summary>
	/// Not saved, so InitData and OnLoad both look it up again from the children.
	/// </summary>
	protected CCText mProgress;
	
	[SaveGameValue]
	public string mDescription { get; set; }
	[SaveGameValue]
	public string mAnimation { get; set; }
	[SaveGameValue]
	public int mXp { get; set; }

	public void InitData(string identifier, string description, string animation, int xp)
	{
		mIdentifier = identifier;
		mDescription = description;
		mAnimation = animation;
		mXp = xp;

		mProgress = GetComponentInChildren<CCText>();
	}

	#region SaveGame
	public override void OnLoad(System.Collections.Generic.List<Type> attributes)
	{
		base.OnLoad(attributes);

		mProgress = GetComponentInChildren<CCText>();
	}
	#endregion

	protected override void ShowPopup(Vector3 screenPosition)
	{
		TutorialSystem.GetInstance().GetTutorialDisplay().ShowBoardAnimation(mDescription, mAnimation, null);
	}
	
	public override void DestroyBallon(bool success)
	{
		// XP spawns at the transform position after the base call, with no start-position
		// adjustment.
		base.DestroyBallon(success);

		if (success && mXp > 0)
		{
			ExpBubbles.Spawn(GlobalGameObjects.XpBoostManager.GetBoostedExperience(mXp), transform.position);
		}
	}

	protected override bool UpdatePositionOnDestroy()
	{
		return true;
	}

	public void OnProgress(float absoluteProgress)
	{
		if (absoluteProgress >= 1f)
		{
			// Reaching 1 or more hides the percentage text and shows the icon in its place.
			mProgress.gameObject.SetActive(false);
			icon.SetActive(true);
		}
		else
		{
			mProgress.Text = string.Format("{0:0} %", absoluteProgress * 100);
		}
	}
}
