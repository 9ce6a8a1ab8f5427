/*
 * Tossable snowball that stacks onto another snowball when dropped on it. A release over a
 * highlighted object that has a SnowballController makes this ball its child and counts challenge
 * and achievement progress. Any other release hands the ball back to physics, and grab, drag and
 * tap events are forwarded to the controller.
 */
using UnityEngine;

public class SnowballInputModule : TossableItem
{

    SnowballController mSnowballController;

    protected override void Start()
    {
        base.Start();

        mSnowballController = GetComponent<SnowballController>();
    }

    protected override void OnObjectReleased() {
        InputHandler candidate = GlobalGameObjects.ObjectHighlightHandler.GetHighlightedObject(this);
        if (candidate != null)
        {
            SnowballController snowballController = candidate.GetComponent<SnowballController>();
            if (snowballController != null)
            {
                // One stack counts once toward the snowman challenge and the squad achievement; if
                // both balls are babies it also counts toward the mini achievement.
                snowballController.SetChild(mSnowballController);

                GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeSnowman>(1, true, ItemEnum.PlaceHolder, gameObject.transform.position + Checkmark.OFFSET_SHEEP);
                GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.snowmansquad", 1);

                if (snowballController.IsBaby() && mSnowballController.IsBaby())
                {
                    GlobalGameObjects.AchievementManager.AddProgress("grp.com.hg.cloudsandsheep2.minisnowman", 1);
                }

            }
            else
            {
                // Forces a physics update and wakes the body so physics resumes from where the
                // ball was let go.
                mPhysicObject.PerformUpdate(true);
                mPhysicObject.WakeUp();
            }
        }
        else
        {
            mPhysicObject.PerformUpdate(true);
            mPhysicObject.WakeUp();
        }
    }

    protected override void OnObjectGrabbed()
    {
        base.OnObjectGrabbed();

        mSnowballController.ClampTimer();
        mSnowballController.SetNewRandomWobbleTime();
    }

    protected override void OnObjectDragged()
    {
        base.OnObjectDragged();
        // Dragging a ball takes it off any stack.
        mSnowballController.UnStack();
    }

    protected override void OnObjectTapped()
    {
        mSnowballController.OnTapped();
    }
}
