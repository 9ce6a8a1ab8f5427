/*
 * Builds an on/off switch from three StretchBox pieces (a background track, a filling and a thumb
 * carrying an icon), plus a box collider and input handler components. Init creates everything and
 * applies the start value. SetValue resizes the filling, moves the thumb, reports the value to the
 * callback and plays a button sound. UpdateButtonToggle shows or hides every piece through alpha
 * and switches the collider along with them.
 */
using System;
using MasterAudio = DarkTonic.MasterAudio.MasterAudio;

public class Toggle : UnityEngine.MonoBehaviour
{
	protected UnityEngine.Vector3 mPosition;
	protected UnityEngine.Vector2 mSize;

	protected UnityEngine.Sprite mBackgroundSprite;
	protected UnityEngine.Mesh mBackgroundMesh;
	protected UnityEngine.MeshRenderer mBackgroundMeshRenderer;
	protected UnityEngine.MeshFilter mBackgroundMeshFilter;

	protected UnityEngine.Vector3 mForegroundSize;
	protected UnityEngine.Sprite mForegroundSprite;
	protected UnityEngine.Mesh mForegroundMesh;
	protected UnityEngine.MeshRenderer mForegroundMeshRenderer;
	protected UnityEngine.MeshFilter mForegroundMeshFilter;

	UnityEngine.BoxCollider mCollider;

	StretchBox mSliderBackground;
	StretchBox mSliderFilling;
	StretchBox mSliderThumb;
	UnityEngine.SpriteRenderer mIconRenderer;

	UnityEngine.Vector4 mForegroundColor;

	private UnityEngine.Vector2 thumbSize;

	private System.Action<bool> mCallback;

	private float mHeight;
	private float mWidth;
	private float mBorder;

	private bool value;

	/// <summary>
	/// The callback must not be null, because SetValue is called here and invokes it once with
	/// startValue, along with the sound. The filling and thumb are parented to the background so
	/// they follow its position.
	/// </summary>
	public void Init(UnityEngine.Vector3 position, UnityEngine.Vector2 size, float priority, float border,
		UnityEngine.Sprite backgroundSprite, UnityEngine.Vector4 backColor, UnityEngine.Sprite foregroundSprite, UnityEngine.Vector4 frontColor, UnityEngine.Sprite thumbSprite, UnityEngine.Vector4 thumbColor, UnityEngine.Sprite thumbIcon, bool startValue,
		UnityEngine.Material mat, System.Action<bool> callback)
	{
		mSize = size;
		mWidth = size.x;
		mHeight = size.y;
		mBorder = border;
		value = startValue;

		mForegroundColor = frontColor;

		// The thumb is 0.6 of the track width and 1.4 of its height; a 10 by 4 track gives a 6 by
		// 5.6 thumb.
		thumbSize = new UnityEngine.Vector2(size.x * .6f, size.y * 1.4f);

		mCallback = callback;

		mSliderBackground = new StretchBox(size.x, size.y, border, backgroundSprite, mat, true);
		mSliderBackground.gameObject.transform.parent = gameObject.transform;
		mSliderBackground.gameObject.transform.localPosition = position;
		mSliderBackground.SetColor(backColor);

		mSliderFilling = new StretchBox(size.x, size.y, border, foregroundSprite, mat, true);
		mSliderFilling.gameObject.transform.parent = mSliderBackground.gameObject.transform;
		mSliderFilling.gameObject.name = "Filling";
		mSliderFilling.gameObject.transform.localPosition = new UnityEngine.Vector3(0, 0, -0.05f);
		mSliderFilling.SetColor(frontColor);

		mSliderThumb = new StretchBox(thumbSize.x, thumbSize.y, border * 7f, thumbSprite, mat, true);
		mSliderThumb.gameObject.transform.parent = mSliderBackground.gameObject.transform;
		mSliderThumb.gameObject.name = "Thumb";
		// Aligns the thumb's vertical centre with the track, lowered by a quarter border. Its z of
		// -0.1 puts it in front of the filling at -0.05.
		mSliderThumb.gameObject.transform.localPosition = new UnityEngine.Vector3(0, -0.5f * thumbSize.y + size.y * 0.5f - border * 0.25f, -0.1f);
		mSliderThumb.SetColor(thumbColor);

		// Runs before the icon and collider exist; SetValue only touches the filling and the
		// thumb.
		SetValue(startValue);

		UnityEngine.GameObject icon = new UnityEngine.GameObject("Icon");

		icon.transform.parent = mSliderThumb.gameObject.transform;
		mIconRenderer = icon.AddComponent<UnityEngine.SpriteRenderer>();
		mIconRenderer.sharedMaterial = PopupConfiguration.CloudStorageButtonMaterial();
		mIconRenderer.sprite = thumbIcon;
		icon.transform.localPosition = new UnityEngine.Vector3(.5f * thumbSize.x, .55f * thumbSize.y, -.1f);
		// Scales the icon so its larger side equals the thumb height minus three borders; a 5.6
		// thumb with border 0.5 leaves 4.1.
		icon.transform.localScale = Constant.Vector3.one * ((thumbSize.y - 3 * border) / UnityEngine.Mathf.Max(mIconRenderer.bounds.size.x, mIconRenderer.bounds.size.y));

		mCollider = gameObject.AddComponent<UnityEngine.BoxCollider>();
		mCollider.size = new UnityEngine.Vector2(size.x, thumbSize.y);
		// The collider spans the track width and the taller thumb height.
		mCollider.center = new UnityEngine.Vector3(position.x + .5f * size.x, position.y + .5f * size.y, position.z);

		ModularInputHandler input = gameObject.AddComponent<ModularInputHandler>();
		input.SetPriority(priority);
		gameObject.AddComponent<ToggleInputHandler>();
	}

