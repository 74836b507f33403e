/*
 * MessagePack-serializable bonus-event state for one player: the time-bonus chains, one pending
 * random bonus and the number of random spins left. The integer Key values fix each field's
 * position in the serialized form, so they must stay stable for saved or sent profiles to read
 * back.
 */
using System.Collections.Generic;
using MessagePack;
using UnityEngine;

namespace Game
{
    [System.Serializable]
    [MessagePackObject]
    public class PlayerBonusEventsProfile
    {
		[Key(0)]public List<TimeBonus> TimeBonuses;
        [Key(1)]public RandomBonus RndBonuse;
        [Key(2)]public int RndSpins;
    }

    [System.Serializable]
	[MessagePackObject]
    public class RandomBonus
    {
        /// <summary>
        /// RandomBonusMod treats a negative index as meaning no bonus is pending, and sets it to -1
        /// once the bonus is taken.
        /// </summary>
        [Key(0)]public int BonusIndex;
        [Key(1)]public int BonusPatternId;
    }

    [System.Serializable]
    [MessagePackObject]
    public class TimeBonus
    {
        [Key(0)]public int BonusType;
    
        [Key(1)]public int BonusChainId;
        [Key(2)]public double Timestamp;
     
        [Key(3)]public int Position;
     
        [Key(4)]public bool Failed;
    
        [Key(5)]public List<RandomBonus> Bonuses;
    
        [Key(6)]public bool[] CollectedBonuses;

        [Key(7)]public int Spins;
    }
}
