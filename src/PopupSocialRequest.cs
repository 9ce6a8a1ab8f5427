/*
 * Builds a modal popup in which the player chooses how many of four resources (HappyStars, Wool,
 * Wood, Petal) to ask for, then sends those amounts as a Request. Create pauses time, fills the
 * amount and maximum dictionaries, builds the headline background, one picker per resource and the
 * OK/Cancel buttons, then centres the popup and moves it to the UI layer. Each picker's plus and
 * minus buttons call OnIncrease or OnDecrease. These change the byte amount, then refresh the
 * button sprites, the number texts and the OK button's saturation. Both OK and Cancel end in
 * ClosePopup, which undoes the time pause.
 */
using UnityEngine;
using System.Collections.Generic;

using galrerel;


public class PopupSocialRequest : Popup
{
    /// <summary>
    /// Layout and sprite settings for the popup, read through
    /// PopupConfiguration.SocialRequestConfig(). Button, icon, bar and text offsets are local to
    /// each picker; the Position entries place each picker inside the popup.
    /// </summary>
    [System.Serializable]
    public class PopupSocialRequestConfig
    {
        public Texture2D        Icon;

        [Header("Stretch box")]
        public Sprite           stretchBoxSprite;
        public Material         stretchBoxMaterial;

        [Header("Buttons")]
        public Sprite           increaseEnabled;
        /// <summary>
        /// Shown on a picker's increase button once its amount reaches that resource's entry in
        /// mResourceMaxima.
        /// </summary>
        public Sprite           increadeDisabled;
        public Sprite           decreaseEnabled;
        public Sprite           decreaseDisabled;

        public float buttonSize;
        public Vector2 decreaseOffset;
        public Vector2 increaseOffset;

        [Header("Icon")]
        public float            iconSize; 
        public Vector2          iconOffset;

        [Header("Bar")]
        public Vector2          barSize;
        public Vector2          barOffset;

        [Header("Text")]
        public Vector2          textSize;
        public Vector2          textOffset;

        [Header("Position")]
        public ResourceConfig happyStarConfig;
        public ResourceConfig woolConfig;
        public ResourceConfig woodConfig;
        public ResourceConfig petalConfig;

        [Header("Navigation")]
        public Sprite OkButton;
        public Sprite CancelButton;

        public float navigationButtonSize;
        public Vector2 okButtonOffset;
        public Vector2 cancelButtonOffset;
    }

    [System.Serializable]
    public class ResourceConfig
    {
        public Vector3 position;
    }

    /// <summary>
    /// Per resource, the larger of the starting amount and ResourceManager.ResourceMax. It decides
    /// only which increase sprite is shown. OnIncrease checks ResourceMax directly, so with a start
    /// of 5 and a ResourceMax of 3 this holds 5: the button looks disabled at 5, and a press
    /// changes nothing.
    /// </summary>
    private Dictionary<Resource, int>                   mResourceMaxima;
    /// <summary>
    /// Current chosen amount per resource. As a byte it can never go below 0; OnDecrease stops at 0
    /// so it cannot wrap round to 255.
    /// </summary>
    private Dictionary<Resource, byte>                  mAmounts;

    /// <summary>
    /// SpriteRenderers of the per-resource buttons, whose sprites UpdateButtonSprites swaps between
    /// enabled and disabled.
    /// </summary>
    private Dictionary<Resource, SpriteRenderer>        mDecreaseButtons;
    private Dictionary<Resource, SpriteRenderer>        mIncreaseButtons;
    private Dictionary<Resource, TextComponents>        mTexts;

    /// <summary>
    /// Stays null while the pickers are built, because they come before the OK button in Create.
    /// UpdateAcceptButton relies on that null check during those calls.
    /// </summary>
    private GameObject  mAcceptButton;

    [System.Serializable]
    public class TextComponents
    {
        public CCText               Main;
        public CCText               Shadow;
    }

    // PUBLIC FACTORY -----------------------------------------------------------

