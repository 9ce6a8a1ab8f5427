/*
 * Makes a cloud's ground shadow shrink and fade as the cloud rises. UpdateUvs divides the cloud's
 * y by the cloud layer height at its z and lerps a size factor from 1 to
 * maximumShadowSizeModificator. It spreads the UVs about the shadow centre by that factor and
 * scales vertex alpha by its inverse. Init attaches a gray, negative-heat ShadowZone to the
 * collider object. Activate and Deactivate calls made before Init only record the wish, and Init
 * applies it.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/World/CloudShadowMeshGenerator")]
public class CloudShadowMeshGenerator : ShadowMeshGenerator
{
	protected WorldConstraints mConstraints;

	public float maximumShadowSizeModificator = 2.0f;

	private ShadowZone mShadowZone;

	private bool mShadowZoneActiveOnStart = true;

	// Use this for initialization
	protected override void Init()
	{
        mConstraints = GlobalGameObjects.WorldConstraints;

		base.Init();

		// add shadow zone
		mShadowZone = mColliderObj.AddComponent<ShadowZone>();
        mShadowZone.shadowColor = Constant.Color.gray;
		mShadowZone.heat = -0.5f;

		// A DeactivateShadowZone call made before Init has set this flag to false, so it is
		// applied here now that the zone exists.
		if (!mShadowZoneActiveOnStart)
			DeactivateShadowZone();
        mColliderObj.layer = LayerID.ColorZone;
	}
	
	protected override void UpdateUvs(Vector3 position, float height)
	{
		// fill shadow mesh with uvs
		Vector3[] verts = mCachedMesh.vertices;
		Vector2[] uvs = mCachedMesh.uv;
		Vector2[] uv2 = mCachedMesh.uv2;
		Color[] colors = mCachedMesh.colors;

		// calculate size (sizeModificator) of the shadow
		float worldHeight = mConstraints.GetCloudLayerHeight(transform.position.z);
		float height01 = transform.position.y / worldHeight;
		// Mathf.Lerp clamps its t, so a cloud above the layer height still gets at most the
		// maximum. Example: height01 0.5 with a maximum of 2 gives 1.5, so sizeScale is about
		// 0.67.
		float sizeModificator = Mathf.Lerp(1f, maximumShadowSizeModificator, height01); 
		
		// calculate shadow size
		float sizeScale = 1f / sizeModificator;
		Color desiredColor = new Color(1f, 1f, 1f, sizeScale * mDefaultOpacity * this.opacityModifier * mOpacitiyModifierByAbsorb);
		Vector2 offset = new Vector2((transform.position.x - mAnchorOffset.x) / this.shadowSize.x, (transform.position.z - mAnchorOffset.z) / this.shadowSize.y);
		float sizeOffsetX = this.shadowSize.x * (this.shadowAnchor.x - offset.x);
		float sizeOffsetY = this.shadowSize.y * (this.shadowAnchor.y - offset.y);
		
		for(int i = 0; i < uvs.Length; i++)
		{
			// calculate percentage of the desired shadow
			float perX = (verts[i].x + sizeOffsetX) / this.shadowSize.x;
			float perY = (verts[i].z + sizeOffsetY) / this.shadowSize.y;
			
			// modify percentage by the modificator
			float modPerX = (perX - 0.5f) * sizeModificator + 0.5f; 
			float modPerY = (perY - 0.5f) * sizeModificator + 0.5f; 
			
			// calculate uvs
			float uvX = mUvBoundsX.x + (mUvBoundsX.y - mUvBoundsX.x) * modPerX;
			float uvY = mUvBoundsY.x + (mUvBoundsY.y - mUvBoundsY.x) * modPerY;
			
			// set uv
			uvs[i] = new Vector2(uvX, uvY);
            colors[i] = desiredColor;
            uv2[i] = mClippingBounds;
		}
		
		mCachedMesh.colors = colors;
		mCachedMesh.uv = uvs;
        mCachedMesh.uv2 = uv2;
	}

	public void SetSize(Vector2 size)
	{
		mInitialShadowSize = size;

		// Example: size.y 4 gives a radius of 2.6.
		if(mSphere != null)
			mSphere.radius = size.y * 0.65f;
	}

	public void ActivateShadowZone()
	{
		if(mShadowZone != null)
		{
			mShadowZone.enabled = true;
			// The component is enabled before SetEnabled, and DeactivateShadowZone reverses that
			// order.
			mShadowZone.SetEnabled(true);
		}
		else
		{
			mShadowZoneActiveOnStart = true;
		}
	}

	public void DeactivateShadowZone()
	{
		if(mShadowZone != null)
		{
			mShadowZone.SetEnabled(false);
			mShadowZone.enabled = false;
		}
		else
		{
			mShadowZoneActiveOnStart = false;
		}
	}
}
