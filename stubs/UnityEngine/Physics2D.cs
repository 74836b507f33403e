// Stand-in for Unity's 2D physics: colliders and bodies keep their settings; nothing is simulated, so
// queries hit nothing and no trigger messages are sent.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 offset { get; set; }

        public Vector2 size { get; set; } = Vector2.one;
    }

    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public class Rigidbody2D : Component
    {
        public bool simulated { get; set; } = true;

        public RigidbodyType2D bodyType { get; set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask) => new Collider2D[0];

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => default;

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) => default;
    }
}
