/*
 * An updatable level object with a unique id, a pivot transform for smiles, smile receipt and an
 * IsUpdatable flag.
 */
using UnityEngine;

namespace Game
{
    public interface ILevelObject : IUpdatable
    {
        void Init(IServices services);
        int GetUniqueId { get; }
        Transform GetSmilePivot { get; }
        void ReceiveSmile(int smileId);
        bool IsUpdatable { get; }
    }
}
