/*
 * Sheep effect kinds: kNone is 0, kPoision is 1 and kLove is 2.
 */
using UnityEngine;

public enum SheepEffects {
    kNone = 0,
    kPoision = 1,
    kLove = 2,
}
