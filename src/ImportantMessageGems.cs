/*
 * Builds a banner for gem and similar notices. ImportantMessageGemsData holds the sprites, colour
 * and text materials for each variant, and Initialize assembles a two-layer background, an icon
 * and one or two text lines from them. The banner starts just above the top edge of the screen and
 * targets 80% of the screen height minus the ad height. title, text and data must be set before
 * the message system calls Initialize.
 */
using UnityEngine;
using galrerel;

[System.Serializable]
public class ImportantMessageGemsData {
    public Sprite backgroundBack;
    public Sprite backgroundFront;
    public Color backgroundColor;
    public Material gemsTextMaterial;
    public Material stateTextMaterial;
    public Sprite icon;
}

public class ImportantMessageGems : ImportantMessage {

    // Seconds the banner stays on screen before it slides out again, unless it is tapped.
    const float kTimeVisible = 3.0f;

    public ImportantMessageGemsData data;
    public string title = string.Empty;
    /// <summary>
    /// Second line of text; when it is empty, only the title is shown, centred vertically.
    /// </summary>
    public string text = string.Empty;

    public override void Initialize (MessageSystem messageSystem) {
        base.Initialize(messageSystem);

        Vector2 boxSize = new Vector2(1.6f, 0.575f);

        // The background uses 90% of the width and 75% of the height, which is 1.44 by about 0.431
        // for this box.
        GameObject bg = CreateBackground(new Vector2(boxSize.x*0.9f, boxSize.y*0.75f));
        bg.transform.localPosition = Constant.Vector3.zero;

        GameObject icon = CreateIcon(boxSize.y*0.65f);
        // The icon is 65% of the box height, about 0.374, and sits at x -0.608, y about 0.086.
        icon.transform.localPosition = new Vector3(-boxSize.x*0.38f, boxSize.y*0.15f, -0.1f);

        GameObject text = CreateText(new Vector2(boxSize.x*0.6f, boxSize.y*0.425f));
        text.transform.localPosition = new Vector3(-boxSize.x*0.195f, 0.01f, -0.15f);

        Vector3 startPos = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width*0.5f, Screen.height, -9.0f));
        // Adding half the box height lifts the start position fully off the top edge.
        startPos.y += boxSize.y*0.5f;

        // With a 1920-pixel screen and a 100-pixel ad, the target is at 0.8 × 1820 = 1456 pixels.
        Vector3 targetPos = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width*0.5f, (Screen.height - Config.GetAdHeight(true))*0.8f, -9.0f));

        this.transform.position = startPos;
        AddInputComponents(new Vector3(boxSize.x, boxSize.y, 0.0f));
        // Scales the whole banner by the available screen height after the children were laid out
        // in unscaled local units.
        this.transform.localScale *= Config.GetAvailableScreenHeight();

        StartMessage(startPos, targetPos, kTimeVisible);
	}

    GameObject CreateBackground(Vector2 size) {
        float fBorderSize = 0.2f;

        GameObject bgRoot = new GameObject("BackgroundRoot");
        bgRoot.transform.parent = this.transform;

        StretchBox back = new StretchBox(size.x, size.y, fBorderSize, data.backgroundBack, mMessageSystem.defaultStretchboxMaterial, false);
        back.gameObject.transform.parent = bgRoot.transform;
        back.gameObject.transform.localPosition = new Vector3(-size.x*0.5f, -size.y*0.5f, 0.0f);
		back.gameObject.layer = LayerID.UI;

        StretchBox front = new StretchBox(size.x, size.y, fBorderSize, data.backgroundFront, mMessageSystem.defaultStretchboxMaterial, false);
        front.gameObject.transform.parent = bgRoot.transform;
        front.gameObject.transform.localPosition = new Vector3(-size.x*0.5f, -size.y*0.5f, -0.05f); // small offset to cover the colors
        front.SetColor(data.backgroundColor);
		front.gameObject.layer = LayerID.UI;

        return bgRoot;
    }

    GameObject CreateIcon(float height) {
        GameObject iconObj = new GameObject("Icon");
		iconObj.layer = LayerID.UI;
        iconObj.transform.parent = transform;

        SpriteRenderer icon = iconObj.AddComponent<SpriteRenderer>();
        icon.sprite = data.icon;
        // Dividing the requested height by the sprite's current world height makes the rendered
        // icon exactly that tall.
        iconObj.transform.localScale = Constant.Vector3.one * (height / icon.bounds.size.y);

        return iconObj;
    }

    GameObject CreateText(Vector2 size) {
        GameObject textRoot = new GameObject("TextRoot");
        textRoot.transform.parent = this.transform;

        GameObject goTitle = new GameObject("GemsText");
		goTitle.layer = LayerID.UI;
        goTitle.transform.parent = textRoot.transform;   
 
        CCText ccTitle = Helper.CreateText(goTitle, data.gemsTextMaterial, title);
        ccTitle.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
        ccTitle.VerticalAnchor = CCText.VerticalAnchorMode.Middle;
        ccTitle.Alignment = CCText.AlignmentMode.Left;
        ccTitle.mesh.RecalculateBounds();

        // Fits the title into the full width or 40% of the height, whichever is tighter. For a
        // 0.96 by 0.244 area and a 4 by 1 mesh, min(0.24, 0.098) gives 0.098.
        goTitle.transform.localScale = Constant.Vector3.one * Mathf.Min(size.x/ccTitle.mesh.bounds.size.x, (size.y*0.4f)/ccTitle.mesh.bounds.size.y);

        // With a second line, the title is pinned by its top to the upper edge and the state text
        // by its bottom to the lower edge.
        if (text != string.Empty) {
            ccTitle.VerticalAnchor = CCText.VerticalAnchorMode.Top;
            goTitle.transform.localPosition = new Vector3(0.0f, size.y*0.5f, 0.0f);
           
            GameObject goState = new GameObject("StateText");
			goState.layer = LayerID.UI;
            goState.transform.parent = textRoot.transform;   

            CCText ccState = Helper.CreateText(goState, data.stateTextMaterial, text);
            ccState.HorizontalAnchor = CCText.HorizontalAnchorMode.Left;
            ccState.VerticalAnchor = CCText.VerticalAnchorMode.Bottom;
            ccState.Alignment = CCText.AlignmentMode.Left;
            ccState.mesh.RecalculateBounds();

            goState.transform.localScale = Constant.Vector3.one * Mathf.Min(size.x/ccState.mesh.bounds.size.x, (size.y*0.4f)/ccState.mesh.bounds.size.y);
            goState.transform.localPosition = new Vector3(0.0f, -size.y*0.5f, 0.0f);
        }

        Helper.CreateTextShadow(goTitle, GlobalGameObjects.PopupProvider.materialShadow, new Vector2(0.0f, -0.02f));

        return textRoot;
    }
}
