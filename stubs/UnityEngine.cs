/*
 * Stand-in for the Unity engine (UnityEngine), written for SquadKits to run outside the game. It
 * keeps a list of live objects that the host steps frame by frame: Awake on AddComponent, then per
 * step Start once, Update, due Invoke calls and coroutine steps. Destroyed objects compare equal to
 * null. There is no screen: renderers, textures, sprites and materials only hold what is set on
 * them. Physics2D knows box colliders alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's side of the engine: the live objects and the frame step.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        private static readonly List<Pending> pending = new List<Pending>();

        /// <summary>One frame: Start where not yet run, Update, then due invokes and coroutines.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            List<MonoBehaviour> behaviours = live.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour b in behaviours.Where(b => b && b.enabled && !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
            foreach (MonoBehaviour b in behaviours.Where(b => b && b.enabled && b.started))
            {
                b.Send("Update");
            }
            List<Pending> due = pending.Where(p => p.at <= Time.time).ToList();
            pending.RemoveAll(due.Contains);
            foreach (Pending p in due.Where(p => p.owner))
            {
                p.call();
            }
        }

        internal static void Schedule(MonoBehaviour owner, float at, Action call)
        {
            pending.Add(new Pending { owner = owner, at = at, call = call });
        }

        /// <summary>Destroys every live object and sets the clock back to zero.</summary>
        public static void Reset()
        {
            foreach (GameObject g in live.ToList())
            {
                Object.Destroy(g);
            }
            pending.Clear();
            Time.time = Time.deltaTime = 0f;
        }

        private class Pending
        {
            public float at;
            public MonoBehaviour owner;
            public Action call;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public class Object
    {
        private bool destroyed;
        public string name;

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            return a ? ReferenceEquals(a, b) : !b;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object o)
        {
            return base.Equals(o);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>Removes a component, or an object with its children, at once.</summary>
        public static void Destroy(Object o)
        {
            // Unity only marks a destroyed object and removes it after the current frame's
            // updates; this stub sends OnDestroy and detaches it immediately, so it tests as null
            // for the rest of the same frame.
            if (!o)
            {
                return;
            }
            var go = o as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToList())
                {
                    Destroy(child.gameObject);
                }
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>())
                {
                    b.Send("OnDestroy");
                }
                go.components.ForEach(c => c.destroyed = true);
                Engine.live.Remove(go);
                go.transform.SetParent(null, false);
            }
            else if (o is Transform)
            {
                // Destroying a Transform here destroys its whole object, whereas Unity refuses and
                // only logs an error.
                Destroy(((Transform)o).gameObject);
                return;
            }
            else if (o is Component)
            {
                (o as MonoBehaviour)?.Send("OnDestroy");
                ((Component)o).gameObject.components.Remove((Component)o);
            }
            o.destroyed = true;
        }

        /// <summary>No scene is ever unloaded here, so every object is kept already.</summary>
        public static void DontDestroyOnLoad(Object o)
        {
        }

        /// <summary>Every live component of type T.</summary>
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            return Engine.live.SelectMany(g => g.components).OfType<T>().ToArray();
        }

        /// <summary>A new object under the parent with the original's components and their
        /// fields (not its children).</summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name);
            copy.transform.SetParent(parent, false);
            // Unlike Unity, each copied component gets Awake before its fields are copied in, and
            // skipping the Transform leaves the copy at the parent's position with unit scale
            // instead of the original's local position and scale.
            foreach (Component c in original.components.Skip(1))
            {
                Component made = copy.AddComponent(c.GetType());
                for (Type t = c.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public |
                        BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        f.SetValue(made, f.GetValue(c));
                    }
                }
            }
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        /// <summary>0 is the "Default" layer.</summary>
        public int layer;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = (Transform)AddComponent(typeof(Transform));
            Engine.live.Add(this);
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public Transform transform { get; private set; }
        public bool activeInHierarchy => this;

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            (c as MonoBehaviour)?.Send("Awake");
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>This object's component, else the nearest parent's.</summary>
        public T GetComponentInParent<T>() where T : Component
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>This object's components, then its children's, depth first in order.</summary>
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            return gameObject.components.OfType<T>()
                .Concat(transform.children.SelectMany(c => c.GetComponentsInChildren<T>())).ToArray();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get; private set; }

        public Vector3 position
        {
            // Offsets are simply summed up the chain: a parent's scale, which Unity applies to its
            // children, has no effect here.
            get { return parent != null ? parent.position + localPosition : localPosition; }
            set { localPosition = parent != null ? value - parent.position : value; }
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = world;
            }
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field, so changing it fires no OnEnable or OnDisable as Unity's property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Calls the named method of this behaviour once, delay seconds from now.</summary>
        public void Invoke(string methodName, float delay)
        {
            Engine.Schedule(this, Time.time + delay, () => Send(methodName));
        }

        /// <summary>Runs the routine up to its first yield now, then one step a frame.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            // The yielded value is ignored, so any yield, WaitForSeconds included, waits exactly
            // one Engine.Step, whereas Unity honours the yield instruction.
            if (routine.MoveNext())
            {
                Engine.Schedule(this, Time.time, () => StartCoroutine(routine));
            }
        }

        internal void Send(string method)
        {
            for (Type t = GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public |
                    BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    m.Invoke(this, null);
                    return;
                }
            }
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 up => new Vector2(0f, 1f);
        public static Vector2 down => new Vector2(0f, -1f);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : zero;

        public static float Distance(Vector2 a, Vector2 b)
        {
            return (a - b).magnitude;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public override bool Equals(object o) => o is Vector2 && this == (Vector2)o;
        public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode();
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color operator *(Color x, Color y) => new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a);

        public static Color Lerp(Color x, Color y, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t,
                x.a + (y.a - x.a) * t);
        }
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;

        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static int Min(int a, int b) => Math.Min(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Clamp01(float f) => Math.Max(0f, Math.Min(1f, f));
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        /// <summary>
        /// Unity floors the tolerance at eight times float.Epsilon, not at 1e-6 as here, so 0 and
        /// 5e-7 compare equal here but not in Unity.
        /// </summary>
        public static bool Approximately(float a, float b) => Math.Abs(a - b) < 1e-6f * Math.Max(1f, Math.Max(Math.Abs(a), Math.Abs(b)));

        /// <summary>Goes from 0 up to length and back down as t grows.</summary>
        public static float PingPong(float t, float length)
        {
            // C# % keeps the sign of t, so PingPong(-1, 3) gives -1 here, where Unity wraps t
            // first and gives 1.
            float m = t % (2f * length);
            return m <= length ? m : 2f * length - m;
        }
    }

    public enum TextureFormat
    {
        RGBA32
    }

    public enum ForceMode2D
    {
        Impulse
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Never null here: Unity returns null when no shader has the name.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        public Material(Shader shader)
        {
        }
    }

    public class Texture2D : Object
    {
        public readonly int width;
        public readonly Color[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            // Unity clamps or repeats out-of-range coordinates by the wrap mode; here they index
            // the flat array directly, so an x equal to the width lands on the next row's first
            // pixel.
            pixels[y * width + x] = color;
        }

        /// <summary>There is no graphics card to upload the pixels to.</summary>
        public void Apply()
        {
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite();
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[0];
        public bool loop;
        public bool useWorldSpace = true;
        public Color startColor;
        public Color endColor;
        public float startWidth;
        public float endWidth;

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time;
        public float startWidth;
        public float endWidth;
        public Color startColor;
        public Color endColor;
    }

    public class Collider2D : Component
    {
    }

    /// <summary>A box of the given size centred on its object.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
    }

    public static class LayerMask
    {
        /// <summary>Only the "Default" layer (0) exists here.</summary>
        public static int GetMask(params string[] layerNames)
        {
            return Array.IndexOf(layerNames, "Default") >= 0 ? 1 : 0;
        }
    }

    public static class Physics2D
    {
        /// <summary>The first live box collider on the mask's layers within radius of point.</summary>
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            foreach (BoxCollider2D box in Engine.live.SelectMany(g => g.components).OfType<BoxCollider2D>())
            {
                // Only the box's size and its object's position count; Unity also applies the
                // collider's offset and the transform's scale and rotation.
                Vector2 centre = box.transform.position;
                float dx = Math.Max(Math.Abs(point.x - centre.x) - box.size.x / 2f, 0f);
                float dy = Math.Max(Math.Abs(point.y - centre.y) - box.size.y / 2f, 0f);
                if ((layerMask & (1 << box.gameObject.layer)) != 0 && dx * dx + dy * dy <= radius * radius)
                {
                    return box;
                }
            }
            return null;
        }
    }
}
