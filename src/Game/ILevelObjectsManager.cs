/*
 * Level objects are looked up by id and given smiles, and an event with two int arguments
 * announces each smile.
 */
using System;
namespace Game
{
    public interface ILevelObjectsManager
    {
        void Init(IServices services);
        ILevelObject GetLevelObject(int objectId);
        event Action<int, int> OnReceiveSmile;
        void ReceiveSmile(int smileId, int objectId);
    }
}
