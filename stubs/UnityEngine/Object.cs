// Stand-in for the Unity engine: objects, components and nested transforms.
using System.Collections;
using System.Numerics;
using System.Reflection;
using NV = System.Numerics.Vector3;
using NQ = System.Numerics.Quaternion;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Clones the whole hierarchy with its components; a reference to an object of the
        /// original hierarchy points at its copy, any other stays. The clone has no parent.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            // Unity names the clone after the original with "(Clone)" added; this stub keeps the
            // original's name.
            var copies = new Dictionary<Object, Object>();
            foreach (var g in original.Tree())
            {
                copies[g] = (Object)g.MemberwiseClone();
                foreach (var c in g.components) copies[c] = (Object)c.MemberwiseClone();
            }
            foreach (var copy in copies.Values) Remap(copy, copies);

            var clone = (GameObject)copies[original];
            clone.transform.parent = null;
            GameObject.all.AddRange(clone.Tree());
            return clone;
        }

        static void Remap(object target, Dictionary<Object, Object> copies)
        {
            for (var type = target.GetType(); type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    var value = field.GetValue(target);
                    if (value is Object o && copies.TryGetValue(o, out var copy))
                    {
                        field.SetValue(target, copy);
                    }
                    else if (value is IList list)
                    {
                        var items = value is Array array ? (IList)array.Clone() : (IList)Activator.CreateInstance(value.GetType(), list);
                        for (int i = 0; i < items.Count; i++)
                        {
                            if (items[i] is Object item && copies.TryGetValue(item, out var itemCopy)) items[i] = itemCopy;
                        }
                        field.SetValue(target, items);
                    }
                }
            }
        }

        /// <summary>
        /// The object goes at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => PlayerLoop.destroyed.Add(obj);

        /// <summary>
        /// The components of that type on active objects, in the order the objects were made.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object => GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        /// <summary>
        /// Unity's ToString gives the name followed by the type in brackets; this stub gives the
        /// name alone.
        /// </summary>
        public override string ToString() => name;
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();

        internal List<Component> components = new List<Component>();
        internal bool destroyed;
        bool active = true;
        public Transform transform;

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            all.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Unity also calls OnEnable or OnDisable on the scripts when this changes whether they are
        /// active; this stub only sets the flag.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// A Transform, such as a RectTransform, takes the place of the one the object has.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            // Unity calls Awake at once on a script added to an active object; this stub calls
            // nothing.
            var component = new T { gameObject = this };
            if (component is Transform t)
            {
                components.Remove(transform);
                transform = t;
            }
            components.Add(component);
            return component;
        }

        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

        internal void DestroyNow()
        {
            transform.parent?.children.Remove(transform);
            foreach (var g in Tree())
            {
                g.destroyed = true;
                all.Remove(g);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform => gameObject.transform;
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(routine);
    }

    /// <summary>
    /// Keeps its pose local to its parent; the world pose follows the parent's position, rotation and scale.
    /// </summary>
    public class Transform : Component
    {
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();
        NV localPosition;
        NQ localRotation = NQ.Identity;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);

        internal Matrix4x4 World
        {
            get
            {
                var local = Matrix4x4.CreateScale(localScale.N) * Matrix4x4.CreateFromQuaternion(localRotation) * Matrix4x4.CreateTranslation(localPosition);
                return parent == null ? local : local * parent.World;
            }
        }

        Matrix4x4 ParentInverse
        {
            get
            {
                Matrix4x4.Invert(parent?.World ?? Matrix4x4.Identity, out var inverse);
                return inverse;
            }
        }

        public Vector3 position
        {
            get => new Vector3(World.Translation);
            set => localPosition = NV.Transform(value.N, ParentInverse);
        }

        public Quaternion rotation
        {
            get => new Quaternion(parent == null ? localRotation : parent.rotation.q * localRotation);
            set => localRotation = parent == null ? value.q : NQ.Inverse(parent.rotation.q) * value.q;
        }

        /// <summary>
        /// Setting it turns the object to look that way with y up; a zero vector leaves it.
        /// </summary>
        public Vector3 forward
        {
            get => rotation * new Vector3(0f, 0f, 1f);
            set
            {
                if (value.magnitude == 0f) return;
                var f = NV.Normalize(value.N);
                var r = NV.Cross(NV.UnitY, f);
                r = r.LengthSquared() < 1E-10f ? NV.UnitX : NV.Normalize(r);
                var u = NV.Cross(f, r);
                rotation = new Quaternion(NQ.CreateFromRotationMatrix(new Matrix4x4(r.X, r.Y, r.Z, 0f, u.X, u.Y, u.Z, 0f, f.X, f.Y, f.Z, 0f, 0f, 0f, 0f, 1f)));
            }
        }

        /// <summary>
        /// Keeps the world pose.
        /// </summary>
        public void SetParent(Transform p)
        {
            var world = World;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            Matrix4x4.Decompose(world * ParentInverse, out var scale, out localRotation, out localPosition);
            localScale = new Vector3(scale);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        Material own;

        /// <summary>
        /// This renderer's own material.
        /// </summary>
        public Material material => own ??= new Material();
    }

    public class Collider : Component { }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1f, 1f, 1f);
    }

    /// <summary>
    /// Looks along its own +z.
    /// </summary>
    public class Camera : Behaviour
    {
        /// <summary>
        /// Unity's main camera is an enabled one tagged MainCamera; this stub takes the first
        /// camera on an active object, whatever its tag.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();

        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;

        /// <summary>
        /// From the camera through that pixel, counted from the bottom left of the screen.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float aspect = (float)Screen.width / Screen.height;
            float x = 2f * pos.x / Screen.width - 1f, y = 2f * pos.y / Screen.height - 1f;
            var r = transform.rotation;
            if (orthographic)
                return new Ray(transform.position + r * new Vector3(x * orthographicSize * aspect, y * orthographicSize, 0f), r * new Vector3(0f, 0f, 1f));
            float h = MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            return new Ray(transform.position, (r * new Vector3(x * h * aspect, y * h, 1f)).normalized);
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest active box collider along the ray within maxDistance.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            float best = maxDistance / direction.magnitude;
            // Only box colliders are tested, unlike Unity, which tests every collider kind. Since
            // near starts at 0, a ray starting inside a box hits it, where Unity does not.
            foreach (var box in Object.FindObjectsOfType<BoxCollider>())
            {
                Matrix4x4.Invert(box.transform.World, out var inverse);
                NV o = NV.Transform(origin.N, inverse), d = NV.TransformNormal(direction.N, inverse);
                NV min = box.center.N - box.size.N / 2f, max = box.center.N + box.size.N / 2f;
                float near = 0f, far = best;
                for (int i = 0; i < 3; i++)
                {
                    if (d[i] == 0f)
                    {
                        if (o[i] < min[i] || o[i] > max[i]) far = -1f;
                        continue;
                    }
                    float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far)
                {
                    best = near;
                    hitInfo.collider = box;
                }
            }
            return hitInfo.collider != null;
        }
    }
}
