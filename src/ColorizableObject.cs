/*
 * Holds the colour that light and shadow sources give a set of sprites under root, and turns it
 * into each sprite's tint. Shadow sources combine by per-channel minimum into a multiplier. Light
 * sources combine by per-channel maximum into an added colour, and the lowest light intensity
 * becomes alpha. UpdateColor sets each sprite to (default × shadow + light) times that sprite's
 * stored colour. UpdateColorTypes caches the renderers, sorts sprites into grass, stone or default
 * through ColorizeManager, and applies the environment's grass and stone colours. RequiresUpdate
 * lets zones skip objects that neither moved nor were flagged.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorizableObject : MonoBehaviour, IPoolable {

    public enum ColorizeType
    {
        /// <summary>
        /// Marks a sprite that has not been sorted yet.
        /// </summary>
        kColorizeUndefined,
        kColorizeDefault,
        kColorizeGrass,
        kColorizeStone
    }

    public GameObject root;
    
    protected SpriteRenderer[] mRenderer;
    /// <summary>
    /// Parallel to mRenderer: each sprite's own base colour, multiplied into its final tint.
    /// </summary>
    protected Color[] mRendererColor;
    protected ColorizeType[] mRendererColorizeTypes;
    
    private bool mInitialized = false;
    
    /// <summary>
    /// One light or shadow contribution, keyed by the GameObject that sent it, so a repeat call
    /// from the same source replaces its entry.
    /// </summary>
    private class ColorSource {
        public GameObject gameObject;
        public Color color;
        public float intensity;
        
        public ColorSource(GameObject _gameObject, Color _color, float _intensity)
        {
            gameObject = _gameObject;
            color = _color;
            intensity = _intensity;
        }
    }
    List<ColorSource> mShadowSources = new List<ColorSource>();
    List<ColorSource> mLightSources = new List<ColorSource>();
    
    public bool receiveShadows = true;
    public bool receiveLight = true;
    
    protected Color mDefaultColor = Constant.Color.white;
    protected Color mShadowColor = Constant.Color.white;
    protected Color mLightColor = Constant.Color.black;
    protected float mLightIntensity = 1;
    
    protected Vector3 mLastPosition = Constant.Vector3.zero;
    /// <summary>
    /// Frame of the last SetLight or SetShadow call; -1 means none yet.
    /// </summary>
    protected int mLastLight = -1;
    protected int mLastShadow = -1;
    protected bool mRequiresUpdate = true;

    private int mLastUpdateCheck = -1;
    private bool mForceUdpate = true;

    protected virtual void Start()
    {
        Init();
    }
    public void SetRequiresUpdate()
    {
        mForceUdpate = true;
    }
    protected void Init()
    {
        if (!mInitialized)
        {
            mInitialized = true;
            if (root == null)
            {
                root = gameObject;
            }
            // Forcing a rebuild here collects the renderers and sorts them the first time.
            UpdateColorTypes(true);
        }
    }

    public void OnEnable()
    {
        UpdateColorTypes();
    }

    /// <summary>
    /// Matches by reference; a renderer that is not under root is ignored.
    /// </summary>
    public void UpdateDefaultColorForRenderer(SpriteRenderer targetRenderer, Color color)
    {
        for (int i = 0; i < mRenderer.Length; i++)
        {
            if (mRenderer[i] == targetRenderer)
            {
                mRendererColor[i] = color;
            }
        }
    }

    public void UpdateColorTypes(bool forceUpdate = false)
    {
        bool wasUpdated = false;
        if (root == null)
        {
            root = gameObject;
        }

        // A rebuild resets every type to Undefined, so each sprite is sorted again below.
        if (mRenderer == null || forceUpdate)
        {
            mRenderer = root.GetComponentsInChildren<SpriteRenderer>(true);    
            mRendererColor = new Color[mRenderer.Length];
            mRendererColorizeTypes = new ColorizeType[mRenderer.Length];
            wasUpdated = true;
        }

        Color? gridColor = null;
        Color? stoneColor = null;

        EnvironmentsManager envManager = GlobalGameObjects.EnvironmentsManager;
        if (envManager!= null)
        {
            gridColor = envManager.GetCurrentEnvironmentData().grassColor;
            stoneColor = envManager.GetCurrentEnvironmentData().stoneColor;
        }

        for (int i = 0; i < mRenderer.Length; i++)
        {
            if (mRenderer[i] != null)
            {
                Sprite sprite = mRenderer[i].sprite;
                if (sprite != null)
                {
                    // Each sprite is sorted once; later calls only reapply environment colours.
                    if (mRendererColorizeTypes[i] == ColorizeType.kColorizeUndefined && GlobalGameObjects.ColorizeManager != null)
                    {
                        if (GlobalGameObjects.ColorizeManager.IsGrass(sprite))
                        {
                            mRendererColorizeTypes[i] = ColorizeType.kColorizeGrass;
                        }
                        else if (GlobalGameObjects.ColorizeManager.IsStone(sprite))
                        {
                            mRendererColorizeTypes[i] = ColorizeType.kColorizeStone;
                        }
                        else
                        {
                            mRendererColorizeTypes[i] = ColorizeType.kColorizeDefault;
                        }
                        wasUpdated = true;
                    }

                    if (gridColor.HasValue && mRendererColorizeTypes[i] == ColorizeType.kColorizeGrass)
                    {
                        mRenderer[i].color = gridColor.Value;
                        // When the arrays were kept and nothing was sorted, the stored base colour
                        // follows the environment colour.
                        if (!wasUpdated)
                        {
                            mRendererColor[i] = mRenderer[i].color;
                        }
                    }
                    else if (stoneColor.HasValue && mRendererColorizeTypes[i] == ColorizeType.kColorizeStone)
                    {
                        mRenderer[i].color = stoneColor.Value;
                        if (!wasUpdated)
                        {
                            mRendererColor[i] = mRenderer[i].color;
                        }
                    }   
                }

                // wasUpdated is not reset per sprite, so once one sprite is sorted, every later
                // sprite also stores its current colour.
                if (wasUpdated)
                {
                    mRendererColor[i] = mRenderer[i].color;
                }
            }
        }
    }

    /// <summary>
    /// Undoes any light or shadow tint until the next UpdateColor.
    /// </summary>
    public void SetRendererToDefaultColor()
    {
        for (int i = 0; i < mRenderer.Length; i++)
        {
            mRenderer[i].color = mRendererColor[i];
        }
    }

    /// <summary>
    /// An intensity of 0.001 or less removes the source. Example: an existing source (1, 0.5, 0.5)
    /// and a new one (0.8, 0.8, 1) give mShadowColor (0.8, 0.5, 0.5).
    /// </summary>
    public void SetShadow(GameObject shadowSource, Color color, float intensity)
    {
        mShadowColor =  Constant.Color.white;
        // On a second call in the same frame the loop still folds every other source into
        // mShadowColor.
        bool alwaysUpdate = mLastShadow == Time.frameCount;
        bool found = false;
        for (int i = 0; i < mShadowSources.Count; i++)
        {
            if (mShadowSources[i].gameObject == shadowSource)
            {
                if (intensity > 0.001f)
                {
                    mShadowSources[i].color = color;
                    mShadowSources[i].intensity = intensity;
                    found = true;
                }
                else
                {
                    // Decrementing i keeps the loop on the element that slid into this slot.
                    mShadowSources.RemoveAt(i--);
                }
                if (alwaysUpdate)
                {
                    continue;
                }
            }
            else
            {
                mShadowColor.r = Mathf.Min(mShadowColor.r, mShadowSources[i].color.r);
                mShadowColor.g = Mathf.Min(mShadowColor.g, mShadowSources[i].color.g);
                mShadowColor.b = Mathf.Min(mShadowColor.b, mShadowSources[i].color.b);
            }
        }
        if (intensity > 0.001f)
        {
            if (!found)
            {
                mShadowSources.Add(new ColorSource(shadowSource, color, intensity));
            }
            mShadowColor.r = Mathf.Min(mShadowColor.r, color.r);
            mShadowColor.g = Mathf.Min(mShadowColor.g, color.g);
            mShadowColor.b = Mathf.Min(mShadowColor.b, color.b);
        }
        mLastShadow = Time.frameCount;
    }
    /// <summary>
    /// Light works like shadow, but an intensity of 0.999 or more counts as no light and removes
    /// the source. Example: sources at 0.6 and 0.9 leave mLightIntensity at 0.6, which becomes
    /// alpha.
    /// </summary>
    public void SetLight(GameObject lightSource, Color color, float intensity)
    {
        mLightColor = Constant.Color.black;
        mLightIntensity = 1.0f;
        bool alwaysUpdate = mLastLight == Time.frameCount;
        bool found = false;
        for (int i = 0; i < mLightSources.Count; i++)
        {
            if (mLightSources[i].gameObject == lightSource)
            {
                if (intensity < 0.999f)
                {
                    mLightSources[i].color = color;
                    mLightSources[i].intensity = intensity;
                    found = true;
                }
                else
                {
                    mLightSources.RemoveAt(i--);
                }
                if (alwaysUpdate)
                {
                    continue;
                }
            }
            else
            {
                mLightColor.r = Mathf.Max(mLightColor.r, mLightSources[i].color.r);
                mLightColor.g = Mathf.Max(mLightColor.g, mLightSources[i].color.g);
                mLightColor.b = Mathf.Max(mLightColor.b, mLightSources[i].color.b);
                mLightIntensity = Mathf.Min(mLightIntensity, mLightSources[i].intensity);
            }
        }
        if (intensity < 0.999f)
        {
            if (!found)
            {
                mLightSources.Add(new ColorSource(lightSource, color, intensity));
            }
            mLightColor.r = Mathf.Max(mLightColor.r, color.r);
            mLightColor.g = Mathf.Max(mLightColor.g, color.g);
            mLightColor.b = Mathf.Max(mLightColor.b, color.b);
            mLightIntensity = Mathf.Min(mLightIntensity, intensity);
        }
        mLastLight = Time.frameCount;
    }
    /// <summary>
    /// The first call each frame compares positions and clears the force flag; later calls in the
    /// same frame return the cached answer, so every zone sees the same result.
    /// </summary>
    public bool RequiresUpdate()
    {
        if (Time.frameCount > mLastUpdateCheck)
        {
            mLastUpdateCheck = Time.frameCount;
            mRequiresUpdate = mLastPosition != transform.position || mForceUdpate;
            mLastPosition = transform.position;
            mForceUdpate = false;
        }
        return mRequiresUpdate;
    }

    public virtual void UpdateHeat(float heatChange)
    {   
    }

    /// <summary>
    /// Example: a white default, shadow (0.5, 0.5, 0.5) and light (0.2, 0, 0) give (0.7, 0.5, 0.5),
    /// with alpha from mLightIntensity.
    /// </summary>
    public virtual void UpdateColor(bool forceUpdate)
    {
        if (this != null)
        {
            Color c = mDefaultColor * mShadowColor + mLightColor;
            c.a = mLightIntensity;
            if (mRenderer != null && mRenderer.Length > 0)
            {
                for (int i = 0; i < mRenderer.Length; i++)
                {
                    SpriteRenderer renderer = mRenderer[i];
                    if (renderer != null)
                    {
                        renderer.color = c * mRendererColor[i];
                    }
                }
            }
        }
    }
    /// <summary>
    /// Resets the colours only; the source lists and intensity are kept until deactivation.
    /// </summary>
    public void OnActivated()
    {
        mShadowColor = Constant.Color.white;
        mLightColor = Constant.Color.black;
    }
    /// <summary>
    /// Drops every source and repaints, so a pooled object comes back untinted.
    /// </summary>
    public void OnDeactivated()
    {
        mShadowColor = Constant.Color.white;
        mLightColor = Constant.Color.black;
        mLightIntensity = 1.0f;
        mShadowSources.Clear();
        mShadowSources.Clear();
        mLightSources.Clear();

        UpdateColor(true);
    }
    public void OnCreated()
    {
        Init();
    }


    public int GetPoolPriority()
    {
        return 1;
    }
}
