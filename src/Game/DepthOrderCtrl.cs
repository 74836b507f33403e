/*
 * Each frame sets this object's local z to the pivot's world y plus an offset, so its depth
 * follows vertical position. Init must run before Start or Stop, because it creates the coroutine
 * those two use.
 */
using System.Collections;
using UnityEngine;

namespace Game
{
    public class DepthOrderCtrl : MonoBehaviour, IDepthOrderCtrl
    {
        [SerializeField] private Transform _pivot;

        private Transform _transformChange;
        private IEnumerator _updateProcess;
        private float _offset;

        void IDepthOrderCtrl.Init()
        {
            _transformChange = transform;
            _updateProcess = UpdateDepth();
        }

        void IDepthOrderCtrl.Start()
        {
            StartCoroutine(_updateProcess);
        }

        void IDepthOrderCtrl.Stop()
        {
            StopCoroutine(_updateProcess);
        }

        private IEnumerator UpdateDepth()
        {
            while (true)
            {
                yield return null;
                var localPosition = _transformChange.localPosition;
                _transformChange.localPosition = new Vector3(localPosition.x,
                    localPosition.y, _pivot.position.y + _offset);
            }
        }
    }
}
