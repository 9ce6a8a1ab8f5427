/*
 * Extends ColorizableObject to write the lit and shadowed colour into the vertex colours of child
 * meshes and into an optional PuddleMeshGenerator, as well as into sprites. InitMesh runs once,
 * from Start or from the first UpdateColor. It collects mesh filters, including those on inactive
 * children, and resets the base colour to white.
 */
using UnityEngine;

public class ColorizableMesh : ColorizableObject
{

    protected MeshFilter[] mMeshFilter;
    protected PuddleMeshGenerator mPuddle;
    private bool mMeshInitialized = false;

    protected override void Start()
    {
        base.Start();
        InitMesh();
    }
    private void InitMesh()
    {
        if (mMeshInitialized)
            return;
        mMeshInitialized = true;
        mMeshFilter = GetComponentsInChildren<MeshFilter>(true);
        mDefaultColor = Constant.Color.white;
        mPuddle = GetComponent<PuddleMeshGenerator>();
    }
    public override void UpdateColor(bool forceUpdate)
    {
        if (this != null)
        {
            InitMesh();
            Color c = mDefaultColor * mShadowColor + mLightColor;
            c.a = mLightIntensity;
            // Sprites on the UI layer keep their own colour.
            int layer = LayerID.UI;
            for (int i = 0; i < mRenderer.Length; i++)
            {
                if (mRenderer[i] != null && mRenderer[i].gameObject.layer != layer)
                    mRenderer[i].color = c * mRendererColor[i];
            }
            for (int i = 0; i < mMeshFilter.Length; i++)
            {
                if (mMeshFilter[i] != null && mMeshFilter[i].sharedMesh != null)
                {
                    // Writing to sharedMesh changes the mesh asset itself, so every filter sharing
                    // it is recoloured; a mesh with no vertex colours returns an empty array and
                    // stays unchanged.
                    Color[] color = mMeshFilter[i].sharedMesh.colors; 
                    for (int j = 0; j < color.Length; j++)
                    {
                        color[j] = c;
                    }
                    mMeshFilter[i].sharedMesh.colors = color;
                }
            }
            if(mPuddle != null)
            {
                mPuddle.SetPuddleColor(c);
            }
        }
    }
}
