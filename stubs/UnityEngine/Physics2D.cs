// Stand-in for Unity's 2D physics: no forces are simulated, but box colliders have their area, so
// point and ray queries find them, and each frame trigger contacts send OnTriggerEnter2D/OnTriggerExit2D
// (a pair counts when one of the two is a trigger and one has a simulated Rigidbody2D, as in Unity).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        /// <summary>
        /// The base collider has no area, so a type that does not override this is never found by
        /// point, ray or trigger checks, whereas every shaped collider in Unity has one.
        /// </summary>
        internal virtual bool TryGetArea(out Vector2 min, out Vector2 max)
        {
            min = max = default;
            return false;
        }

        public bool OverlapPoint(Vector2 point) => TryGetArea(out Vector2 min, out Vector2 max)
            && point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        /// <summary>
        /// The box stays axis-aligned and is built only from position and lossyScale, so rotation
        /// is ignored, unlike Unity, which turns the box with the transform. For example, size
        /// (2,1), offset (1,0) and scale (2,2) at the origin give (0,-1) to (4,1).
        /// </summary>
        internal override bool TryGetArea(out Vector2 min, out Vector2 max)
        {
            Vector3 scale = transform.lossyScale;
            Vector2 center = (Vector2)transform.position + new Vector2(offset.x * scale.x, offset.y * scale.y);
            Vector2 half = new Vector2(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y)) / 2f;
            min = center - half;
            max = center + half;
            return true;
        }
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

    /// <summary>
    /// Only the collider is set here, while Unity's hit also reports point, normal, distance and
    /// fraction.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        private static readonly HashSet<(Collider2D, Collider2D)> _contacts = new HashSet<(Collider2D, Collider2D)>();

        private static IEnumerable<Collider2D> Active(int layerMask) => World.AllComponents().OfType<Collider2D>()
            .Where(c => !c._destroyed && c.isActiveAndEnabled && (layerMask & (1 << c.gameObject.layer)) != 0);

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask) => Active(layerMask).Where(c => c.OverlapPoint(point)).ToArray();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            var best = new RaycastHit2D();
            float bestT = float.PositiveInfinity;
            foreach (Collider2D c in Active(layerMask))
            {
                if (!c.TryGetArea(out Vector2 min, out Vector2 max) || !Slab(origin.x, dir.x, min.x, max.x, out float x0, out float x1) || !Slab(origin.y, dir.y, min.y, max.y, out float y0, out float y1))
                    continue;
                float enter = Math.Max(Math.Max(x0, y0), 0f), exit = Math.Min(x1, y1);
                if (enter > exit || enter > distance || enter >= bestT)
                    continue;
                bestT = enter;
                best = new RaycastHit2D { collider = c };
            }
            return best;
        }

        private static bool Slab(float origin, float dir, float min, float max, out float t0, out float t1)
        {
            if (Math.Abs(dir) < 1e-8f)
            {
                t0 = float.NegativeInfinity;
                t1 = float.PositiveInfinity;
                return origin >= min && origin <= max;
            }
            float a = (min - origin) / dir, b = (max - origin) / dir;
            t0 = Math.Min(a, b);
            t1 = Math.Max(a, b);
            return true;
        }

        private static bool HasBody(Collider2D c)
        {
            Rigidbody2D body = c.attachedRigidbody;
            return body != null && body.simulated;
        }

        /// <summary>One physics step: finds the trigger contacts that began or ended since the last frame and tells both sides.</summary>
        internal static void Step()
        {
            // Every pair is tested whatever its layers, so Unity's layer collision matrix is not
            // applied.
            List<Collider2D> colliders = Active(-1).Where(c => c.TryGetArea(out _, out _)).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !(HasBody(a) || HasBody(b)))
                        continue;
                    a.TryGetArea(out Vector2 amin, out Vector2 amax);
                    b.TryGetArea(out Vector2 bmin, out Vector2 bmax);
                    if (amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y)
                        now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            }
            foreach ((Collider2D a, Collider2D b) in _contacts.Where(p => !now.Contains(p)).ToList())
            {
                _contacts.Remove((a, b));
                Send(a, b, "OnTriggerExit2D");
                Send(b, a, "OnTriggerExit2D");
            }
            foreach ((Collider2D a, Collider2D b) in now.Where(p => !_contacts.Contains(p)).ToList())
            {
                _contacts.Add((a, b));
                Send(a, b, "OnTriggerEnter2D");
                Send(b, a, "OnTriggerEnter2D");
            }
        }

        // Unity sends trigger messages to every script on the collider's object, enabled or not.
        private static void Send(Collider2D to, Collider2D other, string message)
        {
            if (to._destroyed || to.gameObject == null || !to.gameObject.activeInHierarchy)
                return;
            foreach (MonoBehaviour mb in to.gameObject.GetComponents<MonoBehaviour>())
                if (mb._awoken)
                    Lifecycle.CallWithArg(mb, message, other);
        }
    }
}