    public static Popup Create( PopupQueue.PopupSocialRequestParameters param )
    {
        // Paired with Popup.RestartTimeScale in ClosePopup. Every way out of the popup must go
        // through ClosePopup, or time stays stopped.
        Popup.StopTimeScale();

        int cameraLayer = LayerID.UI;
        GameObject resultPopup = new GameObject( "PopupRoot" );
        PopupSocialRequest result = resultPopup.AddComponent<PopupSocialRequest>();
        result.mPauseGame = param.ShouldPause;
        // All four dictionaries use ResourceComparer and are keyed by the same four resources.
        // Later lookups with any other Resource would throw.
        result.mAmounts = new Dictionary<Resource, byte>( 4, new ResourceComparer() );
        result.mAmounts.Add( Resource.HappyStars, param.happyStarAmount );
        result.mAmounts.Add( Resource.Wool, param.woolAmount );
        result.mAmounts.Add( Resource.Wood, param.woodAmount );
        result.mAmounts.Add( Resource.Petal, param.petalAmount );

        Resource[] resources = new Resource[] {
            Resource.HappyStars, 
            Resource.Wool, 
            Resource.Wood, 
            Resource.Petal, 
        };

        result.mResourceMaxima = new Dictionary<Resource, int>( 4, new ResourceComparer() );
        foreach( Resource res in resources )
        {
            // mAmounts holds bytes, which widen to int for Mathf.Max. A starting amount of 7
            // against a ResourceMax of 5 gives a maximum of 7, so the increase sprite still starts
            // out disabled.
            result.mResourceMaxima.Add( res, Mathf.Max( result.mAmounts[res], GlobalGameObjects.ResourceManager.ResourceMax[res] ) );
        }

        result.mIncreaseButtons = new Dictionary<Resource, SpriteRenderer>( new ResourceComparer() );
        result.mDecreaseButtons = new Dictionary<Resource, SpriteRenderer>( new ResourceComparer() );
        result.mTexts = new Dictionary<Resource, TextComponents>( new ResourceComparer() );

        // The 2.0 x 1.1 size must match the centring offsets further down, which repeat the same
        // numbers.
        result.CreateBackgroundWithText( new Vector2( 2.0f, 1.1f ),
        galrerel.Language.Get( "T_GIFTS_ASK_HEADLINE" ), 0.5f, 0.15125f, 0.0825f );

        // The pickers need mAmounts, mResourceMaxima and the three empty widget dictionaries to
        // exist already, since they add to them and read them at once.
        result.CreateResourcePicker( Resource.HappyStars, param.happyStarAmount, PopupConfiguration.SocialRequestConfig(), PopupConfiguration.SocialRequestConfig().happyStarConfig );
        result.CreateResourcePicker( Resource.Wool, param.woolAmount, PopupConfiguration.SocialRequestConfig(), PopupConfiguration.SocialRequestConfig().woolConfig );
        result.CreateResourcePicker( Resource.Wood, param.woodAmount, PopupConfiguration.SocialRequestConfig(), PopupConfiguration.SocialRequestConfig().woodConfig );
        result.CreateResourcePicker( Resource.Petal, param.petalAmount, PopupConfiguration.SocialRequestConfig(), PopupConfiguration.SocialRequestConfig().petalConfig );

        GameObject go = new GameObject( "Ok" );
        go.transform.SetParent( resultPopup.transform );
        // Clicks on OK go to OnOk, which re-checks the amounts itself. The button stays clickable
        // even while it is drawn grey.
        result.mAcceptButton = BasicButton.CreateButton( "ok", PopupConfiguration.SocialRequestConfig().OkButton, result.OnOk, go.transform, 12000f );
        go.transform.localScale = new Vector2( PopupConfiguration.SocialRequestConfig().navigationButtonSize, 
                                               PopupConfiguration.SocialRequestConfig().navigationButtonSize );
        go.transform.localPosition = new Vector3( PopupConfiguration.SocialRequestConfig().okButtonOffset.x, PopupConfiguration.SocialRequestConfig().okButtonOffset.y, -2.0f );
        // Swaps in the Desaturate shader so that UpdateAcceptButton can grey the button through
        // its Saturation property.
        result.mAcceptButton.GetComponent<Renderer>().material.shader = ShaderID.Desaturate;

        go = new GameObject( "Cancel" );
        go.transform.SetParent( resultPopup.transform );
        GameObject cancelButton = BasicButton.CreateButton( "cancel", PopupConfiguration.SocialRequestConfig().CancelButton, result.OnCancel, go.transform, 12000f );
        go.transform.localScale = new Vector2( PopupConfiguration.SocialRequestConfig().navigationButtonSize, 
                                               PopupConfiguration.SocialRequestConfig().navigationButtonSize );
        go.transform.localPosition = new Vector3( PopupConfiguration.SocialRequestConfig().cancelButtonOffset.x, 
                                                  PopupConfiguration.SocialRequestConfig().cancelButtonOffset.y, -2.0f );
        // The first call that finds mAcceptButton set. If all four starting amounts are 0, OK
        // starts greyed out.
        result.UpdateAcceptButton();

        // Center
        Vector3 pos = GlobalGameObjects.UICamera.ScreenToWorldPoint( 
        new Vector3( Screen.width * 0.5f, 
                     (Screen.height - Config.GetAdHeight(true)) * 0.5f, 1f ) );
        // The content is laid out from the root's origin up to (2.0, 1.1). Subtracting half of
        // each side moves its middle onto the point taken from the middle of the screen width and
        // of the height above the ad area.
        pos.x -= new Vector2( 2.0f, 1.1f ).x * 0.5f;
        pos.y -= new Vector2( 2.0f, 1.1f ).y * 0.5f;
        resultPopup.transform.position = pos;

        // GetComponentsInChildren includes the root itself. Runs last so every object created
        // above ends up on the UI camera's layer.
        foreach (Transform child in resultPopup.GetComponentsInChildren<Transform>()) {
            child.gameObject.layer = cameraLayer;
        }

        return result;
    }

