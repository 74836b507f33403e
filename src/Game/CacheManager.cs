/*
 * Implements the init and update hooks with empty bodies, so neither call has any effect.
 */
namespace Game
{
    public class CacheManager : ICacheManager
    {
        void IInitalizable.Init(IServices services)
        {
        }

        void IUpdatable.Update()
        {
        }
    }
}
