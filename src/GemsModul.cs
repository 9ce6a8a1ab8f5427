using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A tile of the gem shop: background picture, a title (GetTitle) and a price button below it.
/// The whole tile is the button (OnClicked). While a purchase is pending a spinner turns on it.
/// The module's local area spans x 0..GridWidth and y -GridHeight..0.
/// </summary>
public abstract class GemsModul : FlexGridModule
{
	[Header("Gems Module")]
	public Sprite backgroundSprite;
	public Sprite buttonStretchBox;
	public Material buttonStretchBoxMaterial;
	public Color buttonColor = Color.white;
	public Vector2 buttonSize = new Vector2(0.8f, 0.25f);
	public float buttonBorder = 0.05f;
	public Material titleMaterial;
	// Price numbers are drawn with numberMaterial, words (e.g. "get it") with buttonMaterial.
	public Material numberMaterial;
	public Material buttonMaterial;
	public Sprite spinnerSprite;

	protected GameObject mBackground;
	protected CCText mTitleLabel;
	protected CCText mPriceLabel;
	protected StretchBox mPriceStretchbox;

	private GameObject mSpinner;
	private string mButtonText = string.Empty;

	/// <summary>
	/// Localisation key shown on the button; setting it relabels the button at once.
	/// </summary>
	protected string buttonText
	{
		get { return mButtonText; }
		set
		{
			mButtonText = value;
			if (mPriceLabel != null)
			{
				mPriceLabel.Text = galrerel.Language.Get(value);
				BitmapManager.SetupMaterial(mPriceLabel, buttonMaterial, false);
			}
		}
	}

	protected abstract string GetTitle();
	protected abstract void OnClicked();

	protected override void InitModule()
	{
		Vector3 center = new Vector3(GridWidth * 0.5f, -GridHeight * 0.5f, 0f);

		mBackground = new GameObject("Background");
		mBackground.layer = LayerID.UI;
		mBackground.transform.parent = transform;
		mBackground.transform.localPosition = center;
		SpriteRenderer backgroundRenderer = mBackground.AddComponent<SpriteRenderer>();
		backgroundRenderer.sprite = backgroundSprite;
		if (backgroundSprite != null && backgroundRenderer.bounds.size.y > Mathf.Epsilon)
		{
			// Fills the tile's height.
			mBackground.transform.localScale = Constant.Vector3.one * (GridHeight * 0.9f / backgroundRenderer.bounds.size.y);
		}

		GameObject titleObject = new GameObject("Title");
		titleObject.layer = LayerID.UI;
		titleObject.transform.parent = transform;
		mTitleLabel = Helper.CreateText(titleObject, titleMaterial, GetTitle());
		mTitleLabel.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		mTitleLabel.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		mTitleLabel.Alignment = CCText.AlignmentMode.Center;
		titleObject.transform.localPosition = center + new Vector3(0f, GridHeight * 0.3f, -0.1f);
		ScaleTitle();

		// The price button sits in the lower part of the tile.
		GameObject buttonRoot = new GameObject("Button");
		buttonRoot.layer = LayerID.UI;
		buttonRoot.transform.parent = transform;
		buttonRoot.transform.localPosition = center + new Vector3(0f, -GridHeight * 0.3f, -0.1f);

		mPriceStretchbox = new StretchBox(buttonSize.x, buttonSize.y, buttonBorder, buttonStretchBox, buttonStretchBoxMaterial, false);
		mPriceStretchbox.gameObject.transform.parent = buttonRoot.transform;
		mPriceStretchbox.gameObject.transform.localPosition = new Vector3(-buttonSize.x * 0.5f, -buttonSize.y * 0.5f, 0f);
		mPriceStretchbox.gameObject.layer = LayerID.UI;
		mPriceStretchbox.SetColor(buttonColor);

		GameObject priceObject = new GameObject("Price");
		priceObject.layer = LayerID.UI;
		priceObject.transform.parent = buttonRoot.transform;
		mPriceLabel = Helper.CreateText(priceObject, buttonMaterial, galrerel.Language.Get(mButtonText));
		mPriceLabel.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		mPriceLabel.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		mPriceLabel.Alignment = CCText.AlignmentMode.Center;
		priceObject.transform.localPosition = new Vector3(0f, 0f, -0.05f);

		mSpinner = new GameObject("Spinner");
		mSpinner.layer = LayerID.UI;
		mSpinner.transform.parent = buttonRoot.transform;
		mSpinner.transform.localPosition = new Vector3(0f, 0f, -0.1f);
		SpriteRenderer spinnerRenderer = mSpinner.AddComponent<SpriteRenderer>();
		spinnerRenderer.sprite = spinnerSprite;
		if (spinnerSprite != null && spinnerRenderer.bounds.size.y > Mathf.Epsilon)
		{
			mSpinner.transform.localScale = Constant.Vector3.one * (buttonSize.y / spinnerRenderer.bounds.size.y);
		}
		mSpinner.SetActive(false);

		BoxCollider buttonCollider = gameObject.AddComponent<BoxCollider>();
		buttonCollider.center = center;
		buttonCollider.size = new Vector3(GridWidth, GridHeight, 0.2f);
		AddButtonComponents(gameObject, OnClicked);
	}

	public override void UpdateModule()
	{
		if (mTitleLabel != null)
		{
			mTitleLabel.Text = GetTitle();
			ScaleTitle();
		}
	}

	protected void ShowSpinner()
	{
		mSpinner.SetActive(true);
		StartCoroutine(Spin());
	}

	protected void HideSpinner()
	{
		mSpinner.SetActive(false);
	}

	private void ScaleTitle()
	{
		if (string.IsNullOrEmpty(mTitleLabel.Text))
		{
			return;
		}
		mTitleLabel.transform.localScale = GetTextScale(mTitleLabel, GridWidth * 0.8f, GridHeight * 0.25f);
	}

	/// <summary>
	/// Turns the spinner in real time, so it also turns while the game is paused.
	/// </summary>
	private IEnumerator Spin()
	{
		while (mSpinner != null && mSpinner.activeSelf)
		{
			mSpinner.transform.Rotate(Constant.Vector3.forward, -180f * RealTimesystem.RealDeltaTime);
			yield return null;
		}
	}
}
