/*
 * Level data asset pairing a placement name string with the inherited unique id, exposed as Id.
 */
using System;
using UnityEngine;

namespace Game
{
    [Serializable]
    [CreateAssetMenu(menuName = "Level/RewardVideo", fileName = "RewardVideo Data")]
    public class RewardVideoDescription : UniqueObject
    {
        public string PlacementName;
        public int Id => uniqueId;
    }
}
