using System;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The spot on a character or object that the input drops emoji on, drags over or taps. Its
    /// collider gives the area the input finds it in.
    /// </summary>
    public class CastReceiver : MonoBehaviour, ICastReceiver
    {
        private BoxCollider2D _collider;

        public event Action<ICastData> OnDrop;
        public event Action<ICastData> OnDrag;
        public event Action<ICastData> OnTap;

        public void Init()
        {
            _collider = GetComponent<BoxCollider2D>();
        }

        public void Drop(ICastData castData)
        {
            OnDrop?.Invoke(castData);
        }

        public void Drag(ICastData castData)
        {
            OnDrag?.Invoke(castData);
        }

        /// <summary>
        /// A tap carries no data.
        /// </summary>
        public void Tap()
        {
            OnTap?.Invoke(null);
        }

        public Vector3 Position => transform.position;

        public void SetSizeAndOffset(Vector2 offset, Vector2 size)
        {
            _collider.offset = offset;
            _collider.size = size;
        }
    }
}
