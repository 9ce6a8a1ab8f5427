/*
 * Builds a popup that offers a newly unlocked environment for a price. Its Ok and Cancel buttons
 * call the caller's success or failure handler and then close the popup. Create does all the work
 * in one pass. CreateBackgroundWithHeadline calls StopTimeScale and makes the root, and Create
 * then adds the environment image, buttons, question text, price tags, optional discount parts and
 * a speech bubble holding the name. Finally it moves every descendant to the UI layer and centres
 * the root in front of the UI camera. Most sizes, offsets, sprites and materials come from
 * PopupConfiguration.UnlockedEnvironmentParams(). ClosePopup reverses the resource-display flag
 * and the StopTimeScale call made during Create.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PopupUnlockedEnvironment : Popup
{
    /// <summary>
    /// Serializable layout settings for this popup, read through
    /// PopupConfiguration.UnlockedEnvironmentParams(); the Header attributes only group the fields
    /// in Unity's inspector.
    /// </summary>
    [Serializable]
    public class PopupUnlockedEnvironmentParams
    {
        /// <summary>
        /// popupSize sets both the background stretch boxes and the amount the root is shifted when
        /// centred on screen.
        /// </summary>
        [Header("General")]
        public Vector2 popupSize;
        public Sprite backgroundBack;
        public Sprite backgroundFront;
        public Material headlineMaterial;

        [Header("Sprite")]
        public float spriteSize;
        public Vector2 spriteOffset;

        [Header("Buttons")] 
        public Sprite btnOkSprite;
        public Sprite btnCancelSprite;
        public float btnSize;
        public Vector2 btnOkOffset;
        public Vector2 btnCancelOffset;

        [Header("Text")] 
        public Vector2 textOffset;
        public float textBoxWidth;
        public float textSize;
        public Material textMaterial;

        /// <summary>
        /// These prices fields are shared by both price tags, so changing one moves or resizes the
        /// new and old price alike.
        /// </summary>
        [Header("Prices")] 
        public Vector2 pricesSize;
        public Sprite pricesStretchboxBack;
        public Sprite pricesStretchboxFront;
        public Material pricesStretchboxMaterial;
        public float pricesRotation;
        public Vector2 pricesIconOffset;
        public float pricesIconSize;
        public Vector2 pricesPriceOffset;
        public float pricesPriceScale;
        
        /// <summary>
        /// Create picks newPriceOffset when there is a discount and newPriceOffsetNoDiscount when
        /// percentage is 0.
        /// </summary>
        [Header("New Price")]
        public Vector2 newPriceOffset;
        public Vector2 newPriceOffsetNoDiscount;
        
        /// <summary>
        /// oldPriceOffset places the whole old-price group; the stretchbox fields place an extra
        /// box drawn over it at z -0.4, relative to that group.
        /// </summary>
        [Header("Old Price")]
        public Vector2 oldPriceOffset;
        public Sprite oldPriceStrechboxSprite;
        public Material oldPriceStretchboxMaterial;
        public Vector2 oldPriceStretchboxSize;
        public float oldPriceStretchboxRotation;
        public Vector2 oldPriceStretchboxOffset;
        public float oldPriceStretchboxScale;
        
        
        /// <summary>
        /// saleTextOffset, saleTextScale and saleTextRotation apply inside the icon, which is
        /// already scaled by saleSize.
        /// </summary>
        [Header("Sale")]
        public Sprite saleIcon;
        public float saleSize;
        public Vector2 saleOffset;
        public Material saleTextMaterial;
        public float saleTextRotation;
        public Vector2 saleTextOffset;
        public float saleTextScale;
        
        /// <summary>
        /// The begin sprite and the text are children of the bubble background, so their offsets
        /// are measured from speechBubbleOffset.
        /// </summary>
        [Header("SpeechBubble")]
        public Vector2 speechBubbleBeginSize;
        public Vector2 speechBubbleBeginOffset;
        public Sprite speechBubbleBeginSprite;
        public Vector2 speechBubbleSize;
        public Vector2 speechBubbleOffset;
        public Sprite speechBubbleSprite;
        public Material speechBubbleMaterial;
        public Material speechBubbleTextMaterial;
        public float speechBubbleTextScale;
        public float speechBubbleTextWidth;
        public Vector2 speechBubbleTextOffset;
    }
    
    /// <summary>
    /// Only a percentage of exactly 0 counts as no discount. For example, percentage 20 picks the
    /// discount question key and newPriceOffset, and adds the old price and a "20%" sale badge.
    /// Percentage 0 shows the single new price at newPriceOffsetNoDiscount.
    /// </summary>
    public static Popup Create(PopupQueue.PopupUnlockedEnvironmentParameters param)
    {
        // show resource display
        GlobalGameObjects.ResourceDisplay.ShowResource(Resource.HappyStars);
        // The can-be-hidden flag is cleared before HideAllResources runs; ClosePopup sets it back
        // to true.
        GlobalGameObjects.ResourceDisplay.SetResourceCanBeHidden(Resource.HappyStars, false);
        GlobalGameObjects.ResourceDisplay.HideAllResources();
        
        var size = PopupConfiguration.UnlockedEnvironmentParams().popupSize;
        // create background with headline
        var obj = CreateBackgroundWithHeadline(size, galrerel.Language.Get("T_SCENARIO_NEW"), 0.3f, FONT_SIZE_TEXT);
        
        
        // sprite
        var imageObj = CreateImage(param.environmentIcon);
        // At this point the root is still at the world origin with identity rotation and unit
        // scale. SetParent keeps world position by default, so the offset set in CreateImage ends
        // up as the local offset.
        imageObj.transform.SetParent(obj.transform);
        
        // The component is added before the delegates are built, so both button closures capture a
        // non-null popup to close.
        var popup = obj.AddComponent<PopupUnlockedEnvironment>();

        // Each button calls its handler only if one was given, then closes; a null handler still
        // lets the popup close.
        ButtonInputHandler.InputEndDelegate actionOk = delegate
        {
            if (param.successHandler != null) param.successHandler();
            popup.ClosePopup();
        };
        
        CreateButton("Ok", obj.transform, PopupConfiguration.UnlockedEnvironmentParams().btnOkSprite, 
            PopupConfiguration.UnlockedEnvironmentParams().btnSize, PopupConfiguration.UnlockedEnvironmentParams().btnOkOffset, actionOk);
        
        CreateButton("Cancel", obj.transform, PopupConfiguration.UnlockedEnvironmentParams().btnCancelSprite, 
            PopupConfiguration.UnlockedEnvironmentParams().btnSize, PopupConfiguration.UnlockedEnvironmentParams().btnCancelOffset, 
            delegate
            {
                if (param.failureHandler != null) param.failureHandler();
                popup.ClosePopup();
            });
        
        CreateDescriptionText(obj.transform, galrerel.Language.Get(param.percentage==0 ? "T_SCENARIO_POPUP_QUESTION" : "T_SCENARIO_POPUP_QUESTION_DISCOUNT") ,
            PopupConfiguration.UnlockedEnvironmentParams().textOffset, PopupConfiguration.UnlockedEnvironmentParams().textSize);
        
        // Without a discount the single price sits where the pair would otherwise be; the shared
        // config keeps both offsets.
        Vector2 newPriceOffset = param.percentage == 0 ? PopupConfiguration.UnlockedEnvironmentParams().newPriceOffsetNoDiscount : PopupConfiguration.UnlockedEnvironmentParams().newPriceOffset;
        // The new price is always shown; the old price and sale badge below depend on the
        // discount.
        CreateNewPrice(obj.transform, param.newPrice.resource, param.newPrice.amount, newPriceOffset);
        
        if (param.percentage != 0)
        {
            CreateOldPrice(obj.transform, param.oldPrice.resource, param.oldPrice.amount);
        }

        if (param.percentage != 0)
        {
            CreateSale(obj.transform, param.percentage);
        }

        CreateSpeechBubble(obj.transform, param.environmentName);
        
        // move popup to correct layer
        var queue = new Queue<Transform>();
        // Breadth-first walk over the hierarchy: each dequeued transform's children are queued and
        // set to LayerID.UI, so descendants at any depth change layer, while the root itself keeps
        // its layer.
        queue.Enqueue(obj.transform);
        while (queue.Count > 0)
        {
            var child = queue.Dequeue();
            foreach (Transform grandChild in child)
            {
                queue.Enqueue(grandChild);
                grandChild.gameObject.layer = LayerID.UI;
            }
        }
        
        // The target point is the screen centre horizontally and the midpoint of the height left
        // after Config.GetAdHeight(). For example, a height of 1920 and an ad height of 100 give y
        // = 910 pixels, at a depth of 1 from the UI camera.
        var pos = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, (Screen.height - Config.GetAdHeight())* 0.5f, 1));
        // Children are laid out in a frame from (0,0) to size (the headline is centred at size.x *
        // 0.5), so shifting the root back by half the size centres that frame on pos. For example,
        // size (4, 3) puts the root at pos minus (2, 1.5).
        pos.x -= (size.x * 0.5f);
        pos.y -= (size.y * 0.5f);
        obj.transform.position = pos;
        
        return popup;
    }

    /// <summary>
    /// The first resourceGraphics entry whose type matches resource supplies the tint, icon and
    /// text material. A matching entry is expected, since the result is used without a check.
    /// </summary>
    private static void CreateNewPrice(Transform parent, Resource resource, int amount, Vector2 offset)
    {
        var resourceGraphics = GlobalGameObjects.ResourceDisplay.resourceGraphics.FirstOrDefault(r => r.type == resource);
        
        var newPriceObj = new GameObject("Old Price");
        newPriceObj.transform.SetParent(parent);

        // Two stretch boxes of the same size are stacked, back at z -0.1 and front at -0.2, with
        // the front tinted by the resource colour. Icon and amount then sit at -0.3, so each layer
        // is nearer in z than the one it covers.
        var background = new StretchBox(PopupConfiguration.UnlockedEnvironmentParams().pricesSize.x, PopupConfiguration.UnlockedEnvironmentParams().pricesSize.y, FONT_SIZE_TEXT,
            PopupConfiguration.UnlockedEnvironmentParams().pricesStretchboxBack, PopupConfiguration.UnlockedEnvironmentParams().pricesStretchboxMaterial);
        background.gameObject.transform.SetParent(newPriceObj.transform);
        background.gameObject.transform.localPosition = new Vector3(0, 0, -0.1f);
        
        var backgroundInside = new StretchBox(PopupConfiguration.UnlockedEnvironmentParams().pricesSize.x, PopupConfiguration.UnlockedEnvironmentParams().pricesSize.y,FONT_SIZE_TEXT,
            PopupConfiguration.UnlockedEnvironmentParams().pricesStretchboxFront, PopupConfiguration.UnlockedEnvironmentParams().pricesStretchboxMaterial);
        backgroundInside.gameObject.transform.SetParent(newPriceObj.transform);
        backgroundInside.gameObject.transform.localPosition = new Vector3(0, 0, -0.2f);
        backgroundInside.SetColor(resourceGraphics.backgroundColor);

        var iconObj = new GameObject("Sprite");
        iconObj.transform.SetParent(newPriceObj.transform);
        var renderer = iconObj.AddComponent<SpriteRenderer>();
        renderer.sprite = resourceGraphics.simpleIcon;
        renderer.transform.localPosition = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().pricesIconOffset.x, PopupConfiguration.UnlockedEnvironmentParams().pricesIconOffset.y, -0.3f);
        renderer.transform.localScale = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().pricesIconSize, PopupConfiguration.UnlockedEnvironmentParams().pricesIconSize, 1f);

        var price = CreateText("" + amount,resourceGraphics.amountMaterial);
        price.transform.SetParent(newPriceObj.transform);
        price.transform.localPosition = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().pricesPriceOffset.x, PopupConfiguration.UnlockedEnvironmentParams().pricesPriceOffset.y, -0.3f);
        price.transform.localScale = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().pricesPriceScale, PopupConfiguration.UnlockedEnvironmentParams().pricesPriceScale, 1f);

        // The group's offset and the shared pricesRotation are applied last, after all children
        // are placed in the group's own space.
        newPriceObj.transform.localPosition =
            new Vector3(offset.x, offset.y, -0.1f);
        newPriceObj.transform.Rotate(new Vector3(0,0,
            PopupConfiguration.UnlockedEnvironmentParams().pricesRotation));
    }
    
     private static void CreateOldPrice(Transform parent, Resource resource, int amount)
    {
        // Built like CreateNewPrice, but every resource-coloured part is given alpha 0 and the
        // icon and text are switched to desaturating settings.
        var resourceGraphics = GlobalGameObjects.ResourceDisplay.resourceGraphics.FirstOrDefault(r => r.type == resource);
        
        var oldPriceObj = new GameObject("New Price");
        oldPriceObj.transform.SetParent(parent);

        var background = new StretchBox(PopupConfiguration.UnlockedEnvironmentParams().pricesSize.x, PopupConfiguration.UnlockedEnvironmentParams().pricesSize.y,FONT_SIZE_TEXT,
            PopupConfiguration.UnlockedEnvironmentParams().pricesStretchboxBack, PopupConfiguration.UnlockedEnvironmentParams().pricesStretchboxMaterial);
        background.gameObject.transform.SetParent(oldPriceObj.transform);
        background.gameObject.transform.localPosition = new Vector3(0, 0, -0.1f);
        
        var backgroundInside = new StretchBox(PopupConfiguration.UnlockedEnvironmentParams().pricesSize.x, PopupConfiguration.UnlockedEnvironmentParams().pricesSize.y,FONT_SIZE_TEXT,
            PopupConfiguration.UnlockedEnvironmentParams().pricesStretchboxFront, PopupConfiguration.UnlockedEnvironmentParams().pricesStretchboxMaterial);
        backgroundInside.gameObject.transform.SetParent(oldPriceObj.transform);
        backgroundInside.gameObject.transform.localPosition = new Vector3(0, 0, -0.2f);
        // Only alpha is changed, so the resource's RGB is kept while the front box is set to alpha
        // 0.
        var color = resourceGraphics.backgroundColor;
        color.a = 0;
        backgroundInside.SetColor(color);

        var iconObj = new GameObject("Sprite");
        iconObj.transform.SetParent(oldPriceObj.transform);
        var renderer = iconObj.AddComponent<SpriteRenderer>();
        renderer.sprite = resourceGraphics.simpleIcon;
        renderer.transform.localPosition = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().pricesIconOffset.x, PopupConfiguration.UnlockedEnvironmentParams().pricesIconOffset.y, -0.3f);
        renderer.transform.localScale = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().pricesIconSize, PopupConfiguration.UnlockedEnvironmentParams().pricesIconSize, 1f);
        // Reading renderer.material gives this icon its own material instance, so the shader
        // change does not reach other renderers sharing the sprite material.
        renderer.material.shader = ShaderID.Desaturate;

        // The renderer's material is its own copy once read, so its outline colour and desaturation
        // leave the shared resourceGraphics.amountMaterial, which the new price also uses, untouched.
        var price = CreateText("" + amount, resourceGraphics.amountMaterial);
        price.transform.SetParent(oldPriceObj.transform);
        price.transform.localPosition = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().pricesPriceOffset.x, PopupConfiguration.UnlockedEnvironmentParams().pricesPriceOffset.y, -0.3f);
        price.transform.localScale = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().pricesPriceScale, PopupConfiguration.UnlockedEnvironmentParams().pricesPriceScale, 1f);
        // DesaturateFromAlpha is set to 1 and the outline colour's alpha to 0 on this text's own
        // material.
        price.GetComponent<Renderer>().material.SetFloat(ShaderID.DesaturateFromAlpha, 1);
        color = price.GetComponent<Renderer>().material.GetColor(ShaderID.OutlineColor);
        color.a = 0f;
        price.GetComponent<Renderer>().material.SetColor(ShaderID.OutlineColor, color);
        
        // An extra stretch box, tinted with the resource's outlineColor at alpha 0, is layered at
        // z -0.4 in front of the tag and given its own offset, scale and rotation.
        var oldPriceStretchBox = new StretchBox(PopupConfiguration.UnlockedEnvironmentParams().oldPriceStretchboxSize.x, PopupConfiguration.UnlockedEnvironmentParams().oldPriceStretchboxSize.y,FONT_SIZE_TEXT,
            PopupConfiguration.UnlockedEnvironmentParams().oldPriceStrechboxSprite, PopupConfiguration.UnlockedEnvironmentParams().oldPriceStretchboxMaterial);
        color = resourceGraphics.outlineColor;
        color.a = 0;
        oldPriceStretchBox.SetColor(color);
        oldPriceStretchBox.gameObject.transform.SetParent(oldPriceObj.transform);
        oldPriceStretchBox.gameObject.transform.localPosition = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().oldPriceStretchboxOffset.x, 
            PopupConfiguration.UnlockedEnvironmentParams().oldPriceStretchboxOffset.y, -0.4f);
        oldPriceStretchBox.gameObject.transform.localScale = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().oldPriceStretchboxScale, PopupConfiguration.UnlockedEnvironmentParams().oldPriceStretchboxScale, 1f);
        oldPriceStretchBox.gameObject.transform.Rotate(new Vector3(0,0,PopupConfiguration.UnlockedEnvironmentParams().oldPriceStretchboxRotation));
        
        // The group is placed at oldPriceOffset and turned by the same pricesRotation as the new
        // price, so both tags lean alike.
        oldPriceObj.transform.localPosition =
            new Vector3(PopupConfiguration.UnlockedEnvironmentParams().oldPriceOffset.x, PopupConfiguration.UnlockedEnvironmentParams().oldPriceOffset.y, -0.1f);
        oldPriceObj.transform.Rotate(new Vector3(0,0,
            PopupConfiguration.UnlockedEnvironmentParams().pricesRotation));
    }

    /// <summary>
    /// The text box is anchored at its centre, so offset marks the middle of the text, and size
    /// scales it uniformly in x and y.
    /// </summary>
    private static void CreateDescriptionText(Transform root, string text, Vector2 offset, float size)
    {
        var textGO = new GameObject("TextDescription");
        textGO.transform.SetParent(root.transform);
        var cctext = textGO.AddComponent<CCText>();
        cctext.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        cctext.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        cctext.Width = PopupConfiguration.UnlockedEnvironmentParams().textBoxWidth;

        var textStr = text;

        // SetUpTextBox receives the text and the configured material; positioning and scaling are
        // done afterwards on the transform.
        SetUpTextBox(cctext, textStr, PopupConfiguration.UnlockedEnvironmentParams().textMaterial);
        
        textGO.transform.localPosition = new Vector3(offset.x, offset.y, -0.1f);
        textGO.transform.localScale = new Vector3(size, size, 1);
    }

    /// <summary>
    /// The badge text is a child of the icon, so its scale multiplies with saleSize. For example,
    /// saleSize 2 and saleTextScale 0.5 give an on-screen text scale of 1.
    /// </summary>
    private static void CreateSale(Transform parent, int percentage)
    {
        var saleObj = new GameObject("Sale");
        saleObj.transform.SetParent(parent);
        
        var iconObj = new GameObject("Icon");
        iconObj.transform.SetParent(saleObj.transform);
        var renderer = iconObj.AddComponent<SpriteRenderer>();
        renderer.sprite = PopupConfiguration.UnlockedEnvironmentParams().saleIcon;
        iconObj.transform.localScale = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().saleSize, 
            PopupConfiguration.UnlockedEnvironmentParams().saleSize, 1f);
        
        var textObj = new GameObject("text");
        textObj.transform.SetParent(iconObj.transform);
        var cctext = textObj.AddComponent<CCText>();
        // The percentage is written as given, for example 15 becomes "15%".
        cctext.Text = percentage + "%";
        BitmapManager.SetupMaterial(cctext, PopupConfiguration.UnlockedEnvironmentParams().saleTextMaterial);
        textObj.transform.Rotate(new Vector3(0,0,PopupConfiguration.UnlockedEnvironmentParams().saleTextRotation));
        textObj.transform.localPosition = new Vector3(
            PopupConfiguration.UnlockedEnvironmentParams().saleTextOffset.x,
            PopupConfiguration.UnlockedEnvironmentParams().saleTextOffset.y, -0.1f);
        textObj.transform.localScale = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().saleTextScale, 
            PopupConfiguration.UnlockedEnvironmentParams().saleTextScale, 1f);

        
        // Only the outer Sale object is offset; the icon stays at its local origin.
        saleObj.transform.localPosition = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().saleOffset.x, PopupConfiguration.UnlockedEnvironmentParams().saleOffset.y, -0.1f);
    }

    private static void CreateSpeechBubble(Transform parent, string text)
    {

        var speechBubbleObj = new GameObject("SpeechBubble");
        speechBubbleObj.transform.SetParent(parent);
        
        // The bubble uses a fixed border of 0.3 rather than a config value.
        var background= new StretchBox(PopupConfiguration.UnlockedEnvironmentParams().speechBubbleSize.x,
            PopupConfiguration.UnlockedEnvironmentParams().speechBubbleSize.y,
            0.3f, 
            PopupConfiguration.UnlockedEnvironmentParams().speechBubbleSprite,
            PopupConfiguration.UnlockedEnvironmentParams().speechBubbleMaterial);
        background.gameObject.transform.SetParent(speechBubbleObj.transform);
        background.gameObject.transform.localPosition = new Vector3(
            PopupConfiguration.UnlockedEnvironmentParams().speechBubbleOffset.x, 
            PopupConfiguration.UnlockedEnvironmentParams().speechBubbleOffset.y, -0.3f);

        var beginObj = new GameObject("Begin");
        beginObj.transform.SetParent(background.gameObject.transform);
        var beginRenderer = beginObj.AddComponent<SpriteRenderer>();
        beginRenderer.sprite = PopupConfiguration.UnlockedEnvironmentParams().speechBubbleBeginSprite;
        beginObj.transform.localScale = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().speechBubbleBeginSize.x, PopupConfiguration.UnlockedEnvironmentParams().speechBubbleBeginSize.y, 1f);
        beginObj.transform.localPosition = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().speechBubbleBeginOffset.x, PopupConfiguration.UnlockedEnvironmentParams().speechBubbleBeginOffset.y, -0.1f);
        
        var textObj = new GameObject("Text");
        textObj.transform.SetParent(background.gameObject.transform);
        var cctext = textObj.AddComponent<CCText>();
        
        cctext.Width = PopupConfiguration.UnlockedEnvironmentParams().speechBubbleTextWidth;
        cctext.Text = text;
        cctext.Alignment = CCText.AlignmentMode.Center;
        // Word wrap is off, so the name stays on one line; FitTextBoxInSpace then gets the bubble
        // text width and bubble height as its bounds.
        cctext.WordWrap = false;
        cctext.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        cctext.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        BitmapManager.SetupMaterial(cctext, PopupConfiguration.UnlockedEnvironmentParams().speechBubbleTextMaterial);
        
        textObj.transform.localScale = new Vector3(PopupConfiguration.UnlockedEnvironmentParams().speechBubbleTextScale, 
            PopupConfiguration.UnlockedEnvironmentParams().speechBubbleTextScale, 1f);
        
        textObj.transform.localPosition = new Vector3(
            PopupConfiguration.UnlockedEnvironmentParams().speechBubbleTextOffset.x, 
            PopupConfiguration.UnlockedEnvironmentParams().speechBubbleTextOffset.y, -0.2f);

        
        
        FitTextBoxInSpace(cctext, PopupConfiguration.UnlockedEnvironmentParams().speechBubbleTextWidth, 
            PopupConfiguration.UnlockedEnvironmentParams().speechBubbleSize.y);
    }
    
    /// <summary>
    /// The image is created without a parent; Create parents it afterwards.
    /// </summary>
    private static GameObject CreateImage(Sprite sprite)
    {
        var obj = new GameObject("sprite");
        var renderer = obj.AddComponent<SpriteRenderer>();
        renderer.sprite = sprite;
        // The Vector2 converts to a Vector3 with z 0, so the z scale becomes 0.
        obj.transform.localScale = new Vector2(PopupConfiguration.UnlockedEnvironmentParams().spriteSize, PopupConfiguration.UnlockedEnvironmentParams().spriteSize);
        obj.transform.localPosition = new Vector3(
            PopupConfiguration.UnlockedEnvironmentParams().spriteOffset.x, 
            PopupConfiguration.UnlockedEnvironmentParams().spriteOffset.y, 
            -0.1f);

        return obj;
    }

    /// <summary>
    /// The button's size and offset are applied to an outer root, so BasicButton's own layout stays
    /// unchanged beneath it.
    /// </summary>
    private static void CreateButton(string name, Transform parent, Sprite sprite, float size, 
        Vector2 offset, ButtonInputHandler.InputEndDelegate callback)
    {
        var buttonRoot = new GameObject("Btn_" + name);
        buttonRoot.transform.SetParent(parent);
        
        BasicButton.CreateButton(name, sprite, callback, buttonRoot.transform, 12000f, true,FONT_SIZE_TEXT);
        // A two-argument Vector3 leaves z at 0, so the z scale is 0 here as well.
        buttonRoot.transform.localScale = new Vector3(size, size);
        buttonRoot.transform.localPosition = new Vector3(offset.x, offset.y, -0.1f);
    }

    /// <summary>
    /// StopTimeScale is called here, before anything is built, and is paired with RestartTimeScale
    /// in ClosePopup.
    /// </summary>
    private static GameObject CreateBackgroundWithHeadline(Vector2 size, string headline, float border, float headlineOffset)
    {
        StopTimeScale();

        var popup = new GameObject("Popup_UnlockedEnvironment");

        var headlineText = new GameObject("Headline");
        headlineText.transform.SetParent(popup.transform);
        var cctext = headlineText.AddComponent<CCText>();
        cctext.Text = headline;
        // The text box width is divided by the 0.18 scale set below, so it spans size.x in world
        // units. For example, size.x 4 gives a width of about 22.2 text units.
        cctext.Width = size.x * 1 / 0.18f;
        cctext.Alignment = CCText.AlignmentMode.Center;
        cctext.transform.position = new Vector3(size.x * 0.5f, size.y - size.y * FONT_SIZE_TEXT, -0.1f);

        BitmapManager.SetupMaterial(cctext,PopupConfiguration.UnlockedEnvironmentParams().headlineMaterial);

        headlineText.transform.localScale = new Vector3(0.18f, 0.18f, 1f);

        var requiredWidth = size.x * 0.8f;
        // The headline is fitted into 80% of the popup width and 18% of its height before its
        // final position is set.
        FitTextBoxInSpace(cctext, requiredWidth, size.y * 0.18f, 1);

        // The left edge leaves equal margins for the 80% width. For example, size.x 4 gives a
        // required width of 3.2 and x = 0.4, with the top at 95% of the height.
        headlineText.transform.position = new Vector3((size.x - requiredWidth) / 2f, size.y - size.y * 0.05f, -0.075f);

        // The background is built at the popup's size and sits at local z 0, behind the tinted
        // front box at -0.02 and the headline at -0.075.
        var background = new StretchBox(size.x, size.y, border, 
            PopupConfiguration.UnlockedEnvironmentParams().backgroundBack, PopupConfiguration.PopupBackgroundMaterial());

        background.gameObject.transform.parent = popup.transform;
        background.gameObject.layer = popup.gameObject.layer;
        
        var backgroundInside = new StretchBox(size.x, size.y, border,
            PopupConfiguration.UnlockedEnvironmentParams().backgroundFront, PopupConfiguration.PopupBackgroundMaterial());
        backgroundInside.gameObject.transform.parent = popup.transform;
        backgroundInside.gameObject.transform.localPosition = new Vector3(0, 0, -0.02f);
        backgroundInside.gameObject.layer = popup.gameObject.layer;
        // The front box gets a fixed opaque colour instead of a config value.
        backgroundInside.SetColor(new Color(240 / 255f, 239 / 255f, 190 / 255f, 255 / 255f));

        return popup;
    }
    
    /// <summary>
    /// Clears the can-be-hidden block set in Create, calls RestartTimeScale to pair with the
    /// StopTimeScale call, then removes this popup's GameObject through RemovePopup.
    /// </summary>
    public override void ClosePopup()
    {
        GlobalGameObjects.ResourceDisplay.SetResourceCanBeHidden(Resource.HappyStars, true);
        RestartTimeScale();
        RemovePopup(gameObject);
    }
}
