/*
 * Shears an adult sheep that still has wool: it finishes the wool tutorial, forces a shearing
 * state and plays a scissors sound. Only sheep with hair are highlighted.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ItemScissor : ShopItemSheep 
{
	public override int GetHighlightBitMask() {
		return HighlightProperties.HIGHLIGHT_SHEEP_WITH_HAIR;
	}
	
	public override void ActivateItem(InputHandler target, bool isForFree = false)
	{
		SheepInputHandler sheep = target.GetComponent <SheepInputHandler> ();
		if(sheep != null && !target.GetComponent<BaseAnimationController>().isBaby)
		{
			WoolSizeController wool = target.GetComponent<WoolSizeController>();
			// Naked sheep are turned away before purchase, as are babies, so neither is charged.
			if (wool.GetWoolSize() != WoolSizeController.WoolSize.kSizeNaked)
			{
				if(isForFree)
				{
					HandleSleepingSheep(target, UseItem);
				}
				else
				{
					BuyItem(new ShopItemSuccess(() => { HandleSleepingSheep(target, UseItem); return 1; }), null, isForFree, target.gameObject);
				}
			}
		}
	}
	
	private void UseItem(InputHandler target)
	{
		TutorialSystem.GetInstance ().FinishTutorial<TutorialWool> ();

		// The shearing itself is done by StateShearWool, which is added to the sheep and forced in
		// one step.
		target.GetComponent<SheepStateMachine>().ForceState(target.gameObject.AddComponent<StateShearWool>());
		
		DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3AndForget("ShopItemScissors", target.transform.position);
	}
}
