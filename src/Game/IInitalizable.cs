/*
 * A single Init taking the shared IServices, inherited by several other interfaces in this
 * namespace.
 */
namespace Game
{
    public interface IInitalizable
    {
        void Init(IServices services);
    }
}
