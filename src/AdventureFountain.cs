/*
 * Runs the fountain step at the waterfall. Init adds the Fountain of Youth to the step's tutorial
 * items. A downward arrow finds the waterfall, and its callback reports progress on
 * ChallengeAdventureFindWaterfall and closes the shop. After four book bubbles comes a
 * ChallengeAdventureBuildFountain challenge. Bouncing on tap starts in OnStart and stops in that
 * challenge's callback. When solved, the step plays a jingle at the camera, unlocks picture 9 and
 * opens AdventureEnd.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class AdventureFountain : Adventure {
    protected override void Init()
    {
        base.Init();
        // The item is added after base.Init, so it extends whatever item list the base class sets
        // up.
        mTutorialItems.Add(ItemEnum.ItemFountainOfYouth);
    }

    protected override bool OnStart()
    {
        if (base.OnStart())
        {
            // A null arrow target and a 0.75 offset leave the arrow to follow the waterfall that
            // FindTarget returns.
            TutorialElement element1 = new TutorialElementArrow(this, string.Empty, TutorialElementArrow.Direction.kDown, null, true, 0.75f, true, false);
            element1.SetCallback(new TutorialElement.Callback(FoundWaterfall));
            mTutorialElements.Enqueue(element1);

            mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_FOUNTAIN_01"));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_FOUNTAIN_02"));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_FOUNTAIN_03"));
            mTutorialElements.Enqueue(new TutorialElementSpeechBubbleBook(this, "T_ADVENTURE_FOUNTAIN_04"));

            TutorialElement element = new TutorialElementChallenge(this, typeof(ChallengeAdventureBuildFountain));
            element.SetCallback(new TutorialElement.Callback(GiveFountain));
            mTutorialElements.Enqueue(element);

            ActivateBounceOnTap();

            return true;
        }

        return false;
    }

    void FoundWaterfall() {
        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeAdventureFindWaterfall>(1, true, ItemEnum.PlaceHolder);
        // Closing the shop clears the screen for the bubbles that follow, which lead up to
        // building the fountain.
        GlobalGameObjects.ShopHud.CloseShop();
    }

    void GiveFountain() {
        // GiveFountain only switches off the bounce that OnStart enabled.
        DeactivateBounceOnTap();
    }

    public override GameObject FindTarget() {
        TutorialObject itemObject = TutorialSystem.GetInstance().GetTutorialObject("Waterfall");
        if (itemObject != null) {
            return itemObject.gameObject;
        }
        return null;
    }

    public override bool GetShowCheckmark() {
        return false;
    }

    public override void OnSolved() {
        base.OnSolved();
        // The jingle plays at the main camera's position, so it is heard at full level wherever
        // the player is looking.
        MasterAudio.PlaySound3DAtVector3("AdventureJingle", Camera.main.transform.position);
        GlobalGameObjects.AdventureDisplay.UnlockAdventurePicture(9);
        TutorialSystem.GetInstance().ShowTutorial<AdventureEnd>(null);
    }
}
