/*
 * Shows a level-up title that pops in among bobbing bubbles, holds, moves up at half size and
 * squashes away, then passes the inherited mIcons to a new ItemUnlockMessage and removes itself.
 * Initialize builds title and bubbles and starts UpdateMessage, keeping its enumerator in
 * mUpdateAction so a tap can stop it and go straight to FadeOut. TriggerAnimation fires the
 * experience display's level-up animation once, whether the message runs out, is tapped or is
 * destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelUpMessage : ItemMessage
{
  private GameObject mRoot;
  private GameObject mLevelText;
  private bool mIsFadingOut;
  /// <summary>
  /// Kept so OnTapped can stop this exact coroutine; null once the sequence has finished or been
  /// stopped.
  /// </summary>
  private IEnumerator mUpdateAction;
  private bool mTriggeredAnimation;

  public override void Initialize()
  {
    int uiLayer = LayerID.UI;
    this.mRoot = new GameObject("MessageRoot");
    this.mRoot.transform.parent = this.transform;
    this.mLevelText = this.CreateLevelText(0.425f);
    this.mLevelText.transform.parent = this.mRoot.transform;
    this.mLevelText.transform.localPosition = Constant.Vector3.zero;
    Vector3 textSize = this.mLevelText.transform.FindChild("Main").GetComponent<Renderer>().bounds.size;
    this.CreateBubbles(this.mRoot, textSize, 5, 0.075f, 0.125f);
    this.mRoot.transform.localScale = Constant.Vector3.one * ScreenData.densityScale;
    this.mRoot.transform.localScale *= Config.GetAvailableScreenHeight();
    this.SetMessagePosition();
    foreach (Transform child in this.mRoot.GetComponentsInChildren<Transform>(true))
      child.gameObject.layer = uiLayer;
    this.mLevelText.AddComponent<ModularInputHandler>();
    ButtonInputHandler buttonInputHandler = this.mLevelText.AddComponent<ButtonInputHandler>();
    buttonInputHandler.ShouldBounce(false);
    buttonInputHandler.UseHitAction(true);
    buttonInputHandler.OnInputEnd += new ButtonInputHandler.InputEndDelegate(this.OnTapped);
    // Only the title takes taps; its collider is 5% larger than the text.
    this.mLevelText.AddComponent<BoxCollider>().size = new Vector3(textSize.x * 1.05f, textSize.y * 1.05f, 0.1f);
    this.mUpdateAction = this.UpdateMessage();
    this.StartCoroutine(this.mUpdateAction);
  }

  protected override void Update()
  {
  }

  protected void SetMessagePosition()
  {
    float screenX = (float) Screen.width * 0.5f;
    // Centred vertically above the ad; UpdateMessage later moves the title to the spot
    // ItemUnlockMessage uses.
    float screenY = ((float) Screen.height - Config.GetAdHeight()) * 0.5f;
    this.transform.position = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(screenX, screenY, 0.75f));
  }

  protected GameObject CreateLevelText(float height)
  {
    float maxWidth = 2.5f;
    float shadowOffset = 0.04f;
    this.mLevelText = new GameObject("LevelText");
    GameObject mainObject = new GameObject("Main");
    CCText ccText = mainObject.AddComponent<CCText>();
    ccText.transform.parent = this.mLevelText.transform;
    ccText.Text = galrerel.Language.Get("T_LEVELUP_TITLE");
    ccText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
    ccText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
    ccText.Alignment = CCText.AlignmentMode.Center;
    ccText.Bounding = CCText.BoundingMode.Margin;
    BitmapManager.SetupMaterial(ccText, PopupConfiguration.RewardTitleMaterial());
    ccText.Color = Constant.Color.white;
    ccText.mesh.RecalculateBounds();
    float heightScale = height / ccText.mesh.bounds.size.y;
    float widthScale = maxWidth / ccText.mesh.bounds.size.x;
    // Fits the title within 2.5 units wide and the given height without distortion.
    ccText.transform.localScale = Constant.Vector3.one * Mathf.Min(heightScale, widthScale);
    ccText.gameObject.transform.localPosition = new Vector3(0.0f, 0.0f, -0.05f);
    Helper.CreateTextBackground(ccText.gameObject, GlobalGameObjects.PopupProvider.materialBackground);
    GameObject shadow = Helper.CreateTextShadow(ccText.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0.0f, -shadowOffset));
    // Moves the shadow 0.01 further along z to keep it behind the text.
    shadow.transform.Translate(0.0f, 0.0f, 0.01f);
    return this.mLevelText;
  }

  /// <summary>
  /// Splits the middle 80% of the text width into amount equal slots and places one bubble at a
  /// random x in each and a random y within the text height, so bubbles spread evenly. Text width 2
  /// and five bubbles give 0.32-wide slots, the first spanning -0.8 to -0.48. Each height is random
  /// between the two height arguments.
  /// </summary>
  protected void CreateBubbles(GameObject root, Vector3 size, int amount, float maxHeight, float minHeight)
  {
    List<GameObject> bubbles = new List<GameObject>();
    float slotWidth = size.x * 0.8f / (float) amount;
    for (int index = 0; index < amount; ++index)
    {
      GameObject bubble = new GameObject(string.Format("Bubble_{0:00}", index));
      SpriteRenderer spriteRenderer = bubble.AddComponent<SpriteRenderer>();
      spriteRenderer.sprite = PopupConfiguration.TransparentBubble();
      spriteRenderer.transform.localScale = Constant.Vector3.one * (UnityEngine.Random.Range(minHeight, maxHeight) / spriteRenderer.bounds.size.y);
      bubble.transform.parent = root.transform;
      bubble.transform.localPosition = new Vector3(UnityEngine.Random.Range(-size.x * 0.4f + (float) index * slotWidth, -size.x * 0.4f + (float) (index + 1) * slotWidth), UnityEngine.Random.Range(-size.y * 0.5f, size.y * 0.5f), -0.1f);
      bubbles.Add(bubble);
    }
    this.StartCoroutine(this.UpdateBubbles(bubbles));
  }

  /// <summary>
  /// Each bubble bobs 0.05 with a two-second period and random phase. Scale stays zero until 0.25
  /// s, eases to full by 0.75 s, holds until the bubble's random 1.5 to 2 s lifetime, then eases to
  /// zero over 0.5 s and stays there.
  /// </summary>
  private IEnumerator UpdateBubbles(List<GameObject> bubbles)
  {
    float timer = 0.0f;
    Vector3[] defaultPositions = new Vector3[bubbles.Count];
    Vector3[] defaultScale = new Vector3[bubbles.Count];
    float[] modifier = new float[bubbles.Count];
    float[] duration = new float[bubbles.Count];
    for (int index = 0; index < defaultPositions.Length; ++index)
    {
      defaultPositions[index].x = bubbles[index].transform.position.x;
      defaultPositions[index].y = bubbles[index].transform.position.y;
      defaultPositions[index].z = bubbles[index].transform.position.z;
      defaultScale[index] = bubbles[index].transform.localScale;
      modifier[index] = UnityEngine.Random.value * Mathf.PI * 2f;
      duration[index] = UnityEngine.Random.Range(1.5f, 2f);
    }
    while (true)
    {
      timer += RealTimesystem.RealDeltaTime;
      for (int index = 0; index < bubbles.Count; ++index)
      {
        float bobbedY = defaultPositions[index].y + 0.05f * Mathf.Sin(modifier[index] + timer * Mathf.PI);
        bubbles[index].transform.localPosition = new Vector3(defaultPositions[index].x, bobbedY, defaultPositions[index].z);
        if (timer < 0.75f)
        {
          float growProgress = Mathf.Max((timer - 0.25f) / 0.5f, 0.0f);
          bubbles[index].transform.localScale = defaultScale[index] * Mathf.Sin(growProgress * Mathf.PI * 0.5f);
        }
        else if (timer > duration[index])
        {
          float shrinkProgress = Mathf.Min((timer - duration[index]) / 0.5f, 1f);
          bubbles[index].transform.localScale = defaultScale[index] * Mathf.Cos(shrinkProgress * Mathf.PI * 0.5f);
        }
        else
          bubbles[index].transform.localScale = defaultScale[index];
      }
      yield return null;
    }
  }

  /// <summary>
  /// Pop-in over 0.3 s: scale grows linearly 0 to 1 in the first half, then overshoots up to 25% on
  /// a decaying sine of 1.25 cycles, ending at exactly 1 because timer is clamped. After 1.75 s the
  /// title moves in 0.35 s to ItemUnlockMessage's screen point, halving its scale.
  /// </summary>
  protected IEnumerator UpdateMessage()
  {
    this.TriggerAnimation();
    float timer = 0.0f;
    float popDuration = 0.3f;
    while (timer < popDuration)
    {
      timer = Mathf.Min(timer + RealTimesystem.RealDeltaTime, popDuration);
      float progress = timer / popDuration;
      if (progress < 0.5f)
      {
        this.mLevelText.transform.localScale = Constant.Vector3.one * progress * 2f;
      }
      else
      {
        Vector3 bounce = new Vector3(0.25f, 0.25f, 0.0f) * Mathf.Sin((progress - 0.5f) * 5f * Mathf.PI) * ((1f - progress) * 2f);
        this.mLevelText.transform.localScale = Constant.Vector3.one + bounce;
      }
      yield return null;
    }
    yield return this.StartCoroutine(Helper.WaitForRealSeconds(1.75f));
    Vector3 startPosition = this.mLevelText.transform.position;
    float screenX = (float) Screen.width * 0.5f;
    float screenY = ((float) Screen.height - Config.GetAdHeight()) * (0.75f - 0.1f * (1f - Config.GetAvailableScreenHeight()));
    Vector3 targetPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(screenX, screenY, 0.75f));
    Vector3 startScale = this.mLevelText.transform.localScale;
    Vector3 targetScale = startScale * 0.5f;
    timer = 0.0f;
    float moveDuration = 0.35f;
    while (timer < moveDuration)
    {
      if (!this.mPaused)
      {
        timer += RealTimesystem.RealDeltaTime;
        float eased = Mathf.Sin(timer / moveDuration * Mathf.PI * 0.5f);
        this.mLevelText.transform.position = Vector3.Lerp(startPosition, targetPosition, eased);
        this.mLevelText.transform.localScale = Vector3.Lerp(startScale, targetScale, eased);
      }
      yield return null;
    }
    // If CheckEnvironmentUnlocks returns false, the title lingers three more seconds.
    if (!GlobalGameObjects.PlayerStats.CheckEnvironmentUnlocks(null, null))
      yield return new WaitForSeconds(3f);
    // FadeOut sets mIsFadingOut in its first step, which StartCoroutine runs at once, so later
    // taps return early instead of starting a second fade.
    this.StartCoroutine(this.FadeOut());
    this.mUpdateAction = null;
  }

  private void TriggerAnimation()
  {
    if (this.mTriggeredAnimation)
      return;
    GlobalGameObjects.ExperienceDisplay.TriggerLevelUpAnimation();
    this.mTriggeredAnimation = true;
  }

  /// <summary>
  /// Squashes the title's y scale to zero over 0.2 s, then checks environment unlocks, shows an
  /// ItemUnlockMessage if icons exist and removes this object.
  /// </summary>
  private IEnumerator FadeOut()
  {
    this.TriggerAnimation();
    this.mIsFadingOut = true;
    float timer = 0.0f;
    float duration = 0.2f;
    Vector3 startScale = this.mLevelText.transform.localScale;
    Vector3 targetScale = new Vector3(startScale.x, 0.0f, startScale.z);
    while (timer < duration)
    {
      if (!this.mPaused)
      {
        timer = Mathf.Min(timer + RealTimesystem.RealDeltaTime, duration);
        float eased = Mathf.Sin(timer / duration * Mathf.PI * 0.5f);
        this.mLevelText.transform.localScale = Vector3.Lerp(startScale, targetScale, eased);
      }
      yield return null;
    }
    GlobalGameObjects.PlayerStats.CheckEnvironmentUnlocks(null, null);
    if (this.mIcons != null && this.mIcons.Count > 0)
      MessageSystem.ShowMessage<ItemUnlockMessage>(this.mIcons);
    this.RemoveObject();
  }

  /// <summary>
  /// Ignored once fading; otherwise stops the main sequence wherever it is and fades out at once.
  /// </summary>
  protected override void OnTapped()
  {
    if (this.mIsFadingOut)
      return;
    if (this.mUpdateAction != null)
    {
      this.StopCoroutine(this.mUpdateAction);
      this.mUpdateAction = null;
    }
    this.StartCoroutine(this.FadeOut());
  }

  public override void PauseMessage()
  {
    base.PauseMessage();
    this.mRoot.SetActive(false);
  }

  public override void UnpauseMessage()
  {
    base.UnpauseMessage();
    this.mRoot.SetActive(true);
  }

  private void OnDestroy()
  {
    // Skipped while the application quits or a scene loads; otherwise the level-up animation fires
    // even if the message is destroyed early.
    if (Config.applicationHasQuit || SceneManager.isLoadingScene)
      return;
    this.TriggerAnimation();
  }
}
