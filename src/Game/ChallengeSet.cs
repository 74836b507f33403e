/*
 * Editor asset that groups challenge descriptions into one list. A getter-only property hands out
 * the serialized list instance itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(menuName = "Assets/Create/Custom/ChallengeSet", fileName = "ChallengeSet_")]
    public class ChallengeSet : ScriptableObject
    {
        [SerializeField]
        private List<ChallengeDescription> _challenges;
        
        public List<ChallengeDescription> Challenges => _challenges;
    }
}
