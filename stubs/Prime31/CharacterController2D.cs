// Stand-in for Prime31's CharacterController2D: move() moves the transform by the step. There are no
// colliders to stop it (the physics stand-in has nothing to hit).
using UnityEngine;

namespace Prime31
{
    public class CharacterController2D : MonoBehaviour
    {
        public void move(Vector3 deltaMovement)
        {
            transform.Translate(deltaMovement, Space.World);
        }
    }
}
