/*
 * Holds one remote player's last known state as received over the network: identity, health, life
 * flags, and pose and movement from UpdatePlayer. Each full update stamps the current time, so
 * TimeSinceLastPackage tells how stale the pose is. UpdatePosition changes only the position and
 * leaves that stamp alone.
 */
using UnityEngine;
using TABG;

namespace Landfall.Network
{
    public class TABGPlayerClient
    {
        /// <summary>
        /// Starts at negative infinity, so TimeSinceLastPackage returns positive infinity until the
        /// first UpdatePlayer call.
        /// </summary>
        private float m_LastPackageTime = float.NegativeInfinity;

        public TABGPlayerClient(byte playerIndex, byte groupIndex, string playerName)
        {
            PlayerIndex = playerIndex;
            GroupIndex = groupIndex;
            PlayerName = playerName;
            // Every new client starts at a health of 100.
            Health = 100f;
        }

        public byte PlayerIndex { get; private set; }
        public byte GroupIndex { get; private set; }
        public string PlayerName { get; private set; }
        public float Health { get; private set; }
        public bool IsDowned { get; set; }
        public bool IsDead { get; set; }
        public PlayerState PlayerState { get; set; }
        public int NumberOfKills { get; set; }
        public Vector3 PlayerPosition { get; private set; }
        public Vector2 PlayerRotation { get; private set; }
        public byte MovementType { get; private set; }
        public Vector3 MovementDirection { get; private set; }
        public bool IsADS { get; private set; }
        public int WeaponType { get; private set; }
        public Transform PlayerHip { get; set; }
        public GameObject PlayerObject { get; set; }

        public void UpdateHealth(float health)
        {
            Health = health;
        }

        public void Down()
        {
            // Only the flag changes; Health and PlayerState keep their values.
            IsDowned = true;
        }

        public void UpdatePosition(Vector3 position)
        {
            PlayerPosition = position;
        }

        public void UpdatePlayer(Vector3 position, Vector2 rotation, Vector3 direction, byte movementType, bool ads)
        {
            PlayerPosition = position;
            PlayerRotation = rotation;
            MovementDirection = direction;
            MovementType = movementType;
            IsADS = ads;
            // This is the only place the stamp is refreshed, so only full updates count as fresh
            // packages.
            m_LastPackageTime = Time.time;
        }

        public float TimeSinceLastPackage()
        {
            return Time.time - m_LastPackageTime;
        }

        public void ChangeWeaponType(int weaponType)
        {
            WeaponType = weaponType;
        }
    }
}