    public override void ClosePopup()
    {
        // Releases the pause taken in Create before the popup object is removed.
        Popup.RestartTimeScale();
        RemovePopup( gameObject );
    }

    // CREATION -----------------------------------------------------------------

    private GameObject CreateBackgroundWithText( Vector2 size, string headline, float border,
                                                float headlineHeight, float headlineOffset )
    {
        // Everything built here hangs under this root, which is attached to the popup only at the
        // end.
        GameObject root = new GameObject( "Background" );
        GameObject background = CreateBackground( size, border );
        background.transform.parent = root.transform;

        GameObject carrier = new GameObject( "TextboxCarrier" );
        CCText headlineText = carrier.AddComponent<CCText>();
        headlineText.transform.parent = root.transform;
        headlineText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        headlineText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;

        SetUpTextBox( headlineText, headline, GlobalGameObjects.PopupProvider.materialChallengeTitle );
        // Available width is (background width x headline share - border) x 1.2, with 0.15 passed
        // as the last fitting argument.
        FitTextBoxInSpace( headlineText, 
                          ( size.x * PopupConfiguration.HeadlineWidthPercentage() - border) * 1.2f,
                          headlineHeight,
                          0.15f );

        // With the values from Create, the headline's y is 1.1 - 0.15125/2 - 0.0825 = 0.941875. It
        // is centred at x = 1.0 and sits just in front of the background at z -0.05.
        headlineText.gameObject.transform.localPosition = new Vector3( size.x / 2.0f, size.y - headlineHeight * 0.5f - headlineOffset, -0.05f );

        // background textbox
        Helper.CreateTextShadow( headlineText.gameObject, GlobalGameObjects.PopupProvider.materialBackground, new Vector2( 0.0f, -0.015f ), 0.0f, new Color( 0.133f, 0.314f, 0.455f, 1.0f ) );

        // shadow
        GameObject shadow = Helper.CreateTextShadow( headlineText.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2( 0.0f, -0.03f ), 0.0f );
        // Pushes the dark shadow 0.01 further along z than the coloured backing copy, so it draws
        // behind both that copy and the headline.
        shadow.transform.Translate( 0.0f, 0.0f, 0.01f );

        // finish him!
        root.transform.parent = this.transform;

        return root;
    }

