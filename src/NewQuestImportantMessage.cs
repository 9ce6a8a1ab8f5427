using System;
using UnityEngine;

/// <summary>
/// Banner that announces a new quest: the quest's icon, the "new quest" headline and the quest's
/// description slide in from the top edge. Its look comes from PopupConfiguration's Data; the
/// description must be set before the message system calls Initialize.
/// </summary>
public class NewQuestImportantMessage : ImportantMessage
{
	[Serializable]
	public class Data
	{
		public Sprite backgroundBack;
		public Sprite backgroundFront;
		public Color backgroundColor = Color.white;
		public Material headlineMaterial;
		public Material descriptionMaterial;
		public float timeVisible = 3f;
	}

	private const float kBorderSize = 0.2f;

	public Sprite questIcon;
	public string description = string.Empty;

	public override void Initialize(MessageSystem messageSystem)
	{
		base.Initialize(messageSystem);

		Data data = PopupConfiguration.NewQuestImportantMessageData();
		Vector2 boxSize = new Vector2(1.6f, 0.575f);

		CreateBackground(data, new Vector2(boxSize.x * 0.9f, boxSize.y * 0.75f));

		if (questIcon != null)
		{
			GameObject iconObject = new GameObject("Icon");
			iconObject.layer = LayerID.UI;
			iconObject.transform.parent = transform;
			SpriteRenderer icon = iconObject.AddComponent<SpriteRenderer>();
			icon.sprite = questIcon;
			iconObject.transform.localScale = Constant.Vector3.one * (boxSize.y * 0.65f / Mathf.Max(icon.bounds.size.y, Mathf.Epsilon));
			iconObject.transform.localPosition = new Vector3(-boxSize.x * 0.38f, 0f, -0.1f);
		}

		Vector2 textSize = new Vector2(boxSize.x * 0.6f, boxSize.y * 0.2f);
		CreateLine("Headline", data.headlineMaterial, galrerel.Language.Get(Strings.T_QUESTS_HEADLINE_NEW), textSize, textSize.y * 0.6f);
		CreateLine("Description", data.descriptionMaterial, galrerel.Language.Get(description), textSize, -textSize.y * 0.6f);

		// From just above the top edge down to 80% of the height left by the ad banner.
		Vector3 startPos = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height, -9f));
		startPos.y += boxSize.y * 0.5f;
		Vector3 targetPos = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, (Screen.height - Config.GetAdHeight(true)) * 0.8f, -9f));

		transform.position = startPos;
		AddInputComponents(new Vector3(boxSize.x, boxSize.y, 0f));
		transform.localScale *= Config.GetAvailableScreenHeight();

		StartMessage(startPos, targetPos, data.timeVisible);
	}

	private void CreateBackground(Data data, Vector2 size)
	{
		StretchBox back = new StretchBox(size.x, size.y, kBorderSize, data.backgroundBack, mMessageSystem.defaultStretchboxMaterial, false);
		back.gameObject.transform.parent = transform;
		back.gameObject.transform.localPosition = new Vector3(-size.x * 0.5f, -size.y * 0.5f, 0f);
		back.gameObject.layer = LayerID.UI;

		StretchBox front = new StretchBox(size.x, size.y, kBorderSize, data.backgroundFront, mMessageSystem.defaultStretchboxMaterial, false);
		front.gameObject.transform.parent = transform;
		front.gameObject.transform.localPosition = new Vector3(-size.x * 0.5f, -size.y * 0.5f, -0.05f);
		front.SetColor(data.backgroundColor);
		front.gameObject.layer = LayerID.UI;
	}

	/// <summary>
	/// One line of text, scaled to fit its box, left-aligned after the icon.
	/// </summary>
	private void CreateLine(string name, Material material, string text, Vector2 size, float y)
	{
		GameObject lineObject = new GameObject(name);
		lineObject.layer = LayerID.UI;
		lineObject.transform.parent = transform;

		CCText line = Helper.CreateText(lineObject, material, text);
		line.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
		line.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
		line.Alignment = CCText.AlignmentMode.Left;
		Popup.FitTextBoxInSpace(line, size.x, size.y);
		lineObject.transform.localPosition = new Vector3(-size.x * 0.3f, y, -0.15f);
	}
}
