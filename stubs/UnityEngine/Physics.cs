// Stand-in for the game engine (UnityEngine), which is not here: plain colliders (axis-aligned
// boxes) with trigger messages and ray casts, a navigation agent that walks straight to its
// destination, animations whose clip lengths the host gives, and renderers that keep what is set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public Vector3 center;

        internal virtual Vector3 Size { get { return Vector3.zero; } }

        /// <summary>
        /// Bounds here are world boxes: center is added unscaled and unrotated, and rotation is
        /// ignored, where Unity scales and rotates a collider's center and shape with its
        /// transform. A CapsuleCollider or MeshCollider is tested as this box too.
        /// </summary>
        internal Vector3 Min { get { return transform.position + center - Half; } }

        internal Vector3 Max { get { return transform.position + center + Half; } }

        private Vector3 Half
        {
            get
            {
                var s = Vector3.Scale(Size, transform.lossyScale) / 2;
                return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Vector3 Size { get { return size; } }
    }

    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        public float height = 2f;

        internal override Vector3 Size { get { return new Vector3(radius * 2, height, radius * 2); } }
    }

    public class MeshCollider : Collider
    {
        /// <summary>The bounds of the mesh, which is art and not here.</summary>
        public Vector3 size = Vector3.one;

        internal override Vector3 Size { get { return size; } }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        private static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

        private static List<Collider> Colliders()
        {
            return StandIn.Engine.Live().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();
        }

        private static bool Overlap(Collider a, Collider b)
        {
            Vector3 aMin = a.Min, aMax = a.Max, bMin = b.Min, bMax = b.Max;
            return aMin.x <= bMax.x && aMax.x >= bMin.x && aMin.y <= bMax.y && aMax.y >= bMin.y && aMin.z <= bMax.z && aMax.z >= bMin.z;
        }

        // Agents walk, then two colliders whose bounds start to overlap send OnTriggerEnter to both objects.
        internal static void Step()
        {
            // Every overlapping pair on different objects gets OnTriggerEnter with no isTrigger or
            // Rigidbody needed, unlike Unity, and OnTriggerStay or OnTriggerExit is never sent.
            foreach (var agent in StandIn.Engine.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<NavMeshAgent>()).ToList())
            {
                if (agent.enabled) agent.Walk();
            }
            var colliders = Colliders();
            var now = new HashSet<Tuple<Collider, Collider>>();
            for (var i = 0; i < colliders.Count; i++)
            {
                for (var j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (a.gameObject == b.gameObject || !Overlap(a, b)) continue;
                    var pair = Tuple.Create(a, b);
                    now.Add(pair);
                    if (touching.Contains(pair)) continue;
                    a.gameObject.SendMessage("OnTriggerEnter", b);
                    b.gameObject.SendMessage("OnTriggerEnter", a);
                }
            }
            touching = now;
        }

        /// <summary>The nearest collider that the ray enters, not counting one it starts inside.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            var dir = direction.normalized;
            var best = float.MaxValue;
            foreach (var c in Colliders())
            {
                Vector3 min = c.Min, max = c.Max;
                float near = float.MinValue, far = float.MaxValue;
                var hit = Slab(origin.x, dir.x, min.x, max.x, ref near, ref far) &&
                          Slab(origin.y, dir.y, min.y, max.y, ref near, ref far) &&
                          Slab(origin.z, dir.z, min.z, max.z, ref near, ref far);
                if (hit && near >= 0 && near <= far && near < best)
                {
                    best = near;
                    hitInfo = new RaycastHit { collider = c, distance = near };
                }
            }
            return hitInfo.collider != null;
        }

        private static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
        {
            if (Math.Abs(d) < 1e-7f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            near = Math.Max(near, Math.Min(t1, t2));
            far = Math.Min(far, Math.Max(t1, t2));
            return true;
        }
    }

    /// <summary>Once given a destination, while enabled it moves its object straight toward it at speed, and stops there until given another.</summary>
    public class NavMeshAgent : Behaviour
    {
        private Vector3 target;
        private bool hasPath, arrived;
        public float speed = 3.5f;

        public Vector3 destination
        {
            get { return hasPath ? target : transform.position; }
            set { target = value; hasPath = true; arrived = false; }
        }

        /// <summary>
        /// Goes in a line at constant speed and snaps its facing to the flat direction, where
        /// Unity's agent follows a path over the baked navigation mesh with acceleration and a
        /// turning speed.
        /// </summary>
        internal void Walk()
        {
            if (!hasPath || arrived) return;
            var to = target - transform.position;
            var step = speed * Time.deltaTime;
            if (to.magnitude <= step)
            {
                transform.position = target;
                arrived = true;
                return;
            }
            transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0, to.z));
            transform.position += to.normalized * step;
        }
    }

    public sealed class AnimationState
    {
        public float length { get; internal set; }
    }

    /// <summary>Clips are art and not here: the host gives each clip's length; an unknown clip lasts 0 s.</summary>
    public class Animation : Behaviour
    {
        private Dictionary<string, float> lengths = new Dictionary<string, float>();
        private string current;
        private float endsAt;

        public void SetLength(string clip, float seconds) { lengths[clip] = seconds; }

        private float Length(string clip)
        {
            float seconds;
            return clip != null && lengths.TryGetValue(clip, out seconds) ? seconds : 0;
        }

        public bool Play() { return Play(lengths.Keys.FirstOrDefault() ?? ""); }

        /// <summary>
        /// Returns true even for a clip it has no length for, where Unity returns false when there
        /// is no such clip.
        /// </summary>
        public bool Play(string animation)
        {
            current = animation;
            endsAt = Time.time + Length(animation);
            return true;
        }

        public void Stop(string name)
        {
            if (current == name) current = null;
        }

        public bool IsPlaying(string name) { return current == name && Time.time < endsAt; }

        public bool isPlaying { get { return current != null && Time.time < endsAt; } }

        /// <summary>
        /// An unknown name gives a state of length 0, where Unity gives null.
        /// </summary>
        public AnimationState this[string name] { get { return new AnimationState { length = Length(name) }; } }
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) { parameters[name] = value; }

        public void SetFloat(string name, float value) { parameters[name] = value; }

        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }

        public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) ? (float)v : 0; }
    }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh mesh;
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
    }

    public class LineRenderer : Renderer
    {
        public bool useWorldSpace = true;
        private Vector3[] positions = new Vector3[0];

        public void SetVertexCount(int count) { Array.Resize(ref positions, count); }

        public void SetPosition(int index, Vector3 position) { positions[index] = position; }

        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public class ParticleAnimator : Component
    {
        public float sizeGrow;
    }
}
