/*
 * Shared network types: enums for weapon kind, seat action and two flag sets, a wrapper for a
 * force on one rigidbody, and a shot wrapper that decodes a position and rotation from bytes.
 */
using System;
using System.IO;
using UnityEngine;

namespace TABG
{
    public enum WeaponType { Gun, Melee }

    public enum SeatAction { GetIn, GetOut }

    [Flags]
    public enum CarDrivingState : byte { None = 0, Brakes = 1, Handbrake = 2 }

    /// <summary>
    /// There is no zero member, so a state with neither flag is just 0.
    /// </summary>
    [Flags]
    public enum PlayerState : byte { Downed = 1, Transcendent = 2 }

    public class ForceWrapper
    {
        public byte RigIndex;
        public Vector3 Force;
        public byte ForceMode;

        public ForceWrapper(byte rigIndex, Vector3 force, byte forceMode)
        {
            RigIndex = rigIndex;
            Force = force;
            ForceMode = forceMode;
        }
    }

    public class ShootDirectionWrapper
    {
        public WeaponType WeaponType;
        public bool HasDirection;
        public Vector3 Position;
        public Quaternion Direction;

        public ShootDirectionWrapper()
        {
        }

        // Reads back the 28 bytes that NetworkPlayer.HandleShooting writes
        public ShootDirectionWrapper(byte[] data)
        {
            // Null data or fewer than 28 bytes leaves HasDirection false and Position and
            // Direction at their defaults. Bytes past the 28th are ignored.
            HasDirection = data != null && data.Length >= 28;
            if (!HasDirection)
                return;
            // The data is seven 4-byte floats in BinaryReader's little-endian order: position x,
            // y, z, then the quaternion's x, y, z, w.
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                Position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                Direction = new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            }
        }
    }
}
