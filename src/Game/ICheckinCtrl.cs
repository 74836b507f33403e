/*
 * One check-in spot of a given type, which can be flagged and unflagged.
 */
namespace Game
{
    public interface ICheckinCtrl
    {
        void Init(ICheckinsController checkinsController);
        int CheckinType { get; }
        bool isFlag { get; }
        void FlagCheckin();
        void UnflagCheckin();
    }
}
