/*
 * Emoji lookup by int id after Init, with a like check and a total count.
 */
namespace Game
{
    public interface IEmojiManager
    {
        void Init(IServices services);
        bool IsInitialized { get; }
        EmojiItem GetEmoji(int id);
        bool IsLike(int id);
        int AllCount();
    }
}