	public void SetScale(UnityEngine.Vector3 scale)
	{
		transform.localScale = scale;
	}

	public bool GetValue()
	{
		return value;
	}

	public void SetValue(bool newValue)
	{
		value = newValue;

		// When off, the filling shrinks to two borders wide instead of vanishing.
		mSliderFilling.SetSize(value ? mWidth : 2 * mBorder, mHeight);
		mSliderFilling.RecalculateMesh();
		mSliderFilling.SetColor(mForegroundColor);

		PositionThumb();
		mCallback(value);
		MasterAudio.PlaySound("Button");
	}

	public void PositionThumb()
	{
		UnityEngine.Vector3 position = mSliderThumb.gameObject.transform.localPosition;

		// For width 10 and thumb width 6: on gives 7, which is clamped to 10 - 5.7 = 4.3; off
		// gives -3, which is clamped to -0.06.
		float xCoord = UnityEngine.Mathf.Clamp(-.5f * thumbSize.x + mWidth * (value ? 1 : 0), thumbSize.x * -.01f, mWidth -0.95f*thumbSize.x);

		mSliderThumb.gameObject.transform.localPosition =
			new UnityEngine.Vector3(xCoord, position.y, position.z);
	}

	public UnityEngine.Vector3 GetSize()
	{
		return mSize;
	}

	public void ReplaceToggleSprite(UnityEngine.Sprite icon)
	{
		mIconRenderer.sprite = icon;
	}

	public void UpdateButtonToggle(bool enable)
	{
		UnityEngine.Color color = mSliderBackground.GetColor();
		// Hiding sets alpha to 0 on the background, filling, thumb and icon, and disables the
		// collider.
		color.a = enable ? 1 : 0;
		mSliderBackground.SetColor(color);

		color = mSliderFilling.GetColor();
		color.a = enable ? 1 : 0;
		mSliderFilling.SetColor(color);

		color = mSliderThumb.GetColor();
		color.a = enable ? 1 : 0;
		mSliderThumb.SetColor(color);

		color = mIconRenderer.color;
		color.a = enable ? 1 : 0;
		mIconRenderer.color = color;

		mCollider.enabled = enable;
	}
}
