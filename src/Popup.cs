/// <summary>
/// Base behaviour for modal popups. On Start it registers for back-button presses, optionally
/// releases held inputs, attaches a popup input handler with a gamepad module, reparents itself
/// under a new root at screen centre and runs a scale fade-in. mOpened turns true only after the
/// fade-in, and mClosed turns true once the fade-out begins. CanProcessInputs combines the two, so
/// the input preventer acts only in between, and OnBackButtonPressed checks the same pair.
/// FadeOutPopup starts the fade-out once, and the coroutine handles sound, plane fade, time scale,
/// the popup queue, HUD restoration and destruction of the root. Static helpers build text,
/// headlines, close buttons and backgrounds in the UI camera's world units.
/// </summary>
public abstract class Popup : UnityEngine.MonoBehaviour, IBackButtonReceiver, INullableUnityObject
{
  public const float DEFAULT_BORDER_VALUE_WITH_CLOSE_BUTTON = 7f;
  public const float FONT_SIZE_HEADLINE = 0.15f;
  public const float FONT_SIZE_RESOURCES = 0.15f;
  public const float FONT_SIZE_TEXT = 0.1f;
  public static UnityEngine.Vector2 DEFAULT_SIZE = new UnityEngine.Vector2(1.8f, 1f);
  public UnityEngine.Renderer customInputPreventer;
  private UnityEngine.GameObject mBackgroundPlane;
  /// <summary>
  /// On a back-button press it runs before ClosePopup. When the input preventer's fallback fires,
  /// it runs after ClosePopup.
  /// </summary>
  protected System.Action backbuttonCallback;
  /// <summary>
  /// When true, the input preventer still swallows presses outside the popup but gets no fallback,
  /// so tapping outside does not close the popup.
  /// </summary>
  protected bool mBlockAndIgnoreInputs;
  /// <summary>
  /// Read in Start and CreateRoot, so a subclass must set it before Start runs for it to take
  /// effect.
  /// </summary>
  protected bool mBlockInputs = true;
  protected System.Action mCancelCallback;
  protected bool mClosed;
  protected InputHandler defaultInputHandler;
  protected bool mForceResourceDisplay;
  private ModularInputHandler[] mInputHandlers;
  /// <summary>
  /// Final alpha of the black background plane after fade-in, and its starting alpha for fade-out.
  /// </summary>
  protected float mModalTargetOpacity = 0.15f;
  protected bool mOpened;
  /// <summary>
  /// When set, FadeOut calls RestartTimeScale during teardown.
  /// </summary>
  protected bool mPauseGame;
  protected UnityEngine.MeshRenderer mPlaneRenderer;
  protected UnityEngine.GameObject mRoot;
  protected string mSoundAppear = "sfx_popup_sign_appears";
  protected string mSoundDisappear = "sfx_popup_sign_disappears";

  public abstract void ClosePopup();
  
  public bool CanProcessInputs()
  {
    return ((bool) (mOpened && !mClosed));
  }
  
  protected virtual void Start()
  {
    // FadeOut and OnDestroy both remove this registration again.
    GlobalGameObjects.InputMaster.AddBackButtonReceiver(this);
    if (mBlockInputs)
    {
      GlobalGameObjects.InputMaster.ReleaseAllInputs(true);
    }

    PopupInputhandler popupInputhandler = AddPopupInputhandler();
    popupInputhandler.defaultInputHandler = defaultInputHandler;
    popupInputhandler.popup = this;
    
    if ( Extensions.HasCustomAttribute<PopupBaseAttribute>(GetType()))
    {
      // The module type is built through reflection with this popup as the only constructor
      // argument. It must therefore accept that argument and cast to PopupGamePadModule, or
      // Activator or the cast throws.
      PopupBaseAttribute popupAttribute = (PopupBaseAttribute)GetType().GetCustomAttributes( typeof(PopupBaseAttribute),true)[0];
      
      System.Type type = popupAttribute.GetModuleType();
      
      popupInputhandler.module = (PopupGamePadModule)System.Activator.CreateInstance(type, new object[] { this });
    }
    else
    {
      popupInputhandler.module = new PopupGamePadModule(this);
    }
    

    // Gathered once here so FadeOutPopup can block these handlers the moment closing starts.
    mInputHandlers = GetComponentsInChildren<ModularInputHandler>();

    // Must run before FadeIn starts, because FadeIn scales mRoot.
    CreateRoot();
    StartCoroutine(FadeIn());

    // Pause and screenshot buttons are hidden outside the menu state. FadeOut turns them back on
    // under its own state check.
    if (GlobalGameObjects.StateHandler.GetState() != StateHandler.State.Menu)
    {
      GlobalGameObjects.PauseButtonController.DisablePauseButton();
      GlobalGameObjects.ScreenshotDisplay.DisableButton();
    }
  }

