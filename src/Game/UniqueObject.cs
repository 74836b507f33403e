/*
 * ScriptableObject carrying an integer id marked with UniqueIdentifier, returned through IUnique.
 */
using UnityEngine;

namespace Game
{
    [CreateAssetMenu(menuName = "Custom/UniqueObjectAsset", fileName = "UniqueObject_")]
    public class UniqueObject : ScriptableObject, IUnique
    {
        [UniqueIdentifier]
        public int uniqueId;
        int IUnique.GetUniqueId => uniqueId;
    }
}
