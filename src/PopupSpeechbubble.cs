using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Popup for prompting the user with a speechbubble next to an ingame object.
/// </summary>
public class PopupSpeechbubble : Popup
{
  /** Root of all speechbubble related GameObjects */
    private GameObject mSpeechBubble;
  
  /** Target object which the speechbubble is following */
    private GameObject mTarget;

  /** Camera with which to calculate the screen position of the target */
    private Camera mReferenceCamera;
  
  /** Current offset of the speechbubble root against the target GameObject */
    protected Vector3 mScreenOffset = Constant.Vector3.zero;

  /** Size of the popup object */
    private Vector2 mSize = Constant.Vector2.zero;
  
  /** Flag to determine which direction the arrow is pointing in: wolf is on its left OR right */
    public bool faceLeft = true;
  
  /// <summary>
  /// Creates a new speechbubble popup
  /// </summary>
  /// <param name="param">Struct hodling all needed parameter for creation.</param>
  /// <returns>The created popup instance.</returns>
  public static Popup Create(PopupQueue.PopupSpeechbubbleParameters param)
  {
    // Pausing happens before any object is built, so the game is already frozen while the bubble
    // is created and positioned.
    if (param.ShouldPause)
    {
      Popup.StopTimeScale();
    }
    
    // The starting width and height go into CreateBackgroundWithText by ref and come back as the
    // measured text size plus padding, so every later use of defaultSize is the fitted size.
    Vector2 defaultSize = new Vector2(1.5f, 1f);
    float border = defaultSize.x * 0.025f;
    GameObject background;
    GameObject arrow;
    GameObject root = CreateBackgroundWithText(ref defaultSize, param.Description, border, param.arrowDown, out background, out arrow);
    root.layer = LayerID.UI;

    PopupSpeechbubble popup = root.AddComponent<PopupSpeechbubble>();
    popup.mPauseGame = param.ShouldPause;
    popup.mBlockInputs = true;
    popup.backbuttonCallback += param.CallbackCancel;
    popup.faceLeft = param.faceLeft;
    // Targets on the UI layer are projected with the UI camera and all others with the main
    // camera. The same camera must be used again in FollowAction and GetPositionForRootObject, or
    // the bubble will drift away from the target.
    popup.mReferenceCamera = param.Target.layer == LayerID.UI ? GlobalGameObjects.UICamera : Camera.main;

    // The target's screen position is taken once here, before scaling and placement, and is used
    // as the baseline for mScreenOffset further down.
    Vector3 screenPosition = popup.mReferenceCamera.WorldToScreenPoint(param.Target.transform.position);
    
    // Workaround: overwriting touch input of background of speechbubble
    BoxCollider collider = background.gameObject.AddComponent<BoxCollider>();
    // The collider's origin is the bubble's lower left corner, so its centre sits at half the
    // size. For example, a fitted size of 1.2 x 0.6 gives a centre of (0.6, 0.3).
    collider.size = defaultSize;
    collider.center = defaultSize * 0.5f;
    popup.mSize = defaultSize;

    // The high priority lets the bubble background take a touch before the objects underneath it,
    // so a tap closes the popup and does not reach the scene.
    background.gameObject.AddComponent<ModularInputHandler>().SetPriority(12000.0f);
    ButtonInputHandler buttonHandler = background.gameObject.AddComponent<ButtonInputHandler>();
    buttonHandler.OnInputEnd += popup.ClosePopup;
    buttonHandler.ShouldBounce(false);
    
    // The scale is set before PlaceOnTarget because that method reads localScale to turn the
    // unscaled size into world units.
    root.transform.localScale = Constant.Vector3.one * ScreenData.densityScale;
    root.transform.localScale *= Config.GetAvailableScreenHeight(true);
    PlaceOnTarget(root, defaultSize, screenPosition, param.offsetPercentageX, param.faceLeft, param.arrowDown);

    // Every child is moved to the UI layer so that only the UI camera renders the whole bubble.
    foreach (Transform t in root.GetComponentsInChildren<Transform>()) 
    {
      t.gameObject.layer = LayerID.UI;
    }

    popup.mSpeechBubble = root;
    // The offset is the bubble's screen position minus the target's screen position, measured
    // after the first placement.
    popup.mScreenOffset = GlobalGameObjects.UICamera.WorldToScreenPoint(root.transform.position) - screenPosition;
    // Input stays blocked only while the bubble is being built and is released once placement is
    // done.
    popup.mBlockInputs = false;

    // Start target tracking
    popup.mTarget = param.Target;
    // This starts the coroutine, which waits until the popup is opened before it tracks the
    // target.
    popup.FollowTarget(param.offsetPercentageX, param.faceLeft, param.arrowDown);

    SpeechbubbleModule module;
    // For a sheep, the module goes on the object that holds its state machine. For anything else,
    // it goes on the target itself. ClosePopup looks for it with GetComponentInParent from the
    // target, which finds it in both cases.
    SheepStateMachine stateMachine = param.Target.GetComponentInParent<SheepStateMachine>();
    if(stateMachine!=null)
    {
      module = stateMachine.gameObject.AddComponent<SheepSpeechbubbleModule>(); 
    }
    else
    {
      module = param.Target.AddComponent<SpeechbubbleModule>();
    }
    module.popup = popup;
    
    // Set the animation trigger (if available)
    if(!string.IsNullOrEmpty(param.animationTrigger))
    {
      // The animator is looked up only on the target itself and not on its parents. If the target
      // has none, the trigger is skipped.
      Animator animator = param.Target.GetComponent<Animator>();
      if(animator != null)
      {
        animator.SetTrigger(param.animationTrigger);
      }
    }

    TutorialSystem.GetInstance().ShowTutorial<TutorialSpeechbubble>(background);

    return popup;
  }

