using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("CloudsAndSheep/World/ShadowMeshGenerator")]
public class ShadowMeshGenerator : MeshGenerator, IResetable, IPoolable
{
    public enum FadeType
    {
        NO_FADE = 0,
        LINEAR_FADE
    }

    public FadeType fadeType = FadeType.NO_FADE;
    public bool getSizeFromHeight = true;

    // Shadows are movable or not.
    public bool isStatic;
    // Shadow could be mirrored or not.
    public bool flip;
    public Sprite usedSprite;
    // The opacity modifier for the shadow.
    // That instance of teh shadow will be multiplied with this value.
    [HideInInspector]
    public float opacityModifier = 1f;
    [HideInInspector]
    public int layer = 0;
    protected Vector2 mUvBoundsX = new Vector2(0,1);
    protected Vector2 mUvBoundsY = new Vector2(0,1);

    protected float mDefaultOpacity = 1f;
    protected float mOpacitiyModifierByAbsorb = 1f;

    protected Vector2 mClippingBounds = Constant.Vector2.zero;

    // last position of the object to track if the object did move
    private Vector3 mLastPosition = Constant.Vector3.zero;
    private Vector3 mInitialScale = Constant.Vector3.one;
    private Vector3 mLastScale = Constant.Vector3.one;
    private Color[] mColors;
    protected Vector2 mInitialShadowSize = Constant.Vector2.one;
    private float mTurnAngle;

    // Collider for gathering nearby gameobjects.
    protected SphereCollider mSphere;
    private List<Renderer> renderers;
    protected Renderer mShadowRenderer;
    protected GameObject mColliderObj;

    // Change the layer to justshadow instead, to exclude them from the main camera.
    public void SetShadowLayer(int shadowLayer)
    {
        layer = shadowLayer;

        if (mShadow != null)
        {
            mShadow.layer = layer;
        }
    }

    // Initial generation of the mesh and creation of all objects
    protected override void Init()
    {
        base.Init();

        // get the original size
        mInitialScale = transform.lossyScale;
        // Set to an impossible scale so the first LateUpdate always sees a change and sizes the
        // shadow from the current scale.
        mLastScale = new Vector3( -1f, -1f, -1f );
        mInitialShadowSize = shadowSize;

        // create a base gameobject for the shadow and attaching
        //the material
        mShadow = new GameObject();

        // Assign the shadow layer.
        mShadow.layer = layer;

        mShadowRenderer = mShadow.AddComponent<MeshRenderer>();
        mShadowRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        mShadowRenderer.receiveShadows = false;
        mShadowRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
        mShadowRenderer.useLightProbes = false;

        mShadowRenderer.sharedMaterial = shadowMaterial;
        // This writes to the shared material, so every renderer using shadowMaterial turns white,
        // not just this shadow.
        mShadowRenderer.sharedMaterial.color = Constant.Color.white;
        // add a convert mesh
        mShadow.AddComponent<MeshFilter>().mesh = mCachedMesh.mesh;

        // Drops the shadow straight down to heightOffset while keeping the object's x and z.
        mShadow.transform.position = transform.position - Constant.Vector3.up * (transform.position.y - heightOffset);

        mShadow.name = transform.name + "_shadow";

        // Initialize the texture clamping.
        LookupTextureManager.GetInstance().InitializeMaterial(shadowMaterial, "shadows");

        // if we are missing the clip texture thats bad.
        if (shadowMaterial.mainTexture == null)
        {
            AssetBundleManager.instance.SetupMaterialReference(shadowMaterial, "spritesheets", "shadows");
        }

        // Fixed render queue, so shadows draw after the default opaque queue of 2000 and in a
        // stable order among each other.
        mShadowRenderer.sharedMaterial.renderQueue = 2015;

        mFlipped = flip;

        // Parent the shadow to the shadow root, if there is one.
        GameObject parent = GameObject.FindGameObjectWithTag("ShadowRoot");
        if (parent != null)
            mShadow.transform.parent = parent.transform;

        if (usedSprite != null)
        {
            float texWidth = usedSprite.texture.width;
            float texHeight = usedSprite.texture.height;

            Rect rect = usedSprite.textureRect;

            // UV bounds are the sprite's rect as fractions of its atlas, e.g. x 64 and width 64 on
            // a 256 texture give 0.25 to 0.5.
            mUvBoundsX.x = (rect.x) / texWidth;
            mUvBoundsX.y = (rect.x + rect.width) / texWidth;

            mUvBoundsY.x = (rect.y) / texHeight;
            mUvBoundsY.y = (rect.y + rect.height) / texHeight;

            // Ends up in uv2 of every vertex so the shader can clip to this sprite's area of the
            // lookup texture.
            mClippingBounds = LookupTextureManager.GetInstance().GetUv("shadows", usedSprite.name);
        }

        // initialize the position of the shadow
        mAnchorOffset = transform.position - Constant.Vector3.up * (transform.position.y - heightOffset);

        // create a mesh with a custom tile size, preferable you pass here the initial position of the object
        if (GenerateAlignedMesh(transform.position, shadowSize, !getSizeFromHeight))
        {
            CalculateUvs();
        }

        // Create the collider object.
        mColliderObj = new GameObject("Collider_Object");
        mColliderObj.transform.parent = mShadow.transform;
        mSphere = mColliderObj.AddComponent<SphereCollider>();
        mSphere.isTrigger = true;
        // The trigger radius follows the mesh's default depth, so a default size y of 2 gives a
        // radius of 1.3.
        mSphere.radius = mDefaultSize.y * 0.65f;
        mSphere.center = new Vector3(0f, 0.3f, 0f);

        // Rigidbody is required for triggerzones etc...
        mColliderObj.AddComponent<Rigidbody>();
        mColliderObj.GetComponent<Rigidbody>().isKinematic = true;
        mColliderObj.GetComponent<Rigidbody>().useGravity = false;

        // Shadow script required to pass the collision back.
        ShadowObject shadowObj = mColliderObj.AddComponent<ShadowObject>();
        shadowObj.shadowCaster = this;

        // Caache all renderers.
        renderers = new List<Renderer>(GetComponentsInChildren<Renderer>());
    }