    /// <summary>
    /// Builds one picker under its own GameObject named after the resource: a coloured bar, minus
    /// and plus buttons, the resource icon and a number label. It registers the buttons and label
    /// in the per-resource dictionaries and sets their first state from mAmounts.
    /// </summary>
    private void CreateResourcePicker(Resource resource, int amount, PopupSocialRequestConfig config, ResourceConfig resConf)
    {
        ResourceDisplay.ResourceGraphics graphics = GlobalGameObjects.ResourceDisplay.GetGraphicsForResource( resource );

        GameObject picker = new GameObject( System.Enum.GetName( typeof( Resource ), resource ) );
        // A bar in the resource's background colour, plus a second box of the same size at its
        // centre as a child.
        StretchBox box = new StretchBox( config.barSize.x, config.barSize.y, 0.3f, config.stretchBoxSprite, config.stretchBoxMaterial );
        box.gameObject.transform.SetParent( picker.transform );
        box.gameObject.transform.localPosition = config.barOffset;
        box.SetColor( graphics.backgroundColor );

        StretchBox fill = new StretchBox( config.barSize.x, config.barSize.y, 0.25f, config.stretchBoxSprite, config.stretchBoxMaterial );
        fill.gameObject.transform.parent = box.gameObject.transform;
        fill.gameObject.transform.localPosition = Constant.Vector3.zero;

        // BUTTON Increase
        GameObject increase = new GameObject( "Increase" );
        increase.transform.SetParent( picker.transform );

        // The anonymous method captures this call's resource, so each picker's button changes only
        // its own entry.
        GameObject incBtn = BasicButton.CreateButton( "increase", config.increaseEnabled, delegate { OnIncrease( resource ); }, increase.transform, 12000f );
        increase.transform.localScale = new Vector2( config.buttonSize, config.buttonSize );
        increase.transform.localPosition = new Vector3( config.increaseOffset.x, config.increaseOffset.y, -2.0f );
        // Must be registered before UpdateButtonSprites runs below, which indexes both button
        // dictionaries.
        mIncreaseButtons.Add( resource, incBtn.GetComponent<SpriteRenderer>() );

        // LongPress
        LongPressable c = incBtn.AddComponent<LongPressable>();
        // Long-press start and end only reach the logging handlers; the amount changes by one step
        // per click.
        c.callbackSuccess += ( Vector3 pos ) => { this.OnLongPressStarted( true, resource ); };
        c.callbackInputEnd += () => { this.OnLongPressEnded( true, resource ); };

        // BUTTON decrease
        GameObject decrease = new GameObject( "Decrease" );
        decrease.transform.SetParent( picker.transform );

        GameObject decBtn = BasicButton.CreateButton( "decrease", config.decreaseEnabled, delegate { OnDecrease( resource ); }, decrease.transform, 12000f );
        decrease.transform.localScale = new Vector2( config.buttonSize, config.buttonSize );
        decrease.transform.localPosition = new Vector3( config.decreaseOffset.x, config.decreaseOffset.y, -2.0f );
        mDecreaseButtons.Add( resource, decBtn.GetComponent<SpriteRenderer>() );

        // LongPress
        c = decBtn.AddComponent<LongPressable>();
        c.callbackSuccess += ( Vector3 pos ) => { this.OnLongPressStarted( false, resource ); };
        c.callbackInputEnd += () => { this.OnLongPressEnded( false, resource ); };

        // Picks enabled or disabled sprites from the starting amount, for example a greyed minus
        // button when it is 0.
        UpdateButtonSprites( resource );

        // ICON
        GameObject icon = new GameObject( "Icon" );
        icon.transform.SetParent( picker.transform );
        icon.transform.localPosition = new Vector3( config.iconOffset.x, config.iconOffset.y, -2.0f );
        icon.transform.localScale = new Vector2( config.iconSize, config.iconSize );

        var sRenderer = icon.AddComponent<SpriteRenderer>();
        sRenderer.sprite = graphics.IconWithshadow;

        // TEXT
        GameObject textObj = new GameObject( "CCText" );
        CCText ccText = textObj.AddComponent<CCText>();
        // The label is sized with the three-digit string "100". UpdateText then replaces it with
        // the real amount.
        SetUpTextBox( ccText, "100", graphics.displayMaterial, false );
        FitTextBoxInSpace( ccText, config.textSize.x, config.textSize.y, 1.0f );
        textObj.transform.SetParent(picker.transform);
        textObj.transform.localPosition = new Vector3( config.textOffset.x, config.textOffset.y, -2.0f );

        // The outline copy sits 0.001 right and down and is parented to the label, so it moves
        // with it.
        GameObject textShad = Helper.CreateTextShadow( textObj, graphics.displayShadowMaterial, new Vector2( 0.001f, -0.001f ), -0.001f, graphics.outlineColor );
        textShad.transform.SetParent( textObj.transform );

        mTexts.Add( resource, 
            new TextComponents(){ Main = ccText, Shadow = textShad.GetComponent<CCText>() } );
        UpdateText( resource );

        // FINSIH
        picker.transform.SetParent( base.gameObject.transform );
        // Placed only after all children exist, so the offsets above stay relative to the picker.
        picker.transform.localPosition = resConf.position;
    }

