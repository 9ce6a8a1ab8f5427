/*
 * Builds a modal yes/no popup for the analytics choice: a title, fitted description text, a No
 * button, a Yes button and a privacy policy link button between them. Create stacks these elements
 * downward from the root while adding up their heights in curHeight. It then sizes the background
 * to that total, shifts everything up by half so the block is centred on the root, and puts every
 * child on the UI layer. GetButtons overrides the base button row to add the link button from
 * CreateTextButton, whose input handler opens the privacy policy page.
 */
using UnityEngine;
using galrerel;


/// <summary>
/// Yes/No Popup for setting up GoogleAnalytics
/// </summary>
public class PopupGoogleAnalytics : PopupYesNoText {

    public static Popup Create(PopupQueue.PopupGoogleAnalyticsParameters param) {

        if (param.ShouldPause) {
            StopTimeScale();
        }

        // Setup variables
        Vector2 buttonSize = new Vector2(2, 2);
        int layerID = LayerID.UI;
        // curHeight is the running distance down from the top edge. Each element is centred at
        // -curHeight minus half its height, and curHeight then grows by that height plus
        // borderHeight. Example: a title 0.2 high is centred at -0.16, and curHeight becomes 0.32.
        float curHeight = 0.06f;
        float borderHeight = curHeight;
        float opacity = 0.4f;

        // Setup root
        GameObject root = new GameObject("PopupRoot");
        PopupGoogleAnalytics popup = root.AddComponent<PopupGoogleAnalytics>();
        popup.mPauseGame = param.ShouldPause;

        //create title
        float textBoxHeight = 0;
        Vector2 titleLimits = new Vector2(buttonSize.x, FONT_SIZE_TEXT);


        // CreateHeadline returns the height it used through textBoxHeight, and the layout step
        // right after uses that value.
        GameObject title = CreateHeadline(titleLimits, param.Title, out textBoxHeight);
        title.transform.parent = root.transform;
        title.transform.localPosition = new Vector3(0, -curHeight - textBoxHeight * 0.5f, -1.0f);
        curHeight = curHeight + textBoxHeight + borderHeight;

        //create text
        textBoxHeight = 0.7f;

        // The CCText Component doesn't let us scale the text. We need a parent that handles that part.
        GameObject textCarrier = new GameObject("textCarrier");
        textCarrier.transform.parent = root.transform;

        GameObject textLabel = new GameObject("text");
        textLabel.transform.parent = textCarrier.transform;
        textLabel.transform.localPosition = Constant.Vector3.zero;

        CCText description = Helper.CreateText(textLabel, GlobalGameObjects.PopupProvider.materialChallengeDescription, param.Text);
        // The text is fitted into 80% of the popup width and at most 0.7 in height.
        FitTextBoxInSpace(description, buttonSize.x * 0.8f, textBoxHeight, FONT_SIZE_TEXT);

        // Placement uses the rendered bounds after fitting, so the real text height, not the 0.7
        // limit, decides the spacing.
        textCarrier.transform.localPosition = new Vector3(0, -curHeight - description.GetComponent<Renderer>().bounds.size.y * 0.5f, -1.0f);
        curHeight = curHeight + description.GetComponent<Renderer>().bounds.size.y + borderHeight;

        //create buttons
        GameObject buttons = popup.GetButtons(buttonSize, 0.25f, param.CallbackCancel, param.CallbackConfirm, param.ShouldPause, opacity);
        buttons.transform.parent = root.transform;
        textBoxHeight = 0.25f;
        buttons.transform.localPosition = new Vector3(0, -curHeight - textBoxHeight * 0.5f, -1.1f);
        curHeight = curHeight + textBoxHeight + borderHeight;

        // A second border adds space below the buttons before the background is sized.
        curHeight = curHeight + borderHeight;
        GameObject background = popup.CreateBackground(new Vector2(buttonSize.x, curHeight), opacity);
        background.transform.parent = root.transform;
        // The background starts at the left edge, -buttonSize.x/2 = -1, and at the bottom of the
        // stack, -curHeight.
        background.transform.localPosition = new Vector3(-buttonSize.x * 0.5f, -curHeight, 0);

        //center all elements
        root.transform.localScale = Constant.Vector3.one;
        PlaceInMidOfScreen(root, false);
        // The elements span 0 to -curHeight under the root, and adding curHeight/2 moves that span
        // to sit evenly around the root. Example: with curHeight 1.255 every element moves up
        // 0.6275.
        title.transform.localPosition = title.transform.localPosition + new Vector3(0, curHeight * 0.5f, 0);
        textCarrier.transform.localPosition = textCarrier.transform.localPosition + new Vector3(0, curHeight * 0.5f, 0);
        buttons.transform.localPosition = buttons.transform.localPosition + new Vector3(0, curHeight * 0.5f, 0);
        background.transform.localPosition = background.transform.localPosition + new Vector3(0f, curHeight * 0.5f, 0);

        //set layer
        foreach (Transform child in root.GetComponentsInChildren<Transform>()) {
            child.gameObject.layer = layerID;
        }

        //add backbutton action
        popup.backbuttonCallback += param.CallbackCancel;

        return popup;
    }


