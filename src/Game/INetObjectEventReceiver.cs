/*
 * Applies an event given as a raw byte array.
 */
namespace Game
{
    public interface INetObjectEventReceiver
    {
        void ApplyEvent(byte[] data);
    }
}
