/*
 * Inventory slot resource holding an optional emoji resource and an order; calling GetHash throws
 * NotSupportedException.
 */
using System;
using UnityEngine.UI;

namespace Game
{
    public class SlotInventoryResource : GameResource
    {
        private EmojiResource _emoji;
        /// <summary>
        /// Stays -1 with the parameterless or emoji-only constructor, while the two-argument
        /// constructor defaults order to 0.
        /// </summary>
        private int _order = -1;

        public SlotInventoryResource() : base(GameResourceTypes.SlotInventory) { }

        /// <summary>
        /// A call with no arguments binds to the parameterless constructor, because it fills in no
        /// default values.
        /// </summary>
        public SlotInventoryResource(EmojiResource emoji = null) :  base(GameResourceTypes.SlotInventory) => _emoji = emoji;

        public SlotInventoryResource(int order = 0,EmojiResource emoji = null) : base(GameResourceTypes.SlotInventory)
        {
            _order = order;
            _emoji = emoji;
        }

        public override int GetHash() => throw new NotSupportedException();

        public int Order
        {
            get => _order;
            set => _order = value;
        }
        
        public EmojiResource Emoji
        {
            get => _emoji;
            set => _emoji = value;
        }
    }
}
