/*
 * Drives a baby sheep's hats: at Init it finds eight hat and helmet sprite renderers among its
 * children, keyed by type (hat or helmet), orientation (kDown for the default view, kFront for the
 * camera view) and layout (front or back). SetHatSprite switches all eight off along with both
 * ears, then turns on one set of four with sprites from the HatSpriteProvider. Ears come back for
 * no hat and for hats, but stay hidden under helmets. Reset returns to no hat and white wool.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Animation/BabyAnimationController")]
public class BabyAnimationController : BaseAnimationController, IResetable
{
    public GameObject earFront;
    public GameObject earBack;
    public SpriteRenderer cameraLookRenderer;
    public Sprite cameraLookSprite;
    private SpriteRenderer helmetDefaultFront;
    private SpriteRenderer helmetDefaultBack;
    private SpriteRenderer helmetCameraFront;
    private SpriteRenderer helmetCameraBack;
    private SpriteRenderer hatDefaultFront;
    private SpriteRenderer hatDefaultBack;
    private SpriteRenderer hatCameraFront;
    private SpriteRenderer hatCameraBack;

    /// <summary>
    /// Returns early once mInitialized is set; otherwise collects hat renderers before running the
    /// base initialization.
    /// </summary>
    protected override void Init()
    {
        if (this.mInitialized)
        {
            return;
        }
        this.InitializeHats();
        base.Init();
    }

    protected void InitializeHats()
    {
        // Inactive children are searched too. A later matching child overwrites an earlier one,
        // kMiddle and other orientations are ignored, and a slot with no match stays unassigned.
        AnimatedBabySprite[] componentsInChildren = base.GetComponentsInChildren<AnimatedBabySprite>(true);
        foreach (AnimatedBabySprite animatedBabySprite in componentsInChildren)
        {
            if (animatedBabySprite.type == AnimatedSprite.HatType.kHelmet)
            {
                if (animatedBabySprite.orientation == HatSpriteAnimationData.HatOrientation.kDown)
                {
                    if (animatedBabySprite.layout == AnimatedSprite.HatLayout.kFront)
                    {
                        this.helmetDefaultFront = animatedBabySprite.GetComponent<SpriteRenderer>();
                    }
                    else if (animatedBabySprite.layout == AnimatedSprite.HatLayout.kBack)
                    {
                        this.helmetDefaultBack = animatedBabySprite.GetComponent<SpriteRenderer>();
                    }
                }
                else if (animatedBabySprite.orientation == HatSpriteAnimationData.HatOrientation.kFront)
                {
                    if (animatedBabySprite.layout == AnimatedSprite.HatLayout.kFront)
                    {
                        this.helmetCameraFront = animatedBabySprite.GetComponent<SpriteRenderer>();
                    }
                    else if (animatedBabySprite.layout == AnimatedSprite.HatLayout.kBack)
                    {
                        this.helmetCameraBack = animatedBabySprite.GetComponent<SpriteRenderer>();
                    }
                }
            }
            else if (animatedBabySprite.type == AnimatedSprite.HatType.kHat)
            {
                if (animatedBabySprite.orientation == HatSpriteAnimationData.HatOrientation.kDown)
                {
                    if (animatedBabySprite.layout == AnimatedSprite.HatLayout.kFront)
                    {
                        this.hatDefaultFront = animatedBabySprite.GetComponent<SpriteRenderer>();
                    }
                    else if (animatedBabySprite.layout == AnimatedSprite.HatLayout.kBack)
                    {
                        this.hatDefaultBack = animatedBabySprite.GetComponent<SpriteRenderer>();
                    }
                }
                else if (animatedBabySprite.orientation == HatSpriteAnimationData.HatOrientation.kFront)
                {
                    if (animatedBabySprite.layout == AnimatedSprite.HatLayout.kFront)
                    {
                        this.hatCameraFront = animatedBabySprite.GetComponent<SpriteRenderer>();
                    }
                    else if (animatedBabySprite.layout == AnimatedSprite.HatLayout.kBack)
                    {
                        this.hatCameraBack = animatedBabySprite.GetComponent<SpriteRenderer>();
                    }
                }
            }
        }
    }

    public override void SetHatSprite(HatSpriteProvider.Hat hat, AnimatedSprite.HatType type)
    {
        // Calling Init here means the renderers are found even if a hat is set before the usual
        // initialization.
        this.Init();
        this.mHatType = type;
        this.mCurrentHat = hat;
        // Everything is switched off first so a change from helmet to hat, or back, leaves no old
        // renderer showing.
        this.hatDefaultFront.enabled = false;
        this.hatDefaultBack.enabled = false;
        this.hatCameraFront.enabled = false;
        this.hatCameraBack.enabled = false;
        this.helmetDefaultFront.enabled = false;
        this.helmetDefaultBack.enabled = false;
        this.helmetCameraFront.enabled = false;
        this.helmetCameraBack.enabled = false;
        this.earFront.SetActive(false);
        this.earBack.SetActive(false);
        // Either a kNone type or kHatNone hat sets both to none, so the stored state stays
        // consistent.
        if (this.mHatType == AnimatedSprite.HatType.kNone || this.mCurrentHat == HatSpriteProvider.Hat.kHatNone)
        {
            this.mHatType = AnimatedSprite.HatType.kNone;
            this.mCurrentHat = HatSpriteProvider.Hat.kHatNone;
            this.earFront.SetActive(true);
            this.earBack.SetActive(true);
        }
        else
        {
            Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> dictionary;
            Dictionary<HatSpriteAnimationData.HatOrientation, Sprite> dictionary2;
            // As used below, the first dictionary feeds the front-layer renderers and the second
            // the back-layer ones, each keyed by orientation.
            GlobalGameObjects.HatSpriteProvider.GetBabyHatSprites(hat, out dictionary, out dictionary2);
            if (this.mHatType == AnimatedSprite.HatType.kHat)
            {
                this.hatDefaultFront.sprite = dictionary[HatSpriteAnimationData.HatOrientation.kDown];
                this.hatDefaultBack.sprite = dictionary2[HatSpriteAnimationData.HatOrientation.kDown];
                this.hatCameraFront.sprite = dictionary[HatSpriteAnimationData.HatOrientation.kFront];
                this.hatCameraBack.sprite = dictionary2[HatSpriteAnimationData.HatOrientation.kFront];
                this.hatDefaultFront.enabled = true;
                this.hatDefaultBack.enabled = true;
                this.hatCameraFront.enabled = true;
                this.hatCameraBack.enabled = true;
                // Ears are shown with hats; the helmet branch leaves them hidden.
                this.earFront.SetActive(true);
                this.earBack.SetActive(true);
            }
            else
            {
                this.helmetDefaultFront.sprite = dictionary[HatSpriteAnimationData.HatOrientation.kDown];
                this.helmetDefaultBack.sprite = dictionary2[HatSpriteAnimationData.HatOrientation.kDown];
                this.helmetCameraFront.sprite = dictionary[HatSpriteAnimationData.HatOrientation.kFront];
                this.helmetCameraBack.sprite = dictionary2[HatSpriteAnimationData.HatOrientation.kFront];
                this.helmetDefaultFront.enabled = true;
                this.helmetDefaultBack.enabled = true;
                this.helmetCameraFront.enabled = true;
                this.helmetCameraBack.enabled = true;
            }
        }
        // Runs after every hat change, including resets; the trampoline subclass turns it into a
        // no-op.
        this.CheckForAchievements();
    }

    public override bool IsLookingIntoCamera()
    {
        // True only when both references are set and the renderer currently shows the camera-look
        // sprite.
        return this.cameraLookRenderer != null && this.cameraLookSprite != null && this.cameraLookRenderer.sprite == this.cameraLookSprite;
    }

    public void Reset()
    {
        this.SetHatSprite(HatSpriteProvider.Hat.kHatNone, AnimatedSprite.HatType.kNone);
        this.SetSheepColor(SheepColor.kWhite, true);
    }
}
