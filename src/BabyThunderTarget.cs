/*
 * Reacts to lightning striking a sheep. It reports challenge progress based on the sheep's current
 * state and, when the player is not handling the sheep, forces a flash-avoidance state. It then
 * warms the sheep by Thunder.HEAT. The input handler is cached in Start.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/World/ThunderTargets/BabyThunderTarget")]
public class BabyThunderTarget : ThunderTarget {
    ModularInputHandler mInputHandler;

    public override void Start()
    {
        base.Start();
        mInputHandler = GetComponent<ModularInputHandler>();
    }

    protected override void HitByThunder(int identifier)
    {
        ChallengeController challengeController = GlobalGameObjects.ChallengeController;
        SheepStateMachine sheepStateMachine = GetComponent<SheepStateMachine>();
        ISheepState sheepState = sheepStateMachine.GetCurrentState();
        // Sleeping takes precedence; talking or flirting counts only when the sheep is not asleep.
        if (sheepState != null && sheepState is StateSleeping)
        {
            challengeController.OnChallengeProgress<ChallengeSleepLightning>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
        }
        else
            if (sheepState != null && (sheepState is StateTalk || sheepState is StateFlirting))
            {
                challengeController.OnChallengeProgress<ChallengeInterruptTalk>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
            }
        if (!mInputHandler.HasUserInput())
        {
            // A sheep already in StateUserInputLook keeps its state and earns no baby-lightning
            // progress.
            if (!(sheepState != null && sheepState is StateUserInputLook))
            {
                sheepStateMachine.ForceState(gameObject.AddComponent<StateAvoidFlash>());
                challengeController.OnChallengeProgress<ChallengeBabyLightning>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
            }
        }
        FlockSheep component = GetComponent<FlockSheep>();
        // Checked before heat is raised, so the freezing challenge uses the pre-strike heat, e.g.
        // -60 counts even if this strike lifts it above -50.
        if (component.heat.value < -50f)
        {
            challengeController.OnChallengeProgress<ChallengeFreezingLightning>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
        }
        component.heat.value += Thunder.HEAT;
    }
}
