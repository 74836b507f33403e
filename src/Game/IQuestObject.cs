/*
 * A quest object identified by its id and started with the services.
 */
namespace Game
{
    public interface IQuestObject
    {
        int Id { get; }
        void Init(IServices services);
    }
}
