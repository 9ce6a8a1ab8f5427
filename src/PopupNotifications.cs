/*
 * Builds a popup with a switch that turns Config.AllowNotifications on or off, and can stop time
 * while it is open. Create builds the root with a two-layer background and headline, a close
 * button, a toggle box with an off label and an on label, and a description text. It then scales
 * the root, centers it on the UI camera and moves every child onto the UI layer. Flipping the
 * switch calls ToggleSwitch, which writes the setting and swaps the switch sprite and label
 * materials. ClosePopup runs the cancel callbacks, reopens the settings menu using the static menu
 * flag that Create recorded, and removes the popup.
 */
using UnityEngine;

/*This class is part of a popup to allow or disallow notifications. */

public class PopupNotifications : Popup {

    private System.Action mCloseCallback;
    /// <summary>
    /// World position taken from the target object in Create and returned by
    /// GetPositionForRootObject.
    /// </summary>
    private Vector3 screenPosition;
    /// <summary>
    /// Holds the handler that the base AddPopupInputhandler created for this instance.
    /// </summary>
    private PopupInputhandler mInputHandler;
    /// <summary>
    /// Created in CreateToggleBox; ToggleSwitch replaces its sprite when the setting changes.
    /// </summary>
    private Toggle mToggle;
    /// <summary>
    /// Labels on either side of the switch. Whichever label matches the current setting uses the
    /// TextToggledOn material, and the two materials are exchanged whenever the setting flips.
    /// </summary>
    private CCText textBoxOff;
    private CCText textBoxOn;
    protected Vector3 mScreenOffset = Vector3.zero;

    /// <summary>
    /// Static, so every instance shares it. Each Create overwrites it, and ClosePopup reads it to
    /// tell the settings menu whether the game was in the menu state.
    /// </summary>
    private static bool isMainmenu = false;

