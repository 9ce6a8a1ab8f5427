using UnityEngine;
using System;
using System.Collections.Generic;
using galrerel;

/// <summary>
/// Popup class showing statistics.
/// </summary>
public class PopupStatistics : Popup
{
  /** Action performed on popup close */
  private Action mCloseCallback;

  /** Position of the popup on screen to centre it there */
  private Vector3 screenPosition;

  /** Handler for open/close statistics popup shortcut */
  private PopupInputhandler mInputHandler;

  /** Singleton */
  private static PopupStatistics mPopup;

  /** Root of all text components */
  private static GameObject textCarrier;
  
  /** Scoll move commando component */
  private static ScrollAreaModule mScrollModule;

  /** Size of the complete popup background */
  private Vector2 mSize;

  /** Scaling factor of the complete popup (initialized for further calculations) */
  private static float densityScale;

  /** Container for all available statistics */
  private List<StatisticsManager.StatisticsToken> mStatistics;

  /** Transform of background for material scaling */
  private static Transform shaderBackground;

  /** Material of text that is below material of background area */
  private Material mTextMaterialLight;

  /** Material of text that is above material of background area */
  private Material mTextMaterialDark;

  /** Extra offset for the placement of the popup */
  protected Vector3 mScreenOffset = Constant.Vector3.zero;
  
  private static bool isMainmenu = false;

