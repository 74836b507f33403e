/*
 * Collects indicator targets as pairs of position and type. Init empties the list, so any target
 * added before Init is lost.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Keeps the positions the indicator arrows point at.
    /// </summary>
    public class IndicatorTargetManager : MonoBehaviour, IIndicatorTargetManager
    {
        /// <summary>
        /// The list keeps targets in the order they were added and does not reject duplicates.
        /// </summary>
        private readonly List<KeyValuePair<Vector2, IndicatorTypes>> _targets = new List<KeyValuePair<Vector2, IndicatorTypes>>();

        /// <summary>
        /// The services are not used here; this call only clears the list.
        /// </summary>
        void IIndicatorTargetManager.Init(IServices services)
        {
            _targets.Clear();
        }

        void IIndicatorTargetManager.AddTarget(Vector2 position, IndicatorTypes type)
        {
            _targets.Add(new KeyValuePair<Vector2, IndicatorTypes>(position, type));
        }
    }
}
