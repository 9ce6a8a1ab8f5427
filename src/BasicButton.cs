/*
 * Builds UI button GameObjects on the UI layer under a given parent. Each button gets a
 * BoxCollider matching its size, a ModularInputHandler carrying the input priority, and a
 * ButtonInputHandler that runs the callback when input ends. CreateButton sizes itself from an
 * optional sprite. CreateTextButton centres a stretch-box background and a fitted label inside a
 * fixed size.
 */
using UnityEngine;

public class BasicButton {
	public static GameObject CreateButton(string name, Sprite icon, ButtonInputHandler.InputEndDelegate callback, Transform transform, float priority = 5000, bool shouldBounce = true, float margin = 0.1f,
		Vector3? buttonSize = null) {

		GameObject obj = new GameObject();
		obj.name = name;

		obj.transform.parent = transform;
		obj.transform.localScale = Constant.Vector3.one;
		obj.layer = LayerID.UI;

		SpriteRenderer renderer = null;
		// When an icon is given, its rendered bounds replace any buttonSize passed in. With
		// neither an icon nor a size, the button falls back to a unit size just below.
		if (icon != null) {
			renderer = obj.AddComponent<SpriteRenderer>();
			renderer.sprite = icon;
			buttonSize = renderer.bounds.size;
		}

		if (!buttonSize.HasValue) {
			buttonSize = Constant.Vector3.one;
		}

		// Normalize scaling
		float scaleX = 1.0f / Mathf.Clamp(transform.localScale.x, 0.1f, 10f);
		float scaleY = 1.0f / Mathf.Clamp(transform.localScale.y, 0.1f, 10f);
		float scaleZ = 1.0f / Mathf.Clamp(transform.localScale.z, 0.1f, 10f);

		// The collider size divides by the parent's scale, clamped to 0.1..10 so a zero or huge
		// scale cannot blow up the result; the margin is added after that division. Example:
		// parent x-scale 2 and width 1 give 1 * 0.5 + 0.1 = 0.6 local units.
		BoxCollider collider = obj.AddComponent<BoxCollider>();
		collider.size = new Vector3(buttonSize.Value.x * scaleX + margin, buttonSize.Value.y * scaleY + margin, 0.1f * scaleZ);

		ModularInputHandler inputHandler = obj.AddComponent<ModularInputHandler>();
		inputHandler.SetPriority(priority);
		
		ButtonInputHandler bih = obj.AddComponent<ButtonInputHandler>();

		// With no callback the button stays inert, and an icon is drawn with the desaturate shader
		// at saturation 0, so it shows greyed out.
		if (callback != null) {
			bih.OnInputEnd += callback;
		} else if (renderer != null) {
			renderer.material.shader = ShaderID.Desaturate;
			renderer.material.SetFloat(ShaderID.Saturation, 0f);
		}

		bih.ShouldBounce(shouldBounce);

		return obj;
	}

	public static GameObject CreateTextButton(string text, Material textMaterial, Sprite background, Material backgroundMaterial, Vector2 size, ButtonInputHandler.InputEndDelegate callback, Transform parent,
	                                          float priority = 5000, bool shouldBounce = true) {
		GameObject newObject = new GameObject("Button");
		newObject.transform.parent = parent;
		newObject.transform.localScale = Constant.Vector3.one;
		newObject.layer = LayerID.UI;

		StretchBox stretchBox = new StretchBox(size.x, size.y, 0.25f, background, backgroundMaterial);
		stretchBox.gameObject.layer = LayerID.UI;
		stretchBox.gameObject.transform.parent = newObject.transform;
		// The stretch box is shifted back by half its size, which centres it on the button's
		// origin.
		stretchBox.gameObject.transform.localPosition = new Vector3(-size.x * 0.5f, -size.y * 0.5f, 0f);

		GameObject textObject = new GameObject("Text");
		textObject.gameObject.layer = LayerID.UI;
		textObject.transform.parent = newObject.transform;
		CCText label = Helper.CreateText(textObject, textMaterial, text);
		// The label sits slightly in front of the background at z -0.05. It is fitted into 80% of
		// the width and 70% of the height.
		label.transform.localPosition = new Vector3(0f, 0f, -0.05f);
		Popup.FitTextBoxInSpace(label, size.x * 0.8f, size.y * 0.7f, 0.1f);

		BoxCollider collider = newObject.AddComponent<BoxCollider>();
		collider.size = new Vector3(size.x, size.y, 0.1f);

		ModularInputHandler inputHandler = newObject.AddComponent<ModularInputHandler>();
		inputHandler.SetPriority(priority);

		ButtonInputHandler bih = newObject.AddComponent<ButtonInputHandler>();
		// Unlike CreateButton, the callback is attached unconditionally, and there is no
		// greyed-out fallback.
		bih.OnInputEnd += callback;
		bih.ShouldBounce(shouldBounce);

		return newObject;
	}
}
