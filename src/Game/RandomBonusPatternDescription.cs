/*
 * Editor asset for one random-bonus pattern: a list of weighted rewards, each with resource paths
 * for its content prefab and background image, plus a slot-machine price. Bonus indices stored in
 * player profiles point into RewardResourceWeights, so reordering the entries changes which reward
 * a stored index pays.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(menuName = "Custom/BonusEvents/Random bonus pattern", fileName = "RandomBonusPattern_")]
    public class RandomBonusPatternDescription : UniqueObject
    {
        public List<RewardResourceWeight> RewardResourceWeights;
        
        [UniqueAttribute("Slot machine price", typeof(Currency), 80)] 
        public Vector2Int[] SlotPrice;
        
        [System.Serializable]
        public struct RewardResourceWeight
        {
            public RewardDescription Reward;
            public float Weight;
            [SelectObjectInResources]
            public string PathPrefabsContent;
            [PreviewTexture(100)]
            public string PathImageBg;
        }
    }
}
