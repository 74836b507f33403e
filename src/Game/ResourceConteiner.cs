/*
 * A serializable struct pairing a store item container with a count.
 */
using UnityEngine;

namespace Game
{
    [System.Serializable]
    public struct ResourceConteiner
    {
        public IStoreItemContainer item;
        public int count;
    }
}
