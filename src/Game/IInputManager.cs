/*
 * Input handling that raises OnMove with a Vector2 and offers three cast calls, each taking cast
 * data and a position: drop on the nearest, drag on the nearest, and drag on the cast itself.
 */
using System;
using UnityEngine;

namespace Game
{
    public interface IInputManager
    {
        void Init(IServices services);
        event Action<Vector2> OnMove;
        void DropOnNearestCast(ICastData castData, Vector2 position);
        void DragOnNearestCast(ICastData castData, Vector2 position);
        void DragOnCast(ICastData castData, Vector2 position);
    }
}