    protected void LateUpdate()
    {
        if (mIsInitialized == false)
        {
            InitializeObject();
        }

        // Hides the shadow once either side is under 0.001, for example after scaling the object
        // to zero.
        if (shadowSize.x < 0.001f || shadowSize.y < 0.001f)
        {
            mShadowRenderer.enabled = false;
        }
        else
        {
            mShadowRenderer.enabled = true;
        }

        // if there are child objects with renderers, use these renderer positions to query the visibility, not ourselfes

        if (!isStatic && !mShadowRenderer.isVisible)
        {
            // check in all our children, if a renderercomponent is visible.
            // if yes, we render ourselfes.
            bool shouldRender = false;

            // Loops backwards so RemoveAt does not skip the next entry, and stops at the first
            // visible renderer.
            for (int i = renderers.Count - 1; i >= 0 && !shouldRender; i--)
            {
                Renderer rend = renderers[i];

                if (rend != null)
                    shouldRender |= rend.isVisible;
                else
                    renderers.RemoveAt(i);
            }

            // we render ourselfes
            if (shouldRender)
            {
                CalculateMesh();
                CalculateUvs();
            }
        }

        // A dirty mesh waits until the shadow can be seen, but a change in scale rebuilds it at
        // once.
        if ((mDirty && mShadowRenderer.isVisible) || mLastScale != transform.lossyScale)
        {
            // update the shadow if the scale changed
            mLastScale = transform.lossyScale;

            // The shadow grows by the ratio of current to initial scale, e.g. initial size 2,
            // initial scale 1 and scale now 1.5 give 3. Abs stops a mirrored (negative) scale from
            // flipping the size. An initial scale of zero is taken as one.
            shadowSize.x = mInitialShadowSize.x * (Mathf.Abs(mLastScale.x) / (mInitialScale.x != 0f ? Mathf.Abs(mInitialScale.x) : 1f));
            shadowSize.y = mInitialShadowSize.y * (Mathf.Abs(mLastScale.y) / (mInitialScale.y != 0f ? Mathf.Abs(mInitialScale.y) : 1f));

            CalculateMesh();
            CalculateUvs();
        }



        // Position of the shadow changed
        if ( transform.position != mLastPosition )
        {
            mLastPosition = transform.position;

            Vector3 objectPos = transform.position;
            // Only the collider is put on the ground here; the mesh itself moves in CalculateMesh.
            objectPos.y = mWorldGen.GetGroundHeight(objectPos);

            mColliderObj.transform.position = objectPos;
        }
    }

    // Calculate the mesh and position for the shadow..
    private void CalculateMesh()
    {
        if (GenerateAlignedMesh(transform.position, shadowSize, !getSizeFromHeight))
        {
            mShadow.transform.position = transform.position - Constant.Vector3.up * (transform.position.y - heightOffset);
            // The anchor is reset only when the mesh was rebuilt, so UpdateUvs measures from the
            // same point the mesh was built around.
            mAnchorOffset = mShadow.transform.position;
        }

        mDirty = false;
    }

    // Force a manual refresh of the update with a new position
    public void UpdatePosition()
    {
        if (mCachedMesh != null )
        {
            CalculateMesh();
            CalculateUvs();
        }
    }