  /// <summary>
  /// Reuses a PopupInputhandler already on the object and adds one only when none exists, so
  /// repeated calls never stack duplicates.
  /// </summary>
  protected virtual PopupInputhandler AddPopupInputhandler()
  {
    PopupInputhandler popupInputhandler = GetComponent<PopupInputhandler>();

    if (popupInputhandler == null)
    {
      popupInputhandler = gameObject.AddComponent<PopupInputhandler>();
    }

    return popupInputhandler;
  }

  public void CreateRoot()
  {
    // Caps z at -1.5: a z of -3 is kept, while a z of 0 becomes -1.5.
    if (transform.position.z > -1.5)
      transform.position = new UnityEngine.Vector3(transform.position.x, transform.position.y, -1.5f);
    
    mRoot = new UnityEngine.GameObject("Popup");
    mRoot.transform.localScale = Constant.Vector3.one;
    // The root is placed before reparenting, and Unity keeps world position when the parent
    // changes. The popup therefore keeps its position and ends up offset from the root by its
    // distance from screen centre.
    mRoot.transform.position = GetPositionForRootObject();

    transform.parent = mRoot.transform;

    if (mBlockInputs)
    {
      // Added after reparenting, so when the preventer's Start searches its children it finds this
      // popup.
      InputPreventer inputPreventer = mRoot.AddComponent<InputPreventer>();
      inputPreventer.customRenderer = customInputPreventer;
      
      if (!mBlockAndIgnoreInputs)
      {
        // Outside presses close the popup first and then call the back-button callback.
        // OnBackButtonPressed runs the two in the reverse order.
        inputPreventer.fallbackAction += ClosePopup;
        inputPreventer.fallbackAction += (() =>
        {
          if (backbuttonCallback != null)
          {
            backbuttonCallback.Invoke();
          }
        });
      }
    }
  }

  protected virtual UnityEngine.Vector3 GetPositionForRootObject()
  {
    // Screen centre in world space. z is replaced by the popup's own z, which CreateRoot has
    // already capped.
    UnityEngine.Vector3 result = GlobalGameObjects.UICamera.ScreenToWorldPoint(new UnityEngine.Vector3(UnityEngine.Screen.width * 0.5f, UnityEngine.Screen.height * 0.5f, 0));
    result.z = transform.position.z;
    return result;
  }

  protected virtual float GetFadeDuration()
  {
    return 0.2f;
  }

  protected System.Collections.IEnumerator FadeIn()
  {
    float timer = 0f;
    float percentage = 0f;

    OnFadeInStarts();

    PopupQueue.PopupParameters lastPopup = PopupQueue.GetLastPopupParameters();
    // If the previous queued popup had its own background plane, this plane is left at the opacity
    // AddBackgroundPlane gave it instead of fading from zero.
    bool fadePlane = ((bool) (lastPopup == null || lastPopup.AddBackgroundPlane == false));

    UnityEngine.Color planeColor = Constant.Color.black;

    if (!string.IsNullOrEmpty(mSoundAppear))
    {
      string soundName = mSoundAppear;
      DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3("Popup", UnityEngine.Camera.main.transform.position, 1f, null, 0f, soundName);
    }

    // Applies the tween's starting state before yielding.
    UpdateFadeIn(0f);

    if (mPlaneRenderer != null && fadePlane)
    {
      planeColor.a = 0f;
      mPlaneRenderer.material.color = planeColor;
    }

    // Two frames pass before timing starts. The loop then uses RealTimesystem.RealDeltaTime rather
    // than Time.deltaTime.
    yield return null;
    yield return null;

    float duration = GetFadeDuration();
    while (timer < duration)
    {
      timer += RealTimesystem.RealDeltaTime;
      // Example: with duration 0.2 and 0.05 s frames, progress is 0.25, 0.5, 0.75 and then 1. An
      // overshoot such as 0.21 / 0.2 is clamped to 1.
      percentage = UnityEngine.Mathf.Clamp01(timer / duration);
      
      UpdateFadeIn(percentage);

      if (mPlaneRenderer != null && fadePlane)
      {
        planeColor.a = UnityEngine.Mathf.Lerp(0f, mModalTargetOpacity, percentage);
        mPlaneRenderer.material.color = planeColor;
      }
      
      yield return null;
    }

    // Forces exactly full scale whatever UpdateFadeIn produced, so overrides of UpdateFadeIn end
    // at scale one anyway.
    mRoot.transform.localScale = Constant.Vector3.one;

    // Only from here on do CanProcessInputs and OnBackButtonPressed react.
    mOpened = true;
    OnFadeInFinished();
  }

