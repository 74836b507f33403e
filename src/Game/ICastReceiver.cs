using System;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// A spot that takes what the input casts on it and tells its listeners.
    /// </summary>
    public interface ICastReceiver
    {
        void Init();
        event Action<ICastData> OnDrop;
        event Action<ICastData> OnDrag;
        event Action<ICastData> OnTap;
        void Drop(ICastData castData);
        void Drag(ICastData castData);
        void Tap();
        Vector3 Position { get; }
        void SetSizeAndOffset(Vector2 offset, Vector2 size);
    }
}
