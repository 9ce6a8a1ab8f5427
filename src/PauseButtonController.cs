using UnityEngine;

/// <summary>
/// The pause button of the HUD. Popups, the shop and placing props hide it while they are open;
/// it shows again once every one that hid it has let it go.
/// </summary>
[AddComponentMenu("CloudsAndSheep/UI/PauseButtonController")]
public class PauseButtonController : MonoBehaviour
{
	// The button's object; this object when none is set.
	public GameObject pauseButton;

	private int mDisableRequests = 0;

	private void Start()
	{
		// A tap opens the settings, as the back key does when nothing else takes it.
		ButtonInputHandler button = (pauseButton != null ? pauseButton : gameObject).GetComponent<ButtonInputHandler>();
		if (button != null)
		{
			button.OnInputEnd += GlobalGameObjects.InputMaster.OnBackKeyFallback;
		}
	}

	public void DisablePauseButton()
	{
		mDisableRequests++;
		SetButtonActive(false);
	}

	public void EnablePauseButton()
	{
		mDisableRequests = Mathf.Max(0, mDisableRequests - 1);
		if (mDisableRequests == 0)
		{
			SetButtonActive(true);
		}
	}

	private void SetButtonActive(bool active)
	{
		GameObject button = pauseButton != null ? pauseButton : gameObject;
		Renderer[] renderers = button.GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < renderers.Length; i++)
		{
			renderers[i].enabled = active;
		}
		Collider[] colliders = button.GetComponentsInChildren<Collider>(true);
		for (int i = 0; i < colliders.Length; i++)
		{
			colliders[i].enabled = active;
		}
	}
}
