using UnityEngine;

/// <summary>
/// Paints its colour (its prefab's data) on the wool of the sheep that it is dropped on, or on a
/// prop that takes colour (a ColorTarget).
/// </summary>
public class ItemColor : ShopItemSheep
{
	public SheepColor color;

	public override int GetHighlightBitMask() {
		return base.GetHighlightBitMask() | HighlightProperties.HIGHLIGHT_COLOR;
	}

	public override void ActivateItem(InputHandler target, bool isForFree = false)
	{
		if(target.GetComponent<SheepInputHandler>() != null || target.GetComponent<ColorTarget>() != null)
		{
			if(isForFree)
			{
				UseItem(target);
			}
			else
			{
				BuyItem(new ShopItemSuccess(() => { UseItem(target); return 1; }), null, isForFree, target.gameObject);
			}
		}
	}

	private void UseItem(InputHandler target)
	{
		ColorTarget colorTarget = target.GetComponent<ColorTarget>();
		if(colorTarget != null)
		{
			colorTarget.ChangeColor(itemIdentifier, color);
		}
		else
		{
			target.GetComponent<BaseAnimationController>().SetSheepColor(color, true);
		}
	}
}
