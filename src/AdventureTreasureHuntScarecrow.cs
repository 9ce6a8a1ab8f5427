using UnityEngine;
using DarkTonic.MasterAudio;


/// <summary>
/// This adventures treasure hunt is about find the coordinates where the scarecrow could be found.
/// After the treasure hunt script concluded succesfully, call the implement next scripts for finding the path and other objects.
/// </summary>
public class AdventureTreasureHuntScarecrow : Adventure
{

    /// <summary>
    /// Picks a hidden spot once, turns the compass on and lets the target be dragged without a long
    /// press so the player can move it around freely.
    /// </summary>
    protected override bool OnStart()
    {
        if (base.OnStart()) {
            alsoReactToTargetRemovedIfOutOfElements = true;
            //if hasn't been initialized init it here.
            if(treasurePosition.Equals(Constant.Vector2.zero)){
                //should be hidden from target for more than 5 meter ^ 2...
                WorldConstraints worldConstraints = GlobalGameObjects.WorldConstraints;
                float distanceFromTarget = 5f;
                float squareDistanceFromTarget = distanceFromTarget * distanceFromTarget;
                float distanceToTarget = 0.0f;
                // Loops until the spot is at least 5 units from the target; distances are compared
                // squared, so 5 * 5 = 25 avoids a square root.
                while (distanceToTarget < squareDistanceFromTarget)
                {
                    // Keeps a 1 unit margin inside the world bounds on each axis; if the world is
                    // narrower than the margin the range is inverted.
                    treasurePosition = new Vector2(Random.Range(worldConstraints.worldMin.x + 1f, worldConstraints.worldMax.x - 1f),
                                                   Random.Range(worldConstraints.worldMin.y + 1f, worldConstraints.worldMax.y - 1f));
                    float distanceX = treasurePosition.x - this.mTarget.transform.localPosition.x;
                    // The world is flat on x and z, so the target's z is matched against the
                    // treasure's y.
                    float distanceY = treasurePosition.y - this.mTarget.transform.localPosition.z;
                    distanceToTarget = distanceX * distanceX + distanceY * distanceY;
                }
            }
            
            SetLongPressRequired(false);
            UpdateCompass(true);
            mState = TutorialState.kStateActive;

            return true;
        }

        return false;
    }

    private void SetLongPressRequired(bool required)
    {
        Dragable dragable = mTarget.GetComponent<Dragable>();
        if (dragable != null)
        {
            dragable.requiresLongpress = required;
        }
    }

    private void UpdateCompass(bool enable) {
        //enable or disable compass on game...
        Compass[] compasses = mTarget.GetComponentsInChildren<Compass>(true);
        for (var i = 0; i < compasses.Length; ++i)
        {
            compasses[i].gameObject.SetActive(enable);
            if (enable)
            {
                compasses[i].UpdateAngle(treasurePosition);
            }
        }
    }

    public override bool GetShowCheckmark() {
        return TreasureFound();
    }

    protected override ObjectPool.ObjectType GetTargetObjectType() {
        return ObjectPool.ObjectType.kPropScarecrow;
    }

    /// <summary>
    /// Static, so the spot survives when the hunt is shown again and the player keeps chasing the
    /// same coordinates.
    /// </summary>
    private static Vector2 treasurePosition = Constant.Vector2.zero;

    /// <summary>
    /// on solved it checks if the target is near enough to the treasure, otherwise the distance is told
    /// and the same hunt is shown again with the same coordinates.
    /// </summary>
    public override void OnSolved()
    {
        base.OnSolved();
        // Restores the long press so the target cannot be moved by accident after this check.
        SetLongPressRequired(true);
        if(TreasureFound()){
            UpdateCompass(false);
            Adventure.SpawnMapPiece(mTarget.transform.position);
        }else{
            float dist = Vector2.Distance(treasurePosition, new Vector2(mTarget.transform.localPosition.x, mTarget.transform.localPosition.z));
            //set tutorialelements to the one element and reset the tutorial to be on step 1 again...
            string key = Helper.Choose<string>(new string[] { "T_ADVENTURE_PARROT_HUNT_DISTANCE_01", "T_ADVENTURE_PARROT_HUNT_DISTANCE_02", "T_ADVENTURE_PARROT_HUNT_DISTANCE_03" });
            mTutorialElements.Enqueue(new TutorialElementSpeechBubble(this, galrerel.Language.GetStringWithParams(key, "distance", dist.ToString("0")), true));
            ShowNextElement();
            // Sets the state back to available before showing the same hunt again on this target,
            // so the player retries with the same coordinates.
            mState = TutorialState.kStateAvailable;
            TutorialSystem.GetInstance().ShowTutorial<AdventureTreasureHuntScarecrow>(mTarget);
        }
    }

    /// <summary>
    /// True within 0.75 units; compares squared, 0.75 * 0.75 = 0.5625.
    /// </summary>
    private bool TreasureFound()
    {
        float distanceX = treasurePosition.x - mTarget.transform.localPosition.x;
        float distanceY = treasurePosition.y - mTarget.transform.localPosition.z;

        float distanceToTarget = distanceX * distanceX + distanceY * distanceY;
        float distanceFromTarget = 0.75f;
        float squareDistanceFromTarget = distanceFromTarget * distanceFromTarget;

        return distanceToTarget < squareDistanceFromTarget;
    }
}
