/*
 * Flags, each a distinct power of two from 1 to 8192, so any mix of them fits one value via OR.
 */
using System;

namespace IronShoulders.Core;

[Flags]
public enum MotionBlock
{
    /// <summary>
    /// Zero means no flag is set.
    /// </summary>
    None = 0,
    NotLocalOwner = 1 << 0,
    NoInput = 1 << 1,
    Airborne = 1 << 2,
    Overloaded = 1 << 3,
    Swimming = 1 << 4,
    Flying = 1 << 5,
    Riding = 1 << 6,
    Attached = 1 << 7,
    Ship = 1 << 8,
    Knockback = 1 << 9,
    Dodge = 1 << 10,
    Sliding = 1 << 11,
    Unavailable = 1 << 12,
    Attack = 1 << 13,
}
