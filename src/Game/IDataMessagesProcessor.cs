/*
 * One entry point for byte messages, tagged with a connection and a message id.
 */
namespace Game
{
    public interface IDataMessagesProcessor
    {
        void ProcessMessage(int connection, int id, byte[] data);
    }
}
