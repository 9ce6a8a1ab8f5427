/*
 * Shows a text label and an optional icon on the base class background, both under one carrier
 * object. The label is right-anchored in the middle area. The icon comes from the overridable
 * CreateIcon and sits near the right edge. The whole message is scaled by available screen height
 * before renderer and input setup.
 */
using UnityEngine;

public class TextWithIconMessage : IMessageType
{
	public Sprite sprite;
	private string _messageText;
	public string MessageText { get { return this._messageText; } set { this._messageText = value; } }

	protected CCText textLabel;

	private GameObject mIcon;

	public override void Initialize()
	{
		this.CreateBackground();
		GameObject textObj = new GameObject("gfx_carrier");
		textObj.transform.parent = this.transform;
		textObj.transform.localPosition = Constant.Vector3.zero;
		GameObject textObj2 = new GameObject("Text");
		textObj2.transform.parent = textObj.transform;
		// With the label right-anchored, it ends at 0.15 of the background's width right of
		// centre, and it is fitted into 60% of the width.
		textObj2.transform.localPosition = new Vector3(this.mBackgroundRenderer.bounds.size.x * 0.15f, 0.0f, -0.01f);
		textObj2.layer = this.gameObject.layer;
		this.textLabel = textObj2.AddComponent<CCText>();
		BitmapManager.SetupMaterial(this.textLabel, GlobalGameObjects.MessageSystem.textMaterial);
		this.textLabel.Text = this.MessageText;
		this.textLabel.Color = Constant.Color.white;
		this.textLabel.Alignment = CCText.AlignmentMode.Center;
		this.textLabel.HorizontalAnchor = CCText.HorizontalAnchorMode.Right;
		this.textLabel.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		Popup.FitTextBoxInSpace(this.textLabel, this.mBackgroundRenderer.bounds.size.x * 0.6f, this.mBackgroundRenderer.bounds.size.y * 0.9f, 0.1f);

		// Subclasses may return null here. Every use of mIcon below checks for that.
		this.mIcon = this.CreateIcon();
		if (this.mIcon != null)
		{
			this.mIcon.transform.parent = textObj.transform;
			this.mIcon.layer = LayerID.UI;
			// The icon's right edge sits at 0.44 of the background width. Example: a width of 4
			// and an icon 0.5 wide put the icon centre at 1.76 − 0.25 = 1.51.
			this.mIcon.transform.localPosition = new Vector3(this.mBackgroundRenderer.bounds.size.x * 0.44f - this.mIcon.GetComponent<Renderer>().bounds.size.x * 0.5f, 0.0f, -0.01f);
		}

		this.transform.localScale *= Config.GetAvailableScreenHeight();

		this.InitializeRenderer();
		this.AddInputComponents();

		this.StartCoroutine(this.InitialCoroutine());
	}

	protected virtual GameObject CreateIcon()
	{
		GameObject root = new GameObject("icon_carrier");

		SpriteRenderer icon = root.AddComponent<SpriteRenderer>();
		// sprite must be assigned before Initialize, because it is read only here.
		icon.sprite = this.sprite;

		return root;
	}

	#region implemented abstract members of IMessageType
	public override void PauseMessage()
	{
		base.PauseMessage();
		this.mBackgroundRenderer.gameObject.SetActive(false);
		this.textLabel.gameObject.SetActive(false);
		if(this.mIcon != null)
		{
			this.mIcon.SetActive(false);
		}
	}
	public override void UnpauseMessage()
	{
		base.UnpauseMessage();
		this.mBackgroundRenderer.gameObject.SetActive(true);
		this.textLabel.gameObject.SetActive(true);
		if(this.mIcon != null)
		{
			this.mIcon.SetActive(true);
		}
	}
	#endregion
}
