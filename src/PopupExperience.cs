/*
 * Builds a horizontally scrolling level overview popup and plays its reveal animations. Create
 * sizes and places the popup, may add an XP boost message, and calls CreateSelection, which lays
 * level hubs along a sine path with progress bubbles between them. Each LevelHub constructor
 * builds its level's bubble, number, reward icons, adventure pictures and decorative bubbles, and
 * appends shrink and grow entries to the popup's shared mScaleAnimations list. Create snaps those
 * objects to their start scales and compresses the delays, and Update plays the list in order on
 * unscaled time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using galrerel;
using UnityEngine;
using DarkTonic.MasterAudio;

public class PopupExperience : Popup
{
    /// <summary>
    /// Level the player saw on the previous visit. It is a float so that a fractional part can mark
    /// progress toward the next level; LevelHub and CreateSelection compare against it to decide
    /// what is new and gets animated. Create must set it before CreateSelection runs.
    /// </summary>
    public float lastSeenLevel;

    /// <summary>
    /// Turns pixel-like size numbers into layout units, e.g. a random 10..25 becomes a radius of
    /// about 0.029..0.071.
    /// </summary>
    private const float LAYOUT_SCALE_FACTOR = 1f / 350f;
    /// <summary>
    /// Amplitude of the sine path the hubs follow; GetPathY multiplies it by extensionScale, and
    /// the hub tilt angle uses it as the slope factor.
    /// </summary>
    private const float PATH_FACTOR = 0.125f;

    /// <summary>
    /// Callback from the creation parameters, invoked by OnFadeOutFinished once the fade-out
    /// completes.
    /// </summary>
    private Action mFadeOutFinishedAction = null;
    /// <summary>
    /// Index of the first scale animation Update has not yet finished; entries before it are
    /// skipped.
    /// </summary>
    private int mScaleAnimationIndex = 0;
    /// <summary>
    /// Unscaled time accumulated by Update. Each finished animation subtracts its delay from it, so
    /// the value stays relative to the current head of the list.
    /// </summary>
    private float mScaleAnimationTimer = 0f;
    /// <summary>
    /// Ordered reveal queue shared by CreateSelection and every LevelHub. The order matters because
    /// each entry starts only after the delays of the entries before it.
    /// </summary>
    private List<ScaleAnimation> mScaleAnimations = new List<ScaleAnimation>();
    private List<LevelHub> mLevelHubs = new List<LevelHub>();
    /// <summary>
    /// 1 normally, 0.6 when the XP boost message takes the lower part of the screen; it shrinks the
    /// popup height, hub spacing, bubbles and path amplitude.
    /// </summary>
    private float extensionScale = 1f;
    private TweenComponent messageTween = null;
    /// <summary>
    /// Full scale and vertically collapsed scale (y = 0) of the XP boost message, computed in
    /// Create and used by PlayMessageAnimation to open and close it.
    /// </summary>
    private Vector3 mMaxMessageScale = Constant.Vector3.zero;
    private Vector3 mMinMessageScale = Constant.Vector3.zero;
    private GameObject mSpinner = null;
    private GameObject mPlayButton = null;
    private SpriteRenderer mMessageIconRenderer = null;
    /// <summary>
    /// Set while an XP boost interstitial is pending or has succeeded, so repeated taps do not
    /// request it again.
    /// </summary>
    private bool mRequestedXpBoost = false;

    /// <summary>
    /// Input handler of the hub for the player's current level, set in LevelHub.MakeButton so
    /// Create can scroll that hub into view.
    /// </summary>
    public InputHandler currentLevelInputHandler = null;

    /// <summary>
    /// One entry of the reveal queue: scales an object from startScale to endScale over length
    /// seconds, with delay seconds before the next entry starts, and can play a plop sound once
    /// near the end.
    /// </summary>
    public class ScaleAnimation
    {
        public GameObject gameObject;

        public Vector3 startScale;
        public Vector3 endScale;

        public float delay;
        public float length;

        public bool playSound;
        public float soundPitch;
        public string soundVariation;
        /// <summary>
        /// When false, Create leaves the object at its current scale instead of snapping it to
        /// startScale. This is used when the same object first shrinks and then regrows.
        /// </summary>
        public bool setStartScale = true;

        /// <summary>
        /// Grow-in form: starts from zero and ends at the object's scale at construction time, so
        /// it must be built before Create snaps the object to zero.
        /// </summary>
        public ScaleAnimation(GameObject _gameObject, float _delay = 0.1f, float _length = 0.5f, bool _playSound = false, float _soundPitch = 1f, string _soundVariation = null)
        {
            gameObject = _gameObject;

            startScale = Constant.Vector3.zero;
            endScale = _gameObject.transform.localScale;

            delay = _delay;
            length = _length;

            playSound = _playSound;
            soundPitch = _soundPitch;
            soundVariation = _soundVariation;
        }

        /// <summary>
        /// Explicit form, used for shrink-out animations such as current scale to zero.
        /// </summary>
        public ScaleAnimation(GameObject _gameObject, Vector3 _startScale, Vector3 _endScale, float _delay = 0.1f, float _length = 0.5f, bool _playSound = false, float _soundPitch = 1f, string _soundVariation = null)
        {
            gameObject = _gameObject;

            startScale = _startScale;
            endScale = _endScale;

            delay = _delay;
            length = _length;

            playSound = _playSound;
            soundPitch = _soundPitch;
            soundVariation = _soundVariation;
        }
    }

    /// <summary>
    /// Builds the visuals of one level on the path. Two flags drive everything: mIsLocked (level
    /// above the player's level) and mLevelNotSeen (level above lastSeenLevel). A locked, unseen
    /// level gets only the dark locked visuals, and a seen, unlocked level gets only the light
    /// unlocked visuals. A level that is unseen but unlocked gets both, and the locked layer
    /// shrinks away while the unlocked layer grows in.
    /// </summary>
    public class LevelHub
    {
        private int mLevelNumber;
        private PopupExperience mPopup;
        private bool mIsLocked;
        private bool mLevelNotSeen;
        /// <summary>
        /// Shrink and grow animations are collected separately and appended old-first, so all of a
        /// hub's locked layers disappear before its unlocked layers appear.
        /// </summary>
        private List<ScaleAnimation> mOldScaleAnimations = new List<ScaleAnimation>();
        private List<ScaleAnimation> mNewScaleAnimations = new List<ScaleAnimation>();
        private bool mPlaySound = false;

        public GameObject gameObject { get; private set; }

        public Transform transform { get { return gameObject.transform; } }

        /// <summary>
        /// Builds the root object and its children under a BackgroundRoot scaled by extensionScale.
        /// It picks free ring angles for item icons and adventure pictures and fills the remaining
        /// angles with decorative bubbles. It then queues the animations on the popup and adds the
        /// hub's collider and input handler. The variable "button" ends up as the root only if no
        /// item or picture button was created; MakeButton relies on this.
        /// </summary>
        public LevelHub(PopupExperience popup, Vector2 size, float angle, int level, ScrollAreaModule scrollModule,
            List<ShopItem> shopItems, bool playSound)
        {
            mPopup = popup;
            mLevelNumber = level;
            // Example: player level 5 gives locked hubs for levels 6 and up.
            mIsLocked = (mLevelNumber > GlobalGameObjects.PlayerStats.Level);
            // Example: lastSeenLevel 3.5 marks levels 4 and up as unseen.
            mLevelNotSeen = (mLevelNumber > mPopup.lastSeenLevel);
            mPlaySound = playSound;

            gameObject = new GameObject("Level_" + level + "_Root");
            gameObject.transform.localEulerAngles = new Vector3(0f, 0f, angle);

            var background = new GameObject("BackgroundRoot");
            background.transform.SetParent(gameObject.transform, false);
            background.transform.localScale = Constant.Vector3.one * popup.extensionScale;

            var bgTransform = background.transform;

            Color lockedColor = new Color32(63, 122, 169, 255);
            GameObject button = gameObject;

            Color bgColor;
            float sizeRatio;
            string meshName;

            GameObject lockedBubble = null;

            // The dark, small locked bubble exists only on unseen levels, because it is either the
            // final state of a locked level or the layer that shrinks away when the level was
            // unlocked since the last visit.
            if (mLevelNotSeen)
            {
                bgColor = lockedColor;
                sizeRatio = 0.25f / 1.75f;
                meshName = "LockedLevelBubble";

                lockedBubble = CreateBubble(meshName, sizeRatio, bgTransform, Constant.Vector3.zero, bgColor);
            }
            
            GameObject bubble = null;

            if (!mIsLocked)
            {
                bgColor = new Color32(217, 238, 255, 255);
                sizeRatio = 0.55f / 1.75f;
                meshName = "LevelBubble";

                bubble = CreateBubble(meshName, sizeRatio, bgTransform, Constant.Vector3.zero, bgColor);
            }

            // Either argument may be null. AddScaleAnimation queues the pair only for unseen,
            // unlocked levels and skips any null side.
            AddScaleAnimation(lockedBubble, bubble, 0.25f, 0.25f, false, 1f);

            GameObject levelNumberLockedBackground = null;

            if (mLevelNotSeen)
            {
                levelNumberLockedBackground = new GameObject("TextBoxLocked");
                var textBoxLocked = levelNumberLockedBackground.AddComponent<CCText>();

                textBoxLocked.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
                textBoxLocked.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
                textBoxLocked.Width = 3;
                textBoxLocked.Bounding = CCText.BoundingMode.Margin;
                textBoxLocked.Alignment = CCText.AlignmentMode.Center;
                textBoxLocked.Text = level.ToString();
                textBoxLocked.Color = Constant.Color.white;
                textBoxLocked.LineHeight = 1f;

                levelNumberLockedBackground.transform.SetParent(bgTransform, false);
                levelNumberLockedBackground.transform.localPosition = new Vector3(0f, 0f, -0.1f);

                BitmapManager.SetupMaterial(textBoxLocked, PopupConfiguration.LevelTextMaterialLocked(), false);

                levelNumberLockedBackground.transform.localScale = Constant.Vector3.one * 0.18f;
                // The hub root is rotated by angle, so this local rotation of -1.5 × angle leaves
                // the number tilted by -0.5 × angle overall.
                levelNumberLockedBackground.transform.localEulerAngles = new Vector3(0f, 0f, -1.5f * angle);
            }

            GameObject levelNumberBox = null;

            if (!mIsLocked)
            {
                levelNumberBox = new GameObject("TextBox");
                var textBox = levelNumberBox.AddComponent<CCText>();

                textBox.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
                textBox.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
                textBox.Width = 3;
                textBox.Bounding = CCText.BoundingMode.Margin;
                textBox.Alignment = CCText.AlignmentMode.Center;
                textBox.Text = level.ToString();
                textBox.Color = Constant.Color.white;
                textBox.LineHeight = 1f;

                levelNumberBox.transform.SetParent(bgTransform, false);
                levelNumberBox.transform.localPosition = new Vector3(0f, 0f, -0.1f);

                BitmapManager.SetupMaterial(textBox, PopupConfiguration.LevelTextMaterial(), false);

                levelNumberBox.transform.localScale = Constant.Vector3.one * 0.25f;
                levelNumberBox.transform.localEulerAngles = new Vector3(0f, 0f, -1.5f * angle);

                var offset = new Vector3(0f, -0.05f, 0.02f);
                var shadow = Helper.CreateTextShadow(levelNumberBox, PopupConfiguration.LevelTextMaterial(), offset, 0f, new Color(0f, 0f, 0f, 0.15f));
                shadow.transform.SetParent(levelNumberBox.transform, false);
                shadow.transform.localScale = Constant.Vector3.one;
                shadow.transform.localEulerAngles = Constant.Vector3.zero;
                shadow.transform.localPosition = offset;
            }

            // The number pair animates with sound at pitch 0.75; the shrinking old number uses 0.4
            // of that pitch inside AddScaleAnimation.
            AddScaleAnimation(levelNumberLockedBackground, levelNumberBox, 0.25f, 0.25f, true, 0.75f);

            // Candidate directions around the hub for icons and pictures. freeAngleIndizes holds
            // unused ones, and secondGuessIndizes holds neighbours of used ones, kept as a
            // fallback.
            List<int> ringAngles = new List<int>(12);
            List<int> freeAngleIndizes = new List<int>(10);
            List<int> secondGuessIndizes = new List<int>(10);

            // create 8 angle candidates, 45 degrees apart
            int angleCount = 8;

            for (int i = 0; i < angleCount; i++)
            {
                int a = i * 360 / angleCount;
                ringAngles.Add(a);

                // Indices 0 and 4 (0° and 180°) are left out at first, keeping the first
                // placements off the left/right direction of the path; they are added back later
                // for decorative bubbles.
                if (i != 0 && i != angleCount / 2)
                {
                    freeAngleIndizes.Add(i);
                }
            }

            // Locked hubs place their icons closer (0.30) around their smaller bubble.
            float itemAngleRadius = (mIsLocked ? 0.30f : 0.40f);
            for (int i = 0; i < shopItems.Count; i++)
            {
                var itemButtons = new GameObject[2];

                bool guessRandomAngle = false;
                float itemAngle = 0f;

                // j = 0 builds the locked variant of the item and j = 1 the unlocked variant,
                // stored in itemButtons[j] so both can be paired in one scale animation.
                for (int j = 0; j < 2; j++)
                {
                    // The locked variant exists only on unseen levels, and the unlocked variant
                    // only on unlocked levels; a new, unlocked level gets both.
                    if (j == 0 && (!mLevelNotSeen))
                        continue;
                    if (j == 1 && mIsLocked)
                        continue;

                    ShopItem shopItem = shopItems[i];
                    var icon = shopItem.SupplyIcon(LayerID.UI);

                    var itemRenderer = icon.GetComponent<SpriteRenderer>();
                    var iconScale = Constant.Vector3.zero;

                    if (itemRenderer != null)
                    {
                        var boundsItem = itemRenderer.bounds;
                        iconScale = boundsItem.size * 0.25f;
                    }

                    GameObject itemButton = null;

                    // A locked variant on an unlocked level only shrinks away, so it gets a plain
                    // object instead of a clickable button. Every other variant opens the shop for
                    // that item when tapped, if the shop is enabled.
                    if (j == 0 && !mIsLocked)
                    {
                        itemButton = new GameObject("Item Button " + shopItem.itemIdentifier);
                        itemButton.transform.SetParent(bgTransform, false);
                    }
                    else
                    {
                        itemButton = BasicButton.CreateButton
                        (
                            "Item Button " + shopItem.itemIdentifier,
                            null,
                            () =>
                            {
                                if (Config.ShowShop)
                                {
                                    mPopup.ClosePopup();

                                    var shopItemIDs = new List<ItemEnum>(1);
                                    shopItemIDs.Add(shopItem.itemIdentifier);
                                    GlobalGameObjects.ShopHud.OpenShopLater(shopItemIDs);
                                }
                            },
                            bgTransform, // parent
                            12100f, // priority: Above scrollmodules
                            true, // sound
                            FONT_SIZE_TEXT,
                            iconScale
                        );

                        // Recording the button makes MakeButton skip the hub-wide button input, so
                        // taps go to the item buttons instead.
                        button = itemButton;
                    }

                    itemButtons[j] = itemButton;

                    var scrollableButton = itemButton.AddComponent<ScrollableButton>();
                    scrollableButton.scrollArea = scrollModule;

                    itemButton.transform.SetParent(bgTransform, false);

                    // Try to find a free angle on the
                    // first iteration and store it in itemAngle
                    if (!guessRandomAngle)
                    {
                        // Only the first variant built draws an angle; the second reuses itemAngle
                        // so both variants overlap and the swap looks like one item changing. The
                        // angle is in radians. If no angle is free, it stays 0 and the item sits
                        // at 0°.
                        guessRandomAngle = GetRandomAngle(ref itemAngle, freeAngleIndizes, ringAngles, secondGuessIndizes);

                        if (!guessRandomAngle)
                        {
                            Debug.LogWarning("No free angle for item " + shopItem.itemIdentifier + " found!");
                        }
                    }

                    // Use angle in the second iteration
                    float x = Mathf.Cos(itemAngle) * itemAngleRadius;
                    float y = Mathf.Sin(itemAngle) * itemAngleRadius;

                    // Example: itemAngle π/2 with radius 0.40 places the item at (0, 0.40).
                    itemButton.transform.localPosition = new Vector3(x, y, -0.1f);

                    if (j == 0)
                    {
                        // Locked items get the locked material and color
                        var childIcons = icon.GetComponentsInChildren<SpriteRenderer>();

                        // Tints every sprite of the locked icon, including child sprites, with the
                        // locked material and color.
                        for (var k = 0; k < childIcons.Length; k++)
                        {
                            var childIcon = childIcons[k];
                            childIcon.sharedMaterial = PopupConfiguration.LevelItemMaterialLocked();
                            childIcon.color = lockedColor;
                        }
                    }
                    else
                    {
                        // Unlocked items sit on an outlined light bubble whose outer ring is
                        // 0.265/1.75 and whose inner fill is 0.25/1.75.
                        CreateBubbleWithOutline("ItemBubble", 0.25f / 1.75f, 0.26500001f / 1.75f, itemButton.transform,
                                                new Vector3(0f, 0f, -0.1f), new Color32(136, 195, 244, 255), Constant.Color.white);

                        // Create extra bubbles around item

                        var extraBubbleCount = UnityEngine.Random.Range(0, 3);
                        // Integer Random.Range excludes its upper bound, so 0, 1 or 2 extra
                        // bubbles are made.
                        var startingAngle = itemAngle + Mathf.PI;

                        for (var bubbleIndex = 0; bubbleIndex < extraBubbleCount; bubbleIndex++)
                        {
                            // Angle free from main item
                            var bubbleAngle = startingAngle;
                            var anchorAngleFreeTries = 5;
                            var foundAngle = true;

                            // bubbleAngle starts equal to startingAngle, so the loop always draws
                            // at least once. Each draw lies within ±0.6π of itemAngle, at least
                            // 0.4π from the opposite direction, and gives up after four draws.
                            while (Mathf.Abs(bubbleAngle - startingAngle) < 0.3f * Mathf.PI)
                            {
                                --anchorAngleFreeTries;

                                if (anchorAngleFreeTries <= 0)
                                {
                                    foundAngle = false;
                                    break;
                                }
                                else
                                {
                                    bubbleAngle = itemAngle + UnityEngine.Random.Range(-1f, 1f) * Mathf.PI * 0.6f;
                                }
                            }

                            if (foundAngle)
                            {
                                // Place the bubble in a random distance from the center

                                var minBubbleDist = 0.13f;
                                var maxBubbleDist = 0.19f;

                                // Places each extra bubble 0.13 to 0.19 from the item centre; the
                                // z step of -0.01 per bubble keeps overlapping bubbles from
                                // z-fighting.
                                var anglePos = UnityEngine.Random.Range(minBubbleDist, maxBubbleDist);
                                var bubblePosX = Mathf.Cos(bubbleAngle) * anglePos;
                                var bubblePosY = Mathf.Sin(bubbleAngle) * anglePos;
                                var bonusBubbleColor = Helper.Choose(new Color32(216, 239, 255, 255), new Color32(228, 246, 255, 255), new Color32(179, 218, 251, 255));

                                var bonusSize = UnityEngine.Random.Range(10f, 25f) * LAYOUT_SCALE_FACTOR;
                                CreateBubble("BonusBubble", bonusSize, itemButton.transform, new Vector3(bubblePosX, bubblePosY, -0.01f * bubbleIndex), bonusBubbleColor);
                            }
                        }
                    }

                    // The icon is re-parented under its button or placeholder, offset toward the
                    // camera, scaled to a quarter, and counter-rotated by -angle to cancel the
                    // hub's tilt so it stays upright.
                    icon.transform.SetParent(itemButton.transform, false);
                    icon.transform.localPosition = new Vector3(0f, 0f, -0.3f);
                    icon.transform.localScale = Constant.Vector3.one * 0.25f;
                    icon.transform.localEulerAngles = new Vector3(0f, 0f, -angle);
                }

                // Pairs the locked and unlocked variants of this item; either side may be null
                // depending on the hub's flags.
                AddScaleAnimation(itemButtons[0], itemButtons[1], 0.25f, 0.25f, mPlaySound, 1f);
            }

            // images
            List<int> pictureIndices = GlobalGameObjects.AdventureDisplay.GetAdventurePicturesForLevel(level);

            for (int i = 0; i < pictureIndices.Count; i++)
            {

                int pictureIndex = pictureIndices[i];
                // picture Button

                float pictureAngle = 0;

                // Pictures draw from the same angle pool as items, so they avoid item directions
                // while free angles remain.
                if (!GetRandomAngle(ref pictureAngle, freeAngleIndizes, ringAngles, secondGuessIndizes))
                {
                    Debug.LogWarning("No free angle for picture " + pictureIndex + " found!");
                }

                // Radius varies between 0.3 and 0.4 so the pictures do not form a perfect circle.
                float radius = UnityEngine.Random.Range(0.3f, 0.4f);

                float x = Mathf.Cos(pictureAngle) * radius;
                float y = Mathf.Sin(pictureAngle) * radius;

                var textBoxLevelContainer = new GameObject("TextBox " + (pictureIndex + 1));
                var textBoxLevel = textBoxLevelContainer.AddComponent<CCText>();

                textBoxLevel.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
                textBoxLevel.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
                textBoxLevel.Width = 3;
                textBoxLevel.Bounding = CCText.BoundingMode.Margin;
                textBoxLevel.Alignment = CCText.AlignmentMode.Center;
                textBoxLevel.Text = (pictureIndex + 1).ToString();
                textBoxLevel.Color = Constant.Color.white;
                textBoxLevel.LineHeight = 1f;

                GameObject itemButton = null;

                // Pictures with an index below adventurePicturesFound show the unlocked sprite,
                // and a tap opens the adventure at that picture. Others show the locked sprite,
                // and a tap opens it at the first unfound picture. Both open only if the book is
                // owned.
                if (GlobalGameObjects.AdventureDisplay.adventurePicturesFound > pictureIndex)
                {
                    itemButton = BasicButton.CreateButton
                    (
                        "ButtonBackground",
                        PopupConfiguration.LevelAdventurePictureUnLocked(),
                        () =>
                        {
                                // only go to adventure if it was bought
                            if (GlobalGameObjects.AdventureDisplay.BookOwned)
                            {
                                mPopup.ClosePopup();
                                GlobalGameObjects.AdventureDisplay.ShowPopup
                                    (
                                    () =>
                                    {
                                    },
                                    PopupAdventure.ShowType.kShowAll,
                                    pictureIndex
                                    );
                            }
                        },
                        bgTransform, // parent
                        12100f, // priority: Above scrollmodules
                        true, // sound
                        FONT_SIZE_TEXT
                    );

                    button = itemButton;

                    // The button is scaled to a quarter, which is why the picture bubbles below
                    // are scaled by 4: the net scale becomes 1.
                    itemButton.transform.localScale = Constant.Vector3.one * 0.25f;

                    BitmapManager.SetupMaterial(textBoxLevel, PopupConfiguration.LevelPictureNumber(), false);
                }
                else
                {
                    itemButton = BasicButton.CreateButton
                    (
                        "ButtonBackground",
                        PopupConfiguration.LevelAdventurePictureLocked(),
                        () =>
                        {
                                // only go to adventure if it was bought
                            if (GlobalGameObjects.AdventureDisplay.BookOwned)
                            {
                                mPopup.ClosePopup();
                                GlobalGameObjects.AdventureDisplay.ShowPopup
                                    (
                                    () =>
                                    {
                                    },
                                    PopupAdventure.ShowType.kShowAll,
                                    GlobalGameObjects.AdventureDisplay.adventurePicturesFound
                                    );
                            }
                        },
                        bgTransform, // parent
                        12100f, // priority: Above scrollmodules
                        true, // sound
                        FONT_SIZE_TEXT
                    );

                    button = itemButton;

                    itemButton.transform.localScale = Constant.Vector3.one * 0.25f;

                    BitmapManager.SetupMaterial(textBoxLevel, PopupConfiguration.LevelTextMaterialLocked(), false);
                }

                var scrollableButton = itemButton.AddComponent<ScrollableButton>();
                scrollableButton.scrollArea = scrollModule;

                itemButton.transform.SetParent(bgTransform, false);
                itemButton.transform.localPosition = new Vector3(x, y, -0.5f);

                textBoxLevelContainer.transform.SetParent(itemButton.transform, false);
                textBoxLevelContainer.transform.localPosition = new Vector3(0, 0, -0.1f);

                radius = 0.26500001f / 1.75f;
                // Outer ring and white inner disk behind the picture, built like
                // CreateBubbleWithOutline; the larger z pushes the ring behind the disk.
                CreateBubble("OuterPicBubble", radius, itemButton.transform, new Vector3(0, 0, 0.015f), new Color32(136, 195, 244, 255)).transform.localScale = Constant.Vector3.one * 4f;

                radius = 0.25f / 1.75f;
                CreateBubble("InnerPicBubble", radius, itemButton.transform, new Vector3(0, 0, 0.01f), Constant.Color.white).transform.localScale = Constant.Vector3.one * 4f;

                // The same object is passed as old and new, so on a new, unlocked level the
                // picture shrinks to zero and then regrows. setStartScale is cleared so Create
                // does not hide it before the shrink.
                AddScaleAnimation(itemButton, itemButton, 0.25f, 0.25f, mPlaySound, 1f);
            }

            // All directions not used by items or pictures get decorative bubbles: the remaining
            // free ones, the fallback neighbours, and the two path directions 0 and 4 held back
            // earlier.
            freeAngleIndizes.InsertRange(freeAngleIndizes.Count, secondGuessIndizes);
            freeAngleIndizes.Add(0);
            freeAngleIndizes.Add(ringAngles.Count / 2);
            secondGuessIndizes.Clear();

            for (var i = 0; i < freeAngleIndizes.Count; i++)
            {
                // The ring angle is jittered by an integer offset from -15 to 14 degrees and then
                // converted to radians.
                var ringAngle = (ringAngles[freeAngleIndizes[i]] + UnityEngine.Random.Range(-15, 15)) * Mathf.Deg2Rad;
                // About three quarters of the candidate directions get a bubble.
                var generateBubbles = UnityEngine.Random.value > 0.25f;

                if (generateBubbles)
                {
                    // Radius is 0.30 to 0.33, plus 0.05 half of the time, so bubbles form two
                    // loose rings.
                    var bubbleRadius = UnityEngine.Random.Range(0.3f, 0.33f) + UnityEngine.Random.Range(0, 2) * 0.05f;

                    var bubblePosX = Mathf.Cos(ringAngle) * bubbleRadius;
                    var bubblePosY = Mathf.Sin(ringAngle) * bubbleRadius;

                    var bubbleSize = UnityEngine.Random.Range(15f, 40f) * LAYOUT_SCALE_FACTOR; ;

                    GameObject innerBonusBubble = null;

                    var innerBonusBubbleRadius = UnityEngine.Random.Range(0.75f, 1.1f);
                    // Size is (0.5 or 1.5) × 25..35 / 350, so roughly 0.036 to 0.15.
                    var backgroundBubbleSize = (0.5f + UnityEngine.Random.Range(0, 2)) * UnityEngine.Random.Range(25f, 35f) * LAYOUT_SCALE_FACTOR;

                    // Dark background bubbles appear only on unseen levels, at half of the chosen
                    // directions, and are pushed inward or outward by a factor of 0.75..1.1.
                    if (mLevelNotSeen && UnityEngine.Random.value > 0.5f)
                    {
                        innerBonusBubble = CreateBubble("BonusBubble", backgroundBubbleSize, bgTransform, new Vector3(bubblePosX * innerBonusBubbleRadius, bubblePosY * innerBonusBubbleRadius, -0.01f), new Color32(107, 164, 212, 255));
                    }

                    GameObject bonusBubble = null;

                    if (!mIsLocked)
                    {
                        var bonusBubbleColor = Helper.Choose(new Color32(216, 239, 255, 255), new Color32(228, 246, 255, 255), new Color32(179, 218, 251, 255));
                        bonusBubble = CreateBubble("BonusBubble", bubbleSize, bgTransform, new Vector3(bubblePosX, bubblePosY, -0.01f), bonusBubbleColor);
                    }

                    // Pitch 2 for the small decorative plops; nothing is queued unless the level
                    // is new and unlocked.
                    AddScaleAnimation(innerBonusBubble, bonusBubble, 0.25f, 0.25f, mPlaySound, 2f);
                }
            }

            // Appends this hub's shrinks and then its grows to the popup's shared queue, after
            // earlier hubs and the progress bubbles leading to this hub, which keeps the reveal
            // running left to right.
            mPopup.mScaleAnimations.InsertRange(mPopup.mScaleAnimations.Count, mOldScaleAnimations);
            mPopup.mScaleAnimations.InsertRange(mPopup.mScaleAnimations.Count, mNewScaleAnimations);

            // The hub's collider is a quarter of the selection area size passed to the
            // constructor.
            MakeButton(size * 0.25f, scrollModule, popup, button);

            // Set layer
            int layer = LayerID.UI;
            // Every child, including those made by helpers, is moved to the UI layer so the UI
            // camera renders them.
            var childern = gameObject.GetComponentsInChildren<Transform>();

            for (int i = 0; i < childern.Length; i++)
            {
                childern[i].gameObject.layer = layer;
            }
        }

        /// <summary>
        /// Queues animations only for levels that are new and unlocked. The old object shrinks from
        /// its current scale to zero with delay, length and pitch scaled down (× 0.75, × 0.75, ×
        /// 0.4), and the new object grows from zero to its current scale. Example: the defaults
        /// give the old layer a delay of 0.1875 s and a length of 0.1875 s.
        /// </summary>
        void AddScaleAnimation(GameObject _oldGameObject, GameObject _newGameObject, float delay = 0.25f, float length = 0.25f, bool playSound = false, float soundPitch = 1f)
        {
            if (mLevelNotSeen && (!mIsLocked))
            {
                if (_oldGameObject != null)
                {
                    mOldScaleAnimations.Add(new ScaleAnimation(_oldGameObject, _oldGameObject.transform.localScale, Constant.Vector3.zero, delay * 0.75f, length * 0.75f, playSound, soundPitch * 0.4f));
                }

                if (_newGameObject != null)
                {
                    var scaleAnimation = new ScaleAnimation(_newGameObject, delay, length, playSound, soundPitch);

                    // When old and new are the same object, Create must not snap it to zero first,
                    // or the preceding shrink would have nothing to shrink.
                    if (_oldGameObject == _newGameObject)
                    {
                        scaleAnimation.setStartScale = false;
                    }

                    mNewScaleAnimations.Add(scaleAnimation);
                }
            }
        }

        /// <summary>
        /// Draws a random ring index from freeAngleIndizes and writes its angle in radians. Both
        /// neighbours of the chosen index move to secondGuessIndizes, so later draws prefer
        /// directions at least 90° away. Example: drawing index 2 (90°) removes 2 and moves 1 and 3
        /// to the fallback list. Neighbours are not wrapped, so index 7 has no 8 and -1 never
        /// matches. Returns false and leaves angle unchanged only when both lists are empty.
        /// </summary>
        bool GetRandomAngle(ref float angle, List<int> freeAngleIndizes, List<int> allAngles, List<int> secondGuessIndizes)
        {
            // Once every well-spaced direction is used, the fallback neighbours become eligible.
            if (freeAngleIndizes.Count == 0)
            {
                freeAngleIndizes.InsertRange(freeAngleIndizes.Count, secondGuessIndizes);
                secondGuessIndizes.Clear();
            }

            if (freeAngleIndizes.Count > 0)
            {
                var randomIndex = UnityEngine.Random.Range(0, freeAngleIndizes.Count);
                var index = freeAngleIndizes[randomIndex];
                angle = Mathf.Deg2Rad * allAngles[index];

                // Remove takes the value, not the position; the indices are unique, so this
                // removes exactly the chosen entry.
                freeAngleIndizes.Remove(index);

                if (freeAngleIndizes.Remove(index + 1))
                {
                    secondGuessIndizes.Add(index + 1);
                }

                if (freeAngleIndizes.Remove(index - 1))
                {
                    secondGuessIndizes.Add(index - 1);
                }

                return true;
            }

            Debug.Log("No free angle found");
            return false;
        }

        /// <summary>
        /// Adds the hub-wide collider and input handler. Priority 12090 sits below the 12100 item,
        /// picture and back buttons, so those take taps first.
        /// </summary>
        protected void MakeButton(Vector2 size, ScrollAreaModule scrollModule, PopupExperience popup, GameObject button)
        {
            var box = gameObject.AddComponent<BoxCollider>();
            box.size = new Vector3(size.x, size.y, 0.1f);

            var inputHandler = gameObject.AddComponent<ModularInputHandler>();
            inputHandler.SetPriority(12090f);

            // Button bounce and scroll-aware handling are added to the hub root only when no item
            // or picture button was created for this hub.
            if (button == gameObject)
            {
                var buttonInput = gameObject.AddComponent<ButtonInputHandler>();
                buttonInput.bounciness = 0.025f;

                var scrollableButton = gameObject.AddComponent<ScrollableButton>();
                scrollableButton.scrollArea = scrollModule;
            }

            // Remembers the current level's handler so Create can scroll it on screen after
            // layout.
            if (mLevelNumber == GlobalGameObjects.PlayerStats.Level)
            {
                popup.currentLevelInputHandler = inputHandler;
            }
        }

        /// <summary>
        /// Returns a uniform scale that fits the label's mesh into maxX by maxY, using the tighter
        /// axis. Example: bounds 4 × 1 with a box of 2 × 1 give min(0.5, 1) = 0.5.
        /// </summary>
        protected Vector3 GetTextScale(CCText label, float maxX, float maxY)
        {
            label.mesh.RecalculateBounds();

            var scaleX = maxX / label.mesh.bounds.size.x;
            var scaleY = maxY / label.mesh.bounds.size.y;

            var scale = Mathf.Min(scaleX, scaleY);

            return Constant.Vector3.one * scale;
        }
    }

    /// <summary>
    /// Popup size in units of the available screen height: width is the screen's world width
    /// divided by that height, and height is fixed at 1.6. Create later scales the root by the
    /// available height to convert back to world units.
    /// </summary>
    protected static Vector2 SIZE
    {
        get
        {
            Vector3 bottomLeft = ScreenHelper.GetScreenLowerLeftCorner(true);
            Vector3 topRight = ScreenHelper.GetScreenUpperRightCorner(true);

            return new Vector2((topRight.x - bottomLeft.x) / Config.GetAvailableScreenHeight(true), 1.6f) * 1f;
        }
    }

    /// <summary>
    /// Reuses an existing popup input handler or adds a scrollable one with one unit of padding on
    /// each side, and in both cases allows the resource shop to be opened from the popup.
    /// </summary>
    protected override PopupInputhandler AddPopupInputhandler()
    {
        PopupInputhandler popupInput = GetComponent<PopupInputhandler>();

        if (popupInput == null)
        {
            ScrollablePopupInputHandler newPopupInput = gameObject.AddComponent<ScrollablePopupInputHandler>();

            newPopupInput.paddingLeft = 1f;
            newPopupInput.paddingRight = 1f;

            popupInput = newPopupInput;
        }

        popupInput.CanOpenResourceShop(true);

        return popupInput;
    }

    /// <summary>
    /// Builds the whole popup: root, optional XP boost message, background, back button, title and
    /// the scrolling selection with all hubs. It then scales the root, scrolls to the current
    /// level, sets layers, and prepares the reveal queue. lastSeenLevel and extensionScale must be
    /// set before CreateSelection, because the hubs read them during construction.
    /// </summary>
    public static Popup Create(PopupQueue.PopupExperienceParameters param) {
        if (param.ShouldPause) {
            StopTimeScale ();
        }
        Vector2 SIZE = PopupExperience.SIZE;
        int LAYER = LayerID.UI;
        float border = 0.25f;

        GameObject root = new GameObject("PopupRoot");

        PopupExperience popup = root.AddComponent<PopupExperience>();

        popup.mPauseGame = param.ShouldPause;

        // Centre of the screen above the ad area, moved down by the size of the experience
        // display's bubble.
        Vector3 position = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, (Screen.height - Config.GetAdHeight(true)) * 0.5f, 0f));
        position.y -= GlobalGameObjects.ExperienceDisplay.GetBubbleSize().y;
        position.z = -1.5f;

        // With the XP boost available, the popup is compressed to 0.6 of its height and moved up,
        // leaving room below it for the message. Example: SIZE.y becomes 1.6 × 0.6 = 0.96, and the
        // position rises by 0.4 × 0.5 × 0.96 = 0.192.
        if (GlobalGameObjects.XpBoostManager.CanStartXpBoost())
        {
            popup.extensionScale = 0.6f;
            SIZE.y *= popup.extensionScale;

            position.y += (1f - popup.extensionScale) * 0.5f * SIZE.y;

            var messageRoot = popup.GetMessage();
            messageRoot.transform.SetParent(root.transform, false);

            var availableScreenHeight = 0.5f * Config.GetAvailableScreenHeight(true);
            // Full message scale makes the icon's current rendered height fill half the available
            // screen height; the minimum scale keeps that factor but flattens y to 0, so the
            // message opens vertically.
            popup.mMaxMessageScale = Constant.Vector3.one * (availableScreenHeight / popup.mMessageIconRenderer.bounds.size.y);
            popup.mMinMessageScale = new Vector3(1f, 0f, 1f) * (availableScreenHeight / popup.mMessageIconRenderer.bounds.size.y);

            // Places the message midway between the screen bottom and the popup's bottom edge,
            // then converts that from world space into the root's local space: subtract the root
            // position and divide by the root scale applied later.
            var bottomY = ScreenHelper.GetScreenLowerLeftCorner(true).y;
            var topY = position.y - SIZE.y * 0.5f * Config.GetAvailableScreenHeight(true);
            var centerY = (bottomY + topY) * 0.5f;

            centerY -= position.y;
            centerY /= Config.GetAvailableScreenHeight(true);

            messageRoot.transform.localPosition = new Vector3(0f, centerY, 0f);
            // The message starts hidden at zero scale; the OpenMessage coroutine started in
            // GetMessage grows it after 0.5 s.
            messageRoot.transform.localScale = Constant.Vector3.zero;
        }

        popup.lastSeenLevel = param.lastSeenLevel;

        GameObject background = popup.CreateBackground
        (
            new Vector2(SIZE.x * 2f, SIZE.y * 0.95f),
            border * popup.extensionScale
        );
        background.transform.parent = root.transform;
        background.transform.localPosition = new Vector3(-SIZE.x, -SIZE.y * 0.5f, 0f);

        // Vertical inset of the back button and title from the top, shrunk together with the
        // popup.
        float heightOffset = 0.075f * popup.extensionScale;

        // SIZE.y already includes extensionScale, so dividing by it keeps the button height at
        // 0.15 × 1.6 = 0.24 in both layouts; the title height below works the same way (0.128).
        GameObject buttonRoot = popup.CreateBackButton
        (
            ShopItemHolder.GetInstance().GetBackIcon(ShopItem.ShopItemCategory.kDecoObjects),
            GlobalGameObjects.ShopHud.categoryBackgroundBig,
            SIZE.y * 0.15f / popup.extensionScale
        );
        // The renderer's width is used as the button extent for horizontal placement and for the
        // selection height below.
        float buttonRootHeight = buttonRoot.GetComponentInChildren<Renderer>().bounds.size.x;
        buttonRoot.transform.parent = root.transform;
        buttonRoot.transform.localPosition = new Vector3((-SIZE.x + buttonRootHeight) * 0.5f + 0.025f, SIZE.y * 0.5f - heightOffset, -0.175f);

        var popupOrigin = buttonRoot.transform.position.x + buttonRootHeight * 0.5f;
        var screenOrigin = ScreenHelper.GetScreenLowerLeftCorner(false).x;

        // The title gets the screen width minus twice the distance from the screen's left edge to
        // the back button's right edge, so it stays clear of the button on both sides.
        var popupWidth = (ScreenHelper.GetScreenWorldWidth() - (popupOrigin - screenOrigin) * 2f);

        GameObject pageTitle = popup.CreateTitle
        (
            Language.GetStringWithParams("T_POPUP_LEVELS", "number", GlobalGameObjects.PlayerStats.Level.ToString()),
            (SIZE.y * 0.08f / popup.extensionScale),
            popupWidth
        );
        pageTitle.transform.parent = root.transform;
        pageTitle.transform.localPosition = new Vector3(0.0f, SIZE.y * 0.5f - heightOffset, -0.1f);

        // The scroll area takes the popup height minus the top inset, half the button extent and a
        // 0.2 margin.
        var partSize = (SIZE.y - heightOffset - buttonRootHeight * 0.5f - 0.2f);
        GameObject selections = popup.CreateSelection(new Vector2(SIZE.x, partSize), -heightOffset * 0.5f);
        selections.transform.parent = root.transform;
        selections.transform.localPosition = Constant.Vector3.zero;

        // All layout above is in units of the available screen height; this scale converts it to
        // world units.
        root.transform.localScale *= Config.GetAvailableScreenHeight(true);
        root.transform.position = position;

        var scrollModule = selections.GetComponentInChildren<ScrollAreaModule>();

        // Scrolls so the current level's hub is on screen; the handler is set only if a hub
        // matches the player's level.
        if (popup.currentLevelInputHandler != null)
        {
            scrollModule.MoveOnScreen(popup.currentLevelInputHandler, 0f, 0f, 1f, 1f);
        }

        var childern = root.GetComponentsInChildren<Transform>();

        for (var i = 0; i < childern.Length; i++)
        {
            childern[i].gameObject.layer = LAYER;
        }

        popup.mFadeOutFinishedAction = param.Callback;

        // Sums every positive delay in the queue and, in the same pass, snaps objects to their
        // start scale so new layers are hidden before the first frame.
        float totalDelay = 0f;
        int firstAnimationNonZero = 0;
        // After the loop, lastAnimationNonZero holds the smallest index with a positive delay and
        // firstAnimationNonZero the largest.
        int lastAnimationNonZero = popup.mScaleAnimations.Count - 1;
        for (int i = 0; i < popup.mScaleAnimations.Count;++i)
        {
            var scaleAnimation = popup.mScaleAnimations[i];
            if (scaleAnimation.setStartScale)
                scaleAnimation.gameObject.transform.localScale = scaleAnimation.startScale;

            var delay = scaleAnimation.delay;

            if (delay > 0f){

                totalDelay += delay;
                firstAnimationNonZero = i;

                if (i < lastAnimationNonZero)
                {
                    lastAnimationNonZero = i;
                }
            }
        }

        // Scale the delays if the total wait time is too high
        var newTime = 1f;
        var maxTime = 2f;

        // Keeps the reveal near two seconds. Example: 12 entries of 0.25 s sum to 3 s, giving a
        // factor of 2/3, so each delay in the range becomes about 0.167 s. The range runs from the
        // smallest positive-delay index up to, but not including, the largest.
        if (totalDelay > maxTime)
        {
            newTime = maxTime / totalDelay;

            for (int i = lastAnimationNonZero; i < firstAnimationNonZero; ++i)
            {
                var scaleAnimation = popup.mScaleAnimations[i];
                scaleAnimation.delay *= newTime;
            }
        }

        return popup;
    }

    /// <summary>
    /// Spins the XP boost spinner and advances the reveal queue, both on real time so they keep
    /// running while the game's time scale is stopped.
    /// </summary>
    void Update()
    {
        if (mSpinner != null && mSpinner.activeSelf)
        {
            // -180 degrees per second, a half turn clockwise each second.
            var angle = 360f * (-0.5f) * RealTimesystem.RealDeltaTime;
            mSpinner.transform.Rotate(Constant.Vector3.forward, angle);
        }

        mScaleAnimationTimer += RealTimesystem.RealDeltaTime;

        var timer = mScaleAnimationTimer;
        
        // Walks the queue from the first unfinished entry. timer is reduced by each entry's delay
        // before the next entry is considered, so entry i starts after the sum of the earlier
        // delays. Example: delays and lengths of 0.25 with the timer at 0.3: the first entry
        // finishes, leaving 0.05 s, and the second reaches 0.2 progress before the loop stops at
        // its delay.
        for (var i=mScaleAnimationIndex; i < mScaleAnimations.Count; ++i)
        {
            var scaleAnimation = mScaleAnimations[i];
            var aniResult = Mathf.Clamp01(timer / scaleAnimation.length);

            // Growing entries ease out elastically and shrinking ones ease in; LerpUnclamped keeps
            // the elastic overshoot beyond the end scale.
            if (scaleAnimation.startScale.sqrMagnitude < scaleAnimation.endScale.sqrMagnitude)
            {
                aniResult = TweenValue.CalculateProgress(aniResult, Tween.TweenType.kTweenElasticOut);
            }
            else
            {
                aniResult = TweenValue.CalculateProgress(aniResult, Tween.TweenType.kTweenElasticIn);
            }

            scaleAnimation.gameObject.transform.localScale = Vector3.LerpUnclamped(scaleAnimation.startScale, scaleAnimation.endScale, aniResult);

            // The plop sound plays once, when progress passes 0.85, and the flag is cleared so it
            // does not repeat.
            if (aniResult > 0.85f && scaleAnimation.playSound)
            {
                MasterAudio.PlaySound("LevelOverviewPlop", 1f, scaleAnimation.soundPitch, 0f, scaleAnimation.soundVariation);
                scaleAnimation.playSound = false;
            }

            // A finished entry is pinned to its end scale, and its delay is removed from the
            // stored timer so the next frame starts from the following entry.
            if (timer >= scaleAnimation.length)
            {
                scaleAnimation.gameObject.transform.localScale = scaleAnimation.endScale;
                mScaleAnimationTimer -= scaleAnimation.delay;
                ++mScaleAnimationIndex;
            }

            // Stop at the first entry whose delay has not fully elapsed; later entries wait behind
            // it.
            if (timer > scaleAnimation.delay)
            {
                timer -= scaleAnimation.delay;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Builds the XP boost message: a wide background strip, the boost icon, a speech bubble with a
    /// localized description and a play button with a hidden spinner. It stores
    /// mMessageIconRenderer and mPlayButton, which Create and ShowInterstitial use, and starts the
    /// delayed open animation.
    /// </summary>
    GameObject GetMessage()
    {
        var messageRoot = new GameObject("Message");

        // Open close message
        messageTween = messageRoot.AddComponent<TweenComponent>();
        messageTween.destroyOnFinish = false;

        var availableScreenHeight = Config.GetAvailableScreenHeight(true);
        var width = (float)Screen.width;
        var height = (float)Screen.height * availableScreenHeight;
        // Width is the screen's world width converted into the root's height-relative units, and
        // height is 0.15; the background is drawn twice as wide and shifted left by one width so
        // it is centred.
        var messageSize = new Vector2(GlobalGameObjects.UICamera.orthographicSize * 2f * (width / height) / ScreenData.densityScale / availableScreenHeight, 0.15f);

        StretchBox messageBackground = new StretchBox(messageSize.x * 2f, messageSize.y, FONT_SIZE_TEXT, PopupConfiguration.RewardBackground(), PopupConfiguration.PopupBackgroundMaterial(), false);
        messageBackground.gameObject.transform.parent = messageRoot.transform;
        messageBackground.gameObject.transform.localPosition = new Vector3(-messageSize.x, -messageSize.y * 0.5f, -1f);

        // (visual) XP Boost button
        var icon = new GameObject("Icon");
        icon.transform.parent = messageRoot.transform;
        icon.transform.localScale = Constant.Vector3.one * 0.25f;
        icon.transform.localPosition = new Vector3(0f, 0f, -1.1f);

        mMessageIconRenderer = icon.AddComponent<SpriteRenderer>();
        mMessageIconRenderer.sprite = PopupConfiguration.XpBoostIcon();

        // Speech bubble
        var speechbubble = new GameObject("SpeechBubble");
        speechbubble.transform.parent = icon.transform;

        var bubbleWidth = Popup.DEFAULT_SIZE.x * 0.8f;
        var bubbleHeight = 2.25f * messageSize.y;
        StretchBox speechbubbleBack = new StretchBox(bubbleWidth, bubbleHeight, 0.365f, PopupConfiguration.SpeechbubbleStretchbox(), PopupConfiguration.PopupBackgroundMaterial(), false);
        speechbubbleBack.gameObject.transform.parent = speechbubble.transform;
        speechbubbleBack.gameObject.transform.localPosition = Constant.Vector3.zero;

        var speechbubbleTailWidth = PopupConfiguration.SpeechbubbleStretchbox().textureRect.width;
        var speechbubbleTailHeight = PopupConfiguration.SpeechbubbleStretchbox().textureRect.height;
        var tailWidth = 0.12166667f * speechbubbleTailWidth / speechbubbleTailHeight;
        // Shifts the bubble right by half the icon width minus the tail width, so the tail sits at
        // the icon's edge.
        var iconShift = 0.5f * mMessageIconRenderer.sprite.bounds.size.x - tailWidth * speechbubble.transform.localScale.x;

        speechbubble.transform.localPosition = new Vector3(iconShift, -0.75f, 0.05f);

        // Play button
        var button = new GameObject("Button");
        button.transform.parent = speechbubble.transform;

        mPlayButton = BasicButton.CreateButton
        (
            "ButtonXpBoost",
            PopupConfiguration.DailyRewardDoubleButton(),
            () => { ShowInterstitial(); },
            button.transform,
            12000f,
            true,
            FONT_SIZE_TEXT
        );
        mPlayButton.transform.parent = button.transform;
        mPlayButton.transform.localScale = Constant.Vector3.one * 0.25f;
        mPlayButton.transform.localPosition = Constant.Vector3.zero;

        // Puts the play button near the bubble's right edge, three quarters of its scaled sprite
        // width in from that edge.
        button.transform.localPosition = new Vector3(speechbubbleBack.width - 0.75f * mPlayButton.GetComponent<SpriteRenderer>().sprite.bounds.size.x * mPlayButton.transform.localScale.x, 0.1975f, -1.15f);

        CreateSpinner(button);

        // Speechbubble description
        var textbox = new GameObject("Textbox");
        textbox.transform.parent = speechbubble.transform;

        // Text width is the space from the bubble's left edge to the play button, less one scaled
        // button width.
        var textboxWidth = button.transform.localPosition.x - speechbubbleBack.gameObject.transform.localPosition.x - mPlayButton.GetComponent<SpriteRenderer>().sprite.bounds.size.x * mPlayButton.transform.localScale.x;

        textbox.transform.localPosition = new Vector3
        (
            0.5f * textboxWidth + 0.3f * mPlayButton.GetComponent<SpriteRenderer>().sprite.bounds.size.x * mPlayButton.transform.localScale.x,
            button.transform.localPosition.y,
            -1.15f
        );

        var ccText = Helper.CreateText(textbox, GlobalGameObjects.PopupProvider.materialSpeechBubble, Language.Get("T_XP_BOOST"));

        FitTextBoxInSpace(ccText, textboxWidth, speechbubbleBack.height - 0.15f, 1f);

        // Finally moves the icon left by half the bubble width minus the tail, so icon and bubble
        // sit centred together.
        icon.transform.localPosition = new Vector3(-(0.5f * (speechbubbleBack.width - tailWidth)), icon.transform.localPosition.y, icon.transform.localPosition.z);

        // Opens the message over 0.25 s after a 0.5 s real-time wait.
        StartCoroutine(OpenMessage(0.25f, true, 0.5f));

        return messageRoot;
    }

    /// <summary>
    /// Opens with an elastic scale from the collapsed to the full message scale, or closes linearly
    /// back to the collapsed scale.
    /// </summary>
    public void PlayMessageAnimation(float time, bool open)
    {
        if (open)
        {
            StartCoroutine(messageTween.Run(new TweenValueScale(messageTween.gameObject.transform, mMinMessageScale, mMaxMessageScale, time, Tween.TweenType.kTweenElasticOut)));
        }
        else
        {
            StartCoroutine(messageTween.Run(new TweenValueScale(messageTween.gameObject.transform, mMaxMessageScale, mMinMessageScale, time, Tween.TweenType.kTweenLinear)));
        }
    }

    /// <summary>
    /// Waits on real time, not scaled time, because the game may be paused while the popup is open.
    /// </summary>
    IEnumerator OpenMessage(float time, bool open, float invoke = 0f)
    {
        if (invoke > 0f){ // Use to delay add actions
            yield return StartCoroutine(Helper.WaitForRealSeconds(invoke));
        }

        PlayMessageAnimation(time, open);

        yield return StartCoroutine(Helper.WaitForRealSeconds(time));
    }

    /// <summary>
    /// Adds a spinner sprite on the play button, hidden until ShowInterstitial activates it.
    /// </summary>
    protected void CreateSpinner(GameObject root)
    {
        mSpinner = new GameObject("Spinner");
        mSpinner.layer = LayerID.UI;
        mSpinner.transform.parent = root.transform;
        mSpinner.transform.localPosition = new Vector3(0f, -0.005f, -0.3f);

        SpriteRenderer spriteRenderer = mSpinner.AddComponent<SpriteRenderer>();
        spriteRenderer.sprite = PopupConfiguration.DailyRewardDoubleSpinner();
        mSpinner.transform.localScale = Constant.Vector3.one * 0.175f;

        mSpinner.SetActive(false);
    }

    /// <summary>
    /// Subscribes to the static XP boost result events, then shows the interstitial if it is ready
    /// or requests it otherwise. It disables the button and grays it with a fresh material copy, so
    /// the shared button material stays untouched, and shows the spinner. Success, failure and
    /// ClosePopup each unsubscribe.
    /// </summary>
    void ShowInterstitial()
    {
        if (!mRequestedXpBoost)
        {
            mRequestedXpBoost = true;

            XpBoostManager.OnXpBoostFailed += XpBoostFailed;
            XpBoostManager.OnXpBoostSuccess += XpBoostStarted;

            if (GlobalGameObjects.InterstitialManager.IsXpBoostInterstitialReady())
            {
                GlobalGameObjects.InterstitialManager.ShowXpBoostInterstitial();
            }
            else
            {
                GlobalGameObjects.InterstitialManager.RequestXpBoostInterstitial();
            }

            mPlayButton.GetComponent<BoxCollider>().enabled = false;

            Material grayMaterial = new Material(GlobalGameObjects.PopupProvider.buttonMaterial);
            grayMaterial.SetFloat(ShaderID.Saturation, 0f);
            mPlayButton.GetComponent<SpriteRenderer>().material = grayMaterial;
            mSpinner.SetActive(true);
        }
    }

    /// <summary>
    /// Restores the button so the player can try again: hides the spinner, resets saturation on the
    /// gray copy, re-enables the collider and clears the request flag.
    /// </summary>
    void XpBoostFailed()
    {
        UnregisterXpBoostDelegates();

        mRequestedXpBoost = false;

        mSpinner.SetActive(false);
        mPlayButton.GetComponent<SpriteRenderer>().material.SetFloat(ShaderID.Saturation, 1f);
        mPlayButton.GetComponent<BoxCollider>().enabled = true;
    }

    /// <summary>
    /// On success only the message closes; the request flag stays set and the button stays
    /// disabled, so no second boost can be requested.
    /// </summary>
    void XpBoostStarted()
    {
        UnregisterXpBoostDelegates();

        PlayMessageAnimation(0.25f, false);
    }

    /// <summary>
    /// Removing handlers that are not subscribed is harmless for C# events, so ClosePopup can call
    /// this unconditionally.
    /// </summary>
    void UnregisterXpBoostDelegates()
    {
        XpBoostManager.OnXpBoostSuccess -= XpBoostStarted;
        XpBoostManager.OnXpBoostFailed -= XpBoostFailed;
    }

    protected override GameObject CreateBackground(Vector2 size, float borderDistance)
    {
        StretchBox box = new StretchBox(size.x, size.y, borderDistance, PopupConfiguration.ExperienceBackground(), PopupConfiguration.AdventureMaterial(), false);

        return box.gameObject;
    }

    /// <summary>
    /// Frees assets that are no longer referenced once the popup and its many generated meshes and
    /// materials are gone.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Builds the headline, fits it to the given width and height, then sets its scale so the text
    /// mesh is exactly the given height. A tinted shadow is added at a small downward offset, and a
    /// dark shadow further down is pushed slightly behind the text.
    /// </summary>
    protected GameObject CreateTitle(string headline, float height, float width)
    {
        var shadowDist = 0.04f;

        GameObject title = new GameObject("Title");

        var textGO = new GameObject("Main");
        var textCC = textGO.AddComponent<CCText>();
        textCC.transform.parent = title.transform;
        textCC.Text = Language.Get(headline);
        textCC.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
        textCC.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        textCC.Width = 17.5f;
        textCC.Alignment = CCText.AlignmentMode.Center;

        BitmapManager.SetupMaterial(textCC, PopupConfiguration.LevelTitle(), false);
        textCC.Color = Constant.Color.white;
        textCC.mesh.RecalculateBounds();

        FitTextBoxInSpace(textCC, width, height, 0.2f);

        textCC.gameObject.transform.localScale = Constant.Vector3.one * (height / textCC.mesh.bounds.size.y);
        textCC.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.1f);

        var offset = new Vector3(0f, -shadowDist* 0.33f);
        Helper.CreateTextShadow(textCC.gameObject, PopupConfiguration.LevelTitle(), offset, 0f, new Color32(47, 96, 128, 255));

        var shadow = Helper.CreateTextShadow(textCC.gameObject, GlobalGameObjects.PopupProvider.materialShadow, new Vector3(0f, -shadowDist * extensionScale), 0f);
        shadow.transform.Translate(new Vector3(0f, 0f, 0.01f));

        return title;
    }

    /// <summary>
    /// Builds a sprite icon over a background sprite, scaled so the background is the given height.
    /// </summary>
    protected GameObject CreateIcon(Sprite iconSprite, Sprite backgroundSprite, float height)
    {
        GameObject backgroundContainer = new GameObject("IconBackground");

        SpriteRenderer backgroundRenderer = backgroundContainer.AddComponent<SpriteRenderer>();
        backgroundRenderer.sprite = backgroundSprite;

        GameObject icon = new GameObject("Icon");
        icon.transform.parent = backgroundContainer.transform;
        icon.transform.localPosition = new Vector3(0f, 0f, -0.05f);

        SpriteRenderer iconRenderer = icon.AddComponent<SpriteRenderer>();
        iconRenderer.sprite = iconSprite;

        backgroundContainer.transform.localScale = Constant.Vector3.one * (height / backgroundRenderer.bounds.size.y);

        return backgroundContainer;
    }

    /// <summary>
    /// Builds the back button, which closes the popup, with its icon in front, scaled so the
    /// background is the given height.
    /// </summary>
    protected GameObject CreateBackButton(Sprite buttonSprite, Sprite backgroundSprite, float height)
    {
        GameObject buttonContainer = new GameObject("ButtonRoot");

        GameObject backgroundContainer = BasicButton.CreateButton
        (
            "ButtonBackground",
            backgroundSprite,
            () => { ClosePopup(); },
            buttonContainer.transform,
            12100f, // priority: Above scrollmodules
            true, // sound
            FONT_SIZE_TEXT
        );

        GameObject button = new GameObject("Button");
        button.transform.parent = backgroundContainer.transform;
        button.transform.localPosition = new Vector3(0f, 0f, -0.05f);

        SpriteRenderer buttonRenderer = button.AddComponent<SpriteRenderer>();
        buttonRenderer.sprite = buttonSprite;

        backgroundContainer.transform.localScale = Constant.Vector3.one * (height / backgroundContainer.GetComponent<Renderer>().bounds.size.y);

        return buttonContainer;
    }

    /// <summary>
    /// Builds the horizontal scroll area and places one LevelHub for each level from 1 to MaxLevel
    /// along a sine path, with three progress bubbles between neighbouring hubs. The progress
    /// bubbles and each hub's animations are queued in level order, which drives the left-to-right
    /// reveal.
    /// </summary>
    protected GameObject CreateSelection(Vector2 size, float offsetY)
    {
        int getLevel = GlobalGameObjects.PlayerStats.MaxLevel;
        int currentLevel = GlobalGameObjects.PlayerStats.Level;

        float space = 0.075f;
        float stretchedSpace = 1f * extensionScale;

        // If all hubs fit, the gaps are widened to spread them evenly. Example: 5 levels, width 8
        // and hub width 1: 5 × 1.075 + 0.075 = 5.45 < 8, so each gap becomes (8 - 5) / 6 = 0.5.
        if (getLevel * (stretchedSpace + space) + space < size.x)
        {
            space = (size.x - getLevel * stretchedSpace) / (1f * getLevel + 1f);
        }

        GameObject root = new GameObject("SelectionRoot");

        var box = root.AddComponent<BoxCollider>();
        box.size = new Vector3(size.x, size.y, 0.1f);

        GameObject scrollArea = new GameObject("ScrollArea");
        scrollArea.transform.parent = root.transform;
        scrollArea.transform.localPosition = Constant.Vector3.zero;

        // Scroll range is the overflow of the row past the visible width, converted to world units
        // and clamped at 0 when everything fits.
        float maxScrollValue = Mathf.Max((((float)getLevel * (1f + space) + space - size.x) * Config.GetAvailableScreenHeight(true)) * extensionScale, 0f);

        var inputHandler = root.AddComponent<ModularInputHandler>();
        inputHandler.offerToGamepad = false;

        var scrollModule = root.AddComponent<ScrollAreaModule>();

        scrollModule.Init(scrollArea.transform, ScrollAreaModule.ScrollDirection.kScrollHorizontal, 0.5f, maxScrollValue, null, true);

        // One bucket of reward items per level; index 0 stays unused, so levels[i] matches level
        // i.
        List<List<ShopItem>> levels = new List<List<ShopItem>>(getLevel + 1);

        for (int i = 0; i <= getLevel; i++)
        {
            levels.Add(new List<ShopItem>(4));
        }

        // Items with a level requirement go to that level, and requirements outside 1..MaxLevel
        // are dropped. Items with no requirements, outside the excluded categories, are shown at
        // level 1.
        foreach (var shopItem in ShopItemHolder.GetInstance().GetAllShopItems())
        {
            var requirement = LevelRequirement.GetRequirement(shopItem.itemIdentifier);

            if (requirement != null)
            {
                var level = requirement.GetLevel();

                if (level > 0 && level <= getLevel)
                {
                    levels[level].Add(shopItem);
                }
            }
            else if (shopItem.Requirements.Length == 0
                && shopItem.category != ShopItem.ShopItemCategory.kNone
                && shopItem.category != ShopItem.ShopItemCategory.kTree
                && shopItem.category != ShopItem.ShopItemCategory.kSheepHat
                && shopItem.category != ShopItem.ShopItemCategory.kCheat)
            {
                levels[1].Add(shopItem);
            }
        }

        // Tracks the previous hub's level and x position, which bound the progress bubbles; level
        // 1 has no predecessor and gets none.
        int lastLevel = 1;
        float lastPos = 0f;

        for (int i = 1; i <= getLevel; i++)
        {
            // Hubs are spaced by hub width plus gap, starting from the left edge of the popup.
            float posX = GetPathX(stretchedSpace) + space + (i - 1) * (stretchedSpace + space);
            float posY = offsetY + GetPathY(posX);
            // Tilts each hub to the path's slope, the derivative of sin(x) × PATH_FACTOR.
            float angle = Mathf.Rad2Deg * Mathf.Atan2(Mathf.Cos(posX) * PATH_FACTOR, 1);

            int level = i;
            if (level > lastLevel)
            {
                float progressDistance = posX - lastPos;

                int progressBubbles = 3;

                // Three bubbles divide the gap into quarters, at fractions 0.25, 0.5 and 0.75 of
                // the way to the next level.
                float progressStep = (progressDistance) / (progressBubbles + 1f);

                var color = new Color32(78, 140, 196, 255);
                // One of five plop variations is picked for each gap between hubs.
                var sound = "sfx_level_overview_plop_single_var_" + UnityEngine.Random.Range(1, 6);

                for (int bubbleIndex = 0; bubbleIndex < progressBubbles; bubbleIndex++)
                {
                    float x = lastPos + progressStep * (bubbleIndex + 1f);
                    float y = offsetY + GetPathY(x);

                    float bubbleSize = 0.02f * extensionScale;

                    float newSize = (float)(bubbleIndex + 1f) / (float)(progressBubbles + 1f);

                    // A bubble is unlocked if its level is reached, or if it lies before the next
                    // level and the level progress exceeds its fraction. Example: at progress 0.6
                    // toward the next level, the 0.25 and 0.5 bubbles count as unlocked.
                    var bubbleUnlocked = (level <= currentLevel || (level == (currentLevel + 1) && GlobalGameObjects.PlayerStats.GetLevelProgress() > newSize));
                    // The white placeholder exists for positions beyond lastSeenLevel. Example:
                    // lastSeenLevel 3.5 and level 5 give positions 4.25, 4.5 and 4.75, all beyond
                    // 3.5, so all three get one.
                    var bubbleSeen = (lastSeenLevel < level - 1 + newSize);

                    if (bubbleSeen)
                    {
                        var seenBubble = CreateBubble("ProgressBubble", bubbleSize, scrollArea.transform, new Vector3(x, y, -0.1f), Constant.Color.white);

                        if (bubbleUnlocked)
                        {
                            // A new, unlocked position first shrinks its white placeholder away,
                            // then the next entry grows the outlined bubble.
                            mScaleAnimations.Add(new ScaleAnimation(seenBubble, Constant.Vector3.one, Constant.Vector3.zero, 0.25f, 0.25f));
                        }
                    }

                    if (bubbleUnlocked)
                    {
                        bubbleSize = 0.045714285f * extensionScale;
                        float sizeOuter = 0.06f * extensionScale;
                        var unlockedBubble = CreateBubbleWithOutline("ProgressBubble", bubbleSize, sizeOuter, scrollArea.transform, new Vector3(x, y, -0.05f), Constant.Color.white, color);

                        if (bubbleSeen)
                        {
                            // With more than two new levels, only every other bubble plops, to
                            // thin out the sound; the pitch rises 1.4, 1.65, 1.9 along the gap.
                            bool playSound = (currentLevel - lastSeenLevel <= 2) || (bubbleIndex % 2 == 1);
                            mScaleAnimations.Add(new ScaleAnimation(unlockedBubble, 0.1f, 0.25f, playSound, 1.4f + bubbleIndex * 0.25f, sound));
                        }
                    }
                }
            }

            // The hub sounds are enabled only when at most two levels were gained since the last
            // visit.
            var hub = new LevelHub(this, size, angle, i, scrollModule, levels[i], (currentLevel - lastSeenLevel <= 2));
            hub.transform.SetParent(scrollArea.transform, false);
            hub.transform.localPosition = new Vector3(posX, posY, -0.01f);

            mLevelHubs.Add(hub);

            lastLevel = level;
            lastPos = posX;
        }

        return root;
    }

    /// <summary>
    /// Draws a colored ring by placing a smaller inner disk over a larger outer disk; returns the
    /// outer disk, which positions both.
    /// </summary>
    public static GameObject CreateBubbleWithOutline(string bubbleName, float innerRadius, float outerRadius, Transform parent, Vector3 position, Color innerColor, Color outerColor)
    {
        GameObject bubble = CreateBubble(bubbleName + "Outline", outerRadius, parent, position, outerColor);
        // The outer disk is rotated -90° about x, so its local y points toward the camera along
        // world -z, and the 0.01 offset draws the inner disk in front. The inner disk's own
        // rotation is reset so it is not rotated twice.
        GameObject innerBubble = CreateBubble(bubbleName, innerRadius, bubble.transform, new Vector3(0f, 0.01f, 0f), innerColor);

        innerBubble.transform.localEulerAngles = Constant.Vector3.zero;

        return bubble;
    }

    /// <summary>
    /// Generates a flat ellipse mesh with an unlit color material under the parent. Each call
    /// builds a new mesh, so many bubbles mean many meshes, which OnDestroy's asset unload later
    /// frees.
    /// </summary>
    public static GameObject CreateBubble(string bubbleName, float radius, Transform parent, Vector3 position, Color meshColor)
    {
        CachedMesh mesh = new CachedMesh(bubbleName + "Mesh");

        // Bigger bubbles get more edges. Example: radius 0.05 gives 16 + 4 × ceil(2.5) = 28 edges,
        // capped at 100.
        int edgeCount = Mathf.Min(100, (16 + 4 * Mathf.CeilToInt(radius / 0.02f)));

        float thickness = 0.005f;

        Ellipse.CreateEllipse(edgeCount, radius, radius, thickness, meshColor, ref mesh);

        GameObject bubble = new GameObject(bubbleName);

        MeshRenderer meshRenderer = bubble.AddComponent<MeshRenderer>();
        meshRenderer.sharedMaterial = PopupConfiguration.UnlitColorMaterial();
        meshRenderer.DisableShadowAndReflectionSettings();

        MeshFilter meshFilter = bubble.AddComponent<MeshFilter>();
        meshFilter.mesh = mesh.mesh;

        bubble.transform.SetParent(parent, false);
        bubble.transform.localEulerAngles = Constant.Vector3.right * -90f;
        bubble.transform.localPosition = position;

        bubble.layer = LayerID.UI;

        return bubble;
    }

    /// <summary>
    /// Left edge of the popup plus half a hub width, the x of the first hub.
    /// </summary>
    float GetPathX(float width)
    {
        return -SIZE.x * 0.5f + width * 0.5f;
    }

    /// <summary>
    /// Vertical position on the sine path, flattened together with the popup when extensionScale is
    /// 0.6.
    /// </summary>
    float GetPathY(float x)
    {
        return Mathf.Sin(x) * PATH_FACTOR * extensionScale;
    }

    /// <summary>
    /// Opens the popup vertically: the y scale follows sin(π/2 × p), e.g. 0.707 at p = 0.5.
    /// </summary>
    protected override void UpdateFadeIn(float percentage)
    {
        mRoot.transform.localScale = new Vector3(1f, Mathf.Sin(Mathf.PI * percentage * 0.5f), 1f);
    }

    /// <summary>
    /// Closes vertically: sin(π/2 + π/2 × p) falls from 1 at p = 0 to 0 at p = 1.
    /// </summary>
    protected override void UpdateFadeOut(float percentage)
    {
        mRoot.transform.localScale = new Vector3(1f, Mathf.Clamp01(Mathf.Sin(Mathf.PI * 0.5f + Mathf.PI * percentage * 0.5f)), 1f);
    }

    protected override void OnFadeOutFinished()
    {
        if (mFadeOutFinishedAction != null)
        {
            mFadeOutFinishedAction();
        }
    }

    /// <summary>
    /// Drops any pending XP boost interstitial and its event handlers before removing the popup, so
    /// no boost callback reaches the closed popup. It then runs the cancel callback and allows the
    /// star resource display to hide again.
    /// </summary>
    public override void ClosePopup()
    {
        // Request not used xpBoostManager
        GlobalGameObjects.InterstitialManager.AbortXpBoostInterstitial();
        UnregisterXpBoostDelegates();

        RemovePopup(gameObject);

        if (mCancelCallback != null)
        {
            mCancelCallback();
        }

        GlobalGameObjects.ResourceDisplay.SetResourceCanBeHidden(Resource.HappyStars, true);
    }

    /// <summary>
    /// Wraps a callback so it runs and the popup closes only while the popup is open and not
    /// already closed, which ignores taps during fading.
    /// </summary>
    private ButtonInputHandler.InputEndDelegate ClosePopupWithCallback(Action callback)
    {
        return () =>
        {
            if (mOpened && !mClosed)
            {
                if (callback != null)
                {
                    callback();
                }

                ClosePopup();
            }
        };
    }
}
