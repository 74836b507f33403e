using UnityEngine;

namespace Game
{
    /// <summary>
    /// Picks where a teleport without a set target lands: one of the zone's spawn points.
    /// </summary>
    public class TeleportManager : MonoBehaviour, ITeleportManager
    {
        private IClientManager _clientManager;

        void ITeleportManager.Init(IServices services)
        {
            _clientManager = services.GetService<IClientManager>();
        }

        Vector3 ITeleportManager.GetRandomPointInScene()
        {
            return _clientManager.GetRandowmSpawnPoint;
        }
    }
}
