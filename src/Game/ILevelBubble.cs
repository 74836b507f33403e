/*
 * A bubble with settable text and an active flag; its icon comes from a sprite or from an id
 * resolved through an IEmojiManager.
 */
using UnityEngine;

namespace Game
{
    public interface ILevelBubble
    {
        string Text { get; set; }
        bool Active { get; set; }
        void SetIcon(Sprite sprite);
        void SetIcon(int id, IEmojiManager emojiManager);
    }
}
