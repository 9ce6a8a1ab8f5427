/// <summary>
/// A tutorial step that shows a board popup; confirming it sets the tutorial active and shows the
/// next element. If the tutorial is still active after that, a balloon with the same description,
/// animation and XP is created 1.75 units above the target, keyed by the tutorial's type name.
/// </summary>
public class TutorialElementBoard : TutorialElement
{
	private Tutorial mTutorial;

	private int mXp;

	private string mAnimationName = string.Empty;

	private string mDescription = string.Empty;

	public TutorialElementBoard(Tutorial tutorial, string description, string animationName, int xp)
	{
		mTutorial = tutorial;
		mAnimationName = animationName;
		mDescription = description;
		mXp = xp;
	}

	public override void Show()
	{
		GlobalGameObjects.TutorialDisplay.ShowBoardAnimation(mDescription, mAnimationName, OnConfirm);
	}

	public override void Hide()
	{
		UseCallback();
	}

	private void OnConfirm()
	{
		mTutorial.SetState(Tutorial.TutorialState.kStateActive);
		mTutorial.ShowNextElement();
		if (mTutorial.GetState() == Tutorial.TutorialState.kStateActive)
		{
			CreateBalloon();
		}
	}

	public void CreateBalloon(bool playSound = true)
	{
		ChallengeController challengeController = GlobalGameObjects.ChallengeController;
		challengeController.CreateTutorialBalloon(mTutorial.GetType().ToString(), mTutorial.GetTarget().transform.position + Constant.Vector3.up * 1.75f, mDescription, mAnimationName, mXp, playSound);
	}
}
