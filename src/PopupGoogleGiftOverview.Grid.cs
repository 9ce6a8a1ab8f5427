using UnityEngine;

/// <summary>
/// Grid placement of the gift overview's entries: two per row, filled left to right from the
/// top-left cell (mDefaultRect), with the configured element border between cells.
/// </summary>
public partial class PopupGoogleGiftOverview
{
	private void CreateElement(int row, int coloumn, GameObject content, out Rect scrollRect)
	{
		PopupGoogleGiftOverview.GifOverviewConfig config = PopupConfiguration.GoogleGiftConfig();

		Vector2 size = new Vector2(mDefaultRect.width, mDefaultRect.height);
		Vector2 offset = new Vector2(mDefaultRect.x + coloumn * (size.x + config.ElementBorder.x),
		                             mDefaultRect.y - row * (size.y + config.ElementBorder.y));

		CreateElement(size, offset, config.ElementBackgroundColor, content);

		// The cell in the popup's local space, where the name label of the entry is placed.
		scrollRect = new Rect(offset.x, offset.y, size.x, size.y);
	}
}
