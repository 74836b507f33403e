/*
 * Pool access by PoolObjectTypes after Init, with get-or-create and a Try-style get through an out
 * parameter.
 */
namespace Game
{
    public interface IPoolManager
    {
        void Init(IServices services);
        IPoolObject GetOrInstantiate(PoolObjectTypes poolObjectType);
        bool GetObject(PoolObjectTypes poolObjectType, out IPoolObject poolObject);
    }
}
