/*
 * Adds the head orientation a baby hat sprite is drawn for.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Animation/AnimatedBabySprite")]
public class AnimatedBabySprite : AnimatedSprite
{
    public HatSpriteAnimationData.HatOrientation orientation;
}