    /*Create the notifications popup.*/
    public static Popup Create(PopupQueue.PopupNotificationsParameters param) {
        // Time is stopped before anything is built; mPauseGame is set from the same flag further
        // down.
        if (param.ShouldPause) {
            Popup.StopTimeScale();
        }
        // Size in local units before scaling. The root's origin ends up at the popup's lower-left
        // corner, so every part is placed between (0,0) and (2,1.35).
        Vector2 size = new Vector2(2f, 1.35f);

        float headlineOffset = size.y * 0.09f;

        float worldScale = ScreenData.densityScale;

        isMainmenu = GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu;
        // In the menu state the popup uses only the density scale; in any other state that scale
        // is also multiplied by Config.GetAvailableScreenHeight(true).
        float scale = isMainmenu ? worldScale : Config.GetAvailableScreenHeight(true) * worldScale;

        //border distance
        float borderDistance = GlobalGameObjects.UICamera.ScreenToWorldPoint(
            new Vector3(Screen.width, Screen.height, 0f)
            ).y / 63f;

        //The layer
        int layer = LayerID.UI;

        //Headline
        string headline = param.Headline;

        //Create background
        GameObject popupRoot = CreateBackgroundWithHeadline(size, headline, borderDistance, headlineOffset);
        // Only the root gets the layer here; the loop near the end of Create puts every child on
        // the same layer.
        popupRoot.layer = layer;

        //Create popup
        PopupNotifications popupScript = popupRoot.AddComponent<PopupNotifications>();
        // The target's world position is recorded once, at creation; later moves of the target are
        // not followed.
        popupScript.screenPosition = param.Target.transform.position;
        popupScript.mPauseGame = param.ShouldPause;
        popupScript.mBlockInputs = true;
        // Added with += so it joins any callback already on mCancelCallback; ClosePopup invokes
        // the combined delegate.
        popupScript.mCancelCallback += param.CallbackClose;

        // The close button size reuses borderDistance: the UI camera's world y at the top-right
        // screen corner divided by 63, so it follows the camera's visible height.
        float buttonSize = borderDistance;

        GameObject button = Popup.CreateCloseButton(
                PopupConfiguration.CloseButtonOrange(),
                popupScript.ClosePopup,
                popupScript.transform,
                new Color32(255, 180, 0, 255));
        // Places the button near the top-right corner, pulled in by a sixth of its size. With
        // buttonSize 0.6 it sits at (1.9, 1.25).
        button.transform.localPosition = new Vector3(size.x - buttonSize / 6f, size.y - buttonSize / 6f, -0.05f);
        button.transform.localScale = Vector3.one * buttonSize;

        //Create ToggleBox
        Vector2 toggleBoxSize = new Vector2(size.x*0.8f, size.y*0.225f);
        // FONT_SIZE_TEXT is passed in as the toggle box's stretch-box border width.
        GameObject toggleBoxRoot = CreateToggleBox(toggleBoxSize, FONT_SIZE_TEXT, popupScript);
        toggleBoxRoot.transform.parent = popupRoot.transform;
        // Centers the 1.6 x 0.30375 box horizontally at x = 0.2, and places it a little above
        // center at y = (1.35 - 0.30375) * 0.55 ≈ 0.575.
        toggleBoxRoot.transform.localPosition = new Vector3((size.x-toggleBoxSize.x)*0.5f, (size.y-toggleBoxSize.y)*0.55f, -0.1f);

        //The text box
        GameObject textBoxRoot = new GameObject("TextDescription");
        CCText rightText = textBoxRoot.AddComponent<CCText>();
        textBoxRoot.transform.parent = popupRoot.transform;
        rightText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        rightText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        string text = galrerel.Language.Get("T_NOTIFICATION_DESC");

        SetUpTextBox(rightText, text, PopupConfiguration.NotificationTextDescription(), false);
        Vector2 textBoxSize = new Vector2(size.x*0.8f, size.y*0.2f);
        // Shrinks the description so it fits in a 1.6 x 0.27 area.
        FitTextBoxInSpace(rightText, textBoxSize.x, textBoxSize.y, FONT_SIZE_TEXT);
        rightText.LineHeight = 1.075f;
        // With center and middle anchors this is the text's midpoint: (1.0, 0.3645) for the 2 x
        // 1.35 popup.
        textBoxRoot.transform.localPosition = new Vector3(size.x*0.5f, size.y*0.27f, -0.075f);

        //calculate position
        Vector3 popupPosition = Vector3.zero;

        // In the menu the popup centers on the full screen. Elsewhere the vertical center comes
        // from the screen height minus Config.GetAdHeight(true): 1000 px minus 100 px gives y =
        // 450 px. The z of 1 is the distance in front of the UI camera.
        if(isMainmenu) {
            popupPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(
                new Vector3(
                    Screen.width * 0.5f,
                    Screen.height * 0.5f,
                    1f));
        } else {
            popupPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(
                new Vector3(
                    Screen.width * 0.5f,
                    (Screen.height - Config.GetAdHeight(true)) * 0.5f,
                    1f));
        }

        // Shifts by half the scaled size so the lower-left origin lands where the popup is
        // centered. With scale 0.5 the root moves 0.5 left and 0.3375 down.
        popupPosition.x -= size.x * 0.5f * scale;
        popupPosition.y -= size.y * 0.5f * scale;

        popupRoot.transform.position = popupPosition;
        popupRoot.transform.localScale = Vector3.one * scale;

        //set layer
        foreach(Transform renderTramsform in popupRoot.GetComponentsInChildren<Transform>()) {
            // Runs after every part exists, so the background, headline, close button, switch and
            // all texts render on the UI layer.
            renderTramsform.gameObject.layer = layer;
        }

        GoogleAnalyticsHandler.LogView("NOTIFICATION_POPUP");

        return popupScript;
    }