  protected virtual void UpdateFadeIn(float percentage)
  {
    mRoot.transform.localScale = Constant.Vector3.one * TweenValue.CalculateProgress(percentage, Tween.TweenType.kTweenSineOut);
  }

  protected virtual void OnFadeInStarts()
  {
  }

  protected virtual void OnFadeInFinished()
  {
  }

  public void FadeOutPopup()
  {
    // Guarded by mClosed, so back presses, the preventer fallback and RemovePopup together start
    // only one fade-out.
    if (mClosed)
    {
      return;
    }

    mClosed = true;

    if (mInputHandlers != null)
    {
      for (int i = 0; i < mInputHandlers.Length; i++)
      {
        ModularInputHandler handler = mInputHandlers[i];
        if (handler != null)
        {
          // Handlers gathered in Start are blocked at once, so no further input reaches them
          // during the animation.
          handler.BlockInput(true);
        }
      }
    }

    StartCoroutine(FadeOut());
  }

  protected System.Collections.IEnumerator FadeOut()
  {
    float timer = 0f;

    // Waits 0.15 s through Helper.WaitForRealSeconds before the sound and the animation start.
    yield return StartCoroutine(Helper.WaitForRealSeconds(0.15f));
    
    if (!string.IsNullOrEmpty(mSoundDisappear))
    {
      string soundName = mSoundDisappear;
      DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3("Popup", UnityEngine.Camera.main.transform.position, 1f, null, 0f, soundName);
    }
    
    PopupQueue.PopupParameters nextPopup = PopupQueue.GetNextPopupParameters();
    bool fadePlane = ((bool) (nextPopup == null || nextPopup.AddBackgroundPlane == false));

    UnityEngine.Color planeColor = Constant.Color.black;

    timer = 0f;
    float duration = GetFadeDuration();
    while (timer < 1f)
    {
      // Here timer is a 0..1 fraction that grows by RealDeltaTime divided by the duration. With
      // 0.05 s frames and a duration of 0.2, it reaches 1 after four frames.
      timer = UnityEngine.Mathf.Clamp01(timer + RealTimesystem.RealDeltaTime / duration);
      
      UpdateFadeOut(timer);

      if (mPlaneRenderer != null && fadePlane)
      {
        planeColor.a = UnityEngine.Mathf.Lerp(mModalTargetOpacity, 0f, timer);
        mPlaneRenderer.material.color = planeColor;
      }
      
      yield return null;
    }

    // Scale is forced to zero, so nothing of the popup shows during the teardown below.
    mRoot.transform.localScale = Constant.Vector3.zero;

    OnFadeOutFinished();

    if (mPauseGame)
    {
      RestartTimeScale();
    }

    GlobalGameObjects.PopupManager.PopupClosed();
    GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);

    // Both states are read before the root is destroyed and before the queue is rechecked at the
    // end.
    StateHandler.State state = GlobalGameObjects.StateHandler.GetState();
    StateHandler.State lastState = GlobalGameObjects.StateHandler.GetLastState();

    RemoveBackgroundPlane();
    GlobalGameObjects.ShopHud.MoveShopIntoScreen(true);

    PopupQueue.PopupClosed(this);

    UnityEngine.Object.Destroy(mRoot);

    //don't turn buttons back on if popup got opened while switching levels
    if (state != StateHandler.State.Menu && (lastState != StateHandler.State.Menu || state != StateHandler.State.EnvironmentChange))
    {
      // Example: state EnvironmentChange with last state Menu keeps the buttons off, while
      // EnvironmentChange after any other state turns them back on.
      GlobalGameObjects.PauseButtonController.EnablePauseButton();
      GlobalGameObjects.ScreenshotDisplay.EnableButton();
    }

    // These visibility settings are read after PopupQueue.PopupClosed(this) has run, so they
    // reflect whatever currentlyOpenPopupParameters holds at that point.
    if (PopupQueue.currentlyOpenPopupParameters.XpBarVisibility == PopupQueue.Visibility.kHide)
    {
      GlobalGameObjects.ExperienceDisplay.MoveOutOfScreen(false);
    }
    if (PopupQueue.currentlyOpenPopupParameters.BookVisibility == PopupQueue.Visibility.kHide)
    {
      GlobalGameObjects.AdventureDisplay.EnableAdventureDisplay();
    }

    if (PopupQueue.currentlyOpenPopupParameters.ResourceDisplayVisibility == PopupQueue.Visibility.kOpen)
    {
      GlobalGameObjects.ResourceDisplay.ReleaseAllResources();
    }
    else if (PopupQueue.currentlyOpenPopupParameters.ResourceDisplayVisibility == PopupQueue.Visibility.kHide)
    {
      GlobalGameObjects.ResourceDisplay.UnhideResources();
    }

