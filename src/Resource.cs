/*
 * Resource kinds, numbered 0 (HappyStars) through 4 (Gem).
 */
using UnityEngine;

public enum Resource
{
    HappyStars = 0,
    Wool,
    Wood,
    Petal,
    Gem
}
