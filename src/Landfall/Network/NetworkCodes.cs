namespace Landfall.Network
{
    // Server events: the values' order and types. "player" is the player's index (byte).
    public enum EventCode : byte
    {
        PlayerJoined, // byte player, byte group, string name, bool isLocal
        PlayerUpdate, // byte player, Vector3 position, Vector2 rotation, Vector3 direction, byte movementType, bool ads
        PlayerFire, // byte player, FiringMode mode, byte[] data
        PlayerDamaged, // byte player, float health, Vector3 direction
        PlayerForce, // byte player, byte rigIndex, Vector3 force, byte forceMode
        PlayerHealed, // byte player, float health
        PlayerRegenerate, // byte player
        StateCorrection, // byte player, bool downed, bool dead
        PlayerKilled, // byte victim, byte killer (255: none), int weapon (item index, int.MinValue: punch)
        ReviveStart, // byte reviver, byte revived, byte startHealth
        ReviveFinish, // byte reviver, byte revived
        ReviveStop, // byte revived
        BeingRevived, // byte revived, byte health
        PlayerRevived, // byte player
        WeaponsChanged, // byte player, int first, int second, int third, byte slotFlag, int[] attachments
        GearChanged, // byte player, int[] gear
        Effect, // byte player, WeaponEffect effect, float multiplier
        ItemThrown, // byte player, int itemIndex, int networkIndex, int quantity, Vector3 position, Vector3 rotation
        PickedUp, // byte player, int networkIndex, byte slot
        SeatChanged, // byte player, byte seatIndex, byte action (SeatAction)
        Chat, // byte player, string message
        ThrownChat, // byte player, Vector3 position, Vector2 rotation, string text
        Jump, // byte player
        SkydivingStart, // byte player
        SkydivingStop, // byte player
        PlayerStateChanged, // byte player, PlayerState state
        Placement, // byte place, byte winner (255: none)
        TeamScores, // int killsToWin, byte[] teams, int[] kills, int[] livesLeft (int.MaxValue: no limit)
        Spectate, // byte player (255: none)
        WaitingForPlayers, // (none)
        CountdownStart, // float seconds
        CountdownTick, // float seconds
        CountdownStop, // (none)
        Respawn, // byte player
        LostControl, // byte player
        HaltNetwork, // byte player
        OpenNetwork // byte player
    }

    // Client requests: the values' order and types, as PhotonServerHandler sends them.
    public enum RequestCode : byte
    {
        DoEffect, // byte player, WeaponEffect effect, float multiplier
        DamageEntity, // byte player, float health, Vector3 direction, ForceWrapper force, byte attacker
        Throw, // int itemIndex, int count, Vector3 position, Vector3 rotation
        Drop, // int itemIndex, int count, Vector3 position
        PickUp, // int networkIndex, byte slot
        CarUpdate, // Vector3 position, Quaternion rotation, Vector2 inputDirection, CarDrivingState state
        PassangerUpdate, // Vector2 rotation
        PlayerUpdate, // Vector3 position, Vector2 rotation, Vector3 direction, byte movementType, bool ads
        PlayerFire, // FiringMode mode, byte[] data (may be null)
        ChangeGear, // int[] gear
        Heal, // int healItemIndex
        ChangedWeapon, // int first, int second, int third, byte slotFlag, int[] attachments
        Seat, // byte seatIndex, byte action (SeatAction)
        KillLocalPlayer, // (none)
        SkydivingLand, // Vector3 position
        RipShitUp, // (none)
        TranscendToGod // (none)
    }
}
