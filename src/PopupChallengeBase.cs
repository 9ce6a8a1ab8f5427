/*
 * Builds the layout for a challenge popup out of generated GameObjects, measured in the popup's
 * local units with the origin at its bottom-left corner. Create is the entry point: it fixes the
 * popup size, builds the headline background, the description box, the button row (with either a
 * remove button or a countdown indicator) and the reward box, then centres the result on screen.
 * The helper methods each return an unparented or self-parented root object, and Create positions
 * them. Button taps close the popup via ClosePopup before running the caller's callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using galrerel;

public abstract class PopupChallengeBase : Popup
{
    /// <summary>
    /// Layer assigned to every generated object; Create sets it to the UI layer before any helper
    /// runs, and the helpers read it.
    /// </summary>
    protected int mLayer;

    /// <summary>
    /// Popup geometry shared between Create and the helpers; all of it is derived from mPopupSize
    /// in Create.
    /// </summary>
    protected float mPopupBorder;
    protected Vector2 mPopupSize;
    protected float mHeadLineHeight;
    protected float mOffset;

    private string mDescription;
    private Sprite mTargetIcon;
    private Sprite mOverlayIcon;
    private Color mOverlayColor;
    private int mTargetAmount;

    /// <summary>
    /// Must run before the helpers, because it fills mLayer and the size fields they depend on.
    /// Settings that the base Popup reads (pause flag, sounds, back-button callback) are written to
    /// the PopupChallengeBase component found on obj, not necessarily to this instance.
    /// </summary>
    protected virtual void Create(GameObject obj, PopupQueue.PopupGemChallengeParametersCommon param, String analyticsHandler, Action callbackRemove = null)
    {
        if (param.ShouldPause)
        {
            StopTimeScale();
        }

        mLayer = LayerID.UI;

        mPopupBorder = 0.5f;
        mPopupSize = new Vector2(2f, 1.1f);

        // With the 2 x 1.1 size, the headline band is 0.15125 high and the gap above it is 0.0825.
        mHeadLineHeight = mPopupSize.y * .1375f;
        mOffset = mPopupSize.y * 0.075f;

        obj.layer = mLayer;
        PopupChallengeBase popup = obj.GetComponent<PopupChallengeBase>();
        popup.mPauseGame = param.ShouldPause;
        popup.mSoundAppear = "sfx_popup_challenge_appears";
        popup.mSoundDisappear = "sfx_popup_challenge_disappears";
        // The back button confirms the challenge, the same as the accept button.
        popup.backbuttonCallback += param.CallbackConfirm;

        popup.CreateBackgroundWithText(mPopupSize, param.Headline, mPopupBorder, mHeadLineHeight, mOffset);

        float fontsize_target = FONT_SIZE_TEXT;
        // For a popup 2 wide, the box is 1.4 x 0.363. Its x offset of (2 - 1.4) * 0.5 = 0.3
        // centres it horizontally. Its y places its top below the headline band, the offset and
        // one more carrier height.
        Vector2 description_size = new Vector2(mPopupSize.x * .7f, mPopupSize.y * .33f);
        float description_carrier_height = mPopupSize.y * FONT_SIZE_TEXT;
        GameObject description = CreateDescriptionBox(description_size, param.Description, param.TargetIcon, param.OverlayIcon, param.OverlayColor, param.TargetAmount, fontsize_target, GlobalGameObjects.PopupProvider.materialChallengeDescription);
        description.transform.parent = obj.transform;
        description.transform.localPosition = new Vector3((mPopupSize.x - description_size.x) * .5f, mPopupSize.y - description_size.y - mHeadLineHeight - mOffset - description_carrier_height, -0.01f);

        float buttonScale = .275f;
        GameObject buttons = null;
        // A challenge with no time limit gets a remove button that runs callbackRemove. A timed
        // challenge instead gets only the confirm button, with the countdown drawn in the
        // lower-left corner where the remove button would sit.
        if(param.secondsTotal <= 0)
        {
            buttons = popup.GetButtons(mPopupSize, buttonScale, callbackRemove, param.CallbackConfirm, param.ShouldPause, mPopupBorder);
            buttons.transform.parent = obj.transform;
        }
        else
        {
            buttons = popup.GetButtons(mPopupSize, buttonScale, param.CallbackConfirm, param.ShouldPause, mPopupBorder);
            buttons.transform.parent = obj.transform;

            float fontsize_time = FONT_SIZE_TEXT;
            GameObject time_indicator = GetTimeIndicator(param.secondsLeft, param.secondsTotal, fontsize_time);
            time_indicator.transform.parent = buttons.transform;
            // The offset equals the indicator radius plus the button inset, so the circle touches
            // neither edge.
            time_indicator.transform.localPosition = new Vector3(fontsize_time + (mPopupBorder * buttonScale), fontsize_time + (mPopupBorder * buttonScale), -0.05f);
        }

        Vector2 reward_box_size = new Vector2(mPopupSize.x * .4f, .125f);
        GameObject rewardAmount = popup.CreateRewardBox(reward_box_size, base.transform,param.rewardIcon, param.rewardOverlayIcon, param.rewardOverlayColor, param.SolvedResourceAmount, param.SolvedExpAmount, FONT_SIZE_TEXT);
        // The first child of the button row supplies the row height, so the reward box is centred
        // vertically on that button. The box is 0.8 wide and x = (2 - 0.8) * 0.5 = 0.6 centres it.
        rewardAmount.transform.localPosition = new Vector3((mPopupSize.x - reward_box_size.x) * .5f, buttons.transform.GetChild(0).localPosition.y - reward_box_size.y * .5f, -.075f);

        // Screen centre is taken above the ad band: half of the height that remains once the ad
        // height is removed. Subtracting half the popup size then moves the bottom-left origin so
        // the popup is centred on that point.
        Vector3 corner = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * .5f, (Screen.height - Config.GetAdHeight(true)) * .5f, 1f));
        corner.x -= mPopupSize.x * .5f;
        corner.y -= mPopupSize.y * .5f;

        obj.transform.position = corner;

        // Objects built by the helpers are not all assigned a layer (for example the reward box
        // and buttons), so every descendant is forced onto mLayer here, after building is
        // finished.
        var transforms = obj.GetComponentsInChildren<Transform>();

        foreach(Transform t_child in transforms)
        {
            t_child.gameObject.layer = mLayer;
        }

        GoogleAnalyticsHandler.LogView(analyticsHandler);
    }

    #region Help methods

    /// <summary>
    /// Parents the result under this popup. With an empty or null headline, only the nine-slice
    /// background is created.
    /// </summary>
    protected GameObject CreateBackgroundWithText(Vector2 size, String headline, float border, float headlineHeight, float headlineOffset)
    {
        GameObject background = new GameObject("Background");

        GameObject backgroundNineSlice = CreateBackground(size, border);
        backgroundNineSlice.transform.parent = background.transform;

        if(!string.IsNullOrEmpty(headline))
        {
            GameObject textbox = new GameObject("TextboxCarrier");

            CCText testText = textbox.AddComponent<CCText>();
            testText.transform.parent = background.transform;
            testText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
            testText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;

            SetUpTextBox(testText, headline, GlobalGameObjects.PopupProvider.materialChallengeTitle, false);
            // Width is the configured share of the popup width minus the border, widened by 20
            // percent; height is the headline band.
            FitTextBoxInSpace(testText, (size.x * PopupConfiguration.HeadlineWidthPercentage() - border) * 1.2f, headlineHeight, .15f);

            // Centred horizontally and placed in the headline band, measured down from the top
            // edge by the offset plus half the band height.
            testText.gameObject.transform.localPosition = new Vector3(size.x * .5f, size.y - ((headlineHeight * .5f) + headlineOffset), -0.05f);

            // Two shadow copies are made: a tinted one close below the text and a darker one
            // further below. The second is pushed back in z so it draws behind the first.
            Helper.CreateTextShadow(testText.gameObject, GlobalGameObjects.PopupProvider.materialBackground, new Vector2(0f, -.015f), 0f, new Color(0.133f, 0.314f, 0.455f, 1));

            GameObject textShadow = Helper.CreateTextShadow(testText.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0f, -.03f), 0f);
            textShadow.transform.Translate(0f, 0f, 0.01f);
        }

        background.transform.parent = this.transform;

        return background;
    }

    /// <summary>
    /// Lays out up to two reward entries, each a text amount to the left of its icon. An amount of
    /// zero or less skips its entry, and the background is built only when at least one amount is
    /// positive. The border argument only sets the stretch box border.
    /// </summary>
    protected GameObject CreateRewardBox(Vector2 size, Transform parentTransform, Sprite rewardIcon, Sprite rewardOverlayIcon, Color rewardOverlayColor, int resourceAmount, int expAmount, float border)
    {
        GameObject rewardAmounts = new GameObject("Rewards");

        if(resourceAmount > 0 || expAmount > 0)
        {
            //create background
            StretchBox background = new StretchBox(size.x, size.y, border, PopupConfiguration.ChallengeRewardBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
            background.gameObject.transform.parent = rewardAmounts.transform;
        }

        //resource
        Vector2 rewardTextBoxSize = new Vector2(size.x * .25f, size.y * .925f);
        float border_binder = .02f;

        GameObject resource = null;

        if(resourceAmount > 0)
        {
            resource = new GameObject("ResourceRoot");
            resource.transform.parent = rewardAmounts.transform;
            SpriteRenderer resource_render = resource.AddComponent<SpriteRenderer>();
            resource_render.sprite = rewardIcon;
            // Scales the icon so it is 1.4 times the box height, so it overhangs the box. With the
            // 0.125 high box from Create, the icon ends up about 0.175 high.
            resource.transform.localScale = Vector3.one * (size.y / resource_render.bounds.size.y) * 1.4f;
            // Bounds are read after scaling, so this uses the scaled width: the resource icon sits
            // just left of the box centre.
            resource.transform.localPosition = new Vector3(((size.x - (resource_render.bounds.size.x) ) * .5f) - border_binder, size.y * .5f, -0.05f);

            if(rewardOverlayIcon != null)
            {
                GameObject overlay = new GameObject("Overlay");
                overlay.transform.parent = resource.transform;
                overlay.transform.localScale = Vector3.one;
                overlay.transform.localPosition = new Vector3(0f, 0f, -0.001f);

                SpriteRenderer overlay_render = overlay.AddComponent<SpriteRenderer>();
                overlay_render.sprite = rewardOverlayIcon;
                overlay_render.color = rewardOverlayColor;
            }

            GameObject resourceTextObject = new GameObject("ResourceAmount");

            CCText resourceTextBox = resourceTextObject.AddComponent<CCText>();
            resourceTextBox.transform.parent = rewardAmounts.transform;
            resourceTextBox.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
            resourceTextBox.VerticalAnchor = CCText.VerticalAnchorMode.Middle;

            SetUpTextBox(resourceTextBox, resourceAmount.ToString(), GlobalGameObjects.PopupProvider.materialChallengeReward, false);

            resourceTextBox.Alignment = CCText.AlignmentMode.Right;
            FitTextBoxInSpace(resourceTextBox, rewardTextBoxSize.x, rewardTextBoxSize.y, .15f);

            // Right-anchored text ends at the icon's left edge, with a small gap.
            resourceTextBox.gameObject.transform.localPosition = new Vector3(resource.transform.localPosition.x - resource_render.bounds.extents.x - border_binder, resource.transform.localPosition.y, resource.transform.localPosition.z);
        }

        if(expAmount > 0)
        {
            GameObject expBubble = new GameObject("ExpIcon");
            expBubble.transform.parent = rewardAmounts.transform;
            SpriteRenderer resource_render = expBubble.AddComponent<SpriteRenderer>();
            resource_render.sprite = GlobalGameObjects.ExperienceDisplay.ExperienceBubbleWithShadow;
            expBubble.transform.localScale = Vector3.one * (size.y / resource_render.bounds.size.y) * 1.4f;
            // The experience icon is placed at the right edge of the box, inset by its half width
            // and the gap.
            expBubble.transform.localPosition = new Vector3(size.x - resource_render.bounds.extents.x - border_binder, size.y * .5f, -0.05f);

            GameObject expTextGameObject = new GameObject("ExpAmount");

            CCText expTextbox = expTextGameObject.AddComponent<CCText>();
            expTextbox.transform.parent = rewardAmounts.transform;
            expTextbox.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
            expTextbox.VerticalAnchor = CCText.VerticalAnchorMode.Middle;

            SetUpTextBox(expTextbox, expAmount.ToString(), GlobalGameObjects.PopupProvider.materialChallengeReward, false);

            expTextbox.Alignment = CCText.AlignmentMode.Right;
            FitTextBoxInSpace(expTextbox, rewardTextBoxSize.x, rewardTextBoxSize.y, .15f);

            // With no resource entry, the experience text takes its y and z from its own icon.
            if(resource == null)
            {
                resource = expBubble;
            }

            expTextbox.gameObject.transform.localPosition = new Vector3(expBubble.transform.localPosition.x - resource_render.bounds.extents.x - border_binder, resource.transform.localPosition.y, resource.transform.localPosition.z);
        }

        rewardAmounts.transform.parent = parentTransform;

        return rewardAmounts;
    }

    /// <summary>
    /// Splits the box into a square on the left holding the icon, with side equal to the box
    /// height, and the remaining width for the text. It reads mLayer, so Create's setup must have
    /// run first.
    /// </summary>
    protected GameObject CreateDescriptionBox(Vector2 size, String description, Sprite icon, Sprite overlayIcon, Color overlayColor, int amount, float border, Material descriptionTextMaterial)
    {
        GameObject descriptionBox = new GameObject("Description");
        descriptionBox.layer = mLayer;

        StretchBox backgroundBox = new StretchBox(size.x, size.y, border, PopupConfiguration.ChallengeDescriptionBackground(), PopupConfiguration.PopupBackgroundMaterial(), false);
        StretchBox backgroundOverlayBox = new StretchBox(size.x, size.y, border, PopupConfiguration.ChallengeDescriptionBackgroundOverlay(), PopupConfiguration.PopupBackgroundMaterial(), false);
        backgroundOverlayBox.SetColor(PopupConfiguration.ChallengeDescriptionBackgroundOverlayColor());
        backgroundOverlayBox.gameObject.transform.parent = backgroundBox.gameObject.transform;
        // The tinted overlay sits just in front of the base box so it draws on top.
        backgroundOverlayBox.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.005f);
        backgroundOverlayBox.gameObject.layer = mLayer;
        backgroundBox.gameObject.transform.parent = descriptionBox.transform;
        backgroundBox.gameObject.layer = mLayer;

        GameObject iconGameObj = new GameObject("Icon");
        iconGameObj.layer = mLayer;
        iconGameObj.transform.parent = descriptionBox.transform;
        iconGameObj.transform.localPosition = new Vector3(size.y * 0.5f, size.y * .5f, -0.05f);

        SpriteRenderer iconRenderer = iconGameObj.AddComponent<SpriteRenderer>();
        iconRenderer.sprite = icon;
        // Fits the icon's larger side to 80 percent of the box height, centred in the left square.
        iconGameObj.transform.localScale = Vector3.one * ((size.y * .8f) / Mathf.Max(iconRenderer.bounds.size.x, iconRenderer.bounds.size.y));

        if(overlayIcon != null)
        {
            GameObject iconOverlay = new GameObject("overlay");
            iconOverlay.transform.parent = iconGameObj.transform;
            iconOverlay.layer = LayerID.UI;
            // As a child of the icon, the overlay inherits the icon scale and is moved toward the
            // camera to draw over it.
            iconOverlay.transform.localPosition = Vector3.back * FONT_SIZE_TEXT;
            iconOverlay.transform.localScale = Vector3.one;

            SpriteRenderer iconOverlayRenderer = iconOverlay.AddComponent<SpriteRenderer>();
            iconOverlayRenderer.sprite = overlayIcon;
            iconOverlayRenderer.color = overlayColor;
        }

        // The amount label appears only for positive amounts. It is placed on the top edge near
        // the left and tilted 8 degrees.
        if(amount > 0)
        {
            GameObject amountGameObj = new GameObject("TextAmount");
            amountGameObj.layer = mLayer;
            CCText amountTextbox = amountGameObj.AddComponent<CCText>();

            amountTextbox.transform.parent = descriptionBox.transform;
            amountTextbox.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
            amountTextbox.VerticalAnchor = CCText.VerticalAnchorMode.Middle;

            SetUpTextBox(amountTextbox, string.Format("x {0}", amount), GlobalGameObjects.PopupProvider.materialChallengeAmount, false);

            Vector2 amountSize = new Vector2(size.x * .25f, size.y * .35f);
            FitTextBoxInSpace(amountTextbox, amountSize.x, amountSize.y, .15f);

            amountTextbox.gameObject.transform.localPosition = new Vector3(amountSize.x * .25f, size.y, -0.075f);
            amountTextbox.gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, 8f);
        }

        GameObject descriptionGameObj = new GameObject("TextDescription");
        descriptionGameObj.layer = mLayer;
        CCText descriptionTextbox = descriptionGameObj.AddComponent<CCText>();

        descriptionTextbox.transform.parent = descriptionBox.transform;
        descriptionTextbox.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        descriptionTextbox.VerticalAnchor = CCText.VerticalAnchorMode.Middle;

        SetUpTextBox(descriptionTextbox, description, descriptionTextMaterial, false);

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("number", amount.ToString());

        // Replaces the text set above with the localised string, with amount filling its number
        // parameter.
        descriptionTextbox.Text = galrerel.Language.GetStringWithParams(description, param);

        // The text area is the width to the right of the icon square, times 0.9. For the 1.4 x
        // 0.363 box from Create, that is 0.933 wide, centred at x = 0.363 + 1.037 * 0.5 = 0.8815.
        Vector2 descriptionSize = new Vector2((size.x - size.y) * .9f, size.y * .75f);
        FitTextBoxInSpace(descriptionTextbox, descriptionSize.x, descriptionSize.y, FONT_SIZE_TEXT);

        descriptionTextbox.gameObject.transform.localPosition = new Vector3(size.y + (size.x - size.y) * .5f, size.y * .55f, -0.075f);

        return descriptionBox;
    }

    /// <summary>
    /// Builds a row holding only the confirm button, since the negative callback is null.
    /// </summary>
    protected virtual GameObject GetButtons(Vector2 size, float scale, Action positiveCallback, bool shouldPauseGame, float border)
    {
        return GetButtons(size, scale, null, positiveCallback, shouldPauseGame, border);
    }

    /// <summary>
    /// A button is created only for a non-null callback. The remove button is also skipped when its
    /// callback is the same delegate as the confirm callback. Buttons are placed in the
    /// bottom-right (confirm) and bottom-left (remove) corners, inset by 0.85 of the scaled border.
    /// </summary>
    protected virtual GameObject GetButtons(Vector2 size, float scale, Action negativeCallback, Action positveCallback, bool ShouldPauseGame, float border)
    {
        GameObject buttons = new GameObject("Buttons");

        //accept button all buttons have
        if(positveCallback != null)
        {
            ButtonInputHandler.InputEndDelegate inputDelegate_positive = delegate()
            {
                // ClosePopup runs first, so any cancel callback fires before the confirm callback.
                ClosePopup();

                if(positveCallback != null)
                {
                    positveCallback();
                }
            };

            GameObject positve = BasicButton.CreateButton("ButtonConfirm", PopupConfiguration.ButtonAccept(), inputDelegate_positive, buttons.transform, 12000f);
            positve.transform.parent = buttons.transform;
            // The confirm button becomes the popup's default input handler.
            defaultInputHandler = positve.GetComponent<InputHandler>();

            SpriteRenderer acceptButtonRenderer = positve.GetComponent<SpriteRenderer>();

            positve.transform.localScale = Vector3.one * scale;
            positve.transform.localPosition = new Vector3(size.x - acceptButtonRenderer.bounds.extents.x - (border * scale * .85f), acceptButtonRenderer.bounds.extents.y + (border * scale * .85f), -0.05f);
        }

        if(negativeCallback != null && negativeCallback != positveCallback)
        {
            ButtonInputHandler.InputEndDelegate inputDelegate_negative = delegate()
            {
                // Removal is not done directly. The popup closes and a yes/no popup asks again:
                // yes runs the remove callback, and no runs the confirm callback instead.
                ClosePopup();

                //Display you really want to skip it
                PopupQueue.PopupYesNoParameters yesNoParameters = new PopupQueue.PopupYesNoParameters();
                yesNoParameters.ShouldPause = true;
                yesNoParameters.Title = Language.Get("T_SKIP_CHALLENGE");

                yesNoParameters.CallbackConfirm += () =>
                {
                    if(negativeCallback != null)
                    {
                        negativeCallback();
                    }
                };
                
                GoogleAnalyticsHandler.LogView("SKIP_QUEST_POPUP");

                yesNoParameters.CallbackCancel += () =>
                {
                    if(positveCallback != null)
                    {
                        positveCallback();
                    }
                };

                PopupQueue.CreatePopup<PopupYesNo>(yesNoParameters);
            };

            GameObject negative = BasicButton.CreateButton("ButtonRemove", PopupConfiguration.ButtonDustBin(), inputDelegate_negative, buttons.transform, 12000f);
            negative.transform.parent = buttons.transform;

            SpriteRenderer negativeButtonRenderer = negative.GetComponent<SpriteRenderer>();

            negative.transform.localScale = Vector3.one * scale;
            negative.transform.localPosition = new Vector3(negativeButtonRenderer.bounds.extents.x + (border * scale * .85f), negativeButtonRenderer.bounds.extents.y + (border * scale * .85f), -0.05f);
        }

        return buttons;
    }

    /// <summary>
    /// The radius sets the size of every part: the background ring is scaled to a width of 2.3 *
    /// radius, and the text is fitted into 1.75 * radius by radius.
    /// </summary>
    protected GameObject GetTimeIndicator(int secondsLeft, int totalSeconds, float radius)
    {
        GameObject timeIndicator = new GameObject("timeIndicator");
        timeIndicator.layer = mLayer;

        #region mesh background

        GameObject meshBackground = new GameObject("meshBackground");
        meshBackground.layer = mLayer;
        meshBackground.transform.parent = timeIndicator.transform;

        SpriteRenderer meshBackgroundRenderer = meshBackground.AddComponent<SpriteRenderer>();
        meshBackgroundRenderer.sprite = GlobalGameObjects.ShopHud.cooldownBackground;
        meshBackground.transform.localPosition = Constant.Vector3.zero + Constant.Vector3.forward * 0.01f;
        meshBackground.transform.localScale = Vector3.one * (radius * 1.15f * 2f / (meshBackground.GetComponent<SpriteRenderer>()).bounds.size.x);
        // This overwrites mLayer on the background with this object's own layer.
        meshBackground.layer = gameObject.layer;

        #endregion mesh background

        #region mesh foreground

        GameObject meshForeground = new GameObject("meshForeground");
        meshForeground.layer = mLayer;

        CooldownMeshGenerator meshGenerator = meshForeground.AddComponent<CooldownMeshGenerator>();
        meshGenerator.sprite = GlobalGameObjects.ShopHud.cooldownSprite;
        meshGenerator.radius = radius;
        meshGenerator.Init(null);
        // The fill fraction is secondsLeft / totalSeconds, computed as a float; a zero total would
        // divide by zero, and Create only calls this when the total is above zero.
        meshGenerator.UpdateMesh(secondsLeft / (float) totalSeconds, 1f);

        meshForeground.transform.parent = timeIndicator.transform;
        meshForeground.transform.localPosition = Constant.Vector3.zero;

        #endregion mesh foreground

        // Integer division truncates. For example, 7300 s gives 121 min and 2 h, shown as "2h".
        // Any value from 3600 to 7199 s shows ">1h". 150 s gives "2m", and under 60 s the seconds
        // are shown as they are.
        int minV = secondsLeft / 60;
        int hourV = minV / 60;
        string text = string.Empty;

        if(hourV > 1)
        {
            text = hourV.ToString() + "h";
        }
        else if(hourV == 1)
        {
            text = ">" + hourV.ToString() + "h";
        }
        else
        {
            if(minV > 0)
            {
                text = minV.ToString() + "m";
            }
            else
            {
                text = secondsLeft.ToString() + "s";
            }
        }

        GameObject textCarrier = new GameObject("textCarrier");
        textCarrier.layer = mLayer;
        CCText textMesh = Helper.CreateText(textCarrier, GlobalGameObjects.PopupProvider.materialChallengeReward, text);
        textCarrier.transform.parent = meshForeground.transform;
        // Moved well in front of the cooldown mesh so the text draws over it.
        textCarrier.transform.localPosition = new Vector3(0f, 0f, -1f);
        FitTextBoxInSpace(textMesh, radius * 1.75f, radius, 1f);

        return timeIndicator;
    }

    #endregion

    #region implemented abstract members of Popup

    /// <summary>
    /// Removes the popup object first, then runs the cancel callback if one is set. Both button
    /// handlers call this before their own callbacks.
    /// </summary>
    public override void ClosePopup()
    {
        RemovePopup(gameObject);
        if(mCancelCallback != null)
        {
            mCancelCallback();
        }
    }

    #endregion
}
