/*
 * At start, sets local z to the pivot's world y and keeps x and y, e.g. a pivot at y 2.5 gives
 * local z 2.5.
 */
using UnityEngine;

namespace Game
{
    public class SetDepthOnStart : MonoBehaviour
    {
        [SerializeField]
        private Transform _pivot;
        
        private void Start()
        {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, _pivot.position.y);
        }
    }
}
