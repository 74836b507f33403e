using System;

namespace Game
{
    // Reward and offer entries of RewardData and SharesItem.

    [Serializable]
    public class Emoji
    {
        public EmojiItem emoji;
        public int count;
    }

    /// <summary>
    /// Any part left empty is not given.
    /// </summary>
    [Serializable]
    public class Skin
    {
        public ItemBodyPartHead head;
        public ItemBodyPartBody body;
        public ItemBodyPartLegs legs;
    }

    [Serializable]
    public class Vehicle
    {
        public ItemBodyPartVehicle vehicle;
    }

    [Serializable]
    public class Coins
    {
        public Currency coins;
        public int count;
    }

    [Serializable]
    public class Slot
    {
        public int count;
    }
}
