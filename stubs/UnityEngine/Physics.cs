// Stand-in for part of the Unity engine: plain physics. Rigidbodies move by their velocity;
// box and sphere colliders have world-aligned bounds; overlaps (of colliders under different
// roots) raise trigger or collision messages and push the moving rigidbody out; raycasts hit
// collider bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct LayerMask
    {
        internal static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? names[layer] : ""; }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public abstract Bounds bounds { get; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        protected Vector3 Center(Vector3 center) { return transform.position + Vector3.Scale(transform.lossyScale, center); }
        protected static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds { get { return new Bounds(Center(center), Vector3.Scale(Abs(transform.lossyScale), size)); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public override Bounds bounds
        {
            get
            {
                Vector3 s = Abs(transform.lossyScale);
                float d = 2 * radius * Math.Max(s.x, Math.Max(s.y, s.z));
                return new Bounds(Center(center), new Vector3(d, d, d));
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1, drag;
        /// <summary>
        /// useGravity defaults to false here and Move never reads it, so no body ever falls; in
        /// Unity it defaults to true and gravity acts on every body that uses it.
        /// </summary>
        public bool isKinematic, useGravity;
        Vector3 _acceleration;

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: _acceleration += force / mass; break;
                case ForceMode.Acceleration: _acceleration += force; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                case ForceMode.VelocityChange: velocity += force; break;
            }
        }
        public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.rotation * force, mode); }

        internal void Move(float dt)
        {
            velocity += _acceleration * dt;
            _acceleration = Vector3.zero;
            velocity *= Math.Max(0, 1 - drag * dt);
            transform.position += velocity * dt;
        }
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<Tuple<Collider, Collider>> _touching = new HashSet<Tuple<Collider, Collider>>();

        static IEnumerable<Collider> Colliders()
        {
            foreach (var go in Engine.objects.ToArray())
                if (go && go.activeInHierarchy)
                    foreach (var c in go._components.OfType<Collider>()) if (c.enabled) yield return c;
        }

        internal static void Simulate(float dt)
        {
            foreach (var go in Engine.objects.ToArray())
                if (go && go.activeInHierarchy)
                    foreach (var body in go._components.OfType<Rigidbody>().ToArray()) if (!body.isKinematic) body.Move(dt);

            var all = Colliders().ToArray();
            var now = new HashSet<Tuple<Collider, Collider>>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    // Pairs under one root object are skipped here, and no layer rules apply;
                    // Unity has no such same-root rule, and it skips pairs on one rigidbody and
                    // pairs its layer settings exclude.
                    if (ra == null && rb == null || ra == rb || a.transform.root == b.transform.root) continue;
                    if (!a.bounds.Intersects(b.bounds)) continue;
                    var pair = Tuple.Create(a, b);
                    now.Add(pair);
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger) PushOut(a, ra, b, rb);
                    // Only Enter and Exit messages are sent; Unity also sends OnTriggerStay and
                    // OnCollisionStay on each step while a pair keeps touching.
                    if (!_touching.Contains(pair)) Notify(a, b, trigger ? "OnTriggerEnter" : "OnCollisionEnter");
                }
            foreach (var gone in _touching.Where(p => !now.Contains(p)).ToArray())
                if (gone.Item1 && gone.Item2)
                    Notify(gone.Item1, gone.Item2, gone.Item1.isTrigger || gone.Item2.isTrigger ? "OnTriggerExit" : "OnCollisionExit");
            _touching = now;
        }

        static void Notify(Collider a, Collider b, string message)
        {
            bool collision = message.StartsWith("OnCollision");
            // Messages go only to behaviours on each collider's own object; Unity also sends them
            // to the object that holds the attached rigidbody.
            foreach (var m in a.gameObject._components.OfType<MonoBehaviour>().ToArray())
                Engine.Send(m, message, collision ? (object)new Collision { collider = b } : b);
            foreach (var m in b.gameObject._components.OfType<MonoBehaviour>().ToArray())
                Engine.Send(m, message, collision ? (object)new Collision { collider = a } : a);
        }

        /// <summary>Moves the rigidbody (or both, half each) out along the axis of least overlap.</summary>
        static void PushOut(Collider a, Rigidbody ra, Collider b, Rigidbody rb)
        {
            Bounds ba = a.bounds, bb = b.bounds;
            float[] overlap = {
                Math.Min(ba.max.x - bb.min.x, bb.max.x - ba.min.x),
                Math.Min(ba.max.y - bb.min.y, bb.max.y - ba.min.y),
                Math.Min(ba.max.z - bb.min.z, bb.max.z - ba.min.z) };
            int axis = Array.IndexOf(overlap, overlap.Min());
            Vector3 dir = Vector3.zero;
            float sign = (axis == 0 ? ba.center.x - bb.center.x : axis == 1 ? ba.center.y - bb.center.y : ba.center.z - bb.center.z) >= 0 ? 1 : -1;
            if (axis == 0) dir.x = sign; else if (axis == 1) dir.y = sign; else dir.z = sign;
            bool moveA = ra != null && !ra.isKinematic, moveB = rb != null && !rb.isKinematic;
            // Two moving bodies split the overlap evenly whatever their mass, and positions are
            // moved directly; Unity's solver takes mass into account.
            float share = moveA && moveB ? 0.5f : 1f;
            if (moveA) Stop(ra, dir * (overlap[axis] * share));
            if (moveB) Stop(rb, -dir * (overlap[axis] * share));
        }

        static void Stop(Rigidbody body, Vector3 push)
        {
            body.transform.position += push;
            Vector3 n = push.normalized;
            float into = Vector3.Dot(body.velocity, n);
            if (into < 0) body.velocity -= n * into;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = new RaycastHit();
            var ray = new Ray(origin, direction);
            bool hit = false;
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
                Bounds b = c.bounds;
                float d;
                if (b.Contains(origin) || !b.IntersectRay(ray, out d) || d > maxDistance) continue;
                if (!hit || d < hitInfo.distance)
                {
                    hit = true;
                    hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = c };
                }
            }
            return hit;
        }
    }
}
