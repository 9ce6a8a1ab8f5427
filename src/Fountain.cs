/*
 * Gives every child ExtendedSpriteRenderer, inactive ones included, one private copy of the
 * material, so this fountain's clipping matrix stays separate from others. The matrix is the
 * world-to-local transform of the child named "rotation". It is set at Start, on regaining focus,
 * and in Update whenever this transform's matrix differs from mLastMatrix.
 */
using UnityEngine;
using galrerel;

public class Fountain : MonoBehaviour
{
    public Material material = null;
    private Material materialInstance = null;
    private Transform mClippingReference = null;
    private Matrix4x4 mLastMatrix = Matrix4x4.identity;

    void Start()
    {
        // Looked up before UpdateMaterialMatrix, which reads it.
        mClippingReference = transform.FindChild("rotation");
        materialInstance = new Material(material);
        UpdateMaterialMatrix();

        ExtendedSpriteRenderer[] renderers = GetComponentsInChildren<ExtendedSpriteRenderer>(true);
        for (int i = 0; i < renderers.Length; ++i)
        {
            renderers[i].Material = materialInstance;
        }
    }

	void Update () {
        if (transform.localToWorldMatrix != mLastMatrix)
        {
            UpdateMaterialMatrix();
        }
	}

    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            UpdateMaterialMatrix();
        }
    }

    private void UpdateMaterialMatrix()
    {
        if (materialInstance != null)
        {
            materialInstance.SetMatrix(ShaderID.Matrix, mClippingReference.worldToLocalMatrix);
        }
    }
}
