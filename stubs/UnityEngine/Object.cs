// Stand-in for UnityEngine's object model: Object, GameObject, Component, Transform, RectTransform and
// MonoBehaviour, the scene tree, lifecycle messages, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        private string m_Name;

        public virtual string name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        // A destroyed object compares equal to null and converts to false, as in Unity.
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = !Alive(x);
            bool yNull = !Alive(y);
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return Alive(exists);
        }

        internal static bool Alive(Object o)
        {
            return o is not null && !o.m_Destroyed;
        }

        // Deferred to the end of the current frame (EngineLoop.Step).
        public static void Destroy(Object obj)
        {
            if (Alive(obj))
            {
                Scene.pendingDestroy.Add(obj);
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Scene.Instantiate(original);
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Scene.All())
            {
                Component c = go.GetComponent(type);
                if (c is not null)
                {
                    return c;
                }
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_Active = true;
        // Set on the root of a hierarchy that is not in the scene (a prefab template or a clone being built).
        internal bool m_Template;

        public GameObject(string name) : this(name, false, false)
        {
        }

        internal GameObject(string name, bool rect, bool template)
        {
            this.name = name;
            m_Template = template;
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            if (!template)
            {
                Scene.roots.Add(this);
            }
        }

        public Transform transform { get; private set; }

        public bool activeSelf
        {
            get { return m_Active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; ; t = t.m_Parent)
                {
                    if (!t.gameObject.m_Active)
                    {
                        return false;
                    }
                    if (t.m_Parent is null)
                    {
                        return !t.gameObject.m_Template && !t.gameObject.m_Destroyed;
                    }
                }
            }
        }

        // A path from a scene root ("a/b/c"), through active objects only.
        public static GameObject Find(string name)
        {
            // A name with no slash only matches a root object here, unlike Unity, where such a
            // name is found at any depth of the hierarchy.
            string[] parts = name.Split('/');
            foreach (GameObject root in Scene.roots)
            {
                if (root.m_Active && root.name == parts[0])
                {
                    Transform found = root.transform.FindPath(parts, 1, true);
                    if (found is not null)
                    {
                        return found.gameObject;
                    }
                }
            }
            return null;
        }

        public void SetActive(bool value)
        {
            if (m_Active != value)
            {
                m_Active = value;
                Scene.Refresh(this);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && transform is not RectTransform)
                {
                    ReplaceTransform();
                }
                return transform;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Scene.Wake(c);
            return c;
        }

        private void ReplaceTransform()
        {
            Transform old = transform;
            RectTransform rect = new RectTransform { gameObject = this, localPosition = old.localPosition, localScale = old.localScale };
            rect.m_Parent = old.m_Parent;
            if (old.m_Parent is not null)
            {
                old.m_Parent.children[old.m_Parent.children.IndexOf(old)] = rect;
            }
            foreach (Transform child in old.children)
            {
                child.m_Parent = rect;
                rect.children.Add(child);
            }
            components[0] = rect;
            transform = rect;
            old.m_Destroyed = true;
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                CollectInChildren(found, includeInactive);
            }
            return found.ToArray();
        }

        private void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            foreach (Transform child in transform.children)
            {
                if (includeInactive || child.gameObject.m_Active)
                {
                    child.gameObject.CollectInChildren(found, includeInactive);
                }
            }
        }

        // Calls the method (any visibility, one parameter or none) on every component that has it.
        public void SendMessage(string methodName, object value)
        {
            // Every component gets the call even when the object is inactive, and nothing is
            // logged when no component has the method. Unity skips inactive objects and, with its
            // default options, logs an error for a missing receiver.
            foreach (Component c in components.ToArray())
            {
                Scene.Send(c, methodName, value);
            }
        }
    }

    public class Component : Object
    {
        internal bool m_Awoken;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in gameObject.components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();

        [field: SerializeField]
        public Vector3 localPosition { get; set; }

        [field: SerializeField]
        public Vector3 localScale { get; set; } = Vector3.one;

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        // World transforms are not simulated, so worldPositionStays changes nothing.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (m_Parent is null)
            {
                Scene.roots.Remove(gameObject);
            }
            else
            {
                m_Parent.children.Remove(this);
            }
            if (parent is null)
            {
                m_Parent = null;
                gameObject.m_Template = false;
                Scene.roots.Add(gameObject);
            }
            else
            {
                Attach(parent);
            }
            Scene.Refresh(gameObject);
        }

        internal void Attach(Transform parent)
        {
            m_Parent = parent;
            parent.children.Add(this);
        }

        internal Transform FindPath(string[] parts, int index, bool activeOnly)
        {
            if (index == parts.Length)
            {
                return this;
            }
            foreach (Transform child in children)
            {
                if (child.gameObject.name == parts[index] && (!activeOnly || child.gameObject.m_Active))
                {
                    Transform found = child.FindPath(parts, index + 1, activeOnly);
                    if (found is not null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }

    public sealed class RectTransform : Transform
    {
        [field: SerializeField]
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        [field: SerializeField]
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        [field: SerializeField]
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

        [field: SerializeField]
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        // The x and y of localPosition: anchors are not laid out against the parent.
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        // Placed by anchoredPosition around the pivot.
        public Rect rect
        {
            // Unlike Unity, this rect moves with anchoredPosition and always takes its size from
            // sizeDelta. Unity's rect is in the object's own local space, with x equal to minus
            // pivot.x times the width, and its size also depends on the anchors.
            get { return new Rect(anchoredPosition.x - pivot.x * sizeDelta.x, anchoredPosition.y - pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }
    }

    public class MonoBehaviour : Component
    {
        // OnEnable has run with no OnDisable since.
        internal bool m_Enabled;
        internal bool m_Started;

        // Runs the routine at once up to its first yield; EngineLoop.Step resumes it.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineLoop.StartCoroutine(this, routine);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    internal static class Scene
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<Type, List<FieldInfo>> serialized = new Dictionary<Type, List<FieldInfo>>();
        private const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // Active scene objects, parents before children.
        internal static List<GameObject> All()
        {
            List<GameObject> all = new List<GameObject>();
            foreach (GameObject root in roots)
            {
                Collect(root, all);
            }
            return all;
        }

        private static void Collect(GameObject go, List<GameObject> all)
        {
            if (go.m_Active)
            {
                all.Add(go);
                foreach (Transform child in go.transform.children)
                {
                    Collect(child.gameObject, all);
                }
            }
        }

        // The nearest declaration up the class chain, any visibility, with one parameter or none.
        internal static void Send(Component c, string message, object value)
        {
            Type type = c.GetType();
            if (!methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method is null && t is not null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Declared))
                    {
                        if (m.Name == message && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                        {
                            method = m;
                            break;
                        }
                    }
                }
                methods[(type, message)] = method;
            }
            if (method is null)
            {
                return;
            }
            try
            {
                method.Invoke(c, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static void Wake(Component c)
        {
            if (!c.gameObject.activeInHierarchy)
            {
                return;
            }
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Send(c, "Awake", null);
            }
            if (c is MonoBehaviour b && !b.m_Enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy)
            {
                b.m_Enabled = true;
                Send(b, "OnEnable", null);
            }
        }

        // Brings a hierarchy's components in line with its active state: Awake/OnEnable or OnDisable.
        internal static void Refresh(GameObject go)
        {
            bool active = go.activeInHierarchy;
            foreach (Component c in go.components.ToArray())
            {
                if (active)
                {
                    Wake(c);
                }
                else if (c is MonoBehaviour b && b.m_Enabled)
                {
                    b.m_Enabled = false;
                    Send(b, "OnDisable", null);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        internal static void DestroyPending()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            List<Component> doomed = new List<Component>();
            if (obj is Component component)
            {
                doomed.Add(component);
            }
            else if (obj is GameObject go)
            {
                foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
                {
                    doomed.AddRange(t.gameObject.components);
                }
            }
            foreach (Component c in doomed)
            {
                if (c is MonoBehaviour b && b.m_Enabled)
                {
                    b.m_Enabled = false;
                    Send(b, "OnDisable", null);
                }
            }
            foreach (Component c in doomed)
            {
                if (c.m_Awoken)
                {
                    Send(c, "OnDestroy", null);
                }
            }
            if (obj is Component single)
            {
                single.gameObject.components.Remove(single);
                single.m_Destroyed = true;
            }
            else if (obj is GameObject root)
            {
                Transform parent = root.transform.m_Parent;
                if (parent is null)
                {
                    roots.Remove(root);
                }
                else
                {
                    parent.children.Remove(root.transform);
                }
                foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                {
                    t.gameObject.m_Destroyed = true;
                    foreach (Component c in t.gameObject.components)
                    {
                        c.m_Destroyed = true;
                    }
                }
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        // Clones a GameObject hierarchy (or a component's object) into the scene as a root. References to
        // objects inside the cloned hierarchy are remapped to the clones.
        internal static Object Instantiate(Object original)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = Clone(source, null, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from)
                {
                    foreach (FieldInfo f in SerializedFields(from.GetType()))
                    {
                        object value = f.GetValue(from);
                        if (value is Object o && map.TryGetValue(o, out Object mapped))
                        {
                            value = mapped;
                        }
                        else if (value is IUnityEvent)
                        {
                            value = Activator.CreateInstance(value.GetType(), true);
                        }
                        // Values that are not remapped objects are assigned as they are, so a
                        // list, array or serializable class instance ends up shared by the
                        // original and the clone. Unity copies serialized data on Instantiate.
                        f.SetValue(pair.Value, value);
                    }
                }
            }
            clone.m_Template = false;
            roots.Add(clone);
            Refresh(clone);
            return map[original];
        }

        private static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, source.transform is RectTransform, true) { m_Active = source.m_Active };
            map[source] = go;
            map[source.transform] = go.transform;
            if (parent is not null)
            {
                go.transform.Attach(parent);
            }
            foreach (Component c in source.components)
            {
                if (c is not Transform)
                {
                    Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.gameObject = go;
                    go.components.Add(copy);
                    map[c] = copy;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                Clone(child.gameObject, go.transform, map);
            }
            return go;
        }

        // Public fields and [SerializeField] ones, not delegates, declared below the engine base classes.
        private static List<FieldInfo> SerializedFields(Type type)
        {
            if (!serialized.TryGetValue(type, out List<FieldInfo> list))
            {
                list = new List<FieldInfo>();
                for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Declared))
                    {
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                            && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        {
                            list.Add(f);
                        }
                    }
                }
                serialized[type] = list;
            }
            return list;
        }
    }
}
