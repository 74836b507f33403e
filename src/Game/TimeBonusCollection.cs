/*
 * Editor asset holding a set of time-bonus chains, with a flag that controls whether a new chain
 * is picked at random. OnEnable indexes the chains by uniqueId into Descriptions, and
 * Dictionary.Add throws if two chains share an id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(menuName = "Custom/BonusEvents/Time bonus collection", fileName = "TimeBonusCollection")]
    public class TimeBonusCollection : UniqueObject
    {
        public bool Random;
        
        public List<TimeBonusDescription> BonusDescriptions;
        
        public Dictionary<int, TimeBonusDescription> Descriptions => _descriptions;
        
        private readonly Dictionary<int, TimeBonusDescription> _descriptions = new Dictionary<int, TimeBonusDescription>();
        
        
        private void OnEnable()
        {
            for (int i = 0; i < BonusDescriptions.Count; i++)
            {
                _descriptions.Add(BonusDescriptions[i].uniqueId ,BonusDescriptions[i]);
            }
        }
    }
}
