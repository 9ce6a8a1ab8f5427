using UnityEngine;

/// <summary>
/// Class to forward the Animator Events from the Animation to the script, that can handle 
/// them. This is used so we do not have to install the script on the Animator correctly:
/// ((Will not be a prefab, and if it is not installed correctly, anything goes wrong...))
/// </summary>
public class ExperienceDisplayAnimation : MonoBehaviour
{
	#region Members
	ExperienceDisplay mExperienceDisplay;
	private Animator mAnimator;
	
	public float progressBarValue;
	
	public Transform bubbleFront;
	public Transform bubbleBack;
	public GameObject boostBubbles;
	#endregion


	/// <summary>
	/// Must run before SetTrigger or SetFloat, which use the cached Animator.
	/// </summary>
	public void Init(ExperienceDisplay experienceDisplay)
	{
		mExperienceDisplay = experienceDisplay;
		mAnimator = GetComponent<Animator>();
	}

	
	public void SetTrigger(string trigger)
	{
		mAnimator.SetTrigger(trigger);
	}
	
	
	public void SetFloat(string name, float value)
	{
		mAnimator.SetFloat(name, value);
	}


	/// <summary>
	/// progressBarValue is driven by the animation: -1 or less means inactive, values in [-1, 0)
	/// fill from 0 to current progress as -value, 0 and above are shown directly.
	/// </summary>
	private void LateUpdate()
	{
		if (mExperienceDisplay != null && progressBarValue > -1.0f)
		{
			if (progressBarValue >= 0.0f) {
				mExperienceDisplay.SetProgressBarValue (progressBarValue);
			} else {
				// if value < 0, that means we're in the beginning of level up animation, interpolate from 0 to current progression
				float lvlProgress = GlobalGameObjects.PlayerStats.GetLevelProgress ();
				mExperienceDisplay.SetProgressBarValue (Mathf.Lerp (0f, lvlProgress, -progressBarValue));
			}
		
			// Below full, the level-up has passed its peak: show the new level and let live
			// progress drive the bar again.
			if (progressBarValue < 1.0f)
			{
				mExperienceDisplay.UpdateLevelText ();
				mExperienceDisplay.ReleaseProgressbar ();
			}
		}
	}
}
