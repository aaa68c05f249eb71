/*
 * Fire-mode bits that combine; for example, Semi with ShootWithDirection gives 17.
 */
using System;

namespace TABG.Weapons.Firemodes
{
    [Flags]
    public enum FiringMode : byte
    {
        Semi = 1,
        Burst = 2,
        FullAutoStart = 4,
        FullAutoStop = 8,
        ShootWithDirection = 16
    }
}