    // Recalculate the UVs coordinates.
    private void CalculateUvs()
    {
        // Slight offset to get the height into the meshes
        // we update the uvcoords based on the current position
        if(getSizeFromHeight)
        {
            // Higher objects give a larger, fainter shadow; 0.75 is added so an object at height 0
            // still gets some scale.
            UpdateUvs(transform.position, transform.position.y + 0.75f);
        }
        else
        {
            UpdateUvs(transform.position, 1f);
        }
    }

    protected virtual void UpdateUvs(Vector3 position, float height)
    {
        Vector3[] vertices = mCachedMesh.vertices;
        Vector2[] uvBase = mCachedMesh.uv;
        Vector2[] uvSize = mCachedMesh.uv2;
        Color[] colors = mCachedMesh.colors;

        // we need to know how many units the image should be growing and how the scale is applied
        // we apply a custom made formula that defines the scale in a lineare function over the height
        float scale = Mathf.Clamp(0.9f + height * 0.1f, 1f, 10f);
        float invScale = 1f / scale;

        // relative position of the object on the tile
        Vector2 relative = new Vector2((position.x - mAnchorOffset.x) / shadowSize.x,
                                         (position.z - mAnchorOffset.z) / shadowSize.y);

        // find the overlapping on the texture tile
        float offsetX = shadowSize.x * (shadowAnchor.x - relative.x);
        float offsetZ = shadowSize.y * (shadowAnchor.y - relative.y);

        Color uniColor = new Color(1f, 1f, 1f, invScale * mDefaultOpacity * opacityModifier * mOpacitiyModifierByAbsorb);

        // scale and rotate the uvs around
        float cosAngle = Mathf.Cos(mTurnAngle);
        float sinAngle = Mathf.Sin(mTurnAngle);

        float x;
        float y;

        for (int i = 0; i < uvBase.Length; i++)
        {
            x = (vertices[i].x + offsetX) / shadowSize.x;
            y = (vertices[i].z + offsetZ) / shadowSize.y;

            // UVs are scaled around the tile centre (0.5); a larger scale zooms the texture out,
            // which makes the shadow look bigger.
            float centeredU = (x - 0.5f) * scale;
            // We need to correct the uvs based on the memory offsets, thats why we offline y.
            float centeredV = 0.5f - ((((y - 0.5f) * scale + 0.5f)));

            // A plain 2D rotation by mTurnAngle around the centre, then moved back into the 0..1
            // range.
            float rotatedU = centeredU * cosAngle - centeredV * sinAngle + 0.5f;
            float rotatedY = centeredU * sinAngle + centeredV * cosAngle + 0.5f;

            if (mFlipped)
                rotatedU = 1f - rotatedU;

            // Interpolate the uvs into  the final uvs
            centeredU = mUvBoundsX.x + (mUvBoundsX.y - mUvBoundsX.x) * rotatedU;
            centeredV = mUvBoundsY.x + (mUvBoundsY.y - mUvBoundsY.x) * rotatedY;

            uvBase[i].x = centeredU;
            uvBase[i].y = centeredV;

            colors[i] = uniColor;
            uvSize[i] = mClippingBounds;
        }

        // The mesh arrays must be assigned back: Unity's Mesh getters return copies, so editing
        // them alone changes nothing.
        mCachedMesh.uv = uvBase;
        mCachedMesh.uv2 = uvSize;
        mCachedMesh.colors = colors;
    }

    // Set the Turn angle of the shadow in radians.
    public void SetTurnAngle(float angle)
    {
        // Only a real change marks the shadow dirty, so setting the same angle each frame costs
        // nothing.
        mDirty |= ( mTurnAngle != angle );
        mTurnAngle = angle;
    }

    // Get the angle in radians.
    public float GetTurnAngle()
    {
        return mTurnAngle;
    }

    // Set the Absorb value of the object.
    public void SetAbsorbModifier(float value)
    {
        mOpacitiyModifierByAbsorb = value;
    }

    private void OnDisable()
    {
        if (mShadow != null)
        {
            mShadow.SetActive(false);
        }

    }

    private void OnEnable()
    {
        // The shadow is built here only after Init has made mShadow; otherwise it is marked dirty
        // and rebuilt later.
        if (isActiveAndEnabled && mShadow != null)
        {
            mShadow.SetActive(true);
            CalculateMesh();
            CalculateUvs();
        }
        else
        {
            mDirty = true;
        }
    }

    public void SetDefaultOpacity(float opacity)
    {
        mDefaultOpacity = opacity;
    }

    public void Reset()
    {
        mDirty = true;
    }

    public void OnActivated()
    {
        InitializeObject();
        OnEnable();
    }

    public void OnDeactivated()
    {
        OnDisable();

        if (mShadow != null)
        {
            // A pooled shadow is moved far away as well as hidden so it cannot show at its old
            // spot.
            mShadow.transform.position = Constant.Vector3.one * 1000f;
        }
    }

    public void OnCreated()
    {
    }

    public int GetPoolPriority()
    {
        return 5;
    }
}
