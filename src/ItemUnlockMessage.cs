/*
 * Shows a banner for newly unlocked items. A background opens while a localized caption slides in
 * from the right, then each icon from the inherited mIcons list pops in over a glow and flies with
 * it toward the shop HUD chest, and finally the background closes and the object is removed.
 * Initialize builds the hierarchy under mRoot and starts two coroutines: UpdateGlow, which spins
 * the glow without end, and UpdateMessage, which runs FadeBackgroundAndMoveText, FadeIcon and
 * FadeOut in that order. The timed phases count in the shared mTimer, so OnTapped can end the
 * running phase by pushing it past the duration.
 */
using System.Collections;
using UnityEngine;

public class ItemUnlockMessage : ItemMessage
{
  protected const float ICON_SCALE_FACTOR = 1.25f;
  private GameObject mRoot;
  private GameObject mBackground;
  private GameObject mGlow;
  private GameObject mText;
  protected GameObject mIcon;
  protected string mDescription = "T_LEVELUP_ITEMS";
  /// <summary>
  /// Clock of whichever phase is running; each phase resets it to zero before use.
  /// </summary>
  private float mTimer;

  /// <summary>
  /// Banner size before root scaling: height fixed at 0.2, width from the UI camera's view. Width
  /// is 2 times orthographicSize, times screen width over the scaled screen height, divided by
  /// densityScale and available height. Example: orthographicSize 1, a 1000x2000 screen, available
  /// height 1 and density 1 give a width of 1.
  /// </summary>
  protected static Vector2 SIZE
  {
    get
    {
      float availableHeight = Config.GetAvailableScreenHeight();
      float screenWidth = (float) Screen.width;
      float scaledScreenHeight = (float) Screen.height * availableHeight;
      return new Vector2(GlobalGameObjects.UICamera.orthographicSize * 2f * (screenWidth / scaledScreenHeight) / ScreenData.densityScale / availableHeight, 0.2f);
    }
  }

  public override void Initialize()
  {
    int uiLayer = LayerID.UI;
    float borderDistance = 0.2f;
    this.mRoot = new GameObject("MessageRoot");
    this.mRoot.transform.parent = this.transform;
    GameObject background = this.CreateBackground(new Vector2(ItemUnlockMessage.SIZE.x, ItemUnlockMessage.SIZE.y), borderDistance);
    background.transform.parent = this.mRoot.transform;
    background.transform.localPosition = Constant.Vector3.zero;
    Vector3 textSize;
    GameObject text = this.CreateText(ItemUnlockMessage.SIZE.y * 0.55f, out textSize);
    text.transform.parent = background.transform;
    Vector3 glowSize;
    GameObject glow = this.CreateGlow(ItemUnlockMessage.SIZE.y * this.GetGlowScaleFactor(), out glowSize);
    glow.transform.parent = background.transform;
    // Needs at least one icon, since index 0 is read unchecked. All icons go under the background
    // at zero scale, so none shows until FadeIcon activates them one by one.
    GameObject firstIcon = this.mIcons[0];
    firstIcon.transform.parent = background.transform;
    firstIcon.SetActive(false);
    for (int index = 0; index < this.mIcons.Count; ++index)
    {
      this.mIcons[index].transform.parent = this.mBackground.transform;
      this.mIcons[index].transform.localScale = Constant.Vector3.zero;
    }
    float padding = 0.05f;
    // PlaceElements measures the glow's renderer bounds, so the glow is zeroed only after it;
    // zeroing first would leave it no width to place by.
    this.PlaceElements(text, glow, firstIcon, padding);
    glow.transform.localScale = Constant.Vector3.zero;
    // Multiplies back by the densityScale and available height that SIZE divides by.
    float rootScale = ScreenData.densityScale * Config.GetAvailableScreenHeight();
    this.mRoot.transform.localScale = Constant.Vector3.one * rootScale;
    this.SetMessagePosition();
    // Inactive children are included so the hidden first icon is also put on the UI layer.
    foreach (Transform child in this.mRoot.GetComponentsInChildren<Transform>(true))
      child.gameObject.layer = uiLayer;
    this.mRoot.AddComponent<ModularInputHandler>();
    ButtonInputHandler buttonInputHandler = this.mRoot.AddComponent<ButtonInputHandler>();
    buttonInputHandler.ShouldBounce(false);
    buttonInputHandler.UseHitAction(true);
    buttonInputHandler.OnInputEnd += new ButtonInputHandler.InputEndDelegate(this.OnTapped);
    BoxCollider boxCollider = this.mRoot.AddComponent<BoxCollider>();
    float doublePadding = padding * 2f;
    // Collider spans text width plus glow width plus three paddings, 1.25 times the banner height,
    // shifted right by one padding, covering the caption-and-glow pair.
    boxCollider.size = new Vector3(textSize.x + glowSize.x + padding + doublePadding, ItemUnlockMessage.SIZE.y * 1.25f, 0.1f);
    boxCollider.center = new Vector3(padding, 0.0f, 0.0f);
    this.StartCoroutine(this.UpdateGlow(this.mGlow.transform));
    this.StartCoroutine(this.UpdateMessage());
  }

