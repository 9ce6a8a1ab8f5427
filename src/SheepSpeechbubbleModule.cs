/*
 * Speech bubble input for a sheep that keeps it in StateTutorialTalk while the bubble is shown,
 * and decides on release by how long the press lasted.
 */
using UnityEngine;

public class SheepSpeechbubbleModule : SpeechbubbleModule {

    protected override void Start() {
        base.Start();

        priority = 800;

        SheepStateMachine stateMachine = GetComponent<SheepStateMachine>();
        StateTutorialTalk stateTutorialTalk = stateMachine.GetCurrentState() as StateTutorialTalk;

        // Forces the talk state only when the sheep is not already in it.
        if (stateTutorialTalk == null) {
            stateMachine.ForceState(gameObject.AddComponent<StateTutorialTalk>());
        }
    }

    protected override bool InputEnd(ActivateOnTap.ActivatedByInputMethod inputMethod)
    {
        // A press shorter than Config.TapDuration closes the bubble; a longer hold restarts the
        // talk state and leaves the bubble open.
        if (mInputTime < Config.TapDuration) {
            popup.ClosePopup();
        } else {
            GetComponent<SheepStateMachine>().ForceState(gameObject.AddComponent<StateTutorialTalk>());
        }

        return true;
    }
}
