/*
 * Indicator targets are added as a Vector2 position with an IndicatorTypes value; the enum has one
 * member, Default.
 */
using UnityEngine;

namespace Game
{
    public enum IndicatorTypes
    {
        Default
    }
    public interface IIndicatorTargetManager
    {
        void Init(IServices services);
        void AddTarget(Vector2 position, IndicatorTypes type);
    }
}