    // If a placeable prop is being placed, inputs held by this popup's handler are handed back to
    // that prop's handler.
    if (PlaceablePropInputHandler.currentlyPlaced != null && GetComponent<PopupInputhandler>() != null)
    {
      GetComponent<PopupInputhandler>().GiveInputsToHandler(PlaceablePropInputHandler.currentlyPlaced.GetComponent<PlaceablePropInputHandler>());
    }

    // Called last, after the root is destroyed, so a queued popup is checked only once this one
    // has been torn down.
    PopupQueue.CheckCurrentPopupQueue();
  }

  protected virtual void UpdateFadeOut(float percentage)
  {
    mRoot.transform.localScale = Constant.Vector3.one * TweenValue.CalculateProgress(1 - percentage, Tween.TweenType.kTweenSineIn);
  }

  protected virtual void OnFadeOutFinished()
  {
  }

  /// <summary>
  /// Also reached when FadeOut destroys the root, since this object is its child. The back-button
  /// receiver is then removed both there and here.
  /// </summary>
  protected virtual void OnDestroy()
  {
    if (GlobalGameObjects.InputMaster != null)
    {
      GlobalGameObjects.InputMaster.RemoveBackButtonReceiver(this);
    }

    // While the shop is on screen, each active gamepad's current claimee gives its inputs to the
    // shop's gamepad handler.
    if (GlobalGameObjects.ShopHud != null && GlobalGameObjects.ShopHud.IsShopOnScreen())
    {
      System.Collections.Generic.List<GamePadDevice> devices = GamePadController.GetActiveGamePads();
      
      for (int i = 0; i < devices.Count; i++)
      {
         if (devices[i].GetClaimee() != null)
         {
           devices[i].GetClaimee().GiveInputsToHandler(GlobalGameObjects.ShopHud.GetComponentInChildren<ShopGamePadInputHandler>());  
         }
      }
    }

    if (GlobalGameObjects.ResourceDisplay != null && mForceResourceDisplay)
    {
      GlobalGameObjects.ResourceDisplay.ReleaseAllResources();
    }

    StopAllCoroutines();
  }

  protected void RemoveBackgroundPlane()
  {
    if (mBackgroundPlane != null)
    {
      UnityEngine.Object.Destroy(mBackgroundPlane);
    }
  }

  public void AddBackgroundPlane()
  {
    // Builds a quad from (0,0) to (1,1), scaled to the screen's world width and height, placed at
    // the bottom-left screen corner and shifted by +1 on z, so it spans the view as a black layer.
    // Its renderer goes into mPlaneRenderer, whose alpha the fade coroutines animate.
    // RemoveBackgroundPlane destroys it in FadeOut.
    mBackgroundPlane = new UnityEngine.GameObject();

    UnityEngine.MeshFilter meshFilter = mBackgroundPlane.AddComponent<UnityEngine.MeshFilter>();
    mPlaneRenderer = mBackgroundPlane.AddComponent<UnityEngine.MeshRenderer>();
    mPlaneRenderer.DisableShadowAndReflectionSettings();
    
    meshFilter.mesh = new UnityEngine.Mesh();

    meshFilter.mesh.vertices = new UnityEngine.Vector3[]
    {
      new UnityEngine.Vector3(0, 0),
      new UnityEngine.Vector3(1, 0),
      new UnityEngine.Vector3(0, 1),
      new UnityEngine.Vector3(1, 1)
    };

    meshFilter.mesh.triangles = new int[]
    {
      0, 2, 3, // bottom left - top left - top right
      0, 3, 1  // bottom left - top right - bottom right
    };

    meshFilter.mesh.uv = new UnityEngine.Vector2[]
    {
      Constant.Vector2.zero,
      Constant.Vector2.zero,
      Constant.Vector2.zero,
      Constant.Vector2.zero
    };

    meshFilter.mesh.normals = new UnityEngine.Vector3[]
    {
      Constant.Vector3.forward,
      Constant.Vector3.forward,
      Constant.Vector3.forward,
      Constant.Vector3.forward
    };

    mPlaneRenderer.material = new UnityEngine.Material(ShaderID.Unlit);
    mPlaneRenderer.material.color = new UnityEngine.Color(0f, 0f, 0f, mModalTargetOpacity);

    mBackgroundPlane.layer = LayerID.UI;
    mBackgroundPlane.transform.position = GlobalGameObjects.UICamera.ScreenToWorldPoint(Constant.Vector3.zero) + new UnityEngine.Vector3(0f, 0f, 1f);
    mBackgroundPlane.transform.localScale = new UnityEngine.Vector3(GetScreenWorldWidth(), GetScreenWorldHeight(), 1f);

    mBackgroundPlane.AddComponent<ModalPlaneInputHandler>();
  }

  protected static float GetScreenWorldHeight()
  {
    UnityEngine.Camera camera = GlobalGameObjects.UICamera;
    // World height of the view, taken as the difference in world y between the top and bottom
    // screen edges through the UI camera.
    float screenHeight = camera.ScreenToWorldPoint(new UnityEngine.Vector3(0, UnityEngine.Screen.height, 0)).y;
    float screenOrigin = camera.ScreenToWorldPoint(new UnityEngine.Vector3(0, 0, 0)).y;
    return screenHeight - screenOrigin;
  }

  protected static float GetScreenWorldWidth()
  {
    UnityEngine.Camera camera = GlobalGameObjects.UICamera;
    float screenWidth = camera.ScreenToWorldPoint(new UnityEngine.Vector3(UnityEngine.Screen.width, 0, 0)).x;
    float screenOrigin = camera.ScreenToWorldPoint(new UnityEngine.Vector3(0, 0, 0)).x;
    return screenWidth - screenOrigin;
  }

  public static void SetUpTextBox(CCText textBox, string description, UnityEngine.Material material, bool createMaterialInstance = false)
  {
    textBox.Alignment = CCText.AlignmentMode.Center;
    textBox.Text = galrerel.Language.Get(description);
    BitmapManager.SetupMaterial(textBox, material, createMaterialInstance);
    textBox.Color = Constant.Color.white;
    textBox.LineHeight = 1f;
  }

  /// <summary>
  /// Releases the inputs of every ModularInputHandler under the popup, then starts the fade-out.
  /// The release happens even if the popup is already closing, in which case FadeOutPopup returns
  /// early.
  /// </summary>
  protected static void RemovePopup(UnityEngine.GameObject rootObjectOfPopup)
  {
    Popup popup = rootObjectOfPopup.GetComponentInChildren<Popup>();
    ModularInputHandler[] inputhandlers = popup.GetComponentsInChildren<ModularInputHandler>();

    for (int i = 0; i < inputhandlers.Length; i++)
    {
      inputhandlers[i].ReleaseAllInputs(false);
    }

    popup.FadeOutPopup();
  }

  protected static void StopTimeScale()
  {
    // FadeOut calls the matching RestartTimeScale when mPauseGame is set. Each call also switches
    // the main camera controller's state.
    TimeScaleHandler.RequestStop();
    UnityEngine.Camera.main.GetComponent<CameraController>().SetState(CameraController.CameraState.kBlockUserInputs);
  }

  protected static void RestartTimeScale()
  {
    TimeScaleHandler.RequestStart();
    UnityEngine.Camera.main.GetComponent<CameraController>().SetState(CameraController.CameraState.kDefault);
  }

  public static void FitTextBoxInSpace(CCText textBox, float width, float height, float maximumScale = 1f)
  {
    UnityEngine.Renderer textRenderer = textBox.GetComponent<UnityEngine.Renderer>();

    // Searches for the scale at which the rendered height is within 0.00005 of height, in at most
    // 50 steps. Each step moves the scale by half of wantedScale, clamps it to [0, maximumScale]
    // and resets Width to width / scale, so wrapping still matches the target world width.
    // Example: with a maximum of 0.15 and text that is too tall, the scale goes 0.15, then 0.075,
    // then 0.1125 if it is now too short.
    textBox.Width = width;

    float deltaPrcise = 0.00005f;

    float wantedScale = maximumScale;

    textBox.transform.localScale = Constant.Vector3.one * wantedScale;

    bool isOk = false;
    for (int it = 0; it < 50 && !isOk; it++)
    {
      textBox.mesh.RecalculateBounds();

      float currentScale = textBox.transform.localScale.x;
      // A near-zero scale is treated as zero height without reading the bounds.
      float currentHeight = ((bool) (textBox.transform.localScale.y < UnityEngine.Mathf.Epsilon)) ? 0f : textRenderer.bounds.size.y;

      if (UnityEngine.Mathf.Abs(currentHeight - height) <= deltaPrcise)
      {
        isOk = true;
      }
      else
      {
        if (currentHeight > height)
        {
          currentScale -= wantedScale * 0.5f;
        }
        else
        {
          currentScale += wantedScale * 0.5f;
        }

        currentScale = UnityEngine.Mathf.Clamp(currentScale, 0f, maximumScale);
      }

      int linesBeforeDownSizing = textBox.LineCount;
      textBox.transform.localScale = Constant.Vector3.one * currentScale;
      textBox.Width = width / currentScale;
      // If rewrapping left the line count unchanged, the step halves. Otherwise it shrinks only to
      // 0.9 of its size, because the height jumped.
      if (linesBeforeDownSizing == textBox.LineCount)
      {
        wantedScale *= 0.5f;
      }
      else
      {
        wantedScale *= 0.9f;
      }
    }


    //Ensure no overlapping
    textBox.mesh.RecalculateBounds();

    // Final pass: text that is still too wide or too tall is scaled down proportionally, for
    // example by 2/2.4 for a 2.4-wide box in a width of 2, and the wrap width is rescaled to
    // match.
    if (textRenderer.bounds.size.x > width)
    {
      float scaleFactor = width / textRenderer.bounds.size.x;
      textBox.transform.localScale *= scaleFactor;
      textBox.Width = width / textBox.transform.localScale.x;
    }

    if (textRenderer.bounds.size.y > height)
    {
      float scaleFactor = height / textRenderer.bounds.size.y;
      textBox.transform.localScale *= scaleFactor;
      textBox.Width = width / textBox.transform.localScale.x;
    }
  }

  protected virtual UnityEngine.GameObject CreateBackground(UnityEngine.Vector2 size, float borderDistance)
  {
    UnityEngine.Sprite image = PopupConfiguration.PopupBackgroundSprite();
    UnityEngine.Sprite overlayImage = PopupConfiguration.PopupBackgroundOverlaySprite();

    StretchBox background = new StretchBox(size.x, size.y, borderDistance, image, PopupConfiguration.PopupBackgroundMaterial(), false);
    StretchBox overlay = new StretchBox(size.x, size.y, borderDistance, overlayImage, PopupConfiguration.PopupBackgroundMaterial(), false);
    overlay.SetColor(PopupConfiguration.PopupBackgroundOverlayColor());
    overlay.gameObject.transform.parent = background.gameObject.transform;
    overlay.gameObject.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -0.005f);

    return background.gameObject;
  }

  protected static void PlaceInMidOfScreen(UnityEngine.GameObject obj, bool considerAdHeight = true)
  {
    UnityEngine.Camera camera = GlobalGameObjects.UICamera;

    float leftMostPoint = GlobalGameObjects.ShopHud.GetCurrentWidth();
    float rightMostPointTranslation = ((leftMostPoint > 0f) ? GlobalGameObjects.ResourceDisplay.GetCurrentWidth() : 0f);

    // Centres between the shop HUD on the left and the resource display on the right, and the
    // resource width is subtracted only when the shop has width. Example: a 1000 px screen with a
    // 200 px shop and 100 px of resources gives x = 200 + 700 / 2 = 550.
    float x = leftMostPoint + (UnityEngine.Screen.width - leftMostPoint - rightMostPointTranslation) * 0.5f;
    // With considerAdHeight, y is half of the screen height minus the ad height.
    float y = considerAdHeight ? (UnityEngine.Screen.height - Config.GetAdHeight(true)) / 2f : UnityEngine.Screen.height / 2f;

    obj.transform.position = camera.ScreenToWorldPoint(new UnityEngine.Vector3(x, y, 0.75f));
  }

  protected static UnityEngine.GameObject CreateHeadline(UnityEngine.Vector2 size, string headline, out float height)
  {
    // The text is fitted into 85% of size.x and a height of 0.25, capped at FONT_SIZE_HEADLINE.
    // height returns the rendered text height plus the 0.03 shadow offset.
    float shadowOffset = 0.03f;

    UnityEngine.GameObject holderObj = new UnityEngine.GameObject("Title");

    UnityEngine.GameObject main = new UnityEngine.GameObject("Main");
    CCText mainText = main.AddComponent<CCText>();
    mainText.transform.parent = holderObj.transform;
    mainText.Text = galrerel.Language.Get(headline);

    mainText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
    mainText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
    mainText.Alignment = CCText.AlignmentMode.Center;

    BitmapManager.SetupMaterial(mainText, GlobalGameObjects.PopupProvider.materialChallengeTitle, false);
    mainText.Color = Constant.Color.white;

    FitTextBoxInSpace(mainText, size.x * 0.85f, 0.25f, FONT_SIZE_HEADLINE);
    mainText.Width += 0.5f;

    mainText.gameObject.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -1f);

    Helper.CreateTextShadow(mainText.gameObject, GlobalGameObjects.PopupProvider.materialBackground, new UnityEngine.Vector2(0f, -shadowOffset * 0.5f), 0f, new UnityEngine.Color(0.133f, 0.314f, 0.455f, 1f));
    UnityEngine.GameObject shadow = Helper.CreateTextShadow(mainText.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new UnityEngine.Vector2(0f, -shadowOffset));
    shadow.transform.Translate(0f, 0f, 0.01f);

    height = mainText.GetComponent<UnityEngine.Renderer>().bounds.size.y + shadowOffset;

    return holderObj;
  }

  protected static UnityEngine.GameObject CreateHeadline(UnityEngine.Vector2 size, string title, UnityEngine.Sprite icon, UnityEngine.Vector4 color, float border)
  {
    UnityEngine.GameObject s = new UnityEngine.GameObject("Headline");

    UnityEngine.Sprite image = PopupConfiguration.SettingsSliderBackground();
    StretchBox box = new StretchBox(size.x, size.y * 0.5f, border, image, PopupConfiguration.PopupBackgroundMaterial(), true);
    box.gameObject.transform.parent = s.transform;
    box.gameObject.transform.localPosition = new UnityEngine.Vector3(-0.5f * size.x, -0.515f * size.y, 0.05f);
    box.SetColor((UnityEngine.Color)color);

    UnityEngine.GameObject iconObj = new UnityEngine.GameObject("Icon");
    iconObj.transform.parent = s.transform;
    UnityEngine.SpriteRenderer iconRenderer = iconObj.AddComponent<UnityEngine.SpriteRenderer>();
    iconRenderer.sprite = icon;
    // The icon is scaled so its larger side equals size.y + border.
    iconObj.transform.localScale = Constant.Vector3.one * ((size.y + border) / UnityEngine.Mathf.Max(iconRenderer.bounds.size.x, iconRenderer.bounds.size.y));

    UnityEngine.GameObject titleCarrier = new UnityEngine.GameObject("TitleCarrier");
    titleCarrier.transform.parent = s.transform;

    //let's find out how long the title is
    UnityEngine.GameObject titleObject = new UnityEngine.GameObject("Title");
    CCText titleText = titleObject.AddComponent<CCText>();
    titleText.transform.parent = titleCarrier.transform;

    titleText.Alignment      = CCText.AlignmentMode.Left;
    titleText.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
    titleText.VerticalAnchor   = CCText.VerticalAnchorMode.Bottom;

    // Measured on one line at width 20 without wrapping, then trimmed to the mesh width plus 0.25
    // before the headline scale is applied.
    titleText.Width     = 20f;
    titleText.WordWrap  = false;
    titleText.Text      = galrerel.Language.Get(title);

    BitmapManager.SetupMaterial(titleText, GlobalGameObjects.PopupProvider.materialChallengeTitle, true);
    titleText.Color = Constant.Color.white;
    titleText.LineHeight = 1f;

    titleText.mesh.RecalculateBounds();
    titleText.Width = titleText.mesh.bounds.size.x + 0.25f;
    titleText.gameObject.transform.localScale = Constant.Vector3.one * PopupConfiguration.HeadlineScale();
    titleText.mesh.RecalculateBounds();

    // Relative to a base scale of 0.22: a headline scale of 0.44 doubles the icon size and both
    // shadow offsets.
    float utilScale = PopupConfiguration.HeadlineScale() / 0.22f;

    iconObj.transform.localScale *= utilScale;

    float shadowOffsetX = 0.04f * utilScale;
    float shadowOffsetY = 0.045f * utilScale;

    Helper.CreateTextShadow(titleText.gameObject, GlobalGameObjects.PopupProvider.materialBackground, new UnityEngine.Vector2(0f, -0.015f * utilScale), 0f, new UnityEngine.Color(0.133f, 0.314f, 0.455f, 1f));
    UnityEngine.GameObject shadow = Helper.CreateTextShadow(titleText.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new UnityEngine.Vector2(0f, -shadowOffsetY), 0f, new UnityEngine.Color(0, 0, 0, 0.15f));
    shadow.transform.Translate(0f, 0f, 0.01f);

    // Shifts the title left by half its scaled width and right by half the icon width, so icon and
    // title together sit around the centre.
    titleCarrier.transform.localPosition = new UnityEngine.Vector3(-0.5f * titleText.mesh.bounds.size.x * PopupConfiguration.HeadlineScale() + 0.5f * iconRenderer.bounds.size.x + shadowOffsetX * 0.5f, -0.065f, 0f);

    float boundsTop = titleText.GetComponent<UnityEngine.Renderer>().bounds.max.y;
    float bottom = boundsTop - titleText.GetComponent<UnityEngine.Renderer>().bounds.size.y - shadowOffsetY;

    // Puts the icon left of the title, vertically centred between the top of the text and the
    // bottom of its shadow.
    iconObj.transform.position = new UnityEngine.Vector3(titleText.transform.position.x - 0.5f * iconRenderer.bounds.size.x - shadowOffsetX, (bottom + boundsTop) * 0.5f, titleText.transform.position.z);
    return s;
  }

  protected static UnityEngine.GameObject CreateCloseButton(UnityEngine.Sprite icon, ButtonInputHandler.InputEndDelegate callback, UnityEngine.Transform parent, UnityEngine.Color backgroundColor)
  {
    UnityEngine.GameObject backgroundObj = new UnityEngine.GameObject("Close Button Background");

    UnityEngine.SpriteRenderer r = backgroundObj.AddComponent<UnityEngine.SpriteRenderer>();
    r.sprite = PopupConfiguration.CloseButtonBack();
    backgroundObj.layer = LayerID.UI;
    backgroundObj.transform.SetParent(parent, false);

    // The button's collider is doubled and the button moved 0.02 toward -z under the background
    // sprite. A square stretch box, as wide as the sprite's smaller side, sits at -0.01 and is
    // tinted with backgroundColor.
    UnityEngine.GameObject buttonObj = BasicButton.CreateButton("Back-Button", icon, callback, parent, 12000, true, FONT_SIZE_TEXT);
    buttonObj.GetComponent<UnityEngine.BoxCollider>().size *= 2f;
    buttonObj.transform.SetParent(backgroundObj.transform, false);
    buttonObj.transform.localPosition = new UnityEngine.Vector3(0f, 0f, -0.02f);

    float bgSize = UnityEngine.Mathf.Min(r.bounds.size.x, r.bounds.size.y);
    UnityEngine.Vector2 stretchSize = new UnityEngine.Vector2(bgSize, bgSize);

    float border = r.bounds.extents.x;
    StretchBox s = new StretchBox(stretchSize.x, stretchSize.y, border, PopupConfiguration.CloseStretchBox(), PopupConfiguration.PopupBackgroundMaterial(), false);
    s.gameObject.transform.SetParent(backgroundObj.transform);
    s.gameObject.transform.localPosition = new UnityEngine.Vector3(-stretchSize.x * 0.5f, -stretchSize.y * 0.5f, -0.01f);
    s.gameObject.layer = LayerID.UI;
    s.SetColor(backgroundColor);
    
    return backgroundObj;
  }

  protected static UnityEngine.GameObject CreateScrollbarText(StretchBox box, float border, string text, bool isMainMenu, ModularInputHandler scrollInputHandler, UnityEngine.Material color)
  {
    UnityEngine.GameObject carrier = new UnityEngine.GameObject("TextCarrier");
    carrier.transform.localPosition = Constant.Vector3.zero;

    float wantedArea = box.width - 2f * border;

    UnityEngine.GameObject textObj = CreateText(text, color);

    float fontSize = FONT_SIZE_TEXT;
    // Dividing by the font size makes the text wrap at the box's inner width after scaling.
    // Example: width 2 and border 0.1 give 1.8 / 0.1 = 18 units.
    textObj.GetComponent<CCText>().Width = wantedArea * (1f / fontSize);
    textObj.transform.localScale = Constant.Vector3.one * fontSize;
    textObj.transform.parent = carrier.transform;
    textObj.transform.localPosition = new UnityEngine.Vector3(0f, 0f, 0f);
    textObj.GetComponent<CCText>().mesh.RecalculateBounds();
    return carrier;
  }

  public static UnityEngine.GameObject CreateText(string text, UnityEngine.Material color)
  {
    UnityEngine.GameObject textBox = new UnityEngine.GameObject("TextBox");
    CCText cctext = textBox.AddComponent<CCText>();

    cctext.HorizontalAnchor  = CCText.HorizontalAnchorMode.Left;
    cctext.VerticalAnchor    = CCText.VerticalAnchorMode.Top;
    cctext.Width      = 10f;
    cctext.Alignment  = CCText.AlignmentMode.Left;
    // Unlike SetUpTextBox and CreateHeadline, the text is used as given, with no Language lookup.
    cctext.Text       = text;

    BitmapManager.SetupMaterial(cctext, color);

    cctext.Color      = Constant.Color.white;
    cctext.LineHeight = 1f;

    return textBox;
  }

  public virtual void OnBackButtonPressed()
  {
    if (mOpened && !mClosed)
    {
      // Deferred to the end of the frame. Nothing happens while fading in or after the fade-out
      // has begun.
      Helper.CallAtEndOfFrame(() =>
      {
        if (backbuttonCallback != null)
        {
          backbuttonCallback.Invoke();
        }
        
        ClosePopup();
      }, this);
    }
  }

  public void KeepResourceDisplay()
  {
    // Also makes OnDestroy call ReleaseAllResources on the resource display.
    mForceResourceDisplay = true;
    GlobalGameObjects.ResourceDisplay.ShowAllResources(true);
  }

  public int GetBackButtonPriority()
  {
    return 5;
  }

  public InputHandler GetDefaultInputHandler()
  {
    return defaultInputHandler;
  }

  public System.Action GetCancelCallback()
  {
    return mCancelCallback;
  }
} // class
