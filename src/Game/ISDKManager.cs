/*
 * Only Init with the shared services.
 */
namespace Game
{
    public interface ISDKManager
    {
        void Init(IServices services);
    }
}
