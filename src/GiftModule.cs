/*
 * Tapping this tile opens the social request popup with presetAmount filled in for the shop's
 * resource, then runs PopupCloseAction. InitModule builds an icon above the centre and a localised
 * headline below it, makes the whole tile the button, and UpdateModule re-reads the headline text.
 */
using System;
using UnityEngine;

/// <summary>
/// Tile of the resource shop that asks friends for resources: it closes the shop and opens the
/// request popup with the shop's resource preset.
/// </summary>
public class GiftModule : ResourceShopModule
{
	[Header("Gift Module")]
	public Sprite icon;
	public Material titleMaterial;
	// Amount of the shop's resource preset in the request popup.
	public byte presetAmount = 1;

	// Closes the shop that holds this module; set by the shop popup.
	public Action PopupCloseAction;

	private CCText mTitle;

	protected override void InitModule()
	{
		Vector3 center = new Vector3(GridWidth * 0.5f, -GridHeight * 0.5f, 0f);

		GameObject iconObject = new GameObject("Icon");
		iconObject.layer = LayerID.UI;
		iconObject.transform.parent = transform;
		iconObject.transform.localPosition = center + new Vector3(0f, GridHeight * 0.1f, -0.1f);
		SpriteRenderer iconRenderer = iconObject.AddComponent<SpriteRenderer>();
		iconRenderer.sprite = icon;
		// Scaling only happens with a sprite whose bounds have height; the icon is then sized to
		// half the tile's height.
		if (icon != null && iconRenderer.bounds.size.y > Mathf.Epsilon)
		{
			iconObject.transform.localScale = Constant.Vector3.one * (GridHeight * 0.5f / iconRenderer.bounds.size.y);
		}

		GameObject titleObject = new GameObject("Title");
		titleObject.layer = LayerID.UI;
		titleObject.transform.parent = transform;
		titleObject.transform.localPosition = center + new Vector3(0f, -GridHeight * 0.3f, -0.1f);
		mTitle = Helper.CreateText(titleObject, titleMaterial, galrerel.Language.Get("T_GIFTS_ASK_HEADLINE"));
		mTitle.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		mTitle.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		mTitle.Alignment = CCText.AlignmentMode.Center;
		// The headline is fitted into a box 80% of the tile's width and 20% of its height.
		mTitle.transform.localScale = GetTextScale(mTitle, GridWidth * 0.8f, GridHeight * 0.2f);

		BoxCollider tileCollider = gameObject.AddComponent<BoxCollider>();
		tileCollider.center = center;
		tileCollider.size = new Vector3(GridWidth, GridHeight, 0.2f);
		AddButtonComponents(gameObject, OnClicked);
	}

	public override void UpdateModule()
	{
		// This relies on InitModule having run first, since mTitle is created there.
		mTitle.Text = galrerel.Language.Get("T_GIFTS_ASK_HEADLINE");
	}

	private void OnClicked()
	{
		// Taps are ignored while the owning popup refuses input; with no popup at all the tap goes
		// through.
		if (mParent.popup != null && !mParent.popup.CanProcessInputs())
		{
			return;
		}

		PopupQueue.PopupSocialRequestParameters parameters = new PopupQueue.PopupSocialRequestParameters();
		parameters.AddBackgroundPlane = true;
		parameters.ResourceDisplayVisibility = PopupQueue.Visibility.kHide;
		// Only the matching amount is set; any other resource type leaves every amount at its
		// default.
		switch (mResourceType)
		{
			case Resource.HappyStars:
				parameters.happyStarAmount = presetAmount;
				break;
			case Resource.Wool:
				parameters.woolAmount = presetAmount;
				break;
			case Resource.Wood:
				parameters.woodAmount = presetAmount;
				break;
			case Resource.Petal:
				parameters.petalAmount = presetAmount;
				break;
		}
		PopupQueue.CreatePopup<PopupSocialRequest>(parameters);

		// The shop is closed after the request popup has been queued; this is skipped when the
		// shop popup never set the action.
		if (PopupCloseAction != null)
		{
			PopupCloseAction();
		}
	}
}
