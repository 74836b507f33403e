/*
 * Kinds of effect, from visual and particle effects to teleports and pushes, plus None.
 */
namespace Game
{
    public enum TypeOfEffect
    {
        Vfx,
        Pfx,
        Teleport,
        Push,
        Plate,
        Particles,
        TeleportToPoint,
        None
    }
}
