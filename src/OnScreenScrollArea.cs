using UnityEngine;

public class OnScreenScrollArea : OnScreenElement {

	public bool updateRect;
	public Rect rect;
	public Vector2 scrollPosition = Constant.Vector2.zero;

	public OnScreenScrollArea()
		: base() {
			// The rect stays empty until End runs with updateRect set.
			this.rect = new Rect();
	}

	public override void Draw()
	{
	}
	
	// Call this BEFORE the window calls DrawControls
	public void Begin() {
		scrollPosition = GUILayout.BeginScrollView(scrollPosition);
	}

	// Call this AFTER the window has finished drawing all content, otherwise the ScrollView will cover another area
	public void End() {
		// GetLastRect here returns the whole scroll view, since EndScrollView closes that layout
		// group.
		GUILayout.EndScrollView();
		if (updateRect) {
			rect = GUILayoutUtility.GetLastRect();
		}
	}
}