    /// <summary>
    /// Creates the root, a headline centered horizontally near the top, and two full-size stretch
    /// boxes. The back box stays at z 0, and the tinted front box is placed just in front of it.
    /// </summary>
    private static GameObject CreateBackgroundWithHeadline(Vector2 size, string headline, float border, float headlineOffset) {

        //The root
        GameObject popupRoot = new GameObject("Popup_Notifications");

        //Create headline
        Vector2 headlineSize = PopupConfiguration.NotificationsHeadlineSize();
        GameObject headlineObj = Popup.CreateHeadline(headlineSize, headline, PopupConfiguration.NotificationsIcon(), new Vector4(1f, 0.7058824f, 0f, 1f), FONT_SIZE_TEXT);
        headlineObj.transform.parent = popupRoot.transform;
        // Drops the headline from the top edge by its own height plus 15% of the border.
        headlineObj.transform.localPosition = new Vector3(size.x * 0.5f, size.y-headlineSize.y - border*0.15f, -0.075f);
        headlineObj.layer = popupRoot.gameObject.layer;

        //Background stretchbox
        StretchBox stretchSpriteBackground = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundBack(), PopupConfiguration.PopupBackgroundMaterial(), false);
        stretchSpriteBackground.gameObject.transform.parent = popupRoot.transform;
        stretchSpriteBackground.gameObject.layer = popupRoot.gameObject.layer;

