/*
 * Stores an emoji item id with a mutable count as a game resource; calling GetHash throws
 * NotSupportedException.
 */
using System;

namespace Game
{
    public class EmojiResource : GameResource
    {
        public readonly int ItemId;
        private int _count;

        public EmojiResource(int itemId, int count) : base(GameResourceTypes.Emoji)
        {
            ItemId = itemId;
            _count = count;
        }

        public int Count
        {
            get => _count;
            set => _count = value;
        }

        public override int GetHash() => throw new NotSupportedException();
    }
}
