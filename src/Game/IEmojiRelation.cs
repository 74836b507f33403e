/*
 * Looks up the EmojiItem entries related to an emoji id and returns them as an array.
 */
namespace Game
{
    public interface IEmojiRelation
    {
        EmojiItem[] GetRelatedEmojiItems(int emojiId);

    }
}
