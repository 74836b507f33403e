/*
 * NewBot's TeleportRandom moves only its transform, to a random path node.
 */
namespace Game
{
    public interface IBotMovementController
    {
        float Speed { get; }
        void TeleportRandom();
    }
}
