/*
 * A random point in the scene after Init.
 */
using UnityEngine;

namespace Game
{
    public interface ITeleportManager
    {
        void Init(IServices services);
        Vector3 GetRandomPointInScene();
    }
}
