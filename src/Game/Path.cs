/*
 * Waypoint path over a serialized array of transforms, giving node count, node positions, the
 * nearest node and a random node.
 */
using UnityEngine;

namespace Game
{
    public class Path : MonoBehaviour, IPath
    {
        [SerializeField]
        private Transform[] _nodes;
        int IPath.NodesCount => _nodes.Length;

        Vector3 IPath.GetVectorToNode(Vector3 position, int nodeId) =>
            (Vector2) _nodes[nodeId].position - new Vector2(position.x, position.y);

        int IPath.GetNearestNode(Vector3 position)
        {
            int nearest = 0;
            float minDist = float.MaxValue;
            for (int i = 0; i < _nodes.Length; i++)
            {
                float dist = (_nodes[i].position - position).magnitude;
                // Uses full 3D distance; the strict comparison keeps the first of equally near
                // nodes, and an empty array returns 0.
                if (dist < minDist)
                {
                    nearest = i;
                    minDist = dist;
                }
            }

            return nearest;
        }

        Vector3 IPath.GetNodePosition(int nodeId) => _nodes[nodeId].position;

        Vector3 IPath.GetRandomNodePosition()
        {
            System.Random rnd = new System.Random();
            return _nodes[rnd.Next(_nodes.Length)].position;
        }
    }
}
