/*
 * Holds the configured challenge descriptions and serves them by id, in sequence or at random.
 * Init must succeed before the id and random lookups, which read a dictionary built from the set;
 * sequence lookups read the list directly.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
    public class ChallengesPool : MonoBehaviour, IChallengesPool
    {
        [SerializeField] private ChallengeSet _challengSet;
        private Dictionary<int, ChallengeDescription> _descriptions;
        private int _currentDescription;

        bool IChallengesPool.Init()
        {
            if (_challengSet.Challenges.Count == 0)
            {
                return false;
            }

            _descriptions = new Dictionary<int, ChallengeDescription>();
            var count = _challengSet.Challenges.Count;
            // Walks the list from last to first; a duplicate Id throws ArgumentException from Add.
            while (--count > -1)
            {
                _descriptions.Add(_challengSet.Challenges[count].Id, _challengSet.Challenges[count]);
            }

            return true;
        }

        bool IChallengesPool.IsInitialized => _descriptions != null;


        ChallengeDescription IChallengesPool.GetDescriptionById(int id)
        {
            Debug.Assert(_descriptions != null);
            
            // An unknown id throws KeyNotFoundException.
            return _descriptions[id];
        }

        ChallengeDescription IChallengesPool.GetNextDescription()
        {
            // Increments before reading, so the first call returns index 1; with three challenges
            // the order is 1, 2, 0, 1 and so on.
            _currentDescription = (_currentDescription + 1) % _challengSet.Challenges.Count;
            
            return _challengSet.Challenges[_currentDescription];
        }

        /// <summary>
        /// Last random index, passed back to MathExtension.AnotherRandom along with the count on
        /// each call.
        /// </summary>
        private int _randomChallenge = -1;
        
        ChallengeDescription IChallengesPool.GetRandomDescription()
        {
            Debug.Assert(_descriptions != null);
            _randomChallenge = MathExtension.AnotherRandom(_descriptions.Count, _randomChallenge);
            // Guards the ElementAt below, which would throw for an index beyond the dictionary.
            if (_descriptions.Count <= _randomChallenge)
            {
                return null;
            }

            return _descriptions.ElementAt(_randomChallenge).Value;
        }

        ChallengeDescription IChallengesPool.GetRandomDescriptionOfType(ChallengeTypes challengeType)
        {
            Debug.Assert(_descriptions != null);

            var filteredChallenges = _descriptions.Where(k => k.Value.ChallengeType == challengeType).ToArray();
            if (filteredChallenges.Length == 0)
            {
                return null;
            }
            
            // Int Random.Range excludes the max, so every matching description can be picked.
            var random = Random.Range(0, filteredChallenges.Length);
            
            return filteredChallenges[random].Value;
        }
    }
}
