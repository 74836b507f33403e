/*
 * A registry keyed by type argument, with get, add and has calls, each limited to reference types.
 */
namespace Game
{
    public interface IServices
    {
        T GetService<T>() where T : class;
        void AddService<T>(T t) where T : class;
        bool HasService<T>() where T : class;
    }
}
