/*
 * Builds a horizontal slider from stretch boxes: a background, a filling whose width follows the
 * value, and a thumb with an icon inside a container that moves along the track. Init lays out the
 * parts and adds colliders and input handler components but does not call SetValue. Each later
 * SetValue clamps the value, resizes and recolours the filling, moves the thumb and invokes the
 * callback. OnInputUpdate and OnInputEnded play the configured sound through MasterAudio.
 */
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using DarkTonic.MasterAudio;

public class Slider : MonoBehaviour
{
	protected Vector3 mPosition;
	protected Vector3 mSize;
	protected Sprite mBackgroundSprite;
	protected Mesh mBackgroundMesh;
	protected MeshRenderer mBackgroundMeshRenderer;
	protected MeshFilter mBackgroundMeshFilter;
	protected Vector3 mForegroundSize;
	protected Sprite mForegroundSprite;
	protected Mesh mForegroundMesh;
	protected MeshRenderer mForegroundMeshRenderer;
	protected MeshFilter mForegroundMeshFilter;

	private StretchBox sliderFilling;
	private StretchBox sliderThumb;

	private GameObject mSliderContainer;
	private Vector4 mForegroundColor;
	private System.Action<float> mCallback;

    private float mThumbSize;
    private float mHeight;
    private float mWidth;
    private float mBorder;
    private float mMinValue;
    private float mMaxValue;
	private float value;

	public void Init(Vector3 position, Vector2 size, float priority, float border, UnityEngine.Sprite backgroundSprite, Vector4 backColor, UnityEngine.Sprite foregroundSprite, Vector4 frontColor, UnityEngine.Sprite thumbSprite, Vector4 thumbColor, UnityEngine.Sprite thumbIcon, float thumbSize, float minValue, float maxValue, float startValue, Material mat, System.Action<float> callback, string soundToPlayOnRelease = "Button")
	{
		mWidth = size.x;
		mHeight = size.y;
		mSize = size;
        mMinValue = minValue;
        mMaxValue = maxValue;
        mBorder = border;
		value = startValue;
        mForegroundColor = frontColor;
        mThumbSize = thumbSize;
        mCallback = callback;
        // A null or empty sound name makes both input sound methods return without playing
        // anything.
        mReleaseSound = soundToPlayOnRelease;

        //Background 
        StretchBox background = new StretchBox(size.x, size.y, border, backgroundSprite, mat, true);
        background.gameObject.transform.parent = this.gameObject.transform;
        background.gameObject.transform.localPosition = position;
        background.SetColor(backColor);

        //Foreground 
        sliderFilling = new StretchBox(size.x * startValue, size.y, border, foregroundSprite, mat, true);
        sliderFilling.gameObject.transform.parent = background.gameObject.transform;
        sliderFilling.gameObject.name = "Filling";
        sliderFilling.gameObject.transform.localPosition = new Vector3(0f, 0f, -0.05f);
        sliderFilling.SetColor(frontColor);

        mSliderContainer = new GameObject("ThumbContainer");
        mSliderContainer.transform.parent = background.gameObject.transform;
        mSliderContainer.transform.localPosition = new Vector3(size.x * startValue, size.y * 0.5f, -0.01f);

        sliderThumb = new StretchBox(thumbSize, thumbSize, border * 5f, thumbSprite, mat, true);
        sliderThumb.gameObject.transform.parent = mSliderContainer.transform;
        sliderThumb.gameObject.name = "Thumb";
        // Offsetting the thumb by half its size centres it on the container, so moving the
        // container moves the thumb's centre.
        sliderThumb.gameObject.transform.localPosition = new Vector3(-0.5f * thumbSize, -0.5f * thumbSize, -0.1f);
        sliderThumb.gameObject.AddComponent<BoxCollider>();
        sliderThumb.SetColor(thumbColor);
        GameObject icon = new GameObject("Icon");
        icon.transform.parent = sliderThumb.gameObject.transform;
        SpriteRenderer sr = icon.AddComponent<SpriteRenderer>();
        sr.sprite = thumbIcon;
        icon.transform.localPosition = new Vector3(0.5f * thumbSize, 0.525f * thumbSize, -0.1f);
        // Scales the icon so its larger side fits the thumb size minus 2.5 borders: thumbSize 4,
        // border 0.4 and an icon 1.5 across give a scale of 2.
        icon.transform.localScale = Vector3.one * ((thumbSize - 2.5f * border) / Mathf.Max(sr.bounds.size.x,sr.bounds.size.y));

        BoxCollider bc = gameObject.AddComponent<BoxCollider>();
        bc.size = new Vector2(size.x,thumbSize);
        bc.center = new Vector3(position.x + 0.5f * size.x, position.y + 0.5f * size.y, position.z);

        //SliderInputHandler
		ModularInputHandler miHandler = this.gameObject.AddComponent<ModularInputHandler>();
		miHandler.SetPriority(priority);
        this.gameObject.AddComponent<SliderInputHandler>();
	}
	