        //Stretchbox for the text.
        StretchBox stretchSprite = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsBackgroundFront(), PopupConfiguration.PopupBackgroundMaterial(), false);
        stretchSprite.gameObject.transform.parent = popupRoot.transform;
        // The small z offset keeps the front box from sharing a depth with the back box.
        stretchSprite.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.02f);
        stretchSprite.gameObject.layer = popupRoot.gameObject.layer;
        stretchSprite.SetColor(new Color(240f/255f, 238f/255f, 190f/255f, 1f));

        return popupRoot;
    }

    /// <summary>
    /// Builds the switch and its two labels under a new root. It stores the switch and both labels
    /// on the popup so ToggleSwitch can reach them later. The starting sprite, switch state and
    /// label materials all come from Config.AllowNotifications at build time.
    /// </summary>
    private static GameObject CreateToggleBox(Vector2 size, float border, PopupNotifications popup) {

        GameObject prefab = new GameObject("ToggleBox");

        //background
        StretchBox stretchSprite = new StretchBox(size.x, size.y, border, PopupConfiguration.SettingsSliderBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
        stretchSprite.gameObject.transform.parent = prefab.transform;
        stretchSprite.SetColor(new Color(254f/255f, 254f/255f, 218f/255f, 1f));

        //Progressbar colors
        Vector4 progressbarColorEmpty = new Vector4(196f/255f, 196f/255f, 143f/255f, 1f);
        Vector4 progressbarColorFilled = new Vector4(110f/255f, 159f/255f, 202f/255f, 1f);
        Vector4 progressbarColorIcon = new Vector4(1f, 1f, 1f, 1f);

        //The towgle
        GameObject toggleObj = new GameObject("Toggle");
        popup.mToggle = toggleObj.AddComponent<Toggle>();

        Sprite settingsSprite = Config.AllowNotifications ? PopupConfiguration.NotificationsOn() : PopupConfiguration.NotificationsOff();

        // The switch spans 0.35 to 0.65 of the box width and 0.25 to 0.75 of its height, so it is
        // centered; ToggleSwitch is its change callback.
        popup.mToggle.Init(new Vector2(size.x*0.5f - size.x*0.15f, size.y*0.5f - size.y*0.25f), new Vector2(size.x*0.3f, size.y*0.5f),
                       12000f, size.y*FONT_SIZE_TEXT,
                       PopupConfiguration.SettingsProgressbarBackground(), progressbarColorEmpty,
                       PopupConfiguration.SettingsProgressbarBackground(),
                       progressbarColorFilled,
                       PopupConfiguration.SettingsProgressbarThumb(), progressbarColorIcon,
                       settingsSprite, Config.AllowNotifications,PopupConfiguration.SettingsProgressbarMaterial(), popup.ToggleSwitch);
        toggleObj.transform.localPosition = new Vector3(0f, 0f, -0.05f);
        toggleObj.transform.parent = prefab.transform;

        //Create text
        Material textBoxOffMat = Config.AllowNotifications ? PopupConfiguration.TextToggledOff() : PopupConfiguration.TextToggledOn();

        // The off label uses TextToggledOn while notifications are off and TextToggledOff while
        // they are on; the on label gets the opposite choice.
        GameObject textBoxOffRoot = new GameObject("TextOff");
        popup.textBoxOff = textBoxOffRoot.AddComponent<CCText>();
        popup.textBoxOff.transform.parent = prefab.transform;
        // Right-anchored so the text ends at its x position, just left of the switch.
        popup.textBoxOff.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
        popup.textBoxOff.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
        string text = galrerel.Language.Get("T_NOTIFICATION_OFF");
        popup.textBoxOff.Alignment = CCText.AlignmentMode.Right;
        popup.textBoxOff.Text = galrerel.Language.Get(text);
        BitmapManager.SetupMaterial(popup.textBoxOff, textBoxOffMat);
        popup.textBoxOff.Color = Color.white;
        // The off label may fill 0.32 x 0.5 of the box and the on label only 0.32 x 0.33, so their
        // fitted scales can differ.
        Vector2 textBoxOffSize = new Vector2(size.x*0.32f, size.y*0.5f);
        Popup.FitTextBoxInSpace(popup.textBoxOff, textBoxOffSize.x, textBoxOffSize.y, FONT_SIZE_TEXT);
        popup.textBoxOff.LineHeight = 1.075f;

        //-----
        Material textBoxOnMat = Config.AllowNotifications ? PopupConfiguration.TextToggledOn() : PopupConfiguration.TextToggledOff();

        GameObject textBoxOnRoot = new GameObject("TextOn");
        popup.textBoxOn = textBoxOnRoot.AddComponent<CCText>();
        popup.textBoxOn.transform.parent = prefab.transform;
        popup.textBoxOn.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
        popup.textBoxOn.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
        text = galrerel.Language.Get("T_NOTIFICATION_ON");
        popup.textBoxOn.Alignment = CCText.AlignmentMode.Left;
        popup.textBoxOn.Text = galrerel.Language.Get(text);
        BitmapManager.SetupMaterial(popup.textBoxOn, textBoxOnMat);
        popup.textBoxOn.Color = Color.white;
        Vector2 textBoxOnSize = new Vector2(size.x*0.32f, size.y*0.33f);
        Popup.FitTextBoxInSpace(popup.textBoxOn, textBoxOnSize.x, textBoxOnSize.y, FONT_SIZE_TEXT);
        popup.textBoxOn.LineHeight = 1.075f;

        // Takes the smaller of the two scales left by the fits and applies it to both labels. The
        // labels then show the same text size, and neither exceeds its own fit.
        float uniformScale = Mathf.Min(textBoxOnRoot.transform.localScale.y, textBoxOffRoot.transform.localScale.y);
        textBoxOnRoot.transform.localScale = Vector3.one * uniformScale;
        textBoxOffRoot.transform.localScale = Vector3.one * uniformScale;

        // The labels sit at 0.325 and 0.675 of the width, each 0.025 outside a switch edge; for a
        // 1.6-wide box the off text ends at 0.52 and the on text starts at 1.08. With bottom
        // anchors, subtracting half a scaled line from mid-height centers each line vertically.
        textBoxOffRoot.transform.localPosition = new Vector3(size.x*0.325f, size.y*0.5f - 0.5f*popup.textBoxOff.LineHeight * uniformScale, -0.075f);
        textBoxOnRoot.transform.localPosition = new Vector3(size.x*0.675f, size.y*0.5f - 0.5f*popup.textBoxOn.LineHeight * uniformScale, -0.075f);

        return prefab;
    }

    /// <summary>
    /// Returns the target position recorded in Create.
    /// </summary>
    protected override Vector3 GetPositionForRootObject() {
        return screenPosition;
    }

    /// <summary>
    /// Builds a speech-bubble root: a stretch box with a border of borderRatio * size.x, plus a
    /// centered text fitted into 80% of the width and 40% of the height.
    /// </summary>
    protected static GameObject CreateBackgroundWithText(Vector2 size, string text, float borderDistance) {

        //The root
        GameObject popupRoot = new GameObject("Popup_Notifications");

        //Background stretchbox
        float borderRatio = PopupConfiguration.StretchBoxBorderSize();
        StretchBox stretchSprite = new StretchBox(size.x, size.y,
                borderRatio * size.x,
                PopupConfiguration.SpeechbubbleStretchbox(),
                PopupConfiguration.EnvironmentTitleMaterial(), true);
        stretchSprite.gameObject.transform.parent = popupRoot.transform;

        //The text
        GameObject textBoxRoot = new GameObject("TextboxCarrier");
        CCText textBox = textBoxRoot.AddComponent<CCText>();
        textBoxRoot.transform.parent = popupRoot.transform;
        textBox.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        textBox.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        SetUpTextBox(textBox, text, GlobalGameObjects.PopupProvider.materialText);
        textBox.LineHeight = 1f;

        //Set color of the speech bubble
        Material speechBubbleMaterial = new Material(GlobalGameObjects.PopupProvider.materialSpeechBubble);
        // The new Material copies the provider's speech-bubble material, so changes to this
        // renderer's material leave the shared one as it is.
        textBox.GetComponent<Renderer>().material = speechBubbleMaterial;

        //convert border to local space
        Vector3 center = GlobalGameObjects.UICamera.ScreenToWorldPoint(Vector3.zero);
        // Converts the border to world units by treating borderRatio * size.x as a screen-pixel
        // offset and taking the world y difference from the screen origin.
        Vector3 border = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(0f, borderRatio * size.x, 0f));

        //calc the scale for the text
        FitTextBoxInSpace(textBox, size.x * 0.8f, 0.4f * size.y, 0.15f);

        float height = border.y - center.y;
        float heightWithBorder = size.y * 0.55f - height;

        // Centers the text in the top 55% of the bubble below the border. With size.y 1 and a
        // world border height of 0.1, heightWithBorder is 0.45 and the text sits at y = 1 - 0.225
        // - 0.1 = 0.675.
        textBox.gameObject.transform.localPosition = new Vector3(size.x / 2f, size.y - heightWithBorder * 0.5f - height, -0.1f);

        return popupRoot;
    }

    /// <summary>
    /// Acts only when value differs from the stored setting, so repeated calls with the same value
    /// change nothing. Otherwise it writes Config.AllowNotifications and swaps the sprite and label
    /// materials, matching the choices CreateToggleBox made at build time.
    /// </summary>
    public void ToggleSwitch(bool value) {
        if (value == true && Config.AllowNotifications == false) {
            Config.AllowNotifications = true;
            mToggle.ReplaceToggleSprite(PopupConfiguration.NotificationsOn());
            textBoxOn.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOn();
            textBoxOff.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOff();
        }else if(value == false && Config.AllowNotifications == true) {
            Config.AllowNotifications = false;
            mToggle.ReplaceToggleSprite(PopupConfiguration.NotificationsOff());
            textBoxOff.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOn();
            textBoxOn.GetComponent<Renderer>().material = PopupConfiguration.TextToggledOff();
        }
    }

    /// <summary>
    /// Does nothing while CanProcessInputs is false. Otherwise it runs the cancel callbacks,
    /// reopens the settings menu using the flag from the latest Create, then removes the popup
    /// object.
    /// </summary>
    public override void ClosePopup() {
        if (CanProcessInputs()) {
            if (mCancelCallback != null)
                mCancelCallback();
            GlobalGameObjects.MainMenuController.OpenSettingsMenu(isMainmenu, true);
            Popup.RemovePopup(gameObject);
        }
    }

    protected override PopupInputhandler AddPopupInputhandler()
    {
        // Keeps the base handler on this instance before passing it back to the caller.
        mInputHandler = base.AddPopupInputhandler();

        return mInputHandler;
    }
}
