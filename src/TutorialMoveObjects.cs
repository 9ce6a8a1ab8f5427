/// <summary>
/// Moving objects by a long press (board); moving one (Dragable, PlaceablePropInputHandler) finishes it.
/// </summary>
public class TutorialMoveObjects : SheepTutorial
{
	protected override bool OnStart()
	{
		if (base.OnStart())
		{
			EnqueueSpeechBubbles("T_TUTORIAL_LONGPRESS_01");
			EnqueueBoard("T_TUTORIAL_LONGPRESS_02", "move_object", 15);
			return true;
		}
		return false;
	}
}
