/*
 * Plays a side-specific bounce animation, then cross-fades back to the default one. A coroutine
 * runs this and is restarted when a new bounce arrives before the last one ends. Fade times are
 * given in seconds and converted to the normalized time CrossFade expects.
 */
using UnityEngine;
using System.Collections;

public class RollTarget : MonoBehaviour {
	public string bounceFromRightAnimation = null;
	public string bounceFromLeftAnimation = null;
	public string defaultAnimation = null;
	private Animator mAnimator = null;

	private IEnumerator bounceAnimation;

	protected void Awake()
	{
		mAnimator = GetComponent<Animator>();
	}

	/// <summary>
	/// Bounce from direction.
	/// </summary>
	/// <param name="fromRight">If set to <c>true</c> from right or left.</param>
	public void Bounce(bool fromRight)
	{
		// Stopping the earlier coroutine keeps it from fading to the default partway through the
		// new bounce.
		if(bounceAnimation != null)
			StopCoroutine(bounceAnimation);
		bounceAnimation = AsyncBounce(fromRight);
		StartCoroutine(bounceAnimation);
	}

	IEnumerator AsyncBounce(bool fromRight) {
		float transitionDuration = 0.25f;

		if(fromRight) {
			CrossFadeInFixedTime(bounceFromRightAnimation, transitionDuration);
		} else {
			CrossFadeInFixedTime(bounceFromLeftAnimation, transitionDuration);
		}
		
		// Waits the current state's length less half the fade, so the return fade overlaps the
		// bounce's end; a 1 s state waits 0.875 s.
		yield return new WaitForSeconds(mAnimator.GetCurrentAnimatorStateInfo(0).length-transitionDuration*0.5f);
		
		CrossFadeInFixedTime(defaultAnimation, transitionDuration);
	}

	void CrossFadeInFixedTime(string animationName, float transitionDuration) {
		// CrossFade takes a fraction of the current state's length: 0.25 s over a 2 s state gives
		// 0.125.
		float normalizedTransitionDuration = transitionDuration/mAnimator.GetCurrentAnimatorStateInfo(0).length;

		mAnimator.CrossFade(animationName, normalizedTransitionDuration);
	}
}
