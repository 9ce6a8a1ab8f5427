/*
 * Projects a coloured light patch onto the terrain below the object, using a separate GameObject
 * that shares the cached mesh. Init builds that object at heightOffset above y 0 and parents it
 * under a "ShadowRoot"-tagged object if one exists. It also hooks drag completion to
 * UpdatePosition. LateUpdate marks the mesh dirty when the object moves, when the animated alpha
 * changes, or every frame while flickering. It then regenerates the aligned mesh and refreshes UVs
 * and colours. Pool callbacks and OnEnable/OnDisable show or hide the light object.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/World/LightMeshGenerator")]
public class LightMeshGenerator : MeshGenerator, IPoolable
{
    // public color of the light
    public Color lightColor = Constant.Color.white;

    // flickering
    public bool flickering = false;
    [RangeAttribute(0f, 2f)] public float flickerIntensity = 1f;
    [MinMaxSlider(0f, 2f)] public Vector2 flickerRandomAmount = Constant.Vector2.zero;
    [MinMaxSlider(0f,1f)] public Vector2 flickerAlpha = Constant.Vector2.zero;
    private float mTimer;

    public bool alphaByAnimation = false;

    // internal use only
    private Color mColor = Constant.Color.white;
    private Vector3 mLastPosition = Constant.Vector3.zero;

    protected override void Init()
    {
        base.Init();

        // create shadow
        mShadow = new GameObject();
        var renderer = mShadow.AddComponent<MeshRenderer>();
        renderer.material = shadowMaterial;
        renderer.DisableShadowAndReflectionSettings();
        mShadow.AddComponent<MeshFilter>().mesh = mCachedMesh.mesh;
        // Subtracting (y - heightOffset) leaves the object at y = heightOffset. Example: y 3 and
        // offset 0.05 gives 3 - 2.95 = 0.05.
        mShadow.transform.position = transform.position - Constant.Vector3.up * (transform.position.y - heightOffset);
		mShadow.name = transform.name + "_light";
        // This writes to sharedMaterial, so the render queue changes for every renderer that uses
        // this material.
        mShadow.GetComponent<Renderer>().sharedMaterial.renderQueue = 2005;
		SetEnabled(true);
        mColor = lightColor; 

        // safety parenting
        var parent = GameObject.FindGameObjectWithTag("ShadowRoot");
        if(parent != null)
            mShadow.transform.parent = parent.transform;

        // check if dragable
        Dragable dragable = GetComponent<Dragable>();
        if(dragable != null)
            dragable.draggingSuccessfulCallback += UpdatePosition;

		// save offset between tree and shadow
		mAnchorOffset = transform.position - Constant.Vector3.up * (transform.position.y - heightOffset);
		
		// generate mesh
		GenerateAlignedMesh(transform.position, shadowSize, true, mColor);
    }

    // Update is called once per frame
    public void LateUpdate()
    {
		// InitializeObject is guarded, so this is harmless if Start or a pool call has already
		// initialised the object.
		if(!mIsInitialized)
			InitializeObject();

        // check if update is needed
        if(mLastPosition != transform.position)
        {
            mLastPosition = transform.position;
			mDirty = true;
        }
        
        // check if color needs update
        if(alphaByAnimation && Mathf.Abs(mColor.a - lightColor.a) > 0.001f)
        {
            mColor = lightColor;
            mDirty = true;
        }

        // flickering?
        if(flickering)
        {
            // Advances a phase in radians at a random speed each frame and wraps it at 2π.
            // Example: a phase of π/2 gives a sine of 1, so alpha becomes flickerAlpha.y.
            mTimer += Time.deltaTime * Random.Range(flickerRandomAmount.x, flickerRandomAmount.y) * flickerIntensity * Mathf.PI * 2f;
            if(mTimer > Mathf.PI * 2f)
                mTimer -= Mathf.PI * 2f;
            mColor.a = Mathf.Lerp(flickerAlpha.x, flickerAlpha.y, Mathf.Sin(mTimer) * 0.5f + 0.5f);
            mDirty = true;
        }

        // update mesh
        if(mDirty)
        {
			// UVs are skipped here and set below. The light object and anchor move only when the
			// mesh was actually rebuilt.
			if(GenerateAlignedMesh(transform.position, shadowSize, false, mColor))
			{
            	mShadow.transform.position = transform.position - Constant.Vector3.up * (transform.position.y - heightOffset);
				mAnchorOffset = mShadow.transform.position;
			}
	
			// This runs even without a rebuild, so colour and alpha changes still reach the
			// vertices.
			UpdateUVs(transform.position, shadowSize, mCachedMesh.vertices, mColor);

            mDirty = false;
        }
    }
    
    public void UpdatePosition()
    {
        if(mShadow != null)
        {
            mShadow.transform.position = transform.position - Constant.Vector3.up * (transform.position.y - heightOffset);
			mAnchorOffset = mShadow.transform.position;
        }
    }

    public void SetEnabled(bool val, float duration)
    {
        // FadeShadow scales shadowSize between zero and the default size over the duration. A
        // fade-out hides the light object instead of destroying it.
        StartCoroutine("FadeShadow", new FadingInfo(){fadeIn = val, destroyAfterFadeout = false, duration = duration});
    }
    
    /////////////////////////////////////////////////////////
    // INTERFACE: IPoolable
    public void OnActivated() 
    {
		// A pooled object can be activated before Start has run, so initialisation is forced
		// first.
		InitializeObject();

        if(mShadow != null)
        {            
            mShadow.SetActive(true);
			UpdatePosition();
        }
    }

    public void OnDeactivated()
    {
        if(mShadow != null)
       	{
            mShadow.SetActive(false);
			UpdatePosition();
		}
    }

	private void OnDisable()
	{
		if(mShadow != null)
       		mShadow.SetActive(false);
	}

	private void OnEnable()
	{
		if(mShadow != null)
       		mShadow.SetActive(true);
	}

    public void OnCreated() { }

    public int GetPoolPriority() { return 5; }
    /////////////////////////////////////////////////////////
}