    private void UpdateButtonSprites( Resource r )
    {
        // For a byte, <= 0 only matches 0.
        if( mAmounts[r] <= 0 )
        {
            mDecreaseButtons[r].sprite = PopupConfiguration.SocialRequestConfig().decreaseDisabled;
        }
        else
        {
            mDecreaseButtons[r].sprite = PopupConfiguration.SocialRequestConfig().decreaseEnabled;
        }

        // Compared against mResourceMaxima, not ResourceManager.ResourceMax, which OnIncrease
        // uses.
        if( mAmounts[r] >= mResourceMaxima[r] )
        {
            mIncreaseButtons[r].sprite = PopupConfiguration.SocialRequestConfig().increadeDisabled;
        }
        else
        {
            mIncreaseButtons[r].sprite = PopupConfiguration.SocialRequestConfig().increaseEnabled;
        }
    }

    private void UpdateAcceptButton()
    {
        if( mAcceptButton == null ) return;

        // Drawn grey only when nothing at all is requested; one non-zero amount restores full
        // colour.
        if( mAmounts[Resource.HappyStars] == 0 && mAmounts[Resource.Wool] == 0 &&
            mAmounts[Resource.Wood] == 0 && mAmounts[Resource.Petal] == 0 )
        {
            mAcceptButton.GetComponent<Renderer>().material.SetFloat( ShaderID.Saturation, 0.0f );
        }
        else
        {
            mAcceptButton.GetComponent<Renderer>().material.SetFloat( ShaderID.Saturation, 1.0f );
        }
    }

    private void UpdateText( Resource r )
    {
        // Concatenating onto string.Empty turns the byte into its decimal text, so 12 becomes
        // "12".
        mTexts[r].Main.Text = string.Empty + mAmounts[r];
        mTexts[r].Shadow.Text = string.Empty + mAmounts[r];

        // Each text refresh also re-evaluates the OK button, so OnIncrease and OnDecrease need no
        // separate call.
        UpdateAcceptButton();
    }

    private void OnOk()
    {
        // Same all-zero test as UpdateAcceptButton. A click on the grey button returns here and
        // leaves the popup open.
        if( mAmounts[Resource.HappyStars] == 0 && mAmounts[Resource.Wool] == 0 &&
            mAmounts[Resource.Wood] == 0 && mAmounts[Resource.Petal] == 0 )
        {
            return;
        }

        // Sends the four chosen amounts together with the configured Icon, then closes, which also
        // restarts time.
        Request request = new Request( mAmounts[Resource.HappyStars], mAmounts[Resource.Wool], mAmounts[Resource.Wood], mAmounts[Resource.Petal] );
        RequestManager.Send( request, PopupConfiguration.SocialRequestConfig().Icon );

        ClosePopup();
    }

    private void OnLongPressStarted( bool increase, Resource r )
    {
        // Long presses only write this log line; they do not change any amount.
        Debug.Log( "Longpress started (" + r + ", " + (increase ? "Increase" : "Decrease" ) + ")" );
    }

    private void OnLongPressEnded( bool increase, Resource r )
    {
        Debug.Log( "Longpress stopped (" + r + ", " + (increase ? "Increase" : "Decrease" ) + ")" );
    }
    
    private void OnCancel()
    {
        ClosePopup();
    }

    private void OnIncrease( Resource r )
    {
        // Allows steps only while the amount is below the live ResourceMax. At ResourceMax 3,
        // presses go 0, 1, 2, 3 and then stop.
        if( mAmounts[r] < GlobalGameObjects.ResourceManager.ResourceMax[r] )
        {
            mAmounts[r]++;
        }

        // Refreshes even when nothing changed, so the sprites and text always match mAmounts.
        UpdateButtonSprites( r );
        UpdateText( r );
    }

    private void OnDecrease( Resource r )
    {
        if( mAmounts[r] > 0 )
        {
            mAmounts[r]--;
        }

        UpdateButtonSprites( r );
        UpdateText( r );
    }
}
