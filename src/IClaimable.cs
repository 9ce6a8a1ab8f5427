/*
 * Claimable objects report their MovementLimitation, a [Flags] set of limited sides in which All
 * is 15.
 */
using UnityEngine;
using System;

public interface IClaimable
{
    MovementLimitation GetMovementLimitation();
}

[Flags]
public enum MovementLimitation
{
    None = 0,
    Top = 1 << 0,
    Left = 1 << 1,
    Bottom = 1 << 2,
    Right = 1 << 3,
    All = (Top | Left | Bottom | Right)
}
