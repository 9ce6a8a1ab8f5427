/*
 * Builds a vertical scrollbar: a background box and a thumb whose height reflects how much of a
 * text fits in the box, plus colliders and input handler components for dragging. SetValue clamps
 * a 0..1 value, moves the thumb through PositionThumb and, unless forced, reports the value to the
 * callback.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class Scrollbar : MonoBehaviour
{
	protected UnityEngine.Sprite mBackgroundSprite;
	protected UnityEngine.Mesh mBackgroundMesh;
	protected MeshRenderer mBackgroundMeshRenderer;
	protected MeshFilter mBackgroundMeshFilter;

	private StretchBox sliderFilling;
	private StretchBox sliderThumb;

    private System.Action<float> mCallback;

    private float mThumbSize;
    private float mHeight;
    private float mWidth;
    private float mBorder;

	[SerializeField]
	private float mValue;

    public void Init(Vector2 boxSize, float textLength, float priority, float border, UnityEngine.Sprite backgroundSprite, Vector4 backColor, UnityEngine.Sprite thumbSprite, Vector4 thumbColor, Material mat, System.Action<float> callback)
    {
		mWidth = boxSize.x;
		mHeight = boxSize.y;
        mBorder = border;
        mCallback = callback;

		StretchBox background = new StretchBox(mWidth - 0.5f * border, mHeight - 0.5f * border, border * 5f, backgroundSprite, mat, true);
		background.gameObject.transform.parent = this.gameObject.transform;
		background.SetColor(backColor);

		// Thumb height is the visible share of the text times the track height, clamped between
		// the width and the full height. Height 10 and textLength 40 give 2.5; a textLength at or
		// below the height fills the whole track.
		mThumbSize = Mathf.Clamp(mHeight * (mHeight / textLength), mWidth, mHeight);

		sliderThumb = new StretchBox(mWidth, mThumbSize, border * 4f, thumbSprite, mat, true);
		sliderThumb.gameObject.transform.parent = background.gameObject.transform;
		sliderThumb.gameObject.name = "Thumb";
		sliderThumb.gameObject.transform.localPosition = new Vector3(-border * 0.25f, 0f, -0.1f);
        // Runs after sliderThumb exists, since PositionThumb moves it; forced is false, so a
        // non-null callback already receives 1 here.
        SetValue(1.0f, false);

        sliderThumb.gameObject.AddComponent<BoxCollider>();
        sliderThumb.SetColor(thumbColor);
        BoxCollider bc = gameObject.AddComponent<BoxCollider>();
        bc.size = new Vector2(mWidth, mHeight);
        bc.center = new Vector3(mWidth * 0.5f, mHeight * 0.5f, transform.position.z);

        //ScrollbarInputHandler
        ModularInputHandler miHandler = this.gameObject.AddComponent<ModularInputHandler>();
        miHandler.SetPriority(priority);
        this.gameObject.AddComponent<ScrollbarInputHandler>();
    }
    
    public void SetScale(Vector3 scale)
    {
        transform.localScale = scale;
    }

    public void SetValue(float newValue, bool forced = false)
    {
		mValue = Mathf.Clamp(newValue, 0f, 1f);

		PositionThumb(mValue);
        if (!forced && mCallback != null)
		{
        	mCallback(mValue);
        }
    }

    public float GetValue()
    {
    	return mValue;
    }
    
    public float GetThumbSize()
    {
    	return mThumbSize;
    }
    public void PositionThumb(float percent)
    {
		Vector3 pos = sliderThumb.gameObject.transform.localPosition;

		// The thumb's bottom travels from 0 up to the height minus the thumb size: height 10,
		// thumb 2.5 and percent 0.5 give y 3.75.
		float range = mHeight - mThumbSize;
		float destination = Mathf.Clamp(range * percent, 0f, range);

		sliderThumb.gameObject.transform.localPosition = new Vector3(pos.x, destination, pos.z);
    }

	public Bounds GetThumbColliderBounds()
	{
		return sliderThumb.gameObject.GetComponent<Collider>().bounds;
	}
}
