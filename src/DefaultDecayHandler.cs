/*
 * Plays a destroy sound at the object when it decays and resets an attached ItemSpawner; removal
 * needs no extra step.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class DefaultDecayHandler : DecayHandler {
    protected override void OnDecayed()
    {
        // play destroy sound
        MasterAudio.PlaySound3DAtVector3("ObjectDestroy", transform.position);

        ItemSpawner itemSpawner = GetComponent<ItemSpawner>();
        if(itemSpawner != null) {
            itemSpawner.Reset();
        }
    }

    protected override void OnWillBeRemoved()
    {
    }
}
