/*
 * Builds and animates a stack of resource counters at the top-right of the UI camera's view. For
 * each of the five entries in mResources it assembles an icon, amount text with a shadow, a
 * progress bar, a plus sign and input components under one shared carrier object. Each
 * OnResourceChanged event from the ResourceManager refreshes the texts and bars and starts a
 * per-resource coroutine. That coroutine slides the display in, holds it while its fade timer runs
 * or force requests remain, then slides it back out. Start must run before any show, hide or
 * lookup call, because it fills the dictionaries and creates the displays.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(ResourceManager))]
public class ResourceDisplay : MonoBehaviour
{
    /// <summary>
    /// Every position from GetTargetPosition uses this z, so a display ends at this depth even
    /// though creation first places it at z offset -10.
    /// </summary>
    private const float DEPTH = -2f;
    /// <summary>
    /// Seconds a display holds after being shown. The coroutine counts fadeOutTimer down from here
    /// and slides out at -1, so a display stays about four seconds after the last show.
    /// </summary>
    private const float DISPLAY_DURATION = 3f;

    [SerializeField] private Material mProgressbarMaterial;

    [SerializeField] private Material backgroundMaterial;

    public ResourceGraphics[] resourceGraphics;

    private ResourceManager mResourceManager;
    private Camera mCamera;
    /// <summary>
    /// Each Resource-keyed dictionary uses ResourceComparer, which compares resources by equality
    /// and hashes them as their integer value.
    /// </summary>
    private Dictionary<Resource, ResourceDisplayData> mResourceData = new Dictionary<Resource, ResourceDisplayData>(new ResourceComparer());
    private Dictionary<Resource, ResourceText> mResourceTexts = new Dictionary<Resource, ResourceText>(new ResourceComparer());
    private Dictionary<Resource, ProgressBar> mResourceProgressbars = new Dictionary<Resource, ProgressBar>(new ResourceComparer());
    /// <summary>
    /// Created in Start rather than here, so it stays null until then; PlayResourceAnimation checks
    /// for that.
    /// </summary>
    private Dictionary<Resource, GameObject> mResourceDisplays;
    private GameObject mResourceDisplayCarrier;
    private ShopHud mShopHud;

    /// <summary>
    /// Width (x) and height (y) of one display in world units at density scale 1. The progress bar,
    /// text scaling, collider, slot spacing and hint offset all derive from it.
    /// </summary>
    [HideInInspector] public Vector2 mResourceDisplaySize;

    private Vector3 mResourceScale;
    private GamePadButtonHint mGamePadButtonHint;

    /// <summary>
    /// While true, fade timers count down even for forced resources, which lets HideAllResources
    /// push forced displays off screen.
    /// </summary>
    private bool mResourcesAreHidden = false;

    public Material materialGrayscaleSprites;
    public Material materialGrayscaleText;
    public Material materialButtonTitle;

    /// <summary>
    /// The order of this array fixes both the creation order and the order in which visible
    /// displays are stacked into slots.
    /// </summary>
    private Resource[] mResources =
    {
        Resource.Gem,
        Resource.HappyStars,
        Resource.Wool,
        Resource.Wood,
        Resource.Petal
    };

    /// <summary>
    /// Index of the lowest visible display after the last renumbering, or -1 when none is visible.
    /// </summary>
    private int mHighestUsedSlot;

    private void Start()
    {
        // Must be set before CreateResourceDisplays, which sizes and places everything from it.
        mResourceDisplaySize = new Vector2(0.52325f, 0.1495f);
        mResourceDisplays = new Dictionary<Resource, GameObject>(new ResourceComparer());

        mResourceManager = gameObject.GetComponent<ResourceManager>();
        mCamera = GlobalGameObjects.UICamera;
        // The order values 0 to 4 follow mResources and are only read back by
        // GetResourceDisplayOrder. Every entry starts with slot -1, meaning not shown.
        mResourceData.Add(Resource.Gem, new ResourceDisplayData(0));
        mResourceData.Add(Resource.HappyStars, new ResourceDisplayData(1));
        mResourceData.Add(Resource.Wool, new ResourceDisplayData(2));
        mResourceData.Add(Resource.Wood, new ResourceDisplayData(3));
        mResourceData.Add(Resource.Petal, new ResourceDisplayData(4));

        // Relies on mResourceManager, mCamera and mResourceData being set above.
        CreateResourceDisplays();

        // Multicast delegates run in subscription order, so ShowResource handles each change
        // before CheckIfStorageIsFull does.
        mResourceManager.OnResourceChanged += ShowResource;
        mResourceManager.OnResourceChanged += CheckIfStorageIsFull;

        mShopHud = GlobalGameObjects.ShopHud;
        mShopHud.shopOpenStateChangedCallback += OnShopOpenStateChanged;

        // Resources that are already full at startup get isAtLimit set and the kFull animation.
        // Outside the Menu state they are also forced visible.
        for (int i = 0; i < mResources.Length; i++)
        {
            CheckIfStorageIsFull(mResources[i]);
        }

        // Both ad events only record the frame number. Running position coroutines compare it
        // against their copy and recompute their target.
        Config.OnAdsEnabled += OnAdStateChanged;
        Config.OnAdsDisabled += OnAdStateChanged;
    }

    private int mFrameOfLastAdChange = 0;

    private void OnAdStateChanged()
    {
        mFrameOfLastAdChange = Time.frameCount;
    }

    public Dictionary<Resource, int> GetResourceDisplayOrder()
    {
        // Builds a new dictionary on each call.
        return mResourceData.ToDictionary(x => x.Key, y => y.Value.order);
    }

    public float GetResourceDisplayWidth()
    {
        return mResourceDisplaySize.x * ScreenData.densityScale;
    }

    public float GetResourceDisplayHeight()
    {
        return mResourceDisplaySize.y * ScreenData.densityScale;
    }

    public float GetCurrentWidth()
    {
        Camera uiCamera = GlobalGameObjects.UICamera;
        // Converts world width to pixels. The camera shows orthographicSize*2 world units across
        // Screen.height pixels. For example, width 0.52325, orthographicSize 5 and a screen height
        // of 1000 give about 52.3 pixels; the result is 0 when no display is active.
        float width = GetResourceDisplayWidth() / (uiCamera.orthographicSize * 2f) * Screen.height;
        return IsVisible() ? width : 0f;
    }

    public Vector3 GetResourceDisplayPosition(Resource resourceType)
    {
        // Throws before Start has run, or for a resource outside mResources.
        return mResourceDisplays[resourceType].transform.position;
    }

    public void DefineResourceDisplaySlot()
    {
        // lastFrame is static, so renumbering runs at most once per frame across all instances,
        // even though every running coroutine calls this each frame.
        if (lastFrame == Time.frameCount) { return; }
        lastFrame = Time.frameCount;

        // Compacts slots. Every resource whose slot is not -1 gets the next index in mResources
        // order. For example, with Gem at -1, HappyStars at 10 and Wood at 10, HappyStars becomes
        // 0, Wood becomes 1 and mHighestUsedSlot ends at 1.
        mHighestUsedSlot = -1;
        for (int i = 0; i < mResources.Length; i++)
        {
            ResourceDisplayData currentResourceData = mResourceData[mResources[i]];
            if (currentResourceData.slot != -1)
            {
                mHighestUsedSlot++;
                currentResourceData.slot = mHighestUsedSlot;
            }
        }
    }

    static int lastFrame = -1;

    private void CreateResourceDisplays()
    {
        // Applied to each finished display at the end, so all local sizes below are in unscaled
        // units.
        mResourceScale = Vector3.one * ScreenData.densityScale;
        if (mResourceDisplayCarrier == null)
        {
            mResourceDisplayCarrier = new GameObject("resource_display");
            mResourceDisplayCarrier.layer = LayerID.UI;
        }

        // With no graphics configured only the empty carrier exists. mResourceDisplays stays
        // empty, so later ShowResource calls log a warning and return.
        if (resourceGraphics.Count() <= 0) return;
        DefineResourceDisplaySlot();

        for (int i = 0; i < mResources.Length; i++)
        {
            Resource resource = mResources[i];
            GameObject currentResourceDisplay = new GameObject("ResourceAmountDisplay_" + resource);
            currentResourceDisplay.transform.parent = mResourceDisplayCarrier.transform;

            //fetching current graphics
            ResourceGraphics currentGraphic = resourceGraphics.Where(x => x.type == resource).ToArray()[0];

            // The prefab is parented under this helper, so PositionChildren scales and offsets the
            // helper while the prefab keeps its own transform.
            GameObject iconScaler = new GameObject("resource_icon_scaling_helper");

            //instantiating the icon
            GameObject resourceIcon = (GameObject)Instantiate(
                currentGraphic.resourceDisplayPrefab,
                currentResourceDisplay.transform.position,
                Quaternion.identity
            );
            resourceIcon.transform.parent = iconScaler.transform;
            iconScaler.transform.parent = currentResourceDisplay.transform;
            resourceIcon.transform.localPosition = Vector3.zero;
            // PlayResourceAnimation later plays states by name on this Animator.
            resourceIcon.GetComponent<Animator>().enabled = true;

            //setup font
            GameObject textBoxCarrier = new GameObject("textBoxCarrier");
            textBoxCarrier.transform.parent = currentResourceDisplay.transform;

            CCText myText = textBoxCarrier.AddComponent<CCText>();
            myText.Alignment = CCText.AlignmentMode.Center;
            myText.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
            myText.VerticalAnchor = CCText.VerticalAnchorMode.Middle;

            int value = mResourceManager.ResourceAmounts[resource];
            // A max of 0 stands for an unlimited resource, and the bar below is then drawn full.
            int maxValue = mResourceManager.IsResourceUnlimited(resource) ? 0 : mResourceManager.ResourceMax[resource];

            myText.Text = value.ToString();
            BitmapManager.SetupMaterial(myText, currentGraphic.displayMaterial, false);
            myText.Color = Color.white;
            myText.Width = 4.0f;

            //scaling of the text
            myText.transform.localScale = Vector3.one * mResourceDisplaySize.y / myText.GetComponent<Renderer>().bounds.size.y;

            //distributing textures to other scripts
            mResourceTexts.Add(resource, new ResourceText(myText, value, maxValue));

            // For example, 30 of a 120 maximum gives 0.25, while an unlimited resource gives 1.
            float ratio = maxValue == 0 ? 1 : GetResourceRatio(resource);
            ProgressBar progressbar = ProgressBar.Create(
                Vector3.zero,
                mResourceDisplaySize,
                currentGraphic.barBack,
                currentGraphic.barFront,
                0f,
                1f,
                ratio,
                mProgressbarMaterial,
                true,
                true,
                new Vector3(-0.001f, 0.005f, 0.0f)
            );

            progressbar.transform.parent = currentResourceDisplay.transform;
            mResourceProgressbars.Add(resource, progressbar);

            //plus icon setup
            GameObject plusIconObject = null;
            // Always assigned here, so the null branch in PositionChildren is always taken for
            // these displays.
            plusIconObject = new GameObject("plusIcon");
            plusIconObject.transform.parent = currentResourceDisplay.transform;

            plusIconObject.AddComponent<SpriteRenderer>().sprite = currentGraphic.plus;

            currentResourceDisplay.layer = LayerID.UI;
            // GetComponentsInChildren includes the root itself, so the loop moves every object
            // created so far, including the prefab's children, to the UI layer.
            Transform[] tmpChildren = currentResourceDisplay.GetComponentsInChildren<Transform>();

            for (int k = 0; k < tmpChildren.Length; k++)
            {
                tmpChildren[k].gameObject.layer = LayerID.UI;
            }

            //positioning in the top right corner
            currentResourceDisplay.transform.position = mCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height)) + new Vector3(0.0f, 0.0f, -10);
            // Lays out the children in local space. The corner position set above is replaced
            // further down by the off-screen target.
            PositionChildren(iconScaler, textBoxCarrier, plusIconObject, mResourceDisplaySize, currentGraphic.iconOffset);

            // The shadow is offset by 0.003 right and 0.003 down from the text.
            GameObject shadow = Helper.CreateTextShadow(
                textBoxCarrier,
                currentGraphic.displayShadowMaterial,
                new Vector2(0.003f, -0.003f),
                -0.2f,
                currentGraphic.outlineColor
            );

            shadow.GetComponent<CCText>().Width = 4.0f;

            //add input script
            currentResourceDisplay.AddComponent<BoxCollider>().size = mResourceDisplaySize * 1.2f;
            currentResourceDisplay.AddComponent<ModularInputHandler>();
            // The collider added above is 20% larger than the display, which widens the tap area.
            // This handler is told which resource it belongs to.
            currentResourceDisplay.AddComponent<ResourceDisplayInputHandler>().resource = resource;
            currentResourceDisplay.AddComponent<ActivateOnTap>();
            currentResourceDisplay.AddComponent<MoveCamera>();

            mResourceDisplays.Add(resource, currentResourceDisplay);
            // All slots are still -1 after the startup renumbering, so each display starts
            // off-screen to the right, at the height slot -1 yields.
            currentResourceDisplay.transform.position = GetTargetPosition(mResourceData[resource].slot, false);

            // Kinematic and without gravity, so the body only follows the transform writes made by
            // the coroutine.
            Rigidbody resourceBody = currentResourceDisplay.AddComponent<Rigidbody>();
            resourceBody.isKinematic = true;
            resourceBody.useGravity = false;

            currentResourceDisplay.transform.localScale = mResourceScale;

            PlayResourceAnimation(resource, ResourceAnimation.kSmile);

            // A timer of -1 marks the display as faded out. It still passes the fadeOutTimer <=
            // DISPLAY_DURATION checks in ShowAllResources.
            mResourceData[resource].fadeOutTimer = -1;
        }

        mGamePadButtonHint = mResourceDisplayCarrier.AddComponent<GamePadButtonHint>();
        mGamePadButtonHint.button = GamePadButton.kButtonY;
        mGamePadButtonHint.spriteOffset = Vector3.zero;
        // Sizes the Y-button hint to 80% of the display height, measured against the button
        // sprite's height.
        mGamePadButtonHint.scale = Vector3.one * .8f * (mResourceDisplaySize.y / GlobalGameObjects.GamePadHints.GetSpriteForButton(GamePadButton.kButtonY).bounds.size.y);
    }

    private void PositionChildren(GameObject iconCarrier, GameObject textCarrier, GameObject plusIcon, Vector2 size, Vector3 iconOffset)
    {
        // Maps 0.6 units of icon to the display height. For example, with size.y 0.1495 the scale
        // is about 0.249.
        iconCarrier.transform.localScale = Vector3.one * (size.y / 0.6f);
        iconCarrier.transform.localPosition = new Vector3(0.0f, 0.0f, -0.1f) + iconOffset;

        // The text starts 0.19 right of the left edge; with size.x 0.52325 that is -0.071625. A
        // plus icon shifts it further right by half the icon's width plus a 0.015 margin.
        float textStart = .19f - size.x / 2;
        if (plusIcon != null)
        {
            // The plus icon is scaled to half the display height and placed against the left edge
            // with a 0.015 margin.
            plusIcon.transform.localScale = Vector3.one * .5f * (size.y / plusIcon.GetComponent<Renderer>().bounds.size.y);
            plusIcon.transform.localPosition = new Vector3(-size.x / 2 + plusIcon.GetComponent<Renderer>().bounds.size.x / 2 + 0.015f, 0.005f, -0.1f);

            textStart += plusIcon.GetComponent<Renderer>().bounds.size.x / 2 + 0.015f;
        }

        textCarrier.transform.localPosition = new Vector3(textStart, 0.0075f, -.15f);
    }

    public void ShowResource(Resource resource)
    {
        // Event-handler form. It resets the timer but adds no force.
        ShowResource(resource, false);
    }

    public void ShowResource(Resource resource, bool forever)
    {
        ResourceDisplayData resourceData;
        if (!mResourceData.TryGetValue(resource, out resourceData))
        {
            Debug.LogWarning("ResourceData for resource not found: " + resource);
            return;
        }

        // The force is counted before the display lookup, so it still counts when the display is
        // missing. Each forced show needs one ReleaseResource to end it.
        if (forever)
        {
            resourceData.numForces++;
        }

        GameObject display;
        if (!mResourceDisplays.TryGetValue(resource, out display))
        {
            Debug.LogWarning("ResourceDisplay for resource not found: " + resource);
            return;
        }

        // Resets the hold time. Slot 10 only marks the display as visible;
        // DefineResourceDisplaySlot replaces it with a compact index.
        resourceData.fadeOutTimer = DISPLAY_DURATION;
        resourceData.slot = 10;

        int amount;
        if (!mResourceManager.ResourceAmounts.TryGetValue(resource, out amount))
        {
            Debug.LogWarning("ResourceAmount for resource not found: " + resource);
            return;
        }

        string amountText = amount.ToString();

        // Every CCText under the display receives the same amount string.
        CCText[] texts = display.GetComponentsInChildren<CCText>();

        for (int i = 0; i < texts.Length; i++)
        {
            texts[i].Text = amountText;
        }

        // Refreshes the cached values and bars of all resources, not just this one.
        UpdateResourceDisplay();

        // At most one coroutine runs per resource. One already running picks up the reset timer
        // and slot on its next frame.
        if (!resourceData.displayStarted)
        {
            StartCoroutine(UpdateResourceDisplayPosition(resource));
        }
    }

    public void SetResourceCanBeHidden(Resource resource, bool allowHide)
    {
        mResourceData[resource].allowHide = allowHide;
    }

    public Vector3 GetPositionBeneathResourceDisplays(Vector3 currentPosition, bool onScreen)
    {
        Vector3 offset = GetTargetPosition(mHighestUsedSlot + 1, onScreen);
        // Returns the current position plus a single frame's step toward the target, not the
        // target itself.
        return currentPosition + GetMovement(currentPosition, offset);
    }

    private IEnumerator UpdateResourceDisplayPosition(Resource resource)
    {
        GameObject display = mResourceDisplays[resource];
        ResourceDisplayData resourceData = mResourceData[resource];

        // When the coroutine exits here in the Transition state, displayStarted stays false, so a
        // later ShowResource can try again.
        if (resourceData.isAnimated) { yield break; }
        if (GlobalGameObjects.StateHandler.GetState() == StateHandler.State.Transition) { yield break; }

        resourceData.isAnimated = true;
        resourceData.displayStarted = true;
        display.GetComponent<Collider>().enabled = true;
        Vector3 topRightAbsolute, topRightCurrent;
        ScreenHelper.GetUpperRightScreenCorner(out topRightAbsolute, out topRightCurrent);
        // Right after ShowResource the timer is positive, so this first target is off-screen at
        // placeholder slot 10. On the first loop pass the slot is renumbered and the target moves
        // on-screen.
        Vector3 targetPosition = GetTargetPosition(resourceData.slot, resourceData.fadeOutTimer < 0);

        int displaySlot = resourceData.slot;
        // Puts the gamepad hint left of the display, half its width plus 0.05 away (scaled by
        // density), and 0.05 nearer in z.
        mGamePadButtonHint.spriteOffset = targetPosition + new Vector3(-(mResourceDisplaySize.x * .5f + .05f) * ScreenData.densityScale, 0, -.05f);

        int frameOfLastAdChange = mFrameOfLastAdChange;

        // Runs until the display has reached its target and its slot is -1, that is, until it has
        // fully slid out.
        while (display != null && ((display.transform.position - targetPosition).sqrMagnitude > 0 || resourceData.slot != -1))
        {
            yield return null;

            if (frameOfLastAdChange != mFrameOfLastAdChange)
            {
                frameOfLastAdChange = mFrameOfLastAdChange;
                // After an ad change the target is recomputed, with slot >= 0 meaning on-screen.
                targetPosition = GetTargetPosition(resourceData.slot, resourceData.slot >= 0);
                mGamePadButtonHint.spriteOffset = targetPosition + new Vector3(-(mResourceDisplaySize.x * .5f + .05f) * ScreenData.densityScale, 0, -.05f);
            }

            DefineResourceDisplaySlot();

            // The slot changes when displays above appear or leave, and the display then moves to
            // its new row.
            if (displaySlot != resourceData.slot)
            {
                targetPosition = GetTargetPosition(resourceData.slot, true);
                displaySlot = resourceData.slot;
            }

            if ((display.transform.position - targetPosition).sqrMagnitude > 0)
            {
                display.transform.position += GetMovement(display.transform.position, targetPosition);
                // Only the display in slot 0 carries the gamepad hint along with it.
                if (resourceData.slot == 0)
                {
                    mGamePadButtonHint.spriteOffset = display.transform.position + new Vector3(-(mResourceDisplaySize.x * .5f + .05f) * ScreenData.densityScale, 0, -.05f);
                }
            }

            if (resourceData.allowHide)
            {
                //update timer in case no one increases it
                if (resourceData.numForces <= 0 || mResourcesAreHidden)
                {
                    // Counts down in unscaled real time. From 3 it needs four seconds to reach -1;
                    // then the slot is cleared and the target moves off-screen.
                    resourceData.fadeOutTimer -= RealTimesystem.RealDeltaTime;
                    if (resourceData.fadeOutTimer <= -1)
                    {
                        bool wasOnTop = resourceData.slot == 0;
                        // A slot of -1 drops the display from the next renumbering, so the
                        // displays below it move up.
                        resourceData.slot = -1;
                        targetPosition = GetTargetPosition(resourceData.slot, false);
                        if (wasOnTop)
                        {
                            mGamePadButtonHint.spriteOffset = targetPosition;
                        }
                    }
                }
            }
        }

        // The collider is switched off so a hidden display can't be tapped. One frame later the
        // display snaps to its exact target.
        display.GetComponent<Collider>().enabled = false;
        yield return null;

        display.transform.position = targetPosition;
        // Clearing both flags lets the next ShowResource start a fresh coroutine.
        resourceData.displayStarted = false;
        resourceData.isAnimated = false;
    }

    private Vector3 GetMovement(Vector3 currentPosition, Vector3 targetPosition)
    {
        Vector3 neededMovement = targetPosition - currentPosition;
        // Speed is 2 world units per second of real time.
        Vector3 movement = neededMovement.normalized * RealTimesystem.RealDeltaTime * 2;

        // If a full step would overshoot, the remaining distance is used instead.
        if (Mathf.Abs(movement.x) > Mathf.Abs(neededMovement.x) || Mathf.Abs(movement.y) > Mathf.Abs(neededMovement.y))
        {
            movement = neededMovement;
        }

        // When the target lies to the right (sliding out), only x moves. Otherwise y moves first
        // while more than 0.001 of it remains. For example, (0.5, 0.3) moves in x only, (-0.5,
        // 0.3) in y only, and (-0.5, 0.0005) takes the diagonal step.
        if (neededMovement.x > 0)
        {
            movement.y = 0;
            movement.x = Mathf.Clamp(Mathf.Sign(neededMovement.x) * RealTimesystem.RealDeltaTime * 2, -Mathf.Abs(neededMovement.x), Mathf.Abs(neededMovement.x));
            neededMovement.y = 0;
        }
        else if (Mathf.Abs(neededMovement.y) > 0.001f)
        {
            movement.x = 0;
            movement.y = Mathf.Clamp(Mathf.Sign(neededMovement.y) * RealTimesystem.RealDeltaTime * 2, -Mathf.Abs(neededMovement.y), Mathf.Abs(neededMovement.y));
        }

        return movement;
    }

    private float GetTargetHeight(int slot)
    {
        // Distance from the top: padding, plus 0.12, plus half the height, plus one row pitch
        // (0.025 + height) per slot, all density-scaled. For example, slot 1 with density 1 and
        // zero padding gives 0.12 + 0.07475 + 0.1745 = 0.36925. Slot -1 lies above slot 0.
        return (Config.GetPaddingForZPosition(0) + .12f + mResourceDisplaySize.y / 2 + (.025f + mResourceDisplaySize.y) * slot) * ScreenData.densityScale;
    }

    private Vector3 GetTargetPosition(int slot, bool onScreen)
    {
        Vector3 upperRightInsideView = ScreenHelper.GetScreenUpperRightCorner(true, true);
        Vector3 upperRightOutsideView = ScreenHelper.GetScreenUpperRightCorner(false, true);

        float xAdd = (mResourceDisplaySize.x / 2 + .05f) * ScreenData.densityScale;

        // On-screen, the centre sits half a width plus 0.05 inside the corner. Off-screen it sits
        // the same distance beyond it.
        float x = (onScreen ? (upperRightInsideView.x - xAdd) : (upperRightOutsideView.x + xAdd));
        // Rows start below the height reported by FlockSizeDisplay.
        float y = upperRightInsideView.y - GetTargetHeight(slot) - GlobalGameObjects.FlockSizeDisplay.GetHeight();

        return new Vector3(x, y, DEPTH);
    }

    public void HideAllResources()
    {
        // Running coroutines then count these timers below -1 and slide out. Because the hidden
        // flag is set, forced resources count down too, and IsVisible reports false at once.
        mResourcesAreHidden = true;
        for (int i = 0; i < mResources.Length; i++)
        {
            Resource resource = mResources[i];
            mResourceData[resource].fadeOutTimer = -1;
            mResourceData[resource].displayStarted = false;
        }
    }

    public void UnhideResources()
    {
        // Only clears the flag. Nothing reappears until it is shown again.
        mResourcesAreHidden = false;
    }

    public void ReleaseAllResources()
    {
        for (int i = 0; i < mResources.Length; i++)
        {
            ReleaseResource(mResources[i]);
        }
    }

    public void ReleaseResource(Resource resource)
    {
        // The count never drops below 0, so extra releases leave it at 0.
        if (mResourceData[resource].numForces > 0)
        {
            mResourceData[resource].numForces--;
        }
    }

    public bool IsResourceForced(Resource resource)
    {
        return mResourceData[resource].numForces > 0;
    }

    /// <summary>
    /// True while any display's coroutine is running, including while it slides out.
    /// </summary>
    public bool IsVisible()
    {
        for (int i = 0; i < mResources.Length; i++)
        {
            if (mResourceData[mResources[i]].displayStarted)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsVisible(Resource resource)
    {
        // Also true for placeholder slot 10 before renumbering.
        return mResourceData[resource].slot >= 0;
    }

    /// <summary>
    /// PlayResourceAnimation maps each value to an Animator state name.
    /// </summary>
    public enum ResourceAnimation
    {
        kBigSmile,
        kSurprise,
        kSad,
        kSmile,
        kFull
    }

    public void ShowTutorial(Resource res)
    {
        TutorialSystem.GetInstance().ShowTutorial<TutorialIncreaseStorage>(mResourceDisplays[res]);
    }

    public void PlayResourceAnimation(Resource res, ResourceAnimation resAnim)
    {
        // Before Start there are no displays to animate.
        if (mResourceDisplays == null)
        {
            return;
        }

        string animationName;
        switch (resAnim)
        {
            case ResourceAnimation.kBigSmile:
                animationName = "big_smile";
                break;
            case ResourceAnimation.kFull:
                animationName = "full";
                break;
            case ResourceAnimation.kSad:
                animationName = "sad";
                break;
            case ResourceAnimation.kSmile:
                animationName = "smile";
                break;
            case ResourceAnimation.kSurprise:
                animationName = "surprise";
                break;
            default:
                animationName = string.Empty;
                break;
        }

        // Plays the named state on the first Animator found under the display, which is the icon
        // prefab's.
        mResourceDisplays[res].GetComponentInChildren<Animator>().Play(animationName);
    }

    /// <summary>
    /// The cached value and max avoid rewriting text that has not changed. Bars of unlimited
    /// resources are never updated here.
    /// </summary>
    public void UpdateResourceDisplay()
    {
        for (int i = 0; i < mResources.Length; i++)
        {
            Resource resource = mResources[i];
            int value = mResourceManager.ResourceAmounts[resource];
            int maxValue = mResourceManager.ResourceMax[resource];

            bool textDirty = false;

            // A changed max only marks the bar dirty; the text shows just the amount.
            if (maxValue != mResourceTexts[resource].maxValue)
            {
                mResourceTexts[resource].maxValue = maxValue;
                textDirty = true;
            }

            if (value != mResourceTexts[resource].value)
            {
                mResourceTexts[resource].value = value;
                mResourceTexts[resource].ccText.Text = value.ToString();
                textDirty = true;
            }

            if (!mResourceManager.IsResourceUnlimited(resource) && textDirty)
            {
                mResourceProgressbars[resource].SetValue(GetResourceRatio(resource));
            }
        }
    }

    public void ShowAllResources(bool forever = false)
    {
        mResourcesAreHidden = false;
        for (int i = 0; i < mResources.Length; i++)
        {
            Resource resource = mResources[i];
            if (mResourceData[resource].fadeOutTimer <= DISPLAY_DURATION)
            {
                ShowResource(resource, forever);

                // Full resources keep their current animation instead of smiling.
                if (!mResourceManager.IsAtResourceLimit(resource))
                {
                    PlayResourceAnimation(resource, ResourceAnimation.kSmile);
                }
            }
        }
    }

    public void ShowFullResources()
    {
        for (int i = 0; i < mResources.Length; i++)
        {
            Resource resource = mResources[i];
            if (mResourceData[resource].fadeOutTimer <= DISPLAY_DURATION && mResourceManager.IsAtResourceLimit(resource))//if timer is small then this resource hasn't been hidden
            {
                ShowResource(resource, false);
            }
        }
    }

    private float GetResourceRatio(Resource r)
    {
        // Amount over maximum as a float; for example, 45 of 60 gives 0.75.
        return ((float)mResourceManager.ResourceAmounts[r]) / ((float)mResourceManager.ResourceMax[r]);
    }

    public ResourceGraphics GetGraphicsForResource(Resource r)
    {
        // Returns the first entry whose type matches, and throws if there is none.
        return resourceGraphics.Where(x => x.type == r).ToArray()[0];
    }

    private void CheckIfStorageIsFull(Resource currentResource)
    {
        // Resources outside mResourceData are ignored.
        if (!mResourceData.ContainsKey(currentResource)) return;

        ResourceDisplayData resourceData = mResourceData[currentResource];
        bool atResourceLimit = mResourceManager.IsAtResourceLimit(currentResource);

        //is storage just filled up
        if (mResourceDisplays.ContainsKey(currentResource))
        {
            // Acts only on transitions. Becoming full forces the display visible (except in the
            // Menu state) and plays kFull; leaving full releases one force.
            if (!resourceData.isAtLimit && atResourceLimit)
            {
                resourceData.isAtLimit = true;

                if (GlobalGameObjects.StateHandler.GetState() != StateHandler.State.Menu)
                {
                    ShowResource(currentResource, true);
                }

                PlayResourceAnimation(currentResource, ResourceAnimation.kFull);
            }
            else if (resourceData.isAtLimit && !atResourceLimit)
            {
                resourceData.isAtLimit = false;
                ReleaseResource(currentResource);
            }
        }
    }

    private void OnShopOpenStateChanged()
    {
        // Closing the shop releases one force per resource, while opening it shows every resource
        // as forced.
        if (!mShopHud.shopVisible)
        {
            ReleaseAllResources();
        }
        else
        {
            ShowAllResources(true);
        }
    }

    /// <summary>
    /// Mutable per-resource state shared by the coroutine and the public calls. A slot of -1 means
    /// hidden; otherwise it is a compact index or the placeholder 10. numForces counts show
    /// requests that are still open.
    /// </summary>
    public class ResourceDisplayData
    {
        public bool displayStarted;
        public int slot;
        public int order;
        public float fadeOutTimer;
        public int numForces;
        public bool isAtLimit;
        public bool isAnimated;
        public bool allowHide;

        public ResourceDisplayData(int _order)
        {
            order = _order;
            displayStarted = false;
            slot = -1;
            fadeOutTimer = 0;
            numForces = 0;
            isAtLimit = false;
            allowHide = true;
        }
    }

    /// <summary>
    /// Graphics set in the inspector. Lookups take the first entry whose type matches.
    /// </summary>
    [System.Serializable]
    public class ResourceGraphics
    {
        public Resource type;
        public Sprite barFront;
        public Sprite barBack;
        public Sprite plus;
        public Sprite simpleIcon;
        public Sprite IconWithshadow;
        public Sprite decoIcon;
        public Sprite close;
        public Vector3 iconOffset;
        public Color textColor;
        public Color outlineColor;
        public Color popupColor;
        public Color buttonColor;
        public Color decoColor;
        public Color backgroundColor;
        public string popupTitle;
        public string storageTitle;
        public GameObject resourceDisplayPrefab;
        public Material textMaterial;
        public Material textMaterialBig;
        public Material amountMaterial;
        public Material displayMaterial;
        public Material displayShadowMaterial;
        public Material priceMaterial;
        public CCFont priceFont;
    }

    /// <summary>
    /// Caches the last value and max written, for change checks in UpdateResourceDisplay.
    /// </summary>
    private class ResourceText
    {
        public CCText ccText;
        public int value;
        public int maxValue;

        public ResourceText(CCText _ccText, int _value, int _maxValue)
        {
            ccText = _ccText;
            value = _value;
            maxValue = _maxValue;
        }
    }

    public GameObject[] GetResourceDisplays()
    {
        // Follows the dictionary's own enumeration order.
        return mResourceDisplays.Select(x => x.Value).ToArray();
    }

    public GameObject GetResourceDisplay(Resource resource)
    {
        // Throws if the resource has no display.
        return mResourceDisplays.Where(x => x.Key == resource).Select(x => x.Value).ToArray()[0];
    }
}

/// <summary>
/// Compares resources by equality and hashes each one as its integer value.
/// </summary>
public class ResourceComparer : IEqualityComparer<Resource>
{

    public bool Equals(Resource x, Resource y)
    {
        return x == y;
    }

    public int GetHashCode(Resource x)
    {
        return (int)x;
    }
}