    /// <summary>
    /// Lays out No on the left and Yes on the right inside popupSize.x, with the privacy link
    /// centred between them. All three use input priority 12000.
    /// </summary>
    protected override GameObject GetButtons(Vector2 popupSize, float height, System.Action negativeCallback, System.Action positiveCallback, bool shouldPauseGame, float borderDistance) {
        GameObject buttons = new GameObject("ButtonRoot");
        float borderWidth = 0.125f;

        GameObject buttonLeft = BasicButton.CreateButton("ButtonNo", PopupConfiguration.ButtonIconCancel(), ClosePopupWithCallback(negativeCallback), buttons.transform, 12000f, true, FONT_SIZE_TEXT);
        buttonLeft.transform.parent = buttons.transform;
        // Dividing by the unscaled rendered height makes the button about `height` tall.
        buttonLeft.transform.localScale = Constant.Vector3.one * height / buttonLeft.GetComponent<Renderer>().bounds.size.y;
        // The extents are read after scaling, so the left edge sits borderWidth inside the popup
        // edge. Example: width 2 puts it at -0.875.
        buttonLeft.transform.localPosition = new Vector3(-popupSize.x * 0.5f + buttonLeft.GetComponent<Renderer>().bounds.extents.x + borderWidth, 0, -1);

        GameObject buttonRight = BasicButton.CreateButton("ButtonYes", PopupConfiguration.ButtonAccept(), ClosePopupWithCallback(positiveCallback), buttons.transform, 12000f, true, FONT_SIZE_TEXT);
        buttonRight.transform.parent = buttons.transform;
        buttonRight.transform.localScale = Constant.Vector3.one * height / buttonRight.GetComponent<Renderer>().bounds.size.y;
        buttonRight.transform.localPosition = new Vector3(popupSize.x * 0.5f - buttonRight.GetComponent<Renderer>().bounds.extents.x - borderWidth, 0, -1);

        // The Yes button becomes the default input target.
        defaultInputHandler = buttonRight.GetComponent<InputHandler>();

        // create link button
        GameObject linkMiddle = CreateTextButton(new Vector2(3.5f * height, height * 0.75f));
        linkMiddle.transform.parent = buttons.transform;
        linkMiddle.transform.localPosition = new Vector3(0, 0, -1);

        return buttons;
    }


    /// <summary>
    /// Creates the button for the privacy policy.
    /// </summary>
    /// <returns>The text button.</returns>
    /// <param name="buttonSize">Button size.</param>
    private GameObject CreateTextButton(Vector2 buttonSize) {
        // One material copy is shared by the back and the front box.
        Material buttonMaterial = new Material(PopupConfiguration.PopupBackgroundMaterial());

        // root and collider
        GameObject root = new GameObject("Button");
        // The root starts under the popup, and GetButtons then moves it under the button row.
        root.transform.parent = this.transform;
        root.transform.localPosition = new Vector3(buttonSize.x * 0.5f, buttonSize.y * 0.5f, 0);
        
        //back
        StretchBox back = new StretchBox(buttonSize.x, buttonSize.y, 0.175f, PopupConfiguration.PrivacyPolicyButtonBack(), buttonMaterial, false);
        back.gameObject.transform.parent = root.transform;
        back.gameObject.transform.localPosition = new Vector3(-buttonSize.x * 0.5f, -buttonSize.y * 0.5f, 0);
        
        //front
        StretchBox front = new StretchBox(buttonSize.x, buttonSize.y, 0.175f, PopupConfiguration.PrivacyPolicyButtonFront(), buttonMaterial, false);
        front.gameObject.transform.parent = root.transform;
        // The front box sits 0.05 closer than the back one so it draws over it.
        front.gameObject.transform.localPosition = new Vector3(-buttonSize.x * 0.5f, -buttonSize.y * 0.5f, -0.05f);
        front.SetColor(new Color(197.0f / 255.0f, 210.0f / 255.0f, 1.0f));
        
        //label
        GameObject label = new GameObject("Label");
        label.transform.parent = front.gameObject.transform;
        label.transform.localPosition = new Vector3(buttonSize.x * 0.5f, buttonSize.y * 0.5f, -0.1f);
        string labelText = Language.Get("T_INFO_PRIVACY_POLICY");
        CCText tmpLabel = Helper.CreateText(label, PopupConfiguration.PrivacyPolicyTextMaterial(), labelText);
        // The label is fitted to 85% of the button in both directions.
        FitTextBoxInSpace(tmpLabel, buttonSize.x * 0.85f, buttonSize.y * 0.85f, 1.0f);
        Helper.CreateTextShadow(label, PopupConfiguration.TextShadowSmall(), new Vector2(0, -0.01f));
        
        //hitbox
        BoxCollider hitbox = root.AddComponent<BoxCollider>();
        hitbox.size = new Vector3(buttonSize.x, buttonSize.y, 0.2f);
        // Centring the collider at z -0.2 puts it in front of both boxes and the label, so it
        // receives the hits.
        hitbox.center = new Vector3(0, 0, -0.2f);
        ModularInputHandler inputHandler = root.AddComponent<ModularInputHandler>();
        inputHandler.SetPriority(12000f);
        ButtonInputHandler buttonInputHandler = root.AddComponent<ButtonInputHandler>();
        // The policy opens when an input ends on the button, not when it starts.
        buttonInputHandler.OnInputEnd += ShowPrivacyPolicy;
        return root;
    }

    /// <summary>
    /// Opens the privacy policy.
    /// </summary>
    private void ShowPrivacyPolicy() {
        // The page opens outside the game, and the popup stays open.
        Framework.OpenURL("http://play.example/privacy");
    }

}
