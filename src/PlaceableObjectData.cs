/*
 * Holds placement settings for a placeable object and looks up the shop item for its item value,
 * keeping the first non-null result. When selected in the editor, it draws an ellipse of the given
 * size at the position plus offset.
 */
using UnityEngine;

public class PlaceableObjectData : MonoBehaviour {
	public ItemEnum item = ItemEnum.PlaceHolder;
	public bool renderOnTop = false;
	public bool activateOnRelease = false;
	public bool clampHeight = false;
	public float buttonOffset = 0f;
	public Vector2 size = Constant.Vector2.one;
	public Vector3 offset = Constant.Vector3.zero;

	public bool clampInPastureBounds = true;
	public bool checkCollisions = true;
	public bool startAtPasutreFront = true;

	private ShopItem mReferencedShopItem = null;

	public ShopItem GetShopItem() {
		// PlaceHolder means there is no shop item, so null is returned without querying the
		// holder.
		if(item == ItemEnum.PlaceHolder)
			return null;
		
		if(mReferencedShopItem == null)
			mReferencedShopItem = ShopItemHolder.GetInstance().GetItem(item);

		return mReferencedShopItem;
	}

	void OnDrawGizmosSelected() {
		Helper.DrawEllipse(size, transform.position + offset, 16);
	}
}
