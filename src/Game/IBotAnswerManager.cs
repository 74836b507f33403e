/*
 * A bot answer service that has only a parameterless init call.
 */
namespace Game
{
    public interface IBotAnswerManager
    {
        void Init();
    }
}
