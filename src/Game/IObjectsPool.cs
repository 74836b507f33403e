/*
 * Returns a GameObject for a PoolObjectTypes value; the enum has two members, AddResource and
 * Smile.
 */
using UnityEngine;

namespace Game
{
    public enum PoolObjectTypes
    {
        AddResource,
        Smile
    }
    public interface IObjectsPool
    {
        void Init();
        GameObject GetObject(PoolObjectTypes poolObjectType);
    }
}
