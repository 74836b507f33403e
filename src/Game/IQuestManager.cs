/*
 * A quest service with no members beyond the init contract.
 */
namespace Game
{
    public interface IQuestManager : IInitalizable
    {
    }
}
