/*
 * A read-only int unique id.
 */
namespace Game
{
    public interface IUnique
    {
        int GetUniqueId { get; }
    }
}
