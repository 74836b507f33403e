/*
 * A cache service built only from the init and update contracts.
 */
namespace Game
{
    public interface ICacheManager : IInitalizable, IUpdatable
    {
    }
}
