/// <summary>
/// A long press on a shop item shows its description (board); ItemDescription finishes it.
/// </summary>
public class TutorialLongpressItem : SheepTutorial
{
	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			EnqueueBoard("T_TUTORIAL_ITEM_01", "tut_longpress_item", 10);
			return true;
		}
		return false;
	}
}
