/*
 * A quest with a parameterless Init; IEmojiQuest builds on it.
 */
namespace Game
{
    public interface IQuest
    {
        void Init();
    }
}
