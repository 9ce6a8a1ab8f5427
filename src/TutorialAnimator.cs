/*
 * Turns the Animator on or off once at Start, based on the named tutorial's current state; if the
 * type name does not resolve, the animator stays off.
 */
using UnityEngine;

public class TutorialAnimator : MonoBehaviour
{
	public Animator animator;

	[SerializeField]
	private string tutorial;

	[SerializeField]
	private Tutorial.TutorialState tutorialState;

	[SerializeField]
	private bool animateIfInState = true;

	private void Start()
	{
		bool enabled = false;
		if (tutorial != null)
		{
			System.Type type = System.Type.GetType(tutorial);
			if (type != null)
			{
				Tutorial.TutorialState tutorialState = TutorialSystem.GetInstance().GetTutorialState(type);
				// This reads as (state == this.tutorialState) == animateIfInState, so when
				// animateIfInState is false the animator runs only while the tutorial is outside
				// that state.
				enabled = tutorialState == this.tutorialState == animateIfInState;
			}
		}
		if (animator == null)
		{
			animator = GetComponent<Animator>();
		}
		if (animator != null)
		{
			animator.enabled = enabled;
		}
	}
}
