/*
 * A server receiver with Init and an IsInitialized flag.
 */
namespace Game
{
    public interface IServerReceiver
    {
        void Init(IServices services);
        bool IsInitialized { get; }
    }
}
