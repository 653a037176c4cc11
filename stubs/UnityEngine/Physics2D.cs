// Stand-in for UnityEngine's 2D physics as the scripts use it: circle and box colliders, trigger
// enter/exit messages from overlaps, a layer collision matrix and Raycast.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        /// <summary>
        /// Colliders default to triggers in this stub, unlike Unity, where isTrigger starts false.
        /// </summary>
        public bool isTrigger { get; set; } = true;
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
        internal Vector2 Center { get { return transform.TransformPoint(offset); } }
        internal virtual float Reach { get { return 0; } }
        internal virtual bool Overlaps(Collider2D other) { return false; }
        internal virtual bool Contains(Vector2 p) { return false; }
        internal override void OnHierarchyChanged() { }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        internal override float Reach { get { return WorldRadius; } }
        internal override bool Contains(Vector2 p) { return (p - Center).sqrMagnitude <= WorldRadius * WorldRadius; }
        internal override bool Overlaps(Collider2D other)
        {
            if (other is CircleCollider2D c)
            {
                float r = WorldRadius + c.WorldRadius;
                return (Center - c.Center).sqrMagnitude <= r * r;
            }
            return other is BoxCollider2D b && b.TouchesCircle(Center, WorldRadius);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        internal Vector2 Half { get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2); } }
        internal override float Reach { get { return Half.magnitude; } }
        Vector2 Local(Vector2 p) { return Quaternion.Inverse(transform.rotation) * (Vector3)(p - Center); }
        internal override bool Contains(Vector2 p) { Vector2 l = Local(p), h = Half; return Math.Abs(l.x) <= h.x && Math.Abs(l.y) <= h.y; }

        internal bool TouchesCircle(Vector2 center, float r)
        {
            Vector2 l = Local(center), h = Half;
            var closest = new Vector2(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y));
            return (l - closest).sqrMagnitude <= r * r;
        }

        Vector2[] Corners()
        {
            Vector2 h = Half;
            Quaternion q = transform.rotation;
            Vector2 c = Center;
            return new Vector2[] {
                c + (Vector2)(q * new Vector3(h.x, h.y)), c + (Vector2)(q * new Vector3(-h.x, h.y)),
                c + (Vector2)(q * new Vector3(-h.x, -h.y)), c + (Vector2)(q * new Vector3(h.x, -h.y)) };
        }

        internal override bool Overlaps(Collider2D other)
        {
            if (other is CircleCollider2D c) return TouchesCircle(c.Center, c.WorldRadius);
            if (!(other is BoxCollider2D b)) return false;
            Vector2[] a = Corners(), o = b.Corners();
            foreach (var axisSource in new[] { a, o })
                for (int i = 0; i < 2; i++)
                {
                    Vector2 edge = axisSource[i + 1] - axisSource[i];
                    var axis = new Vector2(-edge.y, edge.x);
                    float aMin = float.MaxValue, aMax = float.MinValue, oMin = float.MaxValue, oMax = float.MinValue;
                    foreach (var p in a) { float d = Vector2.Dot(p, axis); aMin = Math.Min(aMin, d); aMax = Math.Max(aMax, d); }
                    foreach (var p in o) { float d = Vector2.Dot(p, axis); oMin = Math.Min(oMin, d); oMax = Math.Max(oMax, d); }
                    if (aMax < oMin || oMax < aMin) return false;
                }
            return true;
        }
    }

    /// <summary>
    /// Gravity scale and kinematic flag are only stored; nothing moves bodies here, unlike Unity's
    /// physics step.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }
    }

    public static class Physics2D
    {
        static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { ignored.Add((layer1, layer2)); ignored.Add((layer2, layer1)); }
            else { ignored.Remove((layer1, layer2)); ignored.Remove((layer2, layer1)); }
        }

        static List<Collider2D> Live()
        {
            var list = new List<Collider2D>();
            foreach (var go in EngineLoop.objects)
                if (!go.isAsset && go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (c is Collider2D col && col.enabled && !col.destroyed) list.Add(col);
            return list;
        }

        // Finds the overlapping pairs, then sends OnTriggerEnter2D for new ones and
        // OnTriggerExit2D for those that ended.
        internal static void Simulate()
        {
            var live = Live();
            live.Sort((a, b) => (a.Center.x - a.Reach).CompareTo(b.Center.x - b.Reach));
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
            {
                Collider2D a = live[i];
                float right = a.Center.x + a.Reach;
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D b = live[j];
                    if (b.Center.x - b.Reach > right) break;
                    // A pair needs only one trigger here; Unity also needs at least one of the two
                    // to have a Rigidbody2D before it sends trigger messages.
                    if (!(a.isTrigger || b.isTrigger) || a.go == b.go) continue;
                    if (ignored.Contains((a.go.layer, b.go.layer))) continue;
                    if (a.Overlaps(b)) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            }
            var ended = new List<(Collider2D, Collider2D)>();
            foreach (var pair in touching) if (!now.Contains(pair)) ended.Add(pair);
            foreach (var pair in ended)
            {
                touching.Remove(pair);
                Notify(pair.Item1, pair.Item2, "OnTriggerExit2D");
            }
            // Only enter and exit are sent; Unity also sends OnTriggerStay2D for each pair still
            // touching, and collision messages for non-trigger pairs.
            foreach (var pair in now)
            {
                if (touching.Add(pair)) Notify(pair.Item1, pair.Item2, "OnTriggerEnter2D");
            }
        }

        static void Notify(Collider2D a, Collider2D b, string message)
        {
            Send(a, b, message);
            Send(b, a, message);
        }

        static void Send(Collider2D self, Collider2D other, string message)
        {
            if (self.destroyed || other.destroyed) return;
            var targets = new List<GameObject> { self.go };
            Rigidbody2D body = self.attachedRigidbody;
            if (body != null && body.go != self.go) targets.Add(body.go);
            foreach (var go in targets)
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed && mb.go.activeInHierarchy) Messages.Send(mb, message, other);
        }

        internal static void Forget(GameObject go)
        {
            touching.RemoveWhere(p => p.Item1.go == go || p.Item2.go == go);
        }

        internal static void Reset()
        {
            touching.Clear();
            ignored.Clear();
        }

        /// <summary>
        /// The ray is walked in 0.05 steps, so the hit point and distance can lie up to a step
        /// inside the collider. Unity returns the exact entry point, with a normal and fraction,
        /// which stay unset here.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D();
            float bestDistance = float.MaxValue;
            Vector2 dir = direction.normalized;
            float step = 0.05f;
            foreach (var c in Live())
            {
                if ((layerMask & (1 << c.go.layer)) == 0) continue;
                Vector2 toCenter = c.Center - origin;
                float along = Vector2.Dot(toCenter, dir);
                float reach = c.Reach;
                if (along + reach < 0 || along - reach > distance) continue;
                if ((toCenter - dir * along).sqrMagnitude > reach * reach) continue;
                for (float t = Math.Max(0, along - reach); t <= Math.Min(distance, along + reach) + step; t += step)
                {
                    Vector2 p = origin + dir * Math.Min(t, distance);
                    if (c.Contains(p))
                    {
                        if (t < bestDistance) { bestDistance = t; best = new RaycastHit2D { collider = c, point = p, distance = t }; }
                        break;
                    }
                }
            }
            return best;
        }
    }
}