  /// <summary>
  /// Creates statistics popup.
  /// </summary>
  /// <param name="param">Struct holding all needed parameter for creation.</param>
  /// <returns>The created popup instance.</returns>
  public static Popup Create(PopupQueue.PopupStatisticsParameters param)
  {
    Vector2 size = new Vector2(2.6f, 2f);
    if (param.ShouldPause)
    {
      Popup.StopTimeScale();
    }
    float border = size.y * 0.09f;
    densityScale = ScreenData.densityScale;

    //=======================
    // refresh sheep age
    float ageLimit = 0.0f;
    //for Sheep in pasture
    GlobalGameObjects.StatisticsManager.UpdateSheepAge("-", 0);
    List<GameObject> sheepsInPasture = ObjectPool.GetInstance().GetObjectsInPasture(ObjectPool.ObjectType.kSheepSnowball);
    for (int i = 0; i < sheepsInPasture.Count; i ++)
    {
      SnowballController snowballScript = sheepsInPasture[i].GetComponent<SnowballController>();
      // Each sheep only counts when it is older than every sheep seen so far, so only strictly
      // older sheep replace the current entry. If two sheep have the same age, the first one found
      // keeps the place.
      if (snowballScript != null && snowballScript.sheepData != null && snowballScript.sheepData.sheepAge > ageLimit)
      {
        ageLimit = snowballScript.sheepData.sheepAge;
        GlobalGameObjects.StatisticsManager.UpdateSheepAge(snowballScript.sheepData.name, ageLimit);
        // Each new maximum is sent twice, first as a positive age and then as a negative one, with
        // the same name.
        GlobalGameObjects.StatisticsManager.UpdateSheepAge(snowballScript.sheepData.name, -ageLimit);
      }
    }
    //for Sheep in flock
    for (int i = 0; i < GlobalGameObjects.FlockManager.mSheeps.Count; i++)
    {
      FlockSheep flockSheep = GlobalGameObjects.FlockManager.mSheeps[i];
      if (flockSheep.statisticsLifeTime > ageLimit)
      {
        ageLimit = flockSheep.statisticsLifeTime;
        GlobalGameObjects.StatisticsManager.UpdateSheepAge(flockSheep.Name, ageLimit);
        GlobalGameObjects.StatisticsManager.UpdateSheepAge(flockSheep.Name, -ageLimit);
      }
    }
    //=======================
    
    isMainmenu = GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Menu;

    // Outside the main menu, the scale also includes the available screen height, as the speech
    // bubble does.
    float realDensityScale = isMainmenu ? densityScale : Config.GetAvailableScreenHeight(true) * densityScale;

    // Headline calculated seperatly for having the same size independent from sizes of popup
    float uiScaleFactor = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0)).y / 63f;
    
    // Create the complete popup
    int layer = LayerID.UI;
    GameObject go = CreateBackgroundWithHeadline(size, param.Headline, uiScaleFactor, border);
    go.layer = layer;
    // The popup is stored in a static field before CreateTextBox runs, because CreateScrollbarText
    // and CreateScrollbar read mPopup.
    mPopup = go.AddComponent<PopupStatistics>();
    mPopup.screenPosition = param.Target.transform.position;
    mPopup.mPauseGame = param.ShouldPause;
    mPopup.mBlockInputs = true;
    mPopup.mCancelCallback += param.CallbackClose;
    mPopup.mStatistics = GlobalGameObjects.StatisticsManager.savedStatistics;
    mPopup.mTextMaterialLight = BitmapManager.GetMaterial(PopupConfiguration.StatisticsTextLight());
    mPopup.mTextMaterialDark = BitmapManager.GetMaterial(PopupConfiguration.StatisticsTextDark());

    // Create the close button
    float uiScaleFactorForSize = uiScaleFactor;
    GameObject closeButton = CreateCloseButton(
      PopupConfiguration.CloseButtonPurple(), 
      mPopup.ClosePopup,
      mPopup.transform,
      new Color32(213, 142, 234, 255));
    closeButton.transform.localPosition = new Vector3(size.x - uiScaleFactor / 6f, size.y - uiScaleFactor / 6f, -0.05f);
    closeButton.transform.localScale = Constant.Vector3.one * uiScaleFactorForSize;
    
    // Scale the container to match the same size with older popup- and bitmap-text-code
    Vector3 worldPosition = Constant.Vector3.zero;
    if(isMainmenu)
    {
      worldPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 1.0f));
    }
    else
    {
      // Outside the main menu, the centre point leaves out the ad height so the popup is centred
      // in the space that remains.
      worldPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, (Screen.height - Config.GetAdHeight(true)) * 0.5f, 1.0f));
    }
    // The popup is shifted by half its scaled size because its origin is the lower left corner and
    // not the centre.
    worldPosition.x -= size.x * 0.5f * realDensityScale;
    worldPosition.y -= size.y * 0.5f * realDensityScale;
    go.transform.position = worldPosition;
    // The text box is built while the root scale is still 1, and the scale is applied afterwards,
    // so the text measurements are in unscaled units.
    CreateTextBox(go, size, uiScaleFactor);
    
    go.transform.localScale = Constant.Vector3.one * realDensityScale;
    
    foreach (Transform t in go.GetComponentsInChildren<Transform>()) 
    {
       t.gameObject.layer = layer;
    }

    // Set default area, since statistic field will be fixed for each appereance of popup
    mScrollModule.SetDefaultPosition(new Vector3(textCarrier.transform.position.x, textCarrier.transform.position.y, -1.6f));
    
    GoogleAnalyticsHandler.LogView("STATISTICS_POPUP");
    return mPopup;
  }

  /// <summary>
  /// Creates the background with headline.
  /// </summary>
  /// <param name="size">Size of background.</param>
  /// <param name="headline">Headline of background.</param>
  /// <param name="border">Distance between background edge and element within (mainly headline and closing button).</param>
  /// <param name="headlineOffset">Offset for making background smaller to headline position.</param>
  /// <returns></returns>
  private static GameObject CreateBackgroundWithHeadline(Vector2 size, string headline, float border, float headlineOffset)
  {
    GameObject go = new GameObject("Popup_Statistics");

    Vector2 headlineSize = PopupConfiguration.StatisticsHeadlineSize();
    // The headline tint matches the colour of the close button, 213, 142 and 234.
    GameObject _headline = Popup.CreateHeadline(headlineSize, headline, PopupConfiguration.StatisticsIcon(), new Vector4(213.0f/255.0f, 142.0f/255.0f, 234f/255f, 1.0f), FONT_SIZE_TEXT);
    _headline.transform.parent = go.transform;
    _headline.transform.localPosition = new Vector3(size.x * 0.5f, size.y - headlineSize.y - border * 0.15f, -0.075f);
    _headline.layer = go.gameObject.layer;
    
    StretchBox spBG = new StretchBox(
      size.x, 
      size.y, 
      border, 
      PopupConfiguration.SettingsBackgroundBack(), 
      PopupConfiguration.PopupBackgroundMaterial());
    spBG.gameObject.transform.parent = go.transform;
    spBG.gameObject.layer = go.gameObject.layer;

    StretchBox spStretchBoxFore = new StretchBox(
      size.x, 
      size.y, 
      border, 
      PopupConfiguration.SettingsBackgroundFront(), 
      PopupConfiguration.PopupBackgroundMaterial())
    {
      gameObject = 
      { 
        transform = 
        { 
          parent = go.transform, 
          localPosition = new Vector3(0f, 0f, -0.02f) 
        }, 
        layer = go.gameObject.layer 
      }
    };
    spStretchBoxFore.SetColor(new Color(240f/255f, 238f/255f, 190f/255f, 1f));

    return go;
  }

  /// <summary>
  /// Create the text box filled with item specific text and values.
  /// </summary>
  /// <param name="parent">Parent.</param>
  /// <param name="size">Size.</param>
  /// <param name="border">Distance between box border and border before</param>
  private static GameObject CreateTextBox(GameObject parent, Vector2 size, float border)
  {
    GameObject root = new GameObject("TextBox");
    root.transform.parent = parent.transform;
    root.transform.localPosition = Constant.Vector3.zero;

    // Create box for text background
    StretchBox spInnerBox = new StretchBox(
      0.8f * size.x, 
      0.65f  * size.y, 
      border * FONT_SIZE_TEXT, 
      PopupConfiguration.SettingsSliderBackground(), 
      PopupConfiguration.PopupBackgroundMaterial(),
      true);
    shaderBackground = spInnerBox.gameObject.transform;
    shaderBackground.parent = root.transform;
    spInnerBox.gameObject.transform.localPosition = new Vector3(FONT_SIZE_TEXT * size.x, 0.13f * size.y, -0.05f);
    spInnerBox.SetColor(new Color(254f/255f, 254f/255f, 218f/255f, 1f));
    spInnerBox.gameObject.AddComponent<BoxCollider>();

    ModularInputHandler smih = spInnerBox.gameObject. AddComponent<ModularInputHandler>();
    mScrollModule = spInnerBox.gameObject.AddComponent<ScrollAreaModule>();

    textCarrier = CreateScrollbarText(
      spInnerBox, 
      border * 0.05f,
      mPopup.mStatistics,
      isMainmenu,
      smih,
      PopupConfiguration.StatisticsTextLight(),
      PopupConfiguration.StatisticsNumbersLight(),
      PopupConfiguration.StatisticsTextDark(),
      PopupConfiguration.StatisticsNumbersDark());
        
    // Moving complete text carrier at position of background box
    textCarrier.transform.parent = root.transform;
    textCarrier.transform.localPosition = new Vector3(
      spInnerBox.gameObject.transform.localPosition.x + border * 0.05f, 
      spInnerBox.gameObject.transform.localPosition.y + spInnerBox.height - border * 0.05f, 
      -0.1f);
    
    // Calculate length of complete text carrier
    float textLength = 0;
    for(int i = 0; i < textCarrier.transform.childCount; i++)
    {
      // The text length is the furthest row offset plus the height of the last box. If there are
      // no child texts, GetChild below is called with an index of -1.
      textLength = Mathf.Max(textLength, Mathf.Abs(textCarrier.transform.GetChild(i).localPosition.y));
    }
    Transform lastBox = textCarrier.transform.GetChild(textCarrier.transform.childCount - 1);
    textLength += lastBox.GetComponent<CCText>().LineCount * lastBox.GetComponent<CCText>().LineHeight * lastBox.localScale.y;
    
    // Calculate amount of scrolling from background box and borders
    float scrollLength = (textLength - spInnerBox.gameObject.transform.GetComponent<MeshRenderer>().bounds.size.y + border * FONT_SIZE_TEXT) * densityScale * (isMainmenu ? 1.0f : Config.GetAvailableScreenHeight(true));
    
    GameObject sb = CreateScrollbar(new Vector2(.06f, 0.65f * size.y), textLength, border * 0.125f);
    sb.transform.parent = root.transform;
    sb.transform.localPosition = new Vector3(spInnerBox.gameObject.transform.localPosition.x + spInnerBox.width + 0.2f * border - .03f, spInnerBox.gameObject.transform.localPosition.y, -0.1f);

    mScrollModule.Init(textCarrier.transform, ScrollAreaModule.ScrollDirection.kScrollVertical, .5f, scrollLength, sb, false);
    // Scrolling starts paused. ClosePopup pauses it again when the popup closes.
    mScrollModule.PauseUpdate(true);
    
    return root;
  }
  
  /// <summary>
  /// Creates the scrollbar.
  /// </summary>
  /// <param name="size">Size of the scrollbar box.</param>
  /// <param name="textLength">Length of the scrollbox.</param>
  /// <param name="border">Border distance between the inner box and the sliding outer box.</param>
  public static GameObject CreateScrollbar(Vector2 size, float textLength, float border)
  {
    GameObject go = new GameObject("Scrollbar");
    Scrollbar sb = go.AddComponent<Scrollbar>();
    
    Vector4 backgroundColor  = new Vector4(196f/255f, 196f/255f, 143f/255f, 1);
    Vector4 frontgroundColor = Vector4.one;

    sb.Init(size, textLength, 12000.0f, border, PopupConfiguration.StatisticsScrollbarBack(), backgroundColor, PopupConfiguration.StatisticsScollbarFront(), frontgroundColor, PopupConfiguration.SettingsProgressbarMaterial(), mPopup.ForceScroll);
    return go;
  }
  
  /// <summary>
  /// Fills the text carrier with token texts and balues.
  /// </summary>
  /// <param name="box">Box to be filled with text.</param>
  /// <param name="border">Border space between each boxtext object.</param>
  /// <param name="tokens">Statistics for prefilling values.</param>
  /// <param name="isMainMenu">If set to <c>true</c> is main menu -> lower scale of everthing is nessesary.</param>
  /// <param name="scrollInputHandler">Input handler for forwarding touch input from boxes (scrollbar).</param>
  /// <param name="color">color representation for odd values.</param>
  /// <param name="numberColor">color representation for even values.</param>
  protected static GameObject CreateScrollbarText(
    StretchBox box, 
    float border, 
    List<StatisticsManager.StatisticsToken> tokens,
    bool isMainMenu, 
    ModularInputHandler scrollInputHandler,
    Material color,
    Material numberColor,
    Material color2 = null,
    Material numberColor2 = null)
  {
    GameObject textCarrier = new GameObject("TextCarrier");
    textCarrier.transform.localPosition = Constant.Vector3.zero;

    float boxWidth = box.width - border * 1.75f;

    float height = 0;
    int streifen = 0;
    for(int i = 0; i < mPopup.mStatistics.Count; i++)
    {
      // The two age tokens never get a row of their own. Their values are added after the name
      // rows instead.
      if(mPopup.mStatistics[i].identifier != StatisticsManager.StatisticsTokenIdentifier.OldestSheepAge
        && mPopup.mStatistics[i].identifier != StatisticsManager.StatisticsTokenIdentifier.OldestLivingSheepAge)
      { 
        string text = Language.Get(mPopup.mStatistics[i].text);
        // An age suffix is added for the oldest sheep in any case, but for the oldest living sheep
        // only when there is one, that is when the value is not "-".
        string number = Language.Get(mPopup.mStatistics[i].value);
        streifen ++;

        if (mPopup.mStatistics[i].identifier == StatisticsManager.StatisticsTokenIdentifier.OldestSheep)
        {
          // The stored age is divided by the length of a day and rounded down to whole days. For
          // example, 250 with a day of 100 shows as 2 days.
          float sheepAge = float.Parse(GlobalGameObjects.StatisticsManager.GetStatisticsTokenValue(StatisticsManager.StatisticsTokenIdentifier.OldestSheepAge));
          sheepAge = sheepAge / GlobalGameObjects.DayController.dayDuration;
          sheepAge = Mathf.Floor(sheepAge);
          
          string days = 
            sheepAge == 1f ? 
              Language.GetStringWithParams("T_DAY", "number", sheepAge.ToString()):
              Language.GetStringWithParams("T_DAYS", "number", sheepAge.ToString());
              
          // add age line
          number += " (" + days + ")";
        }
        else if(mPopup.mStatistics[i].identifier == StatisticsManager.StatisticsTokenIdentifier.OldestLivingSheep && number != "-")
        {
          //add age for living sheep
          float sheepAge = float.Parse(GlobalGameObjects.StatisticsManager.GetStatisticsTokenValue(StatisticsManager.StatisticsTokenIdentifier.OldestLivingSheepAge));
          sheepAge = sheepAge / GlobalGameObjects.DayController.dayDuration;
          sheepAge = Mathf.Floor(sheepAge);
          
          string days = 
            sheepAge == 1f ? 
              Language.GetStringWithParams("T_DAY", "number", sheepAge.ToString()):
              Language.GetStringWithParams("T_DAYS", "number", sheepAge.ToString());
              
          // add age line
          number += " (" + days + ")";
        }

        GameObject goText;
        GameObject goNumber;
        // Odd rows use the second material, so rows alternate between two looks when color2 is
        // given.
        if(streifen % 2 != 0 && color2 != null)
        {
          goText = CreateText(text, color2);
          goNumber = CreateText(number, numberColor2 != null ? numberColor2 : color2);
        }
        else
        {
          goText = CreateText(text, color); 
          goNumber = CreateText(number, numberColor); 
        }

        float scale = FONT_SIZE_TEXT;

        goText.GetComponent<CCText>().Width = boxWidth * (1 / scale); 
        goText.GetComponent<CCText>().mesh.RecalculateBounds();
        // Each text is laid out at the full box width, then its width is set to the measured text
        // width plus 0.05, so the width check below compares the real text sizes.
        goText.GetComponent<CCText>().Width = goText.GetComponent<MeshRenderer>().bounds.size.x + 0.05f; 

        goText.transform.localScale = Constant.Vector3.one * scale;
        goText.transform.parent = textCarrier.transform;
        goText.transform.localPosition = new Vector3(0, -height, 0);
        
        
        goNumber.GetComponent<CCText>().Width = boxWidth * (1 / scale); 
        goNumber.GetComponent<CCText>().mesh.RecalculateBounds();
        goNumber.GetComponent<CCText>().Width = goNumber.GetComponent<MeshRenderer>().bounds.size.x + 0.05f; 
        goNumber.GetComponent<CCText>().Alignment = CCText.AlignmentMode.Right; 

        goNumber.transform.localScale = Constant.Vector3.one * scale;
        goNumber.transform.parent = textCarrier.transform;
        goNumber.transform.localPosition = new Vector3(boxWidth - goNumber.GetComponent<MeshRenderer>().bounds.size.x, -height, 0);
        
        // When the label and the number do not fit on one line together, the number moves to its
        // own line.
        if(goNumber.GetComponent<CCText>().Width + goText.GetComponent<CCText>().Width > boxWidth * (1 / scale))
        {
          goNumber.GetComponent<CCText>().Text = "\n" + goNumber.GetComponent<CCText>().Text;
          goNumber.GetComponent<CCText>().mesh.RecalculateBounds();
        }
        
        // The row height uses the number's line count, which covers the case where the number was
        // moved to a new line.
        height += goNumber.GetComponent<CCText>().LineHeight * scale * goNumber.GetComponent<CCText>().LineCount + .025f;
      }
    }
      
    return textCarrier;
  }

  private void Update()
  {
    // The inverse transform of the background is passed to both text materials every frame so
    // their shader can work in the background's local space while the list scrolls.
    mTextMaterialLight.SetMatrix(ShaderID.Matrix, shaderBackground.worldToLocalMatrix);
    mTextMaterialDark.SetMatrix(ShaderID.Matrix, shaderBackground.worldToLocalMatrix);
  }

  public void ForceScroll(float value)
  {
    mScrollModule.ForcePosition(value);
  }
  
  protected override Vector3 GetPositionForRootObject()
  {
    return screenPosition;
  }
  
  /// <summary>
  /// Closes only this popup.
  /// </summary>
  public override void ClosePopup()
  {
    if (CanProcessInputs())
    {
      mScrollModule.PauseUpdate(true);
      if (mCancelCallback != null)
      {
        mCancelCallback();
      }

      // Closing always goes back to the settings menu, in whichever context the popup was opened.
      GlobalGameObjects.MainMenuController.OpenSettingsMenu(isMainmenu, true);
      
      Popup.RemovePopup(gameObject);
      
    }
  }

  protected override PopupInputhandler AddPopupInputhandler() 
  {
    // An existing StatisticsInputhandler is reused so that a second handler is not added.
    PopupInputhandler tempHandler = GetComponent<StatisticsInputhandler>();
    if(tempHandler == null)
    {
      tempHandler = gameObject.AddComponent<StatisticsInputhandler>();
    }

    mInputHandler = tempHandler;

    return mInputHandler as PopupInputhandler;
  }
}