  public void FollowTarget(float offsetPercentageX, bool faceLeft, bool arrowDown)
  {
    StartCoroutine(FollowAction(offsetPercentageX, faceLeft, arrowDown));
  }

  protected override Vector3 GetPositionForRootObject()
  {
    // UI targets already use UI world coordinates, so their position is returned as it is.
    if (mTarget.layer == LayerID.UI) {
      return mTarget.transform.position;
    } 

    // A world-camera target is projected to the screen and then back into UI-camera world space. z
    // is then fixed at -6 so the result sits at a set depth in front of the UI.
    Vector3 targetPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(mReferenceCamera.WorldToScreenPoint(mTarget.transform.position));
    targetPosition.z = -6.0f;
    return targetPosition;
  }

  /// <summary>
  /// Picks straight tracking of speechbubble target or does more if target is the player wolf
  /// </summary>
  private IEnumerator FollowAction(float offsetPercentageX, bool faceLeft, bool arrowDown)
  {
    // Tracking and camera focus wait until the popup reports itself as opened.
    while(!mOpened)
    {
      yield return null;
    }

    // The camera focuses only for world targets, so targets on the UI layer never move the camera.
    if(mReferenceCamera == Camera.main)
    {
      // The focus window widens as the target lies deeper in z and never gets smaller than 1 on
      // each side. For example, z = 4 gives an offset of 1.5 and a window 3 units wide.
      float offset = 1.0f + Mathf.Max(mTarget.transform.position.z, 0.0f) / 8.0f;
      Vector3 worldPositionMin = mTarget.transform.position - new Vector3(offset, 0.0f, 0.0f);
      Vector3 worldPositionMax = mTarget.transform.position + new Vector3(offset, 0.0f, 0.0f);
      GlobalGameObjects.CameraController.FocusTarget(worldPositionMin, worldPositionMax - worldPositionMin);
    }
    
    // The bubble is placed again every frame until it is closed, so it stays on a moving target.
    while(!mClosed)
    {
      Vector3 screenPosition = mReferenceCamera.WorldToScreenPoint(mTarget.transform.position);
      PlaceOnTarget(mSpeechBubble, mSize, screenPosition, offsetPercentageX, faceLeft, arrowDown);
      yield return null;
    }
  
  }


  protected override void OnFadeInStarts() 
  {
    base.OnFadeInStarts();
    // Long press is turned off for as long as the bubble is shown. OnFadeOutFinished turns it back
    // on.
    LongPressable.SetLongpressActive(false);
  }

