/*
 * Shared enumerations: game modes, color feed markings and weapon effects.
 */
namespace Landfall.Network
{
    public enum GameMode
    {
        BattleRoyale,
        Brawl
    }

    public enum ColorFeedMarking
    {
        Self,
        Friendly,
        Enemy
    }

    public enum WeaponEffect
    {
        Tase,
        Skydiving
    }
}
