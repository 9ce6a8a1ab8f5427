/*
 * Builds and drives a modal help board that pages through tutorial topics, each pairing an
 * animation name with a description text. Create fills the static topic table and array, then
 * builds the board, three reusable slides and the confirm and arrow buttons. The slides sit in a
 * three-node linked list whose current node is the visible middle slide. Arrow presses and gamepad
 * triggers advance that node, move the far slide to the opposite side and tween all three so the
 * ring rotates, while the topic index wraps around the topic count. All board state is static, so
 * each Create rebuilds it and the instance methods act on whatever the latest Create set up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Bundles the parts of one slide so they are moved and updated together: its root object,
/// description text and background, the animator that plays the topic animation, and the
/// page-number text. The properties can only be set in the constructor.
/// </summary>
public class SlideObject
{
    public GameObject gameobject { get; private set; }
    public CCText text { get; private set; }
	public StretchBox background { get; private set; }
    
    public Animator animator { get; private set; }
	public CCText page { get; private set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="SlideObject"/> class.
    /// </summary>
    public SlideObject(GameObject go, CCText cct, StretchBox sb, Animator an, CCText num)
    {
        gameobject = go;
        text = cct;
        background = sb;
        animator = an;
		page = num;
    }
}

/// <summary>
/// Implements IGamepadTriggerHandler so the left and right gamepad triggers page through topics the
/// same way the arrow buttons do.
/// </summary>
[PopupHandleGamepadTrigger]
public class PopupHelpBoard : Popup, IGamepadTriggerHandler
{

	/// <summary>
	/// Fraction of a box's height that the description and page texts may fill; the code applies it
	/// to heights, so a 0.2 high background allows 0.16.
	/// </summary>
	const float DEFAULT_CLIPPING_WIDTH = 0.8f;
	const float DEFAULT_CLIPPING_HEIGHT = 0.5f;
	
    /// <summary>
    /// Seconds each arrow-triggered slide tween lasts; ResetPosition uses its own 0.5 seconds.
    /// </summary>
    private float duration = 0.75f;
	    
    /// <summary>
    /// Read from TutorialAnimationData in Init; Update passes them the board's world-to-local
    /// matrix every frame.
    /// </summary>
    private Material mAnimationMaterial;
    private Material mTextMaterial;
	/// <summary>
	/// Material of the page-counter text, which Update gives the page background's matrix.
	/// </summary>
	private Material mPageNumberMaterial;
	/// <summary>
	/// Copied from the parameters and passed to the settings menu when the popup closes.
	/// </summary>
	private bool isMainMenu = false;

    /// <summary>
    /// Shared board parts created in CreateBackgroundWithText; because they are static, each new
    /// board overwrites them.
    /// </summary>
    static private StretchBox mPageBackground = null;
    static private GameObject mFrame;
    static private BoxCollider mCollider;
    static private InputHandler iHandler;
	/// <summary>
	/// Maps animation name to description text for each topic; topicArray holds the same pairs so
	/// that a page index can select one. Both are rebuilt on every Create.
	/// </summary>
	static private Dictionary<string, string> mTopics;
	static private KeyValuePair<string, string>[] topicArray;
	static private GameObject[] pageNumbers;
    
    /// <summary>
    /// The three slide instances reused for every topic, in creation order; Move picks each slide's
    /// tween from its current x position, not from this index.
    /// </summary>
    static private SlideObject[] mSlides;

    /// <summary>
    /// One tween per slide, keyed by the slide; TweensActive checks all of them so that moves
    /// cannot overlap.
    /// </summary>
    static private Dictionary<SlideObject, TweenComponent> mTweens;

    /// <summary>
    /// Node of the slide currently in the middle. SetDescription, SetAnimation and UpdatePageNumber
    /// all write to this slide, so it must be advanced before they run.
    /// </summary>
    static private LinkedListNode<SlideObject> mLinkedCurrent;
    static private LinkedList<SlideObject> mLinkedList;

    /// <summary>
    /// Zero-based index into topicArray of the topic on screen; it changes only in UpdatePopup and
    /// is reset to 0 whenever a board is built.
    /// </summary>
    static private int current = 0;

    /// <summary>
    /// Creates the popup based on the popup parameters, together with the paramter fields which are
    /// set with the corresponding tutorial animations and description.
    /// </summary>
    /// <returns>The created popup.</returns>
    /// <param name="parameters">The popup parameters for the HelpBoard.</param>
    public static Popup Create(PopupQueue.PopupHelpBoardParameters parameters)
    {
        // Time is stopped before anything is built when the parameters ask for a paused game.
        if (parameters.ShouldPause)
        {
            Popup.StopTimeScale();
        }

        // Must exist before CreateBackgroundWithText, which registers each slide's tween here and
        // reads mTopics.Count for the page labels.
        mTweens = new Dictionary<SlideObject, TweenComponent>();
        mTopics = new Dictionary<string, string>();
        
		// The gamepad topic is added only if a gamepad is active at creation, which makes it page
		// 1 and raises the topic count, and so the N in every page label, from 25 to 26.
		if(GamePadController.GetActiveGamePads().Count > 0){
			mTopics.Add("tut_gamepad", "T_TUTORIAL_GAMEPAD");
		}
		// The key is the animator state name played by SetAnimation and the value is the
		// description text passed to SetUpTextBox. Dictionary.Add throws on a duplicate key, so
		// every key must stay unique.
		mTopics.Add("tut_emoticon_overview", "T_TUTORIAL_OVERVIEW");
		mTopics.Add("tut_feed_sheep", "T_TUTORIAL_EAT_04");
		mTopics.Add("tut_turn_sheep", "T_CHALLENGE_DESC_TURN_SHEEP_SINGLE");
		mTopics.Add("tut_throw_sheep", "T_TUTORIAL_THROW_02"); 
		mTopics.Add("tut_roll_sheep", "T_TUTORIAL_ROLL_02"); 
		mTopics.Add("tut_happystar", "T_TUTORIAL_DISRUPT_02"); 
		mTopics.Add("new_sheep", "T_TUTORIAL_SHOP_02"); 
		mTopics.Add("tut_longpress_item", "T_TUTORIAL_ITEM_01"); 
		
		mTopics.Add("tut_merge_clouds", "T_TUTORIAL_CLOUDS_02");
		mTopics.Add("tut_small_waterpuddle", "T_TUTORIAL_PUDDLE_SMALL_02"); 
		mTopics.Add("tut_big_waterpuddle", "T_TUTORIAL_PUDDLE_LARGE_03");
		mTopics.Add("tut_split_clouds", "T_TUTORIAL_CLOUDS_SPLIT_02"); 
		mTopics.Add("tut_use_scissor", "T_TUTORIAL_WOOL_02"); 
		mTopics.Add("tut_plant_flowers", "T_TUTORIAL_PLANT_FLOWERS_02");
		mTopics.Add("tut_partner","T_TUTORIAL_FLOWERS_04"); 
		mTopics.Add("tut_love", "T_TUTORIAL_FLOWERS_05");
		
		mTopics.Add("expand_meadow", "T_TUTORIAL_PASTURE_02");
		mTopics.Add("move_object","T_TUTORIAL_LONGPRESS_02"); 
		mTopics.Add("dark_cloud","T_TUTORIAL_THUNDER_02");
		mTopics.Add("thundercloud hits mushroom", "T_TUTORIAL_LIGHTNING_02");
		mTopics.Add("tut_longpress", "T_TUTORIAL_LONGPRESS_SHEEP_03"); 
		mTopics.Add("increase storage", "T_TUTORIAL_INCREASE_STORAGE_01");
		mTopics.Add("tut_trampolin", "T_TUTORIAL_TRAMPOLINE"); 
		mTopics.Add("tut_swing", "T_TUTORIAL_SWING_01");
		mTopics.Add("tut_seesaw", "T_TUTORIAL_SEESAW_01");
        
		// Copies the pairs into an array in the dictionary's enumeration order so a page index
		// selects a topic; topicArray.Length therefore equals mTopics.Count.
		int index = 0;
		topicArray = new KeyValuePair<string, string>[mTopics.Count];
		foreach (KeyValuePair<string, string> topic in mTopics)
		{
			topicArray[index] = topic;
			index++;
		}

        int layer = LayerID.UI;

        // Builds the board and slides and already shows topic 0, which is why topicArray has to be
        // filled first.
        GameObject root = CreateBackgroundWithText();
        root.layer = layer;

        // Add buttons
        PopupHelpBoard popup = root.AddComponent<PopupHelpBoard>();
        // Init must run after CreateBackgroundWithText because it reads TutorialAnimationData from
        // under root.
        popup.mPauseGame = parameters.ShouldPause;
        popup.GetButtons(root, parameters.ShouldPause, parameters.CallbackConfirm);
        popup.Init();
		popup.isMainMenu = parameters.isMainMenu;
		// The back-button callback gets the same confirm callback as the confirm button.
		popup.backbuttonCallback += parameters.CallbackConfirm;

        // Outside the main menu the ad height is taken off the screen before centring. With a
        // 1920-pixel screen and a 100-pixel ad, the centre sits at y = 910 pixels, at z = -3 in
        // the UI camera.
        float unavailableHeight = parameters.isMainMenu ? 0f : Config.GetAdHeight(true);
        Vector3 position = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, (Screen.height - unavailableHeight) * 0.5f, -3f));

        root.transform.position = position;

        // In the main menu the board keeps scale 1; otherwise it is scaled by the available screen
        // height.
        float popupScale = parameters.isMainMenu ? 1f : Config.GetAvailableScreenHeight(true);
        root.transform.localScale = Constant.Vector3.one * popupScale;

        // Runs after the buttons and slides exist, so every object under root ends up on the UI
        // layer.
        foreach (Transform child in root.GetComponentsInChildren<Transform>())
        {
            child.gameObject.layer = layer;
        }
        
        // Hides the two outer slides so only the middle one shows until an arrow press enables
        // them again for the slide tween.
        EnableSliders(false);

        GoogleAnalyticsHandler.LogView("HELP_POPUP");

        return popup;
    }

    /// <summary>
    /// Get the materials for the graphical representations of the tutorials
    /// </summary>
    public void Init()
    {
        // Passing true lets the search include inactive children; the first TutorialAnimationData
        // found supplies the sprite and text materials.
        TutorialAnimationData data = gameObject.GetComponentInChildren<TutorialAnimationData>(true);
        mAnimationMaterial = data.spriteMaterial;
        mTextMaterial = data.textMaterial;
		mPageNumberMaterial = BitmapManager.GetMaterial(PopupConfiguration.PageCounterMaterial());
    }
    
    /// <summary>
    /// Generate the frame and return as part of the popup
    /// </summary>
    /// <returns>GameObject that represents the background</returns>
    protected static GameObject CreateBackgroundWithText()
    {
        // Builds the board graphics and the three slides under a new root, stores the shared parts
        // in the static fields and shows topic 0 on the middle slide.
        GameObject root = new GameObject("Popup_HelpBoard");
        int tutorialLayer = LayerID.UI;
        float orthoSize = GlobalGameObjects.UICamera.orthographicSize;

        // Board object
        GameObject board = new GameObject("Board");
        board.layer = tutorialLayer;
        board.transform.parent = root.transform;
        board.transform.localPosition = new Vector3(0f, -0.025f, 0f);

        // Background by Frame
        mFrame = new GameObject("Frame");
        // The frame carries the board sprite, the touch collider, a ModularInputHandler and a
        // SwipeAreaModule. Its parent, the Board object, is the transform whose matrix Update
        // passes to the materials.
        mFrame.layer = tutorialLayer;
        mFrame.transform.localScale = Constant.Vector3.one * 0.3f;
        mFrame.transform.parent = board.transform;
        mFrame.transform.localPosition = new Vector3(0, 0, -1);

        SpriteRenderer rend = mFrame.AddComponent<SpriteRenderer>();
        rend.sprite = PopupConfiguration.TutorialBoard();

        mCollider = mFrame.AddComponent<BoxCollider>();
        // The collider keeps its x and z but is centred at y = 0.4 and made 6 units tall in the
        // frame's local space, which is scaled by 0.3.
        mCollider.center = new Vector3(mCollider.center.x, 0.4f, mCollider.center.z);
        mCollider.size = new Vector3(mCollider.size.x, 6f, mCollider.size.z);

        iHandler = mFrame.AddComponent<ModularInputHandler>();
        // Gamepad input is not offered to this handler.
        iHandler.offerToGamepad = false;

        mFrame.AddComponent<SwipeAreaModule>();
        
        // Board Representation
        GameObject frame = GameObject.CreatePrimitive(PrimitiveType.Quad);
        // A flat coloured quad, 1.5 by 1, placed behind the frame at z = 2, serves as the board
        // surface.
        frame.name = "Board";
        frame.layer = tutorialLayer;
        frame.transform.localScale = new Vector3(1.5f, 1f, 1f);
        frame.transform.parent = board.transform;
        frame.transform.localPosition = new Vector3(0, 0f, 2f);
        frame.GetComponent<Renderer>().material = PopupConfiguration.UnlitColorMaterial();
        frame.GetComponent<Renderer>().material.color = new Color(0.21176471f, 0.30196078f, 0.2f, 1.0f);
        
        // Background for Page counter
        mPageBackground = new StretchBox(0.32f * orthoSize, 0.13f, FONT_SIZE_TEXT, PopupConfiguration.PageCounter(), PopupConfiguration.PopupBackgroundMaterial(), true);
        mPageBackground.gameObject.transform.parent = board.transform;
        mPageBackground.gameObject.transform.localPosition = new Vector3(-0.15f * orthoSize, 0.49f, -2f);
        mPageBackground.gameObject.name = "Background";

        // The sliding objects
        mSlides = new SlideObject[3];
        GameObject allTopics = new GameObject("Topics");
        allTopics.transform.parent = root.transform;
        allTopics.transform.localPosition = Constant.Vector3.zero;

        // Slide i is placed at x = -4 + 4i, so slides 0, 1 and 2 start at -4, 0 and 4; Move
        // recognises slides by these x values.
        for (int i = 0; i < mSlides.Length; i++)
        {
            GameObject slideObject = new GameObject("Topic " + i);
            slideObject.transform.parent = allTopics.transform;
            slideObject.transform.localPosition = new Vector3(-4 + i * 4, 0, 0);

            // Add text
            GameObject desc = new GameObject("Description");
            CCText text = desc.AddComponent<CCText>();
            text.transform.parent = slideObject.transform;
            text.transform.localPosition = new Vector3(0f, 0.7f, -0.25f);

            // Add Background
            float height = 0.2f;
            // Each slide gets its own description background 2 × orthoSize wide; SetDescription
            // later moves and resizes it.
            StretchBox bg = new StretchBox(orthoSize * 2, height, 0.05f, PopupConfiguration.BoardDescriptionBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
            bg.gameObject.transform.parent = slideObject.transform;
            bg.gameObject.transform.localPosition = new Vector3(0f, 0.6f, -0.15f);
            bg.gameObject.name = "Background";

            GameObject pattern = PopupConfiguration.TutorialAnimationPrefab();
            // Each slide instantiates its own copy of the animation prefab, so the outgoing and
            // incoming slides can show different animations during a tween.
            GameObject animationRoot = UnityEngine.Object.Instantiate(pattern) as GameObject;
            animationRoot.name = "Animation";
            animationRoot.layer = tutorialLayer;
            animationRoot.transform.localScale = Constant.Vector3.one * 0.3f;
            animationRoot.transform.parent = slideObject.transform;
            animationRoot.transform.localPosition = new Vector3(0f, 0f, 1.5f);

            Animator anim = animationRoot.GetComponent<Animator>();
			
			// The initial labels read 0/N, 1/N and 2/N. Only the middle slide's 1/N is visible at
			// first, and it matches topic 0 in one-based form. UpdatePageNumber rewrites a slide's
			// label each time that slide becomes current.
			string number = i + "/" +  mTopics.Count;
			
			
			GameObject numbers = new GameObject("PageNumbers");
            numbers.transform.parent = slideObject.transform;
			GameObject numberdesc = new GameObject ("Description");
			CCText pageNumbers = numberdesc.AddComponent<CCText>();
			SetUpTextBox(pageNumbers, number, PopupConfiguration.PageCounterMaterial(), false);
            pageNumbers.LineHeight = 1.0f;
            pageNumbers.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
            FitTextBoxInSpace(pageNumbers, (0.3f * orthoSize), (0.096f), FONT_SIZE_TEXT);
			pageNumbers.transform.parent = numbers.transform;
			pageNumbers.transform.localPosition = new Vector3 (0.0075f, 0.075f, -1.05f);
            pageNumbers.transform.localScale = new Vector3(0.09f, 0.09f, 0.09f);
			numbers.transform.localPosition = new Vector3 (0f, 0.5075f, -2f);
			
			
            mSlides[i] = new SlideObject(slideObject, text, bg, anim, pageNumbers);
            // destroyOnFinish is false because the same tween component is reused for every move
            // of this slide.
            TweenComponent tween = slideObject.AddComponent<TweenComponent>();
			
			
            tween.destroyOnFinish = false;
            mTweens.Add(mSlides[i], tween);
        }

		

		
        // The node is kept so mLinkedCurrent can refer to it. Adding the other slides before and
        // after it gives the list order s0, s1, s2, matching left, middle and right.
        mLinkedCurrent = new LinkedListNode<SlideObject>(mSlides[1]);
        mLinkedList = new LinkedList<SlideObject>();
        mLinkedList.AddLast(mLinkedCurrent);
        mLinkedList.AddFirst(mSlides[0]);
        mLinkedList.AddLast(mSlides[2]);
        
        // With the middle slide current, topic 0 is set up before the popup appears.
        SetAnimation(0);
        SetDescription(0);
        current = 0;

        return root;
    }
    
    /// <summary>
    /// Generate the buttons.
    /// </summary>
    /// <param name="root">The root object for the popup, to which text editor can be generated</param>
    /// <param name="shouldPauseGame">If set to <c>true</c> should pause game.</param>
    /// <param name="buttonCallback">Callback when a button is pressed.</param>
    protected void GetButtons(GameObject root, bool shouldPauseGame, Action buttonCallback)
	{
        // Confirm closes the popup first and then runs the caller's callback, if there is one.
        ButtonInputHandler.InputEndDelegate callback = () => {
                ClosePopup();
                if (buttonCallback != null)
                    buttonCallback();
			return;
            };

        // Confirm Button
        GameObject buttonConfirm = BasicButton.CreateButton("ButtonConfirm", PopupConfiguration.ButtonBoardConfirm(), callback, root.transform, 13000, true, FONT_SIZE_TEXT);
        buttonConfirm.transform.parent = root.transform;
        buttonConfirm.transform.localPosition = new Vector3(0.46f, -0.55f, -1.7f);
        buttonConfirm.transform.localScale = Constant.Vector3.one * 0.3f;
        
        // The confirm button becomes the popup's default input handler.
        defaultInputHandler = buttonConfirm.GetComponent<InputHandler>();

        // Left Arrow Button
        GameObject buttonLeft = BasicButton.CreateButton("ButtonLeftArrow", PopupConfiguration.BoardArrowLeft(), ArrowLeft, root.transform, 13000, true, FONT_SIZE_TEXT);
        buttonLeft.transform.parent = root.transform;
        buttonLeft.transform.localPosition = new Vector3(-1.09f, -0.025f, -1.7f);
	    buttonLeft.transform.localScale = Constant.Vector3.one * 0.3f;

        // Right Arrow Button
        GameObject buttonRight = BasicButton.CreateButton("ButtonRightArrow", PopupConfiguration.BoardArrowRight(), ArrowRight, root.transform, 13000, true, FONT_SIZE_TEXT);
        buttonRight.transform.parent = root.transform;
        buttonRight.transform.localPosition = new Vector3(1.09f, -0.025f, -1.7f);
        buttonRight.transform.localScale = Constant.Vector3.one * 0.3f;

        // Shadow for button
        GameObject shadow = new GameObject("ButtonShadow");
        shadow.transform.parent = buttonConfirm.transform;
        shadow.transform.localPosition = new Vector3(-1.5f, 1.75f, 0.25f);
        shadow.transform.localScale = Constant.Vector3.one;
        SpriteRenderer rshadow = shadow.AddComponent<SpriteRenderer>();
        rshadow.sprite = PopupConfiguration.ButtonShadowRight();
    }
    
	/// <summary>
	/// Builds a standalone page counter reading 1/N with a description background, placed 0.85
	/// below the given root. Here orthoSize already holds 0.3 × the camera size, so the text may
	/// use 1.7 of it in width and 0.15 × 0.8 = 0.12 in height.
	/// </summary>
	protected static GameObject GetPageNumber(GameObject root){
		
		const float distanceToBorder = 0.15f;
		float orthoSize = 0.3f * GlobalGameObjects.UICamera.orthographicSize;
        string type = "1/" + mTopics.Count;
        
		GameObject numbers = new GameObject ("PageNumbers");
		numbers.transform.parent = root.transform;
		GameObject numberdesc = new GameObject ("Description");
		CCText pageNumbers = numberdesc.AddComponent<CCText>();
		SetUpTextBox(pageNumbers, type, GlobalGameObjects.PopupProvider.materialTutorialBoard, false);
        pageNumbers.LineHeight = 1.0f;
        pageNumbers.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        FitTextBoxInSpace(pageNumbers, orthoSize*1.7f, distanceToBorder * DEFAULT_CLIPPING_WIDTH, FONT_SIZE_TEXT);
		pageNumbers.transform.parent = numbers.transform;
		pageNumbers.transform.localPosition = new Vector3 (0f, 0.075f, -0.25f);
		
		StretchBox descBg = new StretchBox(orthoSize*2, distanceToBorder, 0.05f, PopupConfiguration.BoardDescriptionBackground(), PopupConfiguration.PopupBackgroundMaterial(), true);
		descBg.gameObject.transform.parent = numbers.transform;
		descBg.gameObject.transform.localPosition = new Vector3 (-orthoSize, -0.05f, -0.15f);
		descBg.gameObject.name = "Background";
		
		numbers.transform.localPosition = new Vector3 (0, -0.85f , 0); 
		
		return numbers;
	}
    
    /// <summary>
    /// Update the page number.
    /// </summary>
    private static void UpdatePageNumber(int number)
	{
		// Converts the zero-based index to one-based, so index 0 of 25 topics reads 1/25. It
		// writes to the current slide, so the node must already have been advanced.
		string type = (number+1) + "/" + mTopics.Count;
		mLinkedCurrent.Value.page.Text = type;		
	}
	
    /// <summary>
    /// Set the descriptions and background box together with the topic
    /// </summary>
    /// <param name="number">Which description the number should be set to.</param>
    private static void SetDescription(int number)
	{
		// The current slide's text is first laid out in a 0.2 high background; if fitting makes it
		// wrap, the background grows and both are placed again.
		float distanceToBorder = 0.2f;
		float orthoSize = GlobalGameObjects.UICamera.orthographicSize;

	    StretchBox bg = mLinkedCurrent.Value.background;
        // The x offset of -orthoSize pairs with the 2 × orthoSize width, the same pairing used for
        // the other stretch boxes here.
        bg.gameObject.transform.localPosition = new Vector3(-orthoSize, orthoSize * 0.68f, 0f);
        bg.SetSize(orthoSize * 2, (distanceToBorder));

        CCText text = mLinkedCurrent.Value.text;
        text.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        text.VerticalAnchor = CCText.VerticalAnchorMode.Middle;

        text.transform.localScale = Constant.Vector3.one * 0.11f;
        text.transform.localPosition = new Vector3(0f, orthoSize * 0.78f, -0.25f);
        text.Width = 20;

        SetUpTextBox(text, topicArray[number].Value, GlobalGameObjects.PopupProvider.materialTutorialBoard, false);
        text.LineHeight = 1.0f;
        // Text may fill 85% of the background's width and 0.8 of its height, which is 0.16 for the
        // single-line box.
        FitTextBoxInSpace(text, bg.width*0.85f, bg.height * DEFAULT_CLIPPING_WIDTH, FONT_SIZE_TEXT);

        // For more than one line the height becomes 0.2 × 1.5 = 0.3 with a fit limit of 0.24, the
        // background is lowered to 0.635 × orthoSize and the text is set at 0.79 × orthoSize. A
        // reused slide starts again from the 0.2 layout because the size is reset above.
        if (text.LineCount > 1)
        {
            distanceToBorder *= 1.5f;
            bg.SetSize(bg.width, distanceToBorder);
            bg.gameObject.transform.localPosition = new Vector3(-orthoSize, orthoSize * 0.635f, 0);

            FitTextBoxInSpace(text, bg.width * 0.85f, bg.height * DEFAULT_CLIPPING_WIDTH, FONT_SIZE_TEXT);
            text.transform.localPosition = new Vector3(0f, orthoSize * 0.79f, -0.25f);
        }
        
    
    }
    
    /// <summary>
    /// Sets the animation.
    /// </summary>
    /// <param name="number">Which animation the board should be set to.</param>
    private static void SetAnimation(int number)
    {
		// The topic's key is the animator state name.
		string animation = topicArray[number].Key;

		// The active gamepad count is checked on every call, so the gamepad variant is chosen as
		// soon as a gamepad is active, even on a board built without one.
		if (GamePadController.GetActiveGamePads().Count > 0) {
			animation = TutorialSystem.GetInstance().GetAnimationNameForGamepad(animation);
		}

		mLinkedCurrent.Value.animator.Play(animation);
    }

    /// <summary>
    /// Enables/Disables the other sliders, hiding those non-transparent objects from the player
    /// </summary>
    /// <param name="enable">Should the other elements be shown? TRUE = Elements are shown accordingly, FALSE = Objects are hidden</param>
    private static void EnableSliders(bool enable)
    {
	    // Toggles the slides before and after the current node, that is, the two outer slides.
	    mLinkedCurrent.NextOrFirst().Value.gameobject.SetActive(enable);
        mLinkedCurrent.PreviousOrLast().Value.gameobject.SetActive(enable);
    }

    /// <summary>
    /// Run the tween of each slideobject.
    /// </summary>
    /// <param name="time">How long the movement should take.</param>
    /// <param name="left">If set to <c>true</c>, movement is slided to the left,
    /// otherwise to the right.
    /// </param>
    private void Move(float time, bool left)
    {
        // Does nothing while any slide is still tweening.
        if (TweensActive()) return;

        // A true left shifts every slide one slot toward negative x (used by ArrowRight); false
        // shifts toward positive x (ArrowLeft). Each branch is chosen from the slide's present x,
        // so the caller must place the far slide at ±8 first.
        if (left)
        {

            for (int i = 0; i < 3; i++)
            {
                TweenComponent tween;

                if (mTweens.TryGetValue(mSlides[i], out tween))
                {
                    // The right neighbour (x from 4 to 6) tweens from 4 into the middle at 0. The
                    // far slide placed at 8 tweens to 4. Any other slide, normally the old middle
                    // one, perhaps dragged, tweens from its current x to -4.
                    if ((mSlides[i].gameobject.transform.localPosition.x >= 4f && mSlides[i].gameobject.transform.localPosition.x <= 6f))
                    {
                        StartCoroutine(tween.Run(new Tween[] { new TweenValueMove(tween.gameObject.transform
                                                               , new Vector3(4, 0, 0)
                                                               , Constant.Vector3.zero
                                                               , time,Tween.TweenType.kTweenSineOut) }));
                    }
                    else if (mSlides[i].gameobject.transform.localPosition.x == 8f)
                    {
                        StartCoroutine(tween.Run(new Tween[] { new TweenValueMove(tween.gameObject.transform
                                                                , new Vector3(8, 0, 0)
                                                                , new Vector3(4, 0, 0)
                                                                , time, Tween.TweenType.kTweenSineOut) }));
                    }
                    else
                    {
                        StartCoroutine(tween.Run(new Tween[] { new TweenValueMove(tween.gameObject.transform
                                                                 , new Vector3(tween.gameObject.transform.localPosition.x, 0, 0)
                                                                 , new Vector3(-4f, 0, 0)
                                                                 , time, Tween.TweenType.kTweenSineOut) }));
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < 3; i++)
            {
                TweenComponent tween;

                if (mTweens.TryGetValue(mSlides[i], out tween))
                {
                    // Mirror of the left case: a slide between -4 and -6 moves from -4 to 0, one
                    // at -8 or beyond moves from -8 to -4, and the rest move from their current x
                    // to 4.
                    if(mSlides[i].gameobject.transform.localPosition.x <= -4f && mSlides[i].gameobject.transform.localPosition.x >= -6f)
                    {
                        StartCoroutine(tween.Run(new Tween[]{new TweenValueMove (tween.gameObject.transform
                                                             , new Vector3(-4f, 0, 0)
                                                             , Constant.Vector3.zero
                                                             , time, Tween.TweenType.kTweenSineOut) }));
                    }
                    else if (mSlides[i].gameobject.transform.localPosition.x <= -8f)
                    {
                        StartCoroutine(tween.Run(new Tween[]{new TweenValueMove (tween.gameObject.transform
                                                             , new Vector3(-8f, 0, 0)
                                                             , new Vector3(-4f, 0, 0)
                                                             , time, Tween.TweenType.kTweenSineOut) }));
                    }
                    else
                    {
                        StartCoroutine(tween.Run(new Tween[] {new TweenValueMove(tween.gameObject.transform
                                                              , new Vector3(tween.gameObject.transform.localPosition.x, 0, 0)
                                                              , new Vector3(4f, 0, 0)
                                                              , time, Tween.TweenType.kTweenSineOut) }));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Update the whole popup based on what @param number is passed
    /// </summary>
    /// <param name="number">Number.</param>
    private void UpdatePopup(int number)
    {
        // Update popup info
        SetDescription(number);
        // Runs after mLinkedCurrent has moved, so the description and page number land on the
        // incoming slide. current changes last because the arrow methods compute the new index
        // from its old value.
        UpdatePageNumber(number);
        current = number;
    }

    /// <summary>
    /// Checks if tweens are active.
    /// </summary>
    /// <returns><c>true</c>, if any of the tweens are active, <c>false</c> otherwise.</returns>
    private bool TweensActive()
    {
        bool returnvalue = false;
        // The loop stops at the first running tween.
        for (int i = 0; i < mSlides.Length && !returnvalue; i++)
        {
            returnvalue |= mTweens[mSlides[i]].IsRunning();
        }

        return returnvalue;
    }

    /// <summary>
    /// Scrolls to the previous topic, and calls important functions to enable rolling animation and updating
    /// the right tutorial information
    /// </summary>
    public void ArrowLeft()
    {
        if (TweensActive()) return;

        // Shows both outer slides so the rotation is visible.
        EnableSliders(true);

        // far is the slide after the current one, normally the right neighbour at x = 4. The slide
        // after far becomes current and receives the new animation, while far is moved to -8 so
        // Move slides it in to -4.
        LinkedListNode<SlideObject> far = mLinkedCurrent.NextOrFirst();
        mLinkedCurrent = far.NextOrFirst();

        // Hide far right object, but also position it so it pops up from the 'left' -> 'middle'
        far.Value.gameobject.transform.localPosition = new Vector3(-8f, 0f, 0f);

        // Update animation here
        int nextIndex = current <= 0 ? mTopics.Count - 1 : current - 1;
        // Wraps from the first topic to the last, so with 25 topics current 0 gives 24.
        SetAnimation(nextIndex);
        
        // First triggers all tweens to play that 'slide' effect 
        Move(duration, false);

        // Update description here
        int newTopic = current <= 0 ? topicArray.Length - 1 : current - 1;
        // Same wrap as nextIndex; UpdatePopup then stores the result as current.
        UpdatePopup(newTopic);
    }

    /// <summary>
    /// Scrolls to the next topic, and calls important functions to enable rolling animation and updating
    /// the right tutorial information
    /// </summary>
    public void ArrowRight()
    {
        if(TweensActive()) return;

        EnableSliders(true);
        
        // Mirror of ArrowLeft: the slide before the current one is moved to x = 8, the slide
        // before that becomes current, and Move shifts everything toward negative x.
        LinkedListNode<SlideObject> far = mLinkedCurrent.PreviousOrLast();
        mLinkedCurrent = far.PreviousOrLast();

        // Hide far left object, but also position it so it pops up from the 'right' -> 'middle'
        far.Value.gameobject.transform.localPosition = new Vector3(8f, 0f, 0f);

        // Update animation here
        int nextIndex = current >= mTopics.Count - 1 ? 0 : current + 1;
        // Wraps from the last topic to the first, so with 25 topics current 24 gives 0.
        SetAnimation(nextIndex);

        // First triggers all tweens to play that 'slide' effect 
        Move(duration, true);

        // Update description here
        int newTopic = current >= topicArray.Length - 1 ? 0 : current + 1;
        UpdatePopup(newTopic);
    }


    /// <summary>
    /// Updates the board's position based on the users' movements. Takes only the
    /// horizontal component of the movement to update (the new) current board object
    /// </summary>
    /// <param name="movement">Movement.</param>
    public void UpdatePosition(Vector3 movement)
    {
        // Only the current slide's x follows the movement; y and z are kept, and the neighbours
        // stay where they are.
        GameObject board = mLinkedCurrent.Value.gameobject;
        board.transform.localPosition = new Vector3(movement.x, 
                                                    board.transform.localPosition.y, 
                                                    board.transform.localPosition.z);
    }

    /// <summary>
    /// Resets the board's position. And specifically is invoked on an 'wrong' touch end event,
    /// when the user touches the input area on the horizontal movement range another than
    /// the current one.
    /// </summary>
    public void ResetPosition()
    { 
        float time = 0.5f;

        GameObject board = mLinkedCurrent.Value.gameobject;
        TweenComponent tween = board.GetComponent<TweenComponent>();

        // Tweens the current slide from wherever it was dragged back to x = 0 over 0.5 seconds,
        // unless a slide is already tweening.
        if(!TweensActive())
        {
            StartCoroutine(tween.Run(new Tween[]{new TweenValueMove (tween.gameObject.transform
                                                                 , new Vector3(board.transform.localPosition.x, 0, 0f)
                                                                 , Constant.Vector3.zero
                                                                 , time, Tween.TweenType.kTweenSineOut) }));
        }
    }
	
	/// <summary>
	/// Every frame, passes the Board transform's world-to-local matrix to the animation and text
	/// materials, and the page background's matrix to the page-number material, under
	/// ShaderID.Matrix, so they follow any move or scale of the popup.
	/// </summary>
	private void Update()
	{
		if(mFrame.transform.parent.gameObject != null)
		{
			Matrix4x4 mat = mFrame.transform.parent.worldToLocalMatrix;
			mAnimationMaterial.SetMatrix(ShaderID.Matrix, mat);
			mTextMaterial.SetMatrix(ShaderID.Matrix, mat);
		}
		mPageNumberMaterial.SetMatrix(ShaderID.Matrix, mPageBackground.gameObject.transform.worldToLocalMatrix);
	}
		
    /// <summary>
    /// Updates the annimation of the popup fading in
    /// </summary>
    /// <param name="percentage">Percentage in range [0, 1]</param>
    protected override void UpdateFadeIn(float percentage)
    {
        // Scales the root uniformly, so at 0.5 progress the popup is at half size.
        mRoot.transform.localScale = (Constant.Vector3.one * percentage);
    }

    /// <summary>
    /// Updates the annimation of the popup fading out
    /// </summary>
    /// <param name="percentage">Percentage in range [0, 1]</param>
    protected override void UpdateFadeOut(float percentage)
    {
        // Reverse of the fade-in: scale 1 at 0 and scale 0 at 1.
        mRoot.transform.localScale = (Constant.Vector3.one * (1f-percentage));
    }

    /// <summary>
    /// Triggers what happens when the popup is supposed to be closed
    /// </summary>
    public override void ClosePopup()
    {
        // Hides the outer slides, reopens the settings menu, removes the popup and then runs the
        // cancel callback if one is set.
        EnableSliders(false);
		GlobalGameObjects.MainMenuController.OpenSettingsMenu(isMainMenu, true);
        Popup.RemovePopup(gameObject);
		
        if (mCancelCallback != null)
            mCancelCallback();
    }

    /// <summary>
    /// Left trigger on gamepad is pressed.
    /// </summary>
    public void OnLeftTriggerPressed()
    {
        ArrowLeft();
    }

    /// <summary>
    /// Right trigger on gamepad is pressed.
    /// </summary>
    public void OnRightTriggerPressed()
    {
        ArrowRight();
    }
}