  protected override void OnFadeOutFinished()
  {
    base.OnFadeOutFinished();
    LongPressable.SetLongpressActive(true);

    PopupQueue.PopupParameters nextPopup = PopupQueue.GetNextPopupParameters();

    // Was the last speechbubble was that of the player character then reset the focus
    if(mReferenceCamera == Camera.main)
    {
      // The focus is kept when another speech bubble is next in the queue, so the camera does not
      // jump back between bubbles that follow each other.
      if(nextPopup == null || nextPopup.GetType() != typeof(PopupQueue.PopupSpeechbubbleParameters))
      {
        GlobalGameObjects.CameraController.ResetFocus();
      }
    }
  }

  /// <summary>
  /// Places the speechbubble on top of the given target
  /// </summary>
  public static void PlaceOnTarget(GameObject obj, Vector2 size, Vector3 screenPosition, float offsetPercentageX, bool faceLeft, bool arrowDown)
  {
    Camera cam = GlobalGameObjects.UICamera;
    // The size is in local units, so it is multiplied by the root's scale to get its world size on
    // screen.
    Vector3 size3 = new Vector3(size.x * obj.transform.localScale.x, size.y * obj.transform.localScale.y, 0.0f);

    // Calculate the world needed to display the speech bubble of the stated size centered at target screenposition
    Vector3 position = cam.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, -1.25f));

    // Additional renders for the arrow if it's at one of the sides
    position.x = position.x - size3.x * 0.5f + size3.x * offsetPercentageX;
    // With the arrow pointing down, the bubble sits above the target. With it pointing up, the
    // bubble sits below the target, a full bubble height plus 0.2 lower.
    position.y = arrowDown ? position.y + 0.25f : position.y - (size3.y + 0.2f);

    Vector2 changePosition = Constant.Vector2.zero;

    // Check if the speech bubble needs to be moved to lay inside the valid area
    Vector3 pMax = cam.WorldToScreenPoint(position + size3);
    // Only the top edge is checked, against the screen height minus the ad height. The x shift
    // stays at zero.
    if (pMax.y > Screen.height - Config.GetAdHeight(true)) {
      changePosition.y = pMax.y - (Screen.height - Config.GetAdHeight(true));
    }
    
    // Recalculate the position in case the speechbubble had to be moved
    if(changePosition.x != 0.0f || changePosition.y != 0.0f)
    {
      // When the bubble is shifted, placement starts again from the moved screen point and always
      // uses the arrow-down vertical offset, centring the bubble on the target in x.
      position = cam.ScreenToWorldPoint(new Vector3(screenPosition.x - changePosition.x, screenPosition.y - changePosition.y, -1.25f));
      position.x -= size3.x * 0.5f;
      position.y += 0.25f;
    }

    // Finally, set the position
    obj.transform.position = position;

    // Calculate arrow visibility and position
    GameObject arrowRoot = obj.transform.Find("ArrowRoot").gameObject;
    SpriteRenderer renderer = arrowRoot.GetComponentInChildren<SpriteRenderer>();
    Vector3 arrowPos = arrowRoot.transform.position;
    // The arrow's x position comes from the target's screen point, not from the bubble, so the
    // arrow keeps pointing at the target.
    Vector3 arrowWorldPos = cam.ScreenToWorldPoint(screenPosition);

    // Set the arrow to the correct side
    arrowPos.x = arrowWorldPos.x + (faceLeft ? -0.15f : 0.15f);

    // Keep the arrow beween the sides
    float left  = obj.transform.position.x + renderer.bounds.size.x;
    // The arrow is clamped to one arrow width inside each edge of the bubble so it never hangs
    // past the corners.
    float right = obj.transform.position.x + size3.x - renderer.bounds.size.x;
    arrowPos.x = Mathf.Clamp(arrowPos.x, left, right);

    arrowRoot.transform.position = arrowPos;

    Vector3 rendererScreenPos = cam.WorldToScreenPoint(arrowRoot.transform.position);

    // The arrow is mirrored in x when the target lies to the right of it, and in y when the bubble
    // sits below the target.
    arrowRoot.transform.localScale = new Vector3(screenPosition.x - rendererScreenPos.x > 0.0f ? -1.0f: 1.0f, arrowDown ? 1f : -1.0f, 1f);
  }

  /// <summary>
  /// Creates background box and text box for enclosuring popup contents.
  /// </summary>
  /// <param name="size">Size of background box.</param>
  /// <param name="text">Text displayed within background box.</param>
  /// <param name="borderDistance">Border distance between popup and background box.</param>
  /// <returns></returns>
  public static GameObject CreateBackgroundWithText(ref Vector2 size, string text, float borderDistance, bool arrowDown, out GameObject bg, out GameObject arrow)
  {
    GameObject go = new GameObject("Popup_Speechbubble");
    // This outer border comes from the config. The borderDistance parameter is not used in this
    // method.
    float border = PopupConfiguration.StretchBoxBorderSize();

    GameObject textboxCarrier = new GameObject("TextboxCarrier");
    CCText buttonText = textboxCarrier.AddComponent<CCText>();
    buttonText.transform.parent = go.transform;
    buttonText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
    buttonText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
    // The text is built before the background because the background size is taken from the text's
    // measured bounds.
    Popup.SetUpTextBox(buttonText, text, GlobalGameObjects.PopupProvider.materialSpeechBubble, false);
    buttonText.LineHeight = 1.0f;

    // Make sure the text is not wider than the space available. Note that the concept of size here is
    // not consistent with the rest of the code. Instead of having the size measured in 960x640 units, 
    // these ones are measured in "world coordinates" which is something like 9.847222x6.56642 for the Nexus 5.
    Popup.FitTextBoxInSpace(buttonText, size.x, 0.40f * size.y, 0.15f);

    buttonText.mesh.RecalculateBounds();
    // The bounds are recalculated first so that the size matches the text that was just fitted,
    // not stale mesh data.
    size = buttonText.mesh.bounds.size;

    // Multiply by scale just in case, although it probably automatically compensates.
    size = size * buttonText.transform.localScale.x;
    // This adds 0.15 of padding on each side around the measured text.
    size = size + new Vector2(0.30f, 0.30f);
    
    StretchBox speechBubble = new StretchBox(size.x, size.y, border, PopupConfiguration.SpeechbubbleStretchbox(), PopupConfiguration.PopupBackgroundMaterial(), true);
    speechBubble.gameObject.transform.parent = go.transform;

    // The text is centred in the box, raised by 0.03, and placed in front of the background at
    // -0.15.
    buttonText.gameObject.transform.localPosition = new Vector3((size.x) / 2.0f, size.y / 2.0f + 0.03f, -0.15f);
    float arrowBorder = border;

    arrow = new GameObject("Arrow");
    arrow.transform.localScale = Constant.Vector3.one * arrowBorder * 0.6f;

    SpriteRenderer renderer = arrow.AddComponent<SpriteRenderer>();
    renderer.sprite = arrowDown ? PopupConfiguration.SpeechbubbleArrow() : PopupConfiguration.SpeechbubbleArrowTop();

    GameObject arrowRoot = new GameObject("ArrowRoot");
    arrowRoot.transform.parent = go.transform;
    
    // The arrow root sits just below the box for a downward arrow, and just above its top edge for
    // an upward one. Its z of -0.05 draws it in front of the background.
    Vector3 moveBy = new Vector3(0f, arrowDown ? -0.0369f : size.y + 0.067f, -0.05f);

    arrowRoot.transform.position = speechBubble.gameObject.transform.position + moveBy; 

    arrow.transform.parent = arrowRoot.transform;
    arrow.transform.localPosition = new Vector3(0f, 0f, 0f);
    
    bg = speechBubble.gameObject;
    return go;
  }


  /// <summary>  
  /// Creates the GameObject holding all buttons available.
  /// </summary>
  /// <param name="size">Size.</param>
  /// <param name="negativeCallback">Negative delegate.</param>
  /// <param name="positveCallback">Positive delegate.</param>
  /// <param name="shouldPauseGame">If set to <c>true</c> should pause game.</param>
  /// <param name="borderDistance">Distance between outbound border and closing button.</param>
  protected virtual GameObject GetButtons(Vector2 size, System.Action negativeCallback, System.Action positveCallback, bool shouldPauseGame, float borderDistance)
  {
    // The border size is converted from screen pixels to UI world units by measuring the distance
    // between two points projected from the screen.
    Vector3 start = GlobalGameObjects.UICamera.ScreenToWorldPoint(Constant.Vector3.zero);
    Vector3 line = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(0, PopupConfiguration.StretchBoxBorderSize() * size.x, 0));
    float btnBorder = line.y - start.y;

    float buttonSize = size.y * 0.45f - btnBorder;
    float buttonOffset = FONT_SIZE_TEXT;

    // The positive callback and the close run only while the popup accepts input, so a tap during
    // a fade does nothing.
    ButtonInputHandler.InputEndDelegate cb = delegate {
      if(CanProcessInputs())
      {
        if (positveCallback != null)
        {
          positveCallback();
        }
        ClosePopup();
      }
    };
      
    GameObject root = new GameObject("buttonCarrier");
    GameObject buttonPositive = BasicButton.CreateButton("button_yes", PopupConfiguration.ButtonAccept(), cb, root.transform, 12000.0f, true, FONT_SIZE_TEXT);
    buttonPositive.transform.parent = root.transform;
    buttonPositive.transform.localPosition = new Vector3(
      size.x - (buttonPositive.GetComponent<Renderer>().bounds.size.x / 2.0f) * buttonSize - btnBorder / buttonSize - buttonOffset, 
      buttonPositive.GetComponent<Renderer>().bounds.size.y / 2.0f * buttonSize + btnBorder / buttonSize + buttonOffset,
      -0.1f);

    buttonPositive.transform.localScale = Constant.Vector3.one * buttonSize * ScreenData.densityScale;
    defaultInputHandler = buttonPositive.GetComponent<InputHandler>();

    return root;
  }
  
  /// <summary>
  /// Closes only this popup.
  /// </summary>
  public override void ClosePopup()
  {
    // Closing before the open has finished does nothing, so the callback and the module teardown
    // cannot run early.
    if(!mOpened)
    {
      return;
    }
    
    ModularInputHandler modularInput = mTarget.GetComponentInParent<ModularInputHandler>();
    if (modularInput != null)
    {
      // This unhooks ClosePopup so that later blocked input on the target cannot close the popup a
      // second time.
      modularInput.onInputBlocked -= ClosePopup;
    }

    
    TutorialSystem.GetInstance().FinishTutorial<TutorialSpeechbubble>();

    if (backbuttonCallback != null)
    {
      backbuttonCallback();
    }

    
    // The module is disabled and removed from the input handler before it is destroyed, so it gets
    // no input in the same frame.
    SpeechbubbleModule module = mTarget.GetComponentInParent<SpeechbubbleModule>();
    if (module != null)
    {
      module.enabled = false;
      
      if (modularInput != null) 
      {
        modularInput.RemoveInputModule(module);
      }
      
      Destroy(module);
    }

    Popup.RemovePopup(gameObject);
  }
  
  public Vector3 GetTutorialArrowOffset()
  {
    Vector3 speechbubbleArrowPos = mSpeechBubble.transform.Find("ArrowRoot").position;

    Vector3 arrowWorldPos = speechbubbleArrowPos - mSpeechBubble.transform.position;
    // The arrow offset is divided by the root's scale to bring it back into the same unscaled
    // units as mSize.
    arrowWorldPos /= mSpeechBubble.transform.localScale.x;
    
    Vector3 arrowOffset;
    // The thresholds split the bubble into thirds at 30% and 60% of its width, and each third has
    // its own tutorial arrow offset.
    if( arrowWorldPos.x < mSize.x * 0.3f)
    {
      arrowOffset = Constant.Vector3.right * arrowWorldPos.x * 2.0f;
    }
    else if (arrowWorldPos.x < mSize.x * 0.6f)
    {
      arrowOffset = new Vector3(0.85f, 0.0f, 0.0f);
    }
    else
    {
      arrowOffset = Constant.Vector3.right * arrowWorldPos.x / 2.0f;
    }

    return arrowOffset;
  }
}
