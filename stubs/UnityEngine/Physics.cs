// Part of the stand-in for the Unity engine: plain physics - colliders as boxes, CharacterController, raycasts and triggers on bounds.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>A collider is its world box (bounds): the shape's box, turned and scaled with the object.</summary>
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalExtents { get { return Vector3.zero; } }

        public Bounds bounds
        {
            get
            {
                Vector3 e = Vector3.Scale(LocalExtents, transform.lossyScale);
                Quaternion q = transform.rotation;
                Vector3 r = q * Vector3.right, u = q * Vector3.up, f = q * Vector3.forward;
                Vector3 extents = new Vector3(
                    Mathf.Abs(r.x * e.x) + Mathf.Abs(u.x * e.y) + Mathf.Abs(f.x * e.z),
                    Mathf.Abs(r.y * e.x) + Mathf.Abs(u.y * e.y) + Mathf.Abs(f.y * e.z),
                    Mathf.Abs(r.z * e.x) + Mathf.Abs(u.z * e.y) + Mathf.Abs(f.z * e.z));
                return new Bounds(transform.TransformPoint(LocalCenter), extents * 2f);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalExtents { get { return size * 0.5f; } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalExtents { get { return Vector3.one * radius; } }
    }

    /// <summary>
    /// An upright capsule. Move moves the object by the motion: a move down stops on the top of a solid collider
    /// under it, and each sideways axis in turn stops where the box meets an enabled solid collider that it did
    /// not already overlap (so the character slides along it). Characters pass one another.
    /// </summary>
    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalExtents { get { return new Vector3(radius, Mathf.Max(height * 0.5f, radius), radius); } }

        public void Move(Vector3 motion)
        {
            Bounds b = bounds;
            Collider[] own = GetComponentsInChildren<Collider>();
            Collider[] solids = Physics.Colliders().Where(c => !c.isTrigger && !(c is CharacterController) && !own.Contains(c)).ToArray();
            foreach (Collider c in motion.y < 0f ? solids : new Collider[0])
            {
                Bounds g = c.bounds;
                if (g.max.y <= b.min.y + 0.01f && g.max.y > b.min.y + motion.y
                    && g.min.x < b.max.x && g.max.x > b.min.x && g.min.z < b.max.z && g.max.z > b.min.z)
                {
                    motion.y = g.max.y - b.min.y;
                }
            }
            b.center.y += motion.y;
            for (int axis = 0; axis < 3; axis += 2)
            {
                foreach (Collider c in solids)
                {
                    Bounds g = c.bounds, moved = b;
                    moved.center[axis] += motion[axis];
                    if (Overlap(moved, g) && !Overlap(b, g))
                    {
                        motion[axis] = motion[axis] > 0f ? g.min[axis] - b.max[axis] : g.max[axis] - b.min[axis];
                    }
                }
                b.center[axis] += motion[axis];
            }
            transform.position += motion;
        }

        /// <summary>The boxes overlap by more than a touch on every axis.</summary>
        static bool Overlap(Bounds a, Bounds b)
        {
            for (int i = 0; i < 3; i++)
            {
                if (a.min[i] >= b.max[i] - 0.01f || a.max[i] <= b.min[i] + 0.01f)
                    return false;
            }
            return true;
        }
    }

    /// <summary>No simulation: a body stays where it is put.</summary>
    public class Rigidbody : Component
    {
        public void AddForce(Vector3 force) { }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        static HashSet<(Collider a, Collider b)> touching = new HashSet<(Collider a, Collider b)>();

        /// <summary>Enabled colliders on active objects.</summary>
        internal static Collider[] Colliders()
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hitInfo;
            return Raycast(origin, direction, out hitInfo, maxDistance, layerMask);
        }

        /// <summary>The nearest collider box in the mask that the ray enters within maxDistance; a box holding the origin is not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero)
                return false;

            bool found = false;
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                float distance;
                Vector3 normal;
                if (Enter(c.bounds, origin, dir, out distance, out normal) && distance <= maxDistance && (!found || distance < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { point = origin + dir * distance, normal = normal, distance = distance, collider = c };
                    found = true;
                }
            }
            return found;
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(start, end - start, (end - start).magnitude, layerMask);
        }

        /// <summary>Slab test: where the ray enters the box, and the face normal there.</summary>
        static bool Enter(Bounds box, Vector3 origin, Vector3 dir, out float enter, out Vector3 normal)
        {
            enter = float.NegativeInfinity;
            normal = Vector3.zero;
            float exit = float.PositiveInfinity;
            Vector3 min = box.min, max = box.max;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(dir[i]) < 1e-8f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i])
                        return false;
                    continue;
                }
                float t1 = (min[i] - origin[i]) / dir[i];
                float t2 = (max[i] - origin[i]) / dir[i];
                if (t1 > t2)
                {
                    float tmp = t1; t1 = t2; t2 = tmp;
                }
                if (t1 > enter)
                {
                    enter = t1;
                    normal = Vector3.zero;
                    normal[i] = dir[i] > 0f ? -1f : 1f;
                }
                exit = Mathf.Min(exit, t2);
            }
            return enter >= 0f && enter <= exit;
        }

        /// <summary>
        /// Called once a frame: a trigger and another collider whose boxes start to overlap, one of them moving
        /// with a body, both get OnTriggerEnter(the other), and OnTriggerExit(the other) when they stop. A pair
        /// whose collider is gone, disabled or inactive is dropped without a message.
        /// </summary>
        internal static void StepTriggers()
        {
            Collider[] all = Colliders();
            Bounds[] boxes = all.Select(c => c.bounds).ToArray();
            bool[] moving = all.Select(Moving).ToArray();
            HashSet<(Collider a, Collider b)> now = new HashSet<(Collider a, Collider b)>();
            List<(Collider a, Collider b)> entered = new List<(Collider a, Collider b)>();

            for (int i = 0; i < all.Length; i++)
            {
                for (int j = i + 1; j < all.Length; j++)
                {
                    if (!all[i].isTrigger && !all[j].isTrigger || !moving[i] && !moving[j] || all[i].gameObject == all[j].gameObject || !boxes[i].Intersects(boxes[j]))
                        continue;
                    (Collider a, Collider b) pair = all[i].GetInstanceID() < all[j].GetInstanceID() ? (all[i], all[j]) : (all[j], all[i]);
                    now.Add(pair);
                    if (!touching.Contains(pair))
                        entered.Add(pair);
                }
            }

            HashSet<Collider> present = new HashSet<Collider>(all);
            List<(Collider a, Collider b)> exited = touching.Where(p => !now.Contains(p) && present.Contains(p.a) && present.Contains(p.b)).ToList();
            touching = now;

            foreach ((Collider a, Collider b) pair in entered)
                Send("OnTriggerEnter", pair);
            foreach ((Collider a, Collider b) pair in exited)
                Send("OnTriggerExit", pair);
        }

        /// <summary>A collider that moves with a body: a CharacterController or a Rigidbody on its object or a parent.</summary>
        static bool Moving(Collider c)
        {
            for (Transform t = c.transform; t != null; t = t.parent)
            {
                if (t.GetComponent<CharacterController>() != null || t.GetComponent<Rigidbody>() != null)
                    return true;
            }
            return false;
        }

        static void Send(string message, (Collider a, Collider b) pair)
        {
            // The first message may destroy either collider.
            if (pair.a != null && pair.b != null)
                pair.a.gameObject.SendMessage(message, pair.b, SendMessageOptions.DontRequireReceiver);
            if (pair.a != null && pair.b != null)
                pair.b.gameObject.SendMessage(message, pair.a, SendMessageOptions.DontRequireReceiver);
        }
    }
}
