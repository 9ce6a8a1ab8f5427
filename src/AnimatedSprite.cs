/*
 * Tags a hat sprite child with hat type, draw layer and usage; BabyAnimationController reads type
 * and layout to pick its renderers.
 */
using UnityEngine;

[AddComponentMenu("CloudsAndSheep/Animation/AnimatedSprite")]
public class AnimatedSprite : MonoBehaviour
{
    public enum HatType
    {
        kNone,
        kHat,
        kHelmet
    }

    public enum HatLayout
    {
        kFront,
        kMiddle,
        kBack
    }

    public enum HatUsage
    {
        kDefault,
        kFlying
    }

    public AnimatedSprite.HatType type;
    public AnimatedSprite.HatLayout layout;
    public AnimatedSprite.HatUsage usage;
}
