/*
 * Base class for grid tiles. The layout calls InitializeModule, which records the owning layout
 * and cell, reparents the tile, runs the subclass InitModule, and scales the tile to the cells it
 * spans. It also provides helpers that subclasses use for button input and for fitting text to a
 * box.
 */
using UnityEngine;

public abstract class FlexGridModule : MonoBehaviour {
	public float GridWidth;
	public float GridHeight;

	protected FlexGridLayout mParent;

	/// <summary>
	/// The grid position stays at -1 until InitializeModule sets it.
	/// </summary>
	private int mGridPosX = -1;
	private int mGridPosY = -1;

	public void InitializeModule(int x, int y, float width, float height, FlexGridLayout layout, Transform parentObject) {
		mParent = layout;

		gameObject.name = GetType().Name;
		gameObject.transform.parent = parentObject;
		gameObject.transform.localPosition = new Vector3(0f, 0f, -1f);
		
		mGridPosX = x;
		mGridPosY = y;

		InitModule();
		// The tile spans GridWidth x GridHeight cells, and ResizeModule divides by them again, so
		// the scale equals the cell size. For example, a cell of 2 with GridWidth 2 gives a width
		// of 4 and an x-scale of 2.
		ResizeModule(width * GridWidth, height * GridHeight);
	}
	
	public void ResizeModule(float width, float height) {
		transform.localScale = new Vector3(width / GridWidth, height / GridHeight, 1f);
	}

	protected abstract void InitModule();
	public abstract void UpdateModule();

	protected void AddButtonComponents(GameObject root, ButtonInputHandler.InputEndDelegate callback) {
		ModularInputHandler handler = root.AddComponent<ModularInputHandler>();
		handler.SetPriority(12100f);

		ButtonInputHandler buttonInputHandler = root.AddComponent<ButtonInputHandler>();
		buttonInputHandler.OnInputEnd += callback;

		// In a scrollable grid, the button also gets a ScrollableButton linked to the layout's
		// scroll area.
		if (mParent.Scrollable) {
			ScrollableButton scrollableButton = root.AddComponent<ScrollableButton>();
			scrollableButton.scrollArea = mParent.GetScrollModule();
		}
	}

	/// <summary>
	/// Returns a uniform scale that fits the label's mesh bounds inside maxX by maxY. For example,
	/// bounds of 2x1 fitted into 1x1 give 0.5. The bounds are recalculated first so that the
	/// current text is measured.
	/// </summary>
	protected Vector3 GetTextScale(CCText label, float maxX, float maxY) {
		label.mesh.RecalculateBounds();

		var scaleX = maxX / label.mesh.bounds.size.x;
		var scaleY = maxY / label.mesh.bounds.size.y;

		return Constant.Vector3.one * Mathf.Min(scaleX, scaleY);
	}

	public void GetPositionInGrid(out int x, out int y) {
		x = mGridPosX;
		y = mGridPosY;
	}
}
