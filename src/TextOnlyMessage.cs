/*
 * Shows a single text label centred on the base class background. The label is fitted into 90% of
 * the background's width and height. The message is then scaled by available screen height before
 * renderer and input setup and the opening coroutine.
 */
using UnityEngine;

public class TextOnlyMessage : IMessageType
{
	private string _messageText;
	public string MessageText { get { return this._messageText; } set { this._messageText = value; } }

	protected CCText textLabel;

	public override void Initialize()
	{
		this.CreateBackground();
		GameObject textObj = new GameObject("Text");
		textObj.transform.parent = this.transform;
		// A z of -0.01 keeps the text just in front of the background.
		textObj.transform.localPosition = new Vector3(0.0f, 0.0f, -0.01f);
		textObj.layer = this.gameObject.layer;
		this.textLabel = textObj.AddComponent<CCText>();
		BitmapManager.SetupMaterial(this.textLabel, GlobalGameObjects.MessageSystem.textMaterial);
		// MessageText is read only once here, so it must be set before Initialize. Later changes
		// do not reach the label.
		this.textLabel.Text = this.MessageText;
		this.textLabel.Color = Constant.Color.white;
		this.textLabel.Alignment = CCText.AlignmentMode.Center;
		this.textLabel.HorizontalAnchor = CCText.HorizontalAnchorMode.Center;
		this.textLabel.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		Popup.FitTextBoxInSpace(this.textLabel, this.mBackgroundRenderer.bounds.size.x * 0.9f, this.mBackgroundRenderer.bounds.size.y * 0.9f, 0.1f);

		this.transform.localScale *= Config.GetAvailableScreenHeight();

		this.InitializeRenderer();
		this.AddInputComponents();

		this.StartCoroutine(this.InitialCoroutine());
	}

	#region implemented abstract members of IMessageType
	public override void PauseMessage()
	{
		base.PauseMessage();
		// Pausing hides both the background and the label; unpausing shows them again.
		this.mBackgroundRenderer.gameObject.SetActive(false);
		this.textLabel.gameObject.SetActive(false);
	}
	public override void UnpauseMessage()
	{
		base.UnpauseMessage();
		this.mBackgroundRenderer.gameObject.SetActive(true);
		this.textLabel.gameObject.SetActive(true);
	}
	#endregion
}
