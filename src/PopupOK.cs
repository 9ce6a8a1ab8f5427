/*
 * Builds a popup with a title and a single confirm button, and can stop time while it is open.
 * Create stacks the headline and button downward, using curHeightPosition as a running cursor,
 * then sizes the background to the final height. It scales the root by density and available
 * screen height and shifts every part up by half that height, so the stack is centered on the
 * root. The button's delegate runs the confirm callback, clears mCancelCallback and removes the
 * popup.
 */
using UnityEngine;

/*Popup with a single green tick as ok option in a world space environment.
 * Generic with a title. */

public class PopupOK : Popup
{

	public static Popup Create(PopupQueue.PopupOKParameters param) {
		if (param.ShouldPause)
			Popup.StopTimeScale();
		Vector2 size = DEFAULT_SIZE;

		//The layer
		int layer = LayerID.UI;
		
		float sectionDistances = 0.06f;
		// Running cursor of used height, starting with one gap at the top. Each section is placed
		// at minus the cursor minus half its height, and then the cursor moves past it.
		float curHeightPosition = sectionDistances;
		
		float border = 0.4f;
		
		//The container
		GameObject popupRoot = new GameObject("PopupRoot");
		PopupOK popupScript = popupRoot.AddComponent<PopupOK>();
		popupScript.mPauseGame = param.ShouldPause;

        float curHeight = 0f;
		//The headline
		GameObject headlineRoot = CreateHeadline(size, param.Title, out curHeight);
		headlineRoot.transform.parent = popupRoot.transform;
		headlineRoot.transform.localPosition = new Vector3(0f, -curHeightPosition - curHeight * 0.5f, -1f);
		curHeightPosition += curHeight + sectionDistances;

		//Buttons - OKAY
        GameObject optionRoot = popupScript.GetButtons(size, 0.25f, param.CallbackConfirm,
         param.ShouldPause, border);
		optionRoot.transform.parent = popupRoot.transform;
        curHeight = 0.25f;
		optionRoot.transform.localPosition = new Vector3(0f, -curHeightPosition - curHeight * 0.5f, -1.1f);
		// Example: a 0.2-tall headline moves the cursor from 0.06 to 0.32, the button moves it to
		// 0.63, and the bottom gap brings it to 0.69.
		curHeightPosition += curHeight + sectionDistances;

		//Height of the popup
		curHeightPosition += sectionDistances;

		//background
		GameObject backgroundRoot = popupScript.CreateBackground(new Vector2(size.x, curHeightPosition), border);
		backgroundRoot.transform.parent = popupRoot.transform;
		// Left edge at -size.x/2 and bottom at -total, matching the range the sections were
		// stacked in.
		backgroundRoot.transform.localPosition = new Vector3 (-size.x * 0.5f, -curHeightPosition, 0f);

		//Set Scale
		size.y = curHeightPosition;
        popupRoot.transform.localScale = Vector3.one * ScreenData.densityScale;

        //One screenheight is a unit in world space.
        popupRoot.transform.localScale *= Config.GetAvailableScreenHeight(true);

		//Position roots
        PlaceInMidOfScreen(popupRoot);

        //move the content to a 0-level
        headlineRoot.transform.localPosition += new Vector3(0f, curHeightPosition * 0.5f, 0f);
        // Adding half the total height moves the stack from 0..-total to +total/2..-total/2,
        // centered on the root.
        optionRoot.transform.localPosition += new Vector3(0f, curHeightPosition * 0.5f, 0f);
        backgroundRoot.transform.localPosition += new Vector3(0f, curHeightPosition * 0.5f, 0f);

		//set layer
		foreach (Transform renderTramsform in popupRoot.GetComponentsInChildren<Transform>()) {
			renderTramsform.gameObject.layer = layer;
		}
        return popupScript;
	}

	protected virtual GameObject GetButtons(Vector2 popupSize, float height, System.Action positveCallback, bool shouldPauseGame, float borderDistance)
	{
		GameObject rightButtonRoot = new GameObject("ButtonRoot");

		float circlePadding = 0.125f;

        GameObject rightButtonObject = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(), 
			ClosePopupWithCallback(positveCallback), rightButtonRoot.transform, 12000f, true, FONT_SIZE_TEXT);
		rightButtonObject.transform.parent = rightButtonRoot.transform;
        // Divides by the current rendered height, so the button ends up exactly height tall (0.25
        // as called from Create).
        rightButtonObject.transform.localScale = Vector3.one * height / rightButtonObject.GetComponent<Renderer>().bounds.size.y;

        // Right-aligns the button: its center sits half its width plus the 0.125 padding in from
        // the right edge at popupSize.x/2.
        rightButtonObject.transform.localPosition = new Vector3((popupSize.x * 0.5f) - rightButtonObject.GetComponent<SpriteRenderer>().bounds.size.x / 2f - circlePadding, 0f, -1f);
		defaultInputHandler = rightButtonObject.GetComponent<InputHandler>();

		return rightButtonRoot;
	}

	public override void ClosePopup()
	{
		Popup.RemovePopup(gameObject);
	}

	protected virtual ButtonInputHandler.InputEndDelegate ClosePopupWithCallback(System.Action callback)
    {
        // The returned delegate ignores input while CanProcessInputs is false and accepts a null
        // callback.
        return () => {
            if (CanProcessInputs()) {
                if (callback != null)
                    callback();
                // Cleared before ClosePopup, so after a confirm the popup holds no cancel
                // callback.
                mCancelCallback = null;
                ClosePopup();
            }
        };
    }
}
