// Stand-in for the Unity engine's built-in components: camera, renderers, animator, audio and 2D physics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An orthographic camera looking down z; conversions use the fixed Screen size.</summary>
    public class Camera : Behaviour
    {
        static readonly List<Camera> all = new List<Camera>();
        public float orthographicSize { get; set; } = 5f;
        public Camera() { all.Add(this); }

        public static Camera main
        {
            get
            {
                all.RemoveAll(c => c.destroyed);
                Camera any = null;
                foreach (Camera c in all)
                    if (c.isActiveAndEnabled)
                    {
                        // Falls back to any active camera when none is tagged MainCamera, unlike
                        // Unity, where Camera.main is null in that case.
                        if (c.tag == "MainCamera") return c;
                        any = any ?? c;
                    }
                return any;
            }
        }

        float halfWidth => orthographicSize * Screen.width / Screen.height;

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (v.x * 2 - 1) * halfWidth, p.y + (v.y * 2 - 1) * orthographicSize, p.z + v.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 p = transform.position;
            return new Vector3(((w.x - p.x) / halfWidth + 1) / 2, ((w.y - p.y) / orthographicSize + 1) / 2, w.z - p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 v = WorldToViewportPoint(w);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) =>
            ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
    }

    public class Sprite : Object
    {
        /// <summary>Size in world units (blank art: one unit square unless the scene says otherwise).</summary>
        public Vector2 size = Vector2.one;
        public Sprite(string name) { this.name = name; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Bounds bounds
        {
            get
            {
                Vector2 s = sprite == null ? Vector2.zero : sprite.size;
                Vector3 l = transform.lossyScale;
                // The box is centred on the transform position and ignores rotation, unlike Unity,
                // whose bounds follow the sprite's pivot and enclose the rotated sprite.
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x * l.x), Math.Abs(s.y * l.y), 0));
            }
        }
    }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> points = new List<Vector3>();
        public float startWidth { get; set; } = 1f;
        /// <summary>
        /// The end width is ignored here, unlike Unity, where SetWidth sets both ends.
        /// </summary>
        public void SetWidth(float start, float end) { startWidth = start; }
        public void SetPosition(int index, Vector3 position)
        {
            while (points.Count <= index) points.Add(Vector3.zero);
            points[index] = position;
        }
        public Vector3 GetPosition(int index) => index < points.Count ? points[index] : Vector3.zero;
    }

    public class TrailRenderer : Renderer
    {
        /// <summary>
        /// Does nothing here, unlike Unity, where it removes the trail's points.
        /// </summary>
        public void Clear() { }
    }

    /// <summary>Keeps the parameters the game sets. The clips' animation events are what the scene declares with
    /// AddEvent: a message sent to the object's scripts the clip's length after its trigger (or, with no trigger,
    /// after the object is enabled).</summary>
    public class Animator : MonoBehaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly List<(string trigger, string message, float length)> clips = new List<(string, string, float)>();
        readonly List<(float at, string message)> pending = new List<(float, string)>();
        public readonly List<string> triggers = new List<string>();

        public void AddEvent(string trigger, string message, float length) { clips.Add((trigger, message, length)); }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            Play(name);
        }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;

        void Play(string trigger)
        {
            foreach (var clip in clips)
                if (clip.trigger == trigger) pending.Add((Time.time + clip.length, clip.message));
        }

        void OnEnable() { Play(null); }
        void OnDisable() { pending.Clear(); }

        void Update()
        {
            foreach (var p in pending.ToArray())
            {
                if (p.at > Time.time + 1e-4f || !pending.Remove(p)) continue;
                foreach (Component c in gameObject.components.ToArray())
                    if (c != this && c is MonoBehaviour mb) Engine.Send(mb, p.message);
            }
        }
    }

    public class AudioSource : Behaviour
    {
        public string clip;
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// No sound plays, and isPlaying stays true until Stop, unlike Unity, where it turns false
        /// when a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
        internal Vector2 center
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
            }
        }
        internal abstract bool Contains(Vector2 p);
        internal abstract bool Overlaps(Collider2D other);
        internal Vector2 Closest(Vector2 p, Vector2 half)
        {
            Vector2 c = center;
            return new Vector2(Math.Clamp(p.x, c.x - half.x, c.x + half.x), Math.Clamp(p.y, c.y - half.y, c.y + half.y));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal Vector2 half
        {
            get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2); }
        }
        internal override bool Contains(Vector2 p)
        {
            Vector2 c = center, h = half;
            // Rotation is ignored in this box test, unlike Unity, where a rotated box collider
            // turns with its transform.
            return Math.Abs(p.x - c.x) <= h.x && Math.Abs(p.y - c.y) <= h.y;
        }
        internal override bool Overlaps(Collider2D other)
        {
            if (other is CircleCollider2D circle) return circle.Overlaps(this);
            var b = (BoxCollider2D)other;
            Vector2 d = center - b.center, h1 = half, h2 = b.half;
            return Math.Abs(d.x) <= h1.x + h2.x && Math.Abs(d.y) <= h1.y + h2.y;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal float worldRadius
        {
            get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); }
        }
        internal override bool Contains(Vector2 p) => Vector2.Distance(p, center) <= worldRadius;
        internal override bool Overlaps(Collider2D other)
        {
            if (other is CircleCollider2D c) return Vector2.Distance(center, c.center) <= worldRadius + c.worldRadius;
            var b = (BoxCollider2D)other;
            return Vector2.Distance(center, b.Closest(center, b.half)) <= worldRadius;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    /// <summary>Trigger overlaps between enabled colliders on active objects, checked every frame.</summary>
    public static class Physics2D
    {
        sealed class PairComparer : IEqualityComparer<(Collider2D, Collider2D)>
        {
            public bool Equals((Collider2D, Collider2D) a, (Collider2D, Collider2D) b) =>
                ReferenceEquals(a.Item1, b.Item1) && ReferenceEquals(a.Item2, b.Item2);
            public int GetHashCode((Collider2D, Collider2D) p) =>
                HashCode.Combine(System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(p.Item1),
                    System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(p.Item2));
        }

        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>(new PairComparer());

        internal static void Clear() { touching.Clear(); }

        internal static void Step()
        {
            // Every overlapping pair gets trigger messages here, even with no trigger flag or
            // Rigidbody2D, unlike Unity, which needs both.
            var live = Engine.colliders.FindAll(c => c.isActiveAndEnabled);
            var now = new HashSet<(Collider2D, Collider2D)>(new PairComparer());
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                    if (live[i].gameObject != live[j].gameObject && live[i].Overlaps(live[j]))
                        now.Add((live[i], live[j]));
            var before = touching;
            touching = now;
            foreach (var p in now)
                if (!before.Contains(p)) Notify(p, "OnTriggerEnter2D");
            foreach (var p in before)
                if (!now.Contains(p)) Notify(p, "OnTriggerExit2D");
        }

        static void Notify((Collider2D a, Collider2D b) p, string message)
        {
            Send(p.a, p.b, message);
            Send(p.b, p.a, message);
        }

        static void Send(Collider2D to, Collider2D other, string message)
        {
            if (to.destroyed) return;
            foreach (Component c in to.gameObject.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Engine.Send(mb, message, other);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            // Direction and distance are ignored: the hit is the first listed collider containing
            // origin, unlike Unity, which casts along the ray up to distance.
            foreach (Collider2D c in Engine.colliders)
                if (c.isActiveAndEnabled && c.Contains(origin)) return new RaycastHit2D { collider = c };
            return new RaycastHit2D();
        }
    }
}
