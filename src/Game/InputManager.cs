/*
 * Turns pointer and axis input into game actions on 2D physics colliders. Each frame, Update sends
 * the scaled movement axes to OnMove subscribers and, on a left-button press, taps the chosen
 * receiver under the pointer. The drag and drop calls do the same kind of lookup for a given
 * screen position. Screen positions become world points through the camera cached by Init, and
 * Physics2D.OverlapPointAll on the configured layer finds the colliders whose ICastReceiver
 * components get the call. Init must run before any lookup, because it sets that camera and
 * activates the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

namespace Game
{
    public class InputManager : MonoBehaviour, IInputManager
    {
        /// <summary>
        /// Every lookup considers only colliders on these layers.
        /// </summary>
        [SerializeField]
        private LayerMask _castLayer;

        [SerializeField]
        private ClientSettings _clientSettings;

        private IServices _services;

        private Camera _camera;


        private const string verticalAxis = "Vertical";
        private const string horizontalAxis = "Horizontal";

        public event Action<Vector2> OnMove;

        /// <summary>
        /// A drop goes to a single receiver, the one GetNearestCastReceiver picks; nothing happens
        /// when no receiver is hit.
        /// </summary>
        void IInputManager.DropOnNearestCast(ICastData castData, Vector2 pos)
        {
            if (IsOnUI())
            {
                return;
            }

            var castReceiver = GetNearestCastReceiver(_camera.ScreenToWorldPoint(pos), _castLayer);
            castReceiver?.Drop(castData);
        }

        void IInputManager.DragOnNearestCast(ICastData castData, Vector2 pos)
        {
            if (IsOnUI())
            {
                return;
            }
            var castReceiver = GetNearestCastReceiver(_camera.ScreenToWorldPoint(pos), _castLayer);
            castReceiver?.Drag(castData);
        }

        /// <summary>
        /// Unlike DragOnNearestCast, every receiver under the point gets the drag, in the order
        /// OverlapPointAll returns them.
        /// </summary>
        void IInputManager.DragOnCast(ICastData castData, Vector2 pos)
        {
            if (IsOnUI())
            {
                return;
            }
            var receivers = GetCastReceivers(_camera.ScreenToWorldPoint(pos), _castLayer);
            for (var i = 0; i < receivers.Count; i++)
            {
                receivers[i].Drag(castData);
            }
        }

        void IInputManager.Init(IServices services)
        {
            _services = services;
            // Activation lets Update run; Camera.main is cached once here, so a later change of
            // main camera is not picked up.
            gameObject.SetActive(true);
            _camera = Camera.main;
        }

        private void TapOnNearestCast(Vector2 pos)
        {
            var castReceiver = GetNearestCastReceiver(_camera.ScreenToWorldPoint(pos), _castLayer);
            castReceiver?.Tap();
        }

        private void Update()
        {
            if (OnMove != null)
            {
                // Scaling by frame time makes the offset independent of frame rate: a full axis of
                // 1 at deltaTime 0.02 with MoveSpeed 5 gives 0.1 units this frame.
                var deltaTime = Time.deltaTime * _clientSettings.MoveSpeed;
                var h = CrossPlatformInputManager.GetAxis(horizontalAxis) * deltaTime;
                var v = CrossPlatformInputManager.GetAxis(verticalAxis) * deltaTime;

                OnMove.Invoke(new Vector2(h, v));
            }

            // Taps come straight from the mouse, without the IsOnUI check that the drag and drop
            // calls make.
            if (Input.GetMouseButtonDown(0))
            {
                TapOnNearestCast(Input.mousePosition);
            }
        }


        private List<ICastReceiver> GetCastReceivers(Vector3 screenPoint, LayerMask castLayer)
        {
            // The world point's z is dropped when it is passed as a 2D point.
            var hits = Physics2D.OverlapPointAll(screenPoint, castLayer);
            var receivers = new List<ICastReceiver>();
            foreach (var hit in hits)
            {
                var castReceiver = hit.GetComponent<ICastReceiver>();
                if (castReceiver == null)
                {
                    continue;
                }

                receivers.Add(castReceiver);
            }

            return receivers;
        }

        /// <summary>
        /// Picks the hit receiver with the smallest Position.y: with receivers at y 3 and y -1, the
        /// one at -1 wins. On equal y the first one found is kept, because the comparison is
        /// strict. Returns null when nothing with an ICastReceiver is hit.
        /// </summary>
        private ICastReceiver GetNearestCastReceiver(Vector3 screenPoint, LayerMask castLayer)
        {
            var hits = Physics2D.OverlapPointAll(screenPoint, castLayer);
            ICastReceiver nearestReceiver = null;
            foreach (var hit in hits)
            {
                var castReceiver = hit.GetComponent<ICastReceiver>();
                if (castReceiver == null)
                {
                    continue;
                }

                if (nearestReceiver == null)
                {
                    nearestReceiver = castReceiver;
                }
                else if (castReceiver.Position.y < nearestReceiver.Position.y)
                {
                    nearestReceiver = castReceiver;
                }
            }

            return nearestReceiver;
        }

        private bool IsOnUI()
        {
            return false;
        }
    }
}
