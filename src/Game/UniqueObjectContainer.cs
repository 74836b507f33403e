/*
 * Empty serializable container type for IUnique items, built on IUnifiedContainer.
 */
using UnityEngine.Events;

namespace Game
{
    [System.Serializable]
    public class UniqueObjectContainer : IUnifiedContainer<IUnique>
    {
    }
}
