/*
 * Level data asset for a teleport, exposing its inherited unique id as Id.
 */
using System;
using UnityEngine;

namespace Game
{
    [Serializable]
    [CreateAssetMenu(menuName = "Level/Teleport", fileName = "Teleport Data")]
    public class TeleportDescription : UniqueObject
    {
        public int Id => uniqueId;
    }
}
