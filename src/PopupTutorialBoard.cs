/*
 * Shows a tutorial board with a description bar, a framed animation and a confirm button, all on
 * the UI layer. Create builds the hierarchy in CreateBackgroundWithText, adds this popup, and adds
 * the button through GetButtons. It then calls Init, which caches the animation's material. Each
 * Update passes the board carrier's world-to-local matrix to that material. The carrier is kept in
 * a static field, so every instance reads the most recently built one.
 */
using UnityEngine;

public class PopupTutorialBoard : Popup
{
	private const float DEFAULT_CLIPPING_WIDTH = 0.8f;
	private const float DEFAULT_CLIPPING_HEIGHT = 0.5f;

	private Material mAnimationMaterial;
	private static GameObject bCarrier = null;

	public static Popup Create(PopupQueue.PopupTutorialBoardParameters parameters)
	{
		if(parameters.ShouldPause)
		{
			StopTimeScale();
		}
		
		int iLayer = LayerID.UI;
		GameObject iRoot = CreateBackgroundWithText(parameters.Description, parameters.AnimationName);
		iRoot.layer = iLayer;
		PopupTutorialBoard iPopup = iRoot.AddComponent<PopupTutorialBoard>();
		iPopup.mPauseGame = parameters.ShouldPause;
		iPopup.GetButtons(iRoot, parameters.ShouldPause, parameters.CallbackConfirm);

		iPopup.Init();

		iPopup.backbuttonCallback += parameters.CallbackConfirm;

		// Places the root at the horizontal centre of the screen and at 55% of the height left
		// after the ad height, one unit in front of the UI camera.
		Vector3 iPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, (float)(Screen.height - Config.GetAdHeight()) * 0.55f, 1.0f));

		iRoot.transform.position = iPosition;			
		iRoot.transform.localScale = Constant.Vector3.one * Config.GetAvailableScreenHeight();

		//Apply layers
		Transform[] iTransforms = iRoot.GetComponentsInChildren<Transform>();
		// Every descendant, including the instantiated animation and button children, is moved
		// onto the UI layer.
		foreach(Transform iTransform in iTransforms)
		{
			iTransform.gameObject.layer = iLayer;
		}

		GoogleAnalyticsHandler.LogView ("TUTORIAL_POPUP");

		return iPopup;
	}
	
	public void Init()
	{
		// Init must run after CreateBackgroundWithText, since it takes the first Animator in the
		// children and the shared material of the first Renderer under it, including inactive
		// ones.
		Animator iAnimator =  this.GetComponentInChildren<Animator>();
		
		mAnimationMaterial = iAnimator.gameObject.GetComponentInChildren<Renderer>(true).sharedMaterial; 
	}
	
	private void Update()
	{
		// The material receives the carrier's matrix every frame, so movement of the carrier
		// during fades reaches the shader.
		if(bCarrier != null)
		{
			mAnimationMaterial.SetMatrix(ShaderID.Matrix, bCarrier.transform.worldToLocalMatrix);
		}
	}

	protected static GameObject CreateBackgroundWithText(string text, string animationName)
	{
		GameObject iRoot = new GameObject("Popup_TutorialBoard");
		int iLayer = LayerID.UI;
		// Width covers the full camera width (twice the orthographic size), while iHeight is the
		// orthographic size itself, half the visible height.
		float iWidth = GlobalGameObjects.UICamera.orthographicSize * 2.0f;
		float iHeight = GlobalGameObjects.UICamera.orthographicSize;

		GameObject iDescriptionCarrier = new GameObject("DescriptionCarrier");
		iDescriptionCarrier.transform.parent = iRoot.transform;

		float iBackgroundHeight = 0.2f;

		StretchBox iBackground = new StretchBox(iWidth, iBackgroundHeight, 0.05f, PopupConfiguration.BoardDescriptionBackground(), PopupConfiguration.PopupBackgroundMaterial());
		iBackground.gameObject.transform.parent = iDescriptionCarrier.transform;
		// The box sits half its own height below the text's y of 0.645 × orthographic size, so it
		// can be repositioned the same way after a resize.
		iBackground.gameObject.transform.localPosition = new Vector3(-iHeight, iHeight * 0.645f - iBackgroundHeight * 0.5f, 0.0f);
		iBackground.gameObject.name = "Background";

		GameObject iDescription = new GameObject("Description");
		CCText iBuildingDescription = iDescription.AddComponent<CCText>();
		iBuildingDescription.transform.parent = iDescriptionCarrier.transform;
		iBuildingDescription.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		iBuildingDescription.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		iBuildingDescription.transform.localScale = Constant.Vector3.one * 0.11f;
		iBuildingDescription.transform.localPosition = new Vector3(0.0f, iHeight * 0.645f, -0.15f);
		iBuildingDescription.Width = 20.0f;
		SetUpTextBox(iBuildingDescription, text, GlobalGameObjects.PopupProvider.materialTutorialBoard, false);	
		iBuildingDescription.LineHeight = 1.0f;	
		// The text is first fitted into 85% of the box width and half its height.
		FitTextBoxInSpace(iBuildingDescription, iBackground.width * 0.85f, iBackground.height * DEFAULT_CLIPPING_HEIGHT, FONT_SIZE_TEXT);

		// Wrapped text gets a taller box: 0.2 becomes 0.3. The box is moved by the same formula,
		// the text is fitted again into the new space, and then restored to its place.
		if(iBuildingDescription.LineCount > 1)
		{
			iBackgroundHeight *= 1.5f;
			iBackground.SetSize(iBackground.width, iBackgroundHeight);
			iBackground.gameObject.transform.localPosition = new Vector3(-iHeight, iHeight * 0.645f - iBackgroundHeight * 0.5f, 0.0f);
			FitTextBoxInSpace(iBuildingDescription, iBackground.width * 0.85f, iBackground.height * DEFAULT_CLIPPING_HEIGHT, FONT_SIZE_TEXT);
			iBuildingDescription.transform.localPosition = new Vector3(0.0f, iHeight * 0.645f, -0.15f);
		}

		// A fresh carrier replaces the static one each time a board is built; frame, board and
		// animation hang under it.
		bCarrier = new GameObject("BoardCarrier");
		bCarrier.layer = iLayer;
		bCarrier.transform.parent = iRoot.transform;
		bCarrier.transform.localPosition = new Vector3(0.0f, -0.2f, 0.0f);

		GameObject iFrame = new GameObject("Frame");
		iFrame.layer = iLayer;
		iFrame.transform.localScale = Constant.Vector3.one * 0.3f;
		iFrame.transform.parent = bCarrier.transform;
		iFrame.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		SpriteRenderer iRenderer = iFrame.AddComponent<SpriteRenderer>();
		iRenderer.sprite = PopupConfiguration.TutorialBoard();


		GameObject iBoard = GameObject.CreatePrimitive(PrimitiveType.Quad);
		iBoard.name = "Board";
		iBoard.layer = iLayer;
		iBoard.transform.localScale = new Vector3(1.5f, 1.0f, 1.0f);
		iBoard.transform.parent = bCarrier.transform;
		// Depths put the frame at 0, the animation at 2.0 and the board at 2.5.
		iBoard.transform.localPosition = new Vector3(0.0f, 0.0f, 2.5f);
		iBoard.GetComponent<Renderer>().material = PopupConfiguration.UnlitColorMaterial();
		// Dividing by 255 turns the byte-style components into Unity's 0–1 colour range.
		iBoard.GetComponent<Renderer>().material.color = new Color(54, 77, 51, 255) / 255.0f;
		
		GameObject iAnimationPrefab = PopupConfiguration.TutorialAnimationPrefab();
		
		GameObject iAnimation = Object.Instantiate(iAnimationPrefab) as GameObject;
		iAnimation.name = "Animation";
		iAnimation.layer = iLayer;
		iAnimation.transform.localScale = Constant.Vector3.one * 0.3f;
		iAnimation.transform.parent = bCarrier.transform;
		iAnimation.transform.localPosition = new Vector3(0.0f, 0.0f, 2.0f);
		Animator iAnimator = iAnimation.GetComponent<Animator>();

		// While any gamepad is active, the tutorial system supplies a gamepad-specific name for
		// the animation.
		if(GamePadController.GetActiveGamePads().Count > 0)
		{
			animationName = TutorialSystem.GetInstance().GetAnimationNameForGamepad(animationName);
		}

		iAnimator.Play(animationName);
		
		
		return iRoot;
	}

	protected void GetButtons(GameObject root, bool shouldPauseGame, System.Action buttonCallback)
	{
		// The popup is closed before the confirm callback runs, and a null callback is skipped.
		ButtonInputHandler.InputEndDelegate iCallback = delegate() {
			ClosePopup();
			if(buttonCallback != null)
			{
				buttonCallback();
			}
		};
		
		GameObject iButton = BasicButton.CreateButton("ButtonConfirm", PopupConfiguration.ButtonBoardConfirm(), iCallback, root.transform, 12000.0f, true, FONT_SIZE_TEXT);
		iButton.transform.parent = root.transform;
		iButton.transform.localPosition = new Vector3(0.46f, -0.725f, -0.2f);
		iButton.transform.localScale = Constant.Vector3.one * 0.3f;
		// The confirm button's InputHandler becomes the popup's default input handler.
		defaultInputHandler = iButton.GetComponent<InputHandler>();

		GameObject iShadow = new GameObject("ButtonShadow");
		iShadow.transform.parent = iButton.transform;
		iShadow.transform.localPosition = new Vector3(-1.5f, 1.75f, 0.25f);
		iShadow.transform.localScale = Constant.Vector3.one;
		SpriteRenderer iRenderer = iShadow.AddComponent<SpriteRenderer>();
		iRenderer.sprite = PopupConfiguration.ButtonShadowRight();
	}
	
	protected override void UpdateFadeIn(float percentage)
	{
		// Fading in grows the root from zero, so at 0.25 it is a quarter of its full scale.
		mRoot.transform.localScale = Constant.Vector3.one * percentage;
	}
	
	protected override void UpdateFadeOut(float percentage)
	{
		// Fading out shrinks it the other way: at 0.25 the scale is 0.75.
		mRoot.transform.localScale = Constant.Vector3.one * (1.0f - percentage);
	}
	
	public override void ClosePopup()
	{
		// The popup is removed first, then the cancel callback runs if one is set.
		RemovePopup(gameObject);
		if(mCancelCallback != null)
		{
			mCancelCallback();
		}
	}
}
