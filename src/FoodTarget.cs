/*
 * Reacts to food consumed at this object by firing the animator trigger if an Animator exists and
 * playing the sound group if one is set. It then reports one unit of challenge progress at the
 * sheep checkmark offset for each listed text asset whose name matches a type.
 */
using System;
using UnityEngine;
using galrerel;

public class FoodTarget : MonoBehaviour, Highlightable
{
    [SerializeField]
    private string trigger = string.Empty;
    [DarkTonic.MasterAudio.SoundGroup]
    [SerializeField]
    private string soundGroup = string.Empty;
    [SerializeField]
    private TextAsset[] solvesChallenges = null;
	
    public int GetHighlightMask()
    {
        return HighlightProperties.HIGHLIGHT_FOOD;
    }

    public void ConsumeFood(ItemEnum foodType)
    {

        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetTrigger(trigger);
        }
        if (!string.IsNullOrEmpty(soundGroup))
        {
            Helper.PlaySoundWhenUnpaused(this, soundGroup, transform.position);
        }
        for (int i = 0; i < solvesChallenges.Length; ++i)
        {
            // An asset whose name resolves to no type is skipped.
            Type challengeType = Type.GetType(solvesChallenges[i].name);
            if (challengeType != null)
            {
                GlobalGameObjects.ChallengeController.OnChallengeProgress(challengeType, 1, true, foodType, transform.position + Checkmark.OFFSET_SHEEP);
            }
        }
    }
}
