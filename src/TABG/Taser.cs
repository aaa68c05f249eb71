/*
 * Declares Taser as an empty subclass of PlayerEffect.
 */
namespace TABG
{
    public class Taser : PlayerEffect
    {
    }
}
