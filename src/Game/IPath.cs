/*
 * A path of nodes addressed by int id, with a node count, nearest-node search, node positions, a
 * random node position and the vector from a position to a node.
 */
using UnityEngine;

namespace Game
{
    public interface IPath
    {
        int NodesCount { get; }
        Vector3 GetVectorToNode(Vector3 position, int nodeId);
        int GetNearestNode(Vector3 position);
        Vector3 GetNodePosition(int nodeId);
        Vector3 GetRandomNodePosition();
    }
}
