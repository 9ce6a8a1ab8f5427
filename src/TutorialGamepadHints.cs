/*
 * Each frame, shows the target only while at least one gamepad is active, and calls SetActive only
 * when that changes.
 */
using UnityEngine;

public class TutorialGamepadHints : MonoBehaviour
{
	public GameObject target;

	private void Update()
	{
		if (!(target == null))
		{
			bool anyGamePadActive = GamePadController.GetActiveGamePads().Count > 0;
			if (anyGamePadActive != target.activeSelf)
			{
				target.SetActive(anyGamePadActive);
			}
		}
	}
}
