// Stand-in for the game engine: scene objects, components and their hierarchy, found by name and
// tag, with the plain data components (renderers, meshes, materials, sound, camera) that hold what
// the scripts set and nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string ownName;

        public virtual string name { get { return ownName; } set { ownName = value; } }

        /// <summary>A missing object is false.</summary>
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type type;

        public RequireComponent(Type type) { this.type = type; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menu) { }
    }

    public class GameObject : Object
    {
        /// <summary>Every object in creation order, and every component in the order it was added.</summary>
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Component> allComponents = new List<Component>();

        internal readonly List<Component> components = new List<Component>();
        bool ownActive = true;

        /// <summary>
        /// Any string can be set as a tag in this stub, unlike Unity, where setting a tag that is
        /// not defined in the tag manager throws.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            AddComponent(typeof(Transform));
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }

        /// <summary>An inactive object and its children run no messages and are not found.</summary>
        public bool active
        {
            get { return ownActive && (transform.parent == null || transform.parent.gameObject.active); }
            set { ownActive = value; }
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.type) == null)
                {
                    AddComponent(r.type);
                }
            }
            // Only the constructor runs when a component is added here, whereas Unity calls Awake
            // and OnEnable on a newly added script at once.
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            allComponents.Add(c);
            return c;
        }

        public Component AddComponent(string typeName) { return AddComponent(FindType(typeName)); }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public Component GetComponent(string typeName) { return GetComponent(FindType(typeName)); }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }

        static Type FindType(string typeName)
        {
            foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetTypes().FirstOrDefault(x => x.Name == typeName && typeof(Component).IsAssignableFrom(x));
                if (t != null)
                {
                    return t;
                }
            }
            // An unknown name throws here, so GetComponent by name throws too, unlike Unity, whose
            // GetComponent with a string gives null.
            throw new ArgumentException("No component type " + typeName);
        }

        /// <summary>The first active object of that name, in creation order.</summary>
        public static GameObject Find(string name) { return all.FirstOrDefault(g => g.active && g.name == name); }

        public static GameObject[] FindGameObjectsWithTag(string tag) { return all.Where(g => g.active && g.tag == tag).ToArray(); }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public Transform transform { get { return gameObject.transform; } }
        public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
        public Renderer renderer { get { return gameObject.renderer; } }
        public AudioSource audio { get { return gameObject.audio; } }
        public Camera camera { get { return gameObject.camera; } }

        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public Component GetComponent(string typeName) { return gameObject.GetComponent(typeName); }
        public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

        /// <summary>Components on this active object and its active children, depth first.</summary>
        public Component[] GetComponentsInChildren(Type type)
        {
            List<Component> found = new List<Component>();
            Collect(transform, type, found);
            return found.ToArray();
        }

        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren(typeof(T)).Cast<T>().ToArray(); }

        static void Collect(Transform t, Type type, List<Component> found)
        {
            if (!t.gameObject.active)
            {
                return;
            }
            found.AddRange(t.gameObject.components.Where(type.IsInstanceOfType));
            foreach (Transform c in t.children)
            {
                Collect(c, type, found);
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// Writes to standard output in this stub, while Unity's print sends the message to its log
        /// through Debug.Log.
        /// </summary>
        public static void print(object message) { Console.WriteLine(message); }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                // The world pose is kept.
                Vector3 p = position;
                Quaternion r = rotation;
                if (parentTransform != null)
                {
                    parentTransform.children.Remove(this);
                }
                parentTransform = value;
                if (value != null)
                {
                    value.children.Add(this);
                }
                // Only the world position and rotation are carried over here, while Unity's parent
                // setter also changes the local scale so that the world scale stays.
                position = p;
                rotation = r;
            }
        }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
            set { localPosition = parentTransform == null ? value : parentTransform.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
            set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        public Vector3 up { get { return rotation * Vector3.up; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPosition, localRotation, localScale);
                return parentTransform == null ? local : parentTransform.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        /// <summary>Moves along the object's own axes.</summary>
        public void Translate(float x, float y, float z) { position += rotation * new Vector3(x, y, z); }

        /// <summary>Turns about the object's own axes, by Euler angles in degrees.</summary>
        public void Rotate(float x, float y, float z) { rotation = rotation * Quaternion.Euler(x, y, z); }

        public void LookAt(Vector3 target)
        {
            Vector3 d = target - position;
            if (d.sqrMagnitude > 1e-10f)
            {
                rotation = Quaternion.LookRotation(d, Vector3.up);
            }
        }

        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        /// <summary>The direct child of that name.</summary>
        public Transform FindChild(string name) { return children.FirstOrDefault(c => c.name == name); }
    }

    public class Texture : Object
    {
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Mesh : Object
    {
        List<int[]> subMeshes = new List<int[]> { new int[0] };

        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];

        public int subMeshCount
        {
            get { return subMeshes.Count; }
            set
            {
                while (subMeshes.Count < value)
                {
                    subMeshes.Add(new int[0]);
                }
                subMeshes.RemoveRange(value, subMeshes.Count - value);
            }
        }

        /// <summary>All sub-meshes' triangles; setting them makes one sub-mesh.</summary>
        public int[] triangles
        {
            get { return subMeshes.SelectMany(s => s).ToArray(); }
            // No index is checked against the vertex array in this stub, unlike Unity, which
            // rejects triangles that refer to vertices that are not there.
            set { subMeshes = new List<int[]> { value }; }
        }

        public int[] GetTriangles(int subMesh) { return subMeshes[subMesh]; }
        public void SetTriangles(int[] triangles, int subMesh) { subMeshes[subMesh] = triangles; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null)
                {
                    sharedMesh = new Mesh();
                }
                // The shared mesh itself is returned here, whereas Unity's mesh getter duplicates
                // the assigned mesh and hands back that copy for this filter alone.
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];

        public Material material
        {
            get
            {
                if (sharedMaterials.Length == 0)
                {
                    sharedMaterials = new[] { new Material() };
                }
                // The shared material itself is returned here, whereas Unity's material getter
                // gives a copy made for this renderer, so changing its color would not reach other
                // renderers sharing the original.
                return sharedMaterials[0];
            }
            set { sharedMaterials = new[] { value }; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public float pitch = 1f;

        /// <summary>Nothing is played.</summary>
        public void Play() { }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }
}