  /// <summary>
  /// Centres the caption-and-glow pair: text moves right by half the glow width, glow left by half
  /// the text width, each plus half the padding. Text 1.0 wide, glow 0.5, padding 0.05 gives text x
  /// 0.275 and glow x -0.525. The icon takes the glow's x but a nearer z so it draws in front.
  /// </summary>
  protected virtual void PlaceElements(GameObject text, GameObject glow, GameObject icon, float padding)
  {
    float textWidth = text.transform.FindChild("Main").GetComponent<Renderer>().bounds.size.x;
    float glowWidth = glow.GetComponent<Renderer>().bounds.size.x;
    float textX = glowWidth * 0.5f + padding * 0.5f;
    float glowX = -textWidth * 0.5f - padding * 0.5f;
    text.transform.localPosition = new Vector3(textX, 0.0f, -0.1f);
    glow.transform.localPosition = new Vector3(glowX, 0.0f, -0.05f);
    icon.transform.localPosition = new Vector3(glowX, 0.0f, -0.1f);
  }

  protected override void OnTapped()
  {
    // Pushing mTimer past any duration ends the running loop at its next check; FadeIcon resets it
    // per icon, so one tap skips one icon, not all.
    this.mTimer = 999f;
  }

  protected void SetMessagePosition()
  {
    float screenX = (float) Screen.width * 0.5f;
    // 75% of the height above the ad, lowered as available height shrinks: 1 gives 0.75, 0.8 gives
    // 0.73.
    float screenY = ((float) Screen.height - Config.GetAdHeight()) * (0.75f - 0.1f * (1f - Config.GetAvailableScreenHeight()));
    this.transform.position = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(screenX, screenY, 0.75f));
  }

  protected GameObject CreateBackground(Vector2 size, float borderDistance)
  {
    this.mBackground = new GameObject("Background");
    StretchBox stretchBox = new StretchBox(size.x, size.y, borderDistance, PopupConfiguration.RewardBackground(), PopupConfiguration.PopupBackgroundMaterial());
    stretchBox.gameObject.transform.parent = this.mBackground.transform;
    stretchBox.gameObject.transform.localPosition = new Vector3(-size.x * 0.5f, -size.y * 0.5f, 0.0f);
    return this.mBackground;
  }

  protected GameObject CreateGlow(float height, out Vector3 glowSize)
  {
    this.mGlow = new GameObject("Glow");
    SpriteRenderer spriteRenderer = this.mGlow.AddComponent<SpriteRenderer>();
    spriteRenderer.sprite = PopupConfiguration.RewardGlow();
    // Uniform scale makes the rendered height equal height; glowSize is read afterwards so it is
    // the scaled size.
    this.mGlow.transform.localScale = Constant.Vector3.one * (height / spriteRenderer.bounds.size.y);
    glowSize = spriteRenderer.bounds.size;
    return this.mGlow;
  }

  protected GameObject CreateText(float height, out Vector3 textSize)
  {
    float shadowOffset = 0.02f;
    this.mText = new GameObject("Text");
    GameObject mainObject = new GameObject("Main");
    CCText ccText = mainObject.AddComponent<CCText>();
    ccText.transform.parent = this.mText.transform;
    ccText.Text = galrerel.Language.Get(this.mDescription);
    ccText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
    ccText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
    ccText.Width = 40f;
    ccText.Alignment = CCText.AlignmentMode.Center;
    BitmapManager.SetupMaterial(ccText, PopupConfiguration.RewardTextMaterial());
    ccText.Color = Constant.Color.white;
    ccText.mesh.RecalculateBounds();
    float widthScale = 1.65f / ccText.mesh.bounds.size.x;
    float heightScale = height / ccText.mesh.bounds.size.y;
    // The smaller ratio fits the caption within 1.65 units wide and the given height without
    // distortion.
    ccText.transform.localScale = Constant.Vector3.one * Mathf.Min(widthScale, heightScale);
    ccText.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -0.05f);
    textSize = ccText.GetComponent<Renderer>().bounds.size;
    Helper.CreateTextShadow(ccText.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0.0f, -shadowOffset));
    return this.mText;
  }

  /// <summary>
  /// Rotates the glow at -7 degrees per real second about z and pulses it 7.5% around the scale it
  /// had when the coroutine began, one pulse per pi seconds. Time stands still while mPaused is
  /// set.
  /// </summary>
  protected IEnumerator UpdateGlow(Transform glowTransform)
  {
    float t = 0.0f;
    Vector3 scale = glowTransform.localScale;
    while (true)
    {
      if (!this.mPaused)
      {
        t += RealTimesystem.RealDeltaTime;
        glowTransform.rotation = Quaternion.Euler(0.0f, 0.0f, t * -7f);
        glowTransform.localScale = scale * (1f + Mathf.Sin(t * 2f) * 0.075f);
      }
      yield return null;
    }
  }

  /// <summary>
  /// Over duration: in the first half the text lerps from start to target; in the second it wobbles
  /// along x around the target, amplitude 0.5 fading to zero over 1.5 oscillations. Max keeps the
  /// background's y scale rising to 1 at the midpoint and never shrinking. Final values are set
  /// afterwards because the last frame overshoots.
  /// </summary>
  protected IEnumerator FadeBackgroundAndMoveText(float duration, Vector3 textStartPosition, Vector3 textTargetPosition)
  {
    DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3("Popup", UnityEngine.Camera.main.transform.position, 1f, new float?(), 0.0f, "ItemUnlockedBarAppears");
    this.mTimer = 0.0f;
    float backgroundScale = 0.0f;
    while (this.mTimer < duration)
    {
      if (!this.mPaused)
      {
        this.mTimer += RealTimesystem.RealDeltaTime;
        float time = this.mTimer / duration;
        if (time < 0.5f)
        {
          this.mText.transform.localPosition = Vector3.Lerp(textStartPosition, textTargetPosition, time * 2f);
        }
        else
        {
          Vector3 wobble = new Vector3(-0.5f, 0.0f, 0.0f) * Mathf.Sin((time - 0.5f) * 6f * Mathf.PI) * ((1f - time) * 2f);
          this.mText.transform.localPosition = textTargetPosition + wobble;
        }
        backgroundScale = Mathf.Max(backgroundScale, Mathf.Sin(Mathf.PI * time));
        this.mBackground.transform.localScale = new Vector3(1f, backgroundScale, 1f);
      }
      yield return null;
    }
    this.mText.transform.localPosition = textTargetPosition;
    this.mBackground.transform.localScale = Constant.Vector3.one;
  }

  protected virtual float GetGlowScaleFactor()
  {
    return 2.5f;
  }

  protected virtual Vector3 GetIconTargetPosition()
  {
    return GlobalGameObjects.ShopHud.GetChest().transform.position;
  }

  protected virtual Vector3 GetIconStartScale()
  {
    Bounds bounds = this.mIcon.GetComponentInChildren<SpriteRenderer>().bounds;
    // Sizes the icon so its larger side is 1.25 banner heights. It reads current sprite bounds, so
    // FadeIcon calls it right after UpdateIcon resets the scale to one.
    return Constant.Vector3.one * (ItemUnlockMessage.SIZE.y * ItemUnlockMessage.ICON_SCALE_FACTOR * this.transform.localScale.x / Mathf.Max(bounds.size.x, bounds.size.y)) * Config.GetAvailableScreenHeight();
  }

  protected virtual float GetIconEndScaleFactor()
  {
    return 0.33f;
  }

  protected virtual Vector3 GetIconAnimationOffset(float progress)
  {
    float offsetLength = -0.4f * Mathf.Sin(progress * Mathf.PI);
    // Cos(pi) is -1 and Sin(pi) about zero, so this is an x bulge of 0.4 times sin(pi*progress):
    // zero at both ends, 0.4 halfway.
    return new Vector3(Mathf.Cos(Mathf.PI) * offsetLength, Mathf.Sin(Mathf.PI) * offsetLength, 0.0f);
  }

  protected virtual Vector3 UpdateScale(Vector3 defaultScale, float factor)
  {
    // Factor 0 gives a third of the default scale, factor 1 or more the full scale.
    return defaultScale * Mathf.Clamp01(factor + this.GetIconEndScaleFactor());
  }

  /// <summary>
  /// Runs every icon for the same duration, Mathf.Lerp(3, 1.5, count/5): one icon lasts 2.7 s, five
  /// or more 1.5 s. Each icon pops in over 0.25 s at the glow's start, holds, then in the last 0.66
  /// s flies with the glow to GetIconTargetPosition, shrinking while the glow fades out by the
  /// flight's halfway point.
  /// </summary>
  protected IEnumerator FadeIcon()
  {
    this.mGlow.transform.localScale = Constant.Vector3.one;
    Vector2 size = ItemUnlockMessage.SIZE;
    float glowHeight = size.y * this.GetGlowScaleFactor();
    Bounds bounds = this.mGlow.GetComponent<Renderer>().bounds;
    Vector3 glowBoundsSize = bounds.size;
    Vector3 glowScale = Constant.Vector3.one * (glowHeight / glowBoundsSize.y) * Config.GetAvailableScreenHeight();
    Vector3 defaultPosition = this.mGlow.transform.position;
    float duration = Mathf.Lerp(3f, 1.5f, (float) this.mIcons.Count / 5f);
    for (int index = 0; index < this.mIcons.Count; ++index)
    {
      this.mTimer = 0.0f;
      this.UpdateIcon(this.mIcons[index]);
      // Several icons use the repeat sound at pitch 1.05946 to the power of index, rising per
      // icon, about 1.12 for the third.
      if (this.mIcons.Count == 1)
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3("RewardItemAppears", UnityEngine.Camera.main.transform.position);
      else
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3("RewardItemAppearsRepeat", UnityEngine.Camera.main.transform.position, 1f, new float?(1f * Mathf.Pow(1.05946f, (float) index)));
      Vector3 iconScale = this.GetIconStartScale();
      this.mIcon.transform.localScale = Constant.Vector3.zero;
      while (this.mTimer < duration)
      {
        if (!this.mPaused)
        {
          this.mTimer += RealTimesystem.RealDeltaTime;
          float factor = 1f;
          float popInDuration = 0.25f;
          float flyDuration = 0.66f;
          if (this.mTimer < popInDuration)
          {
            factor = Mathf.Sin(this.mTimer / popInDuration * Mathf.PI * 0.5f);
            this.mGlow.transform.position = defaultPosition;
            this.mIcon.transform.position = defaultPosition + new Vector3(0.0f, 0.0f, -0.1f);
            SpriteRenderer glowRenderer = this.mGlow.GetComponent<SpriteRenderer>();
            Color color = glowRenderer.color;
            color.a = 1f;
            glowRenderer.color = color;
          }
          else if (this.mTimer > duration - flyDuration)
          {
            float flyTime = this.mTimer - (duration - flyDuration);
            float flyProgress = flyTime / flyDuration;
            Vector3 targetPosition = this.GetIconTargetPosition();
            // Takes the target's z, so the lerp moves only across the screen.
            Vector3 startPosition = defaultPosition + new Vector3(0.0f, 0.0f, targetPosition.z - defaultPosition.z);
            Vector3 iconAnimationOffset = this.GetIconAnimationOffset(flyProgress);
            float time = Mathf.Sin(flyProgress * Mathf.PI * 0.5f);
            this.mGlow.transform.position = Vector3.Lerp(startPosition, targetPosition, time) + iconAnimationOffset;
            SpriteRenderer glowRenderer = this.mGlow.GetComponent<SpriteRenderer>();
            Color color = glowRenderer.color;
            color.a = 1f - 1f * (flyTime * 2f / flyDuration);
            glowRenderer.color = color;
            Vector3 iconDepthOffset = new Vector3(0.0f, 0.0f, -0.1f);
            this.mIcon.transform.position = Vector3.Lerp(startPosition + iconDepthOffset, targetPosition + iconDepthOffset, time) + iconAnimationOffset;
            factor = 1f - time;
          }
          float textPulse = 0.0f;
          // From the second icon on, the caption swells up to 10% in each icon's first 0.25 s.
          if (index > 0 && this.mTimer > 0.0f && this.mTimer < 0.25f)
            textPulse = Mathf.Sin(this.mTimer / 0.25f * Mathf.PI);
          this.mText.transform.localScale = Constant.Vector3.one + new Vector3(0.1f, 0.1f, 0.1f) * textPulse;
          this.mIcon.transform.localScale = this.UpdateScale(iconScale, factor);
          this.mGlow.transform.localScale = this.UpdateScale(glowScale, factor);
        }
        yield return null;
      }
    }
    this.mGlow.transform.localScale = Constant.Vector3.zero;
    this.mIcon.transform.localScale = Constant.Vector3.zero;
    this.OnMessageFinished();
  }

  protected virtual void OnMessageFinished()
  {
  }

  protected IEnumerator UpdateMessage()
  {
    this.mTimer = 0.0f;
    Vector3 textTargetPosition = this.mText.transform.localPosition;
    // The caption's centre starts half its measured width past the banner's right edge, so it
    // slides in from outside.
    float startX = ItemUnlockMessage.SIZE.x * 0.5f + this.mText.transform.FindChild("Main").GetComponent<Renderer>().bounds.size.x * 0.5f / this.transform.localScale.x;
    Vector3 textStartPosition = new Vector3(startX, textTargetPosition.y, textTargetPosition.z);
    this.mText.transform.localPosition = textStartPosition;
    this.mBackground.transform.localScale = Constant.Vector3.zero;
    yield return this.StartCoroutine(this.FadeBackgroundAndMoveText(0.6f, textStartPosition, textTargetPosition));
    yield return this.StartCoroutine(this.FadeIcon());
    yield return this.StartCoroutine(this.FadeOut(0.3f));
    this.RemoveObject();
  }

  /// <summary>
  /// Closes the background along half a cosine from full height to zero; clamping mTimer makes the
  /// last frame land exactly at zero.
  /// </summary>
  protected IEnumerator FadeOut(float duration)
  {
    this.mTimer = 0.0f;
    while (this.mTimer < duration)
    {
      this.mTimer = Mathf.Min(this.mTimer + RealTimesystem.RealDeltaTime, duration);
      float progress = this.mTimer / duration;
      this.mBackground.transform.localScale = new Vector3(1f, Mathf.Cos(Mathf.PI * progress) * 0.5f + 0.5f, 1f);
      yield return null;
    }
  }

  protected override void Update()
  {
  }

  /// <summary>
  /// A new icon takes the previous one's position and the previous one is hidden. Icons end up
  /// under this object, outside mRoot, so the pause methods toggle mIcon separately.
  /// </summary>
  protected virtual void UpdateIcon(GameObject icon)
  {
    if (this.mIcon != null && this.mIcon != icon)
    {
      icon.transform.position = this.mIcon.transform.position;
      this.mIcon.SetActive(false);
    }
    this.mIcon = icon;
    this.mIcon.SetActive(true);
    this.mIcon.transform.parent = this.transform;
    this.mIcon.transform.localScale = Constant.Vector3.one;
  }

  public override void PauseMessage()
  {
    base.PauseMessage();
    this.mRoot.SetActive(false);
    if (this.mIcon == null)
      return;
    this.mIcon.SetActive(false);
  }

  public override void UnpauseMessage()
  {
    base.UnpauseMessage();
    this.mRoot.SetActive(true);
    if (this.mIcon == null)
      return;
    this.mIcon.SetActive(true);
  }
}
