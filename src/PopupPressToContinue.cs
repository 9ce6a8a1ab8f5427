using UnityEngine;

/*Popup which pauses the game if needed with time.scale and displays "press to continue".
 * If you click anywere you can close the popup again. */
public class PopupPressToContinue : Popup
{

	private bool mPauseSoundAndMusic;

	/// <summary>
	/// Sound and music pause only when the parameters ask for it, and only then are they resumed on
	/// close.
	/// </summary>
	public static Popup Create(PopupQueue.PoupupPressToContinueParameters param)
	{
		if (param.ShouldPause)
			Popup.StopTimeScale();

		if (param.pauseSoundAndMusic)
			Config.PauseSoundAndMusic(true);

		//The container
		GameObject popupRoot = new GameObject("PopupRoot");
		PopupPressToContinue popupScript = popupRoot.AddComponent<PopupPressToContinue>();
		popupScript.mPauseGame = param.ShouldPause;
		popupScript.mPauseSoundAndMusic = param.pauseSoundAndMusic;
		popupScript.mBlockInputs = true;

		//The headline and text
		GameObject text = new GameObject("Text");
		text.layer = LayerID.UI;
        CCText helpText = Helper.CreateText(text, PopupConfiguration.PressToContinueTextMaterial(), galrerel.Language.Get("T_BUTTON_CONTINUE"));
        Popup.FitTextBoxInSpace(helpText, 1.4f, 0.3f, 0.12f);
		text.transform.parent = popupRoot.transform;
		// The text is placed three quarters of the way down from the centre, toward the bottom of
		// the screen.
		text.transform.localPosition = new Vector3(0f, -GlobalGameObjects.UICamera.orthographicSize * 0.75f, 0f);

		Popup.PlaceInMidOfScreen(popupRoot);

		return popupScript;
	}

	public override void ClosePopup()
	{
		// This undoes the pause from Create, using the flag saved there.
		if (mPauseSoundAndMusic)
			Config.PauseSoundAndMusic(false);

		Popup.RemovePopup(gameObject);
	}
}