	public void SetScale(Vector3 scale)
    {
        transform.localScale = scale;
    }

    public Vector3 GetThumbScale()
    {
        return sliderThumb.gameObject.transform.parent.localScale;
    }

    public void SetThumbScale(Vector3 scale)
    {
        sliderThumb.gameObject.transform.parent.localScale = scale;
    }
	
	public float GetValue()
    {
    	return value;
    }
    
	public void SetValue(float newValue)
    {
		value = Mathf.Clamp(newValue, mMinValue, mMaxValue);

        // The filling never shrinks below min plus 1.5 borders, times the width. With min 0,
        // border 0.1 and value 0.05, the filling is 0.15 of the width, while value itself stays
        // 0.05.
        float fillingValue = Mathf.Clamp(value, mMinValue + mBorder * 1.5f, mMaxValue);
		sliderFilling.SetSize(fillingValue * mWidth, mHeight);
        sliderFilling.RecalculateMesh();

        sliderFilling.SetColor(mForegroundColor);

        PositionThumb(value);
        mCallback(value);
    }

    public void PositionThumb(float percent)
    {
        Vector3 pos = mSliderContainer.transform.localPosition;

        // The container's x runs from half the thumb size at 0 up to that plus the width minus 0.9
        // thumb sizes at 1. Width 10 and thumb 2 give 1 at percent 0 and 9.2 at percent 1.
        float destination = mThumbSize * 0.5f + (mWidth - mThumbSize * 0.9f) * percent;

        mSliderContainer.transform.localPosition = new Vector3(destination, pos.y, pos.z);
    }

    public Vector3 GetSize()
    {
        return mSize;
    }

    public Bounds GetThumbColliderBounds()
    {
        return sliderThumb.gameObject.GetComponent<Collider>().bounds;
    }

    // Sound:
    private string mReleaseSound = string.Empty;

    private float mTimeOfLastUpdatingSoundEffect;

    public void OnInputUpdate()
    {
        // While input continues, the sound repeats at most once per second of real time;
        // realtimeSinceStartup ignores the time scale.
        if (Time.realtimeSinceStartup - mTimeOfLastUpdatingSoundEffect > 1f)
        {
            if (string.IsNullOrEmpty(mReleaseSound)) { return; }
            // The music slider's sound plays at the playlist master volume from MasterAudio; any
            // other sound plays at full volume.
            float value = mReleaseSound == "MusicSliderSound" ? DarkTonic.MasterAudio.MasterAudio.PlaylistMasterVolume : 1.0f;
            DarkTonic.MasterAudio.MasterAudio.PlaySound(mReleaseSound, value);
            mTimeOfLastUpdatingSoundEffect = Time.realtimeSinceStartup;
        }
    }

    public void OnInputEnded()
    {
        if (string.IsNullOrEmpty(mReleaseSound)) { return; }
        float value = mReleaseSound == "MusicSliderSound" ? DarkTonic.MasterAudio.MasterAudio.PlaylistMasterVolume : 1.0f;
        DarkTonic.MasterAudio.MasterAudio.PlaySound(mReleaseSound, value);
        // Resetting the timestamp lets the first update of the next input play the sound at once.
        mTimeOfLastUpdatingSoundEffect = 0f;
    }
}
