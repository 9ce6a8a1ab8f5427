/*
 * Builds the same time-stopping, top-down stack as its base popup, with a description text between
 * the headline and the confirm button. Create also stores the confirm callback as
 * backbuttonCallback. The button is centered instead of right-aligned. Its close delegate runs the
 * callback and removes the popup, but unlike the base delegate it leaves mCancelCallback
 * unchanged.
 */
using UnityEngine;

/*Popup with a single green tick as ok option in a world space environment.
 * Generic with a title and description text. */

public class PopupOKText : PopupOK
{

    public static Popup Create(PopupQueue.PopupOKTextParameters param)
	{
		if (param.ShouldPause)
			Popup.StopTimeScale();
		Vector2 size = param.size;

		//The layer
		int layer = LayerID.UI;
		
		float sectionDistances = 0.06f;
		float curHeightPosition = sectionDistances;
		
		float border = 0.4f;
		
		//The container
		GameObject popupRoot = new GameObject("PopupRoot");
		PopupOKText popupScript = popupRoot.AddComponent<PopupOKText>();
		popupScript.mPauseGame = param.ShouldPause;
        popupScript.backbuttonCallback = param.CallbackConfirm;

		//The headline
        float curHeight = 0f;
        GameObject headlineRoot = CreateHeadline(size, param.Title, out curHeight);
		headlineRoot.transform.parent = popupRoot.transform;
		headlineRoot.transform.localPosition = new Vector3(0f, -curHeightPosition - curHeight * 0.5f, -1f);
		curHeightPosition += curHeight + sectionDistances;


		//The Textbox this is the root
        curHeight = param.TextBoxHeight;
		//Create the textobject
        GameObject textCanvas = new GameObject("TextBox");
        CCText textBox = textCanvas.AddComponent<CCText>();
        textCanvas.AddComponent<LocalizedCCText>();

        textBox.HorizontalAnchor = param.anchorHorizontal;
		textBox.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        // Starts at width 10; FitTextBoxInSpace then shrinks the text into 80% of the popup width
        // and param.TextBoxHeight.
        textBox.Width = 10f;
        textBox.Alignment = param.align;
        textBox.Text = param.Text;
        BitmapManager.SetupMaterial(textBox, GlobalGameObjects.PopupProvider.materialChallengeDescription);
        textBox.Color = Color.white;
        textBox.LineHeight = 1f;

        Popup.FitTextBoxInSpace(textBox, size.x * 0.8f, curHeight, 1f);
        // Measured in world space after the fit and before parenting.
        float width = textCanvas.GetComponent<Renderer>().bounds.size.x;

		textCanvas.transform.parent = popupRoot.transform;
        float horizontalPos = 0f;
        // A left-anchored text starts at its x position, so shifting it left by half its rendered
        // width centers the block; any other anchor keeps x at 0.
        if(param.anchorHorizontal == CCText.HorizontalAnchorMode.Left){
            horizontalPos = -width/2f;
        }
        textCanvas.transform.localPosition = new Vector3(horizontalPos, -curHeightPosition - curHeight * 0.5f, -1f);
		// The section always takes TextBoxHeight, whatever height the fitted text actually has; a
		// TextBoxHeight of 0.4 advances the cursor by 0.46.
		curHeightPosition += curHeight + sectionDistances;

		//Buttons - OKAY
        GameObject optionRoot = popupScript.GetButtons(size, 0.25f, param.CallbackConfirm,
         param.ShouldPause, border);
		optionRoot.transform.parent = popupRoot.transform;
        curHeight = 0.25f;
        optionRoot.transform.localPosition = new Vector3(0f, -curHeightPosition - curHeight * 0.5f, -1.1f);
		// With a 0.2 headline and 0.4 text the cursor reaches 0.06 + 0.26 + 0.46 + 0.31 = 1.09,
		// and the bottom gap makes it 1.15.
		curHeightPosition += curHeight + sectionDistances;

		//Height of the popup
		curHeightPosition += sectionDistances;

		//background
		GameObject backgroundRoot = popupScript.CreateBackground(new Vector2(size.x, curHeightPosition), border);
		backgroundRoot.transform.parent = popupRoot.transform;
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
        // Each part moves up by half the total height so the whole stack is centered on the root.
        textCanvas.transform.localPosition += new Vector3(0f, curHeightPosition * 0.5f, 0f);
        optionRoot.transform.localPosition += new Vector3(0f, curHeightPosition * 0.5f, 0f);
        backgroundRoot.transform.localPosition += new Vector3(0f, curHeightPosition * 0.5f, 0f);

		//set layer
		foreach (Transform renderTramsform in popupRoot.GetComponentsInChildren<Transform>()) {
			renderTramsform.gameObject.layer = layer;
		}
        return popupScript;
    }

    /// <summary>
    /// Same as the base GetButtons, except the button sits at x 0 with no padding.
    /// </summary>
    protected override GameObject GetButtons(Vector2 popupSize, float height, System.Action positveCallback, bool shouldPauseGame, float borderDistance)
    {
        GameObject rightButtonRoot = new GameObject("ButtonRoot");

        GameObject rightButtonObject = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(),
            ClosePopupWithCallback(positveCallback), rightButtonRoot.transform, 12000f, true, FONT_SIZE_TEXT);
        rightButtonObject.transform.parent = rightButtonRoot.transform;
        // Scales the button so its rendered height equals height.
        rightButtonObject.transform.localScale = Vector3.one * height / rightButtonObject.GetComponent<Renderer>().bounds.size.y;
        rightButtonObject.transform.localPosition = new Vector3(0f, 0f, -1f);
        defaultInputHandler = rightButtonObject.GetComponent<InputHandler>();

        return rightButtonRoot;
    }

    public override void ClosePopup()
    {
        Popup.RemovePopup(gameObject);
    }

    /// <summary>
    /// Unlike the base version, this delegate does not clear mCancelCallback before ClosePopup.
    /// </summary>
    protected override ButtonInputHandler.InputEndDelegate ClosePopupWithCallback(System.Action callback)
    {
        return () => {
            if (CanProcessInputs()) {
                if (callback != null)
                    callback();
                ClosePopup();
            }
        };
    }
}
