/*
 * Settings assets for bonus events, created from the Unity editor's asset menu.
 * BonusEventsSettings groups the daily and hourly chain collections with the random bonus patterns
 * and returns a chain collection for a given bonus type. RandomBonusCollection additionally
 * indexes its patterns by uniqueId when the asset is enabled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game {
    [CreateAssetMenu(menuName = "Custom/BonusEvents/Bonus events settings", fileName = "BonusEventsSettings")]
    public class BonusEventsSettings : UniqueObject {
        public TimeBonusCollection DailyBonusCollection;
        public TimeBonusCollection QuarterBonusCollection;
        public RandomBonusCollection RandomBonusCollection;

        /// <summary>
        /// Random and any other unmapped type return null, so callers that read BonusDescriptions
        /// on the result must pass only Hour or Daily.
        /// </summary>
        public TimeBonusCollection GetCollectionByType(TimeBonusTypes timeBonusType) {
            switch (timeBonusType) {
                // Hour chains are stored under the field named QuarterBonusCollection.
                case TimeBonusTypes.Hour:
                    return QuarterBonusCollection;
                case TimeBonusTypes.Daily:
                    return DailyBonusCollection;
                default:
                    return null;
            }
        }
    }

    [CreateAssetMenu(menuName = "Custom/BonusEvents/Random bonus collection", fileName = "RandomBonusCollection")]
    public class RandomBonusCollection : UniqueObject {
        /// <summary>
        /// Source list for both this asset's dictionary and the copy built by BonusEventsManager.
        /// </summary>
        public List<RandomBonusPatternDescription> RandomBonusPatterns;

        private readonly Dictionary<int, RandomBonusPatternDescription> _descriptions =
            new Dictionary<int, RandomBonusPatternDescription>();

        public Dictionary<int, RandomBonusPatternDescription> Descriptions {
            get { return _descriptions; }
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so every pattern needs a distinct uniqueId, and
        /// the dictionary must not already contain them when this runs.
        /// </summary>
        private void OnEnable() {
            for (int i = 0; i < RandomBonusPatterns.Count; i++) {
                _descriptions.Add(RandomBonusPatterns[i].uniqueId, RandomBonusPatterns[i]);
            }
        }
    }
}
