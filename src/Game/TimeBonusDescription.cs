/*
 * Editor asset for one time-bonus chain: an ordered array of links, each with a duration, a delay
 * before its bonus can be taken and a random-bonus pattern id. A flag sets whether a failed chain
 * hands over to another chain.
 */
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(menuName = "Custom/BonusEvents/Time bonus description", fileName = "TimeBonusDescription_")]
    public class TimeBonusDescription : UniqueObject
    {
        public TimeBonusLink[] BonusesChain;
        
        public bool StartAnotherChainIfFail;
        
        public double DurationTill(int linkIndex)
        {
            // DurationTill(n) adds up the durations of the links before n, which gives link n's
            // start offset; with durations 60, 120 and 30, DurationTill(2) is 180 and
            // DurationTill(0) is 0.
            double result = 0;
            for (int i = 0; i < linkIndex; i++)
            {
                result += BonusesChain[i].LinkDurationSec;
            }

            return result;
        }
        
        [System.Serializable]
        public class TimeBonusLink
        {
            [UniqueAttribute("Bonus pattern Ids", typeof(RandomBonusPatternDescription), 50)]
            public int BinusPatternId;
            public int LinkDurationSec;
            public int TakeBinusDelaySec;
            [UniqueAttribute("Next bonus if change", typeof(RandomBonusPatternDescription), 80)]
            public int ChangeBonus;
        }
    }
}
