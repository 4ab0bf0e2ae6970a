// Stand-in for the game engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour): objects live in one scene that Engine drives; destroyed objects compare equal to null.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextId;
        private int m_id = ++s_nextId;
        private string m_name = string.Empty;
        internal bool m_destroyed;
        internal bool m_dontDestroyOnLoad;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public int GetInstanceID()
        {
            return m_id;
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            return ReferenceEquals(other, null) ? IsNull(this) : this == o;
        }

        public override int GetHashCode()
        {
            return m_id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>Destroyed at the end of the current frame, as the engine does.</summary>
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj)) Engine.DestroyLater(obj);
        }

        public static void Destroy(Object obj, float t)
        {
            // The delay t is ignored and the object goes at the end of the current frame, while
            // Unity waits t seconds before destroying it.
            Destroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj)) obj.DestroyNow();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // Only a flag is set, with no check that the object is a root, while Unity warns that
            // DontDestroyOnLoad only works for root GameObjects.
            if (!IsNull(target)) target.m_dontDestroyOnLoad = true;
        }

        /// <summary>Whether DontDestroyOnLoad marked the object (or its GameObject) to outlive scene loads.</summary>
        public bool keptAcrossScenes
        {
            get
            {
                Component c = this as Component;
                return m_dontDestroyOnLoad || (c != null && c.gameObject.m_dontDestroyOnLoad);
            }
        }

        internal virtual void DestroyNow()
        {
            m_destroyed = true;
        }

        public static Object Instantiate(Object original)
        {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go == null && comp != null) go = comp.gameObject;
            if (go == null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            GameObject clone = go.CloneHierarchy(null);
            clone.name = go.name + "(Clone)";
            if (parent != null) clone.transform.SetParent(parent, false);
            clone.EnterScene();
            if (comp == null) return clone;
            return clone.GetComponent(comp.GetType());
        }

        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.ResetIdentity();
            return copy;
        }

        internal void ResetIdentity()
        {
            // A clone is a new object: give it its own id.
            m_id = ++s_nextId;
            m_destroyed = false;
            m_dontDestroyOnLoad = false;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                // GameObject is not a Component, so FindObjectOfType<GameObject>() always gives
                // null here, while Unity returns an active GameObject.
                T c = go.GetComponent(typeof(T)) as T;
                if (c != null && go.activeInHierarchy) return c;
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> m_components = new List<Component>();
        private readonly Transform m_transform;
        private bool m_active = true;
        internal bool m_inScene;

        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            m_transform = new Transform();
            m_transform.Attach(this);
            m_components.Add(m_transform);
            if (inScene) EnterScene();
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_active || m_destroyed) return false;
                Transform p = m_transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public bool isInScene
        {
            get { return m_inScene; }
        }

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            List<GameObject> subtree = Subtree();
            bool[] before = subtree.ConvertAll(g => g.activeInHierarchy).ToArray();
            m_active = value;
            Engine.ActiveChanged(subtree, before);
        }

        internal List<GameObject> Subtree()
        {
            List<GameObject> list = new List<GameObject>();
            CollectSubtree(list);
            return list;
        }

        private void CollectSubtree(List<GameObject> list)
        {
            list.Add(this);
            foreach (Transform child in m_transform.children) child.gameObject.CollectSubtree(list);
        }

        internal List<Component> components
        {
            get { return m_components; }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) throw new ArgumentException("A GameObject has one Transform.");
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("AddComponent: " + componentType + " is not a component type");
                return null;
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.Attach(this);
            m_components.Add(c);
            if (m_inScene) Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && c is T) list.Add((T)(object)c);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            foreach (GameObject go in Subtree())
            {
                if (!includeInactive && !go.activeInHierarchy && m_inScene) continue;
                list.AddRange(go.GetComponents<T>());
            }
            return list.ToArray();
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (name.IndexOf('/') >= 0 ? go.transform.GetPath().EndsWith(name.TrimStart('/')) : go.name == name) return go;
            }
            return null;
        }

        internal void EnterScene()
        {
            foreach (GameObject go in Subtree())
            {
                if (go.m_inScene) continue;
                go.m_inScene = true;
                Engine.Register(go);
            }
            Engine.ActiveChanged(Subtree(), null);
        }

        internal GameObject CloneHierarchy(Transform parent)
        {
            GameObject clone = new GameObject(name, false);
            clone.m_active = m_active;
            clone.layer = layer;
            clone.tag = tag;
            clone.m_transform.CopyFrom(m_transform);
            if (parent != null) clone.m_transform.SetParent(parent, false);
            foreach (Component c in m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component copy = c.CloneFor(clone);
                clone.m_components.Add(copy);
            }
            foreach (Transform child in m_transform.children) child.gameObject.CloneHierarchy(clone.m_transform);
            return clone;
        }

        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            foreach (Transform child in new List<Transform>(m_transform.children)) child.gameObject.DestroyNow();
            bool wasActive = activeInHierarchy;
            foreach (Component c in new List<Component>(m_components))
            {
                if (!(c is Transform)) Engine.DestroyComponent(c, wasActive);
            }
            m_transform.SetParent(null, false);
            base.DestroyNow();
            m_transform.m_destroyed = true;
            Engine.Unregister(this);
        }
    }

    public class Component : Object
    {
        private GameObject m_gameObject;

        internal void Attach(GameObject go)
        {
            m_gameObject = go;
        }

        public GameObject gameObject
        {
            get { return m_gameObject; }
        }

        public Transform transform
        {
            get { return m_gameObject.transform; }
        }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public string tag
        {
            get { return m_gameObject.tag; }
            set { m_gameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_gameObject.GetComponent(type);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_gameObject.GetComponentsInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInChildren<T>()
        {
            return m_gameObject.GetComponentInChildren<T>();
        }

        internal virtual Component CloneFor(GameObject owner)
        {
            // MemberwiseClone copies every field, private and non-serialized ones included. Only
            // the top-level arrays and generic lists below get their own copies; other reference
            // fields stay shared. Unity's Instantiate copies only serialized fields and
            // deep-copies serializable class values.
            Component copy = (Component)MemberwiseClone();
            copy.ResetIdentity();
            copy.m_gameObject = owner;
            // The engine copies a component's lists and arrays with it, not their references.
            for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(this);
                    if (value is Array) f.SetValue(copy, ((Array)value).Clone());
                    else if (value is IList && value.GetType().IsGenericType) f.SetValue(copy, Activator.CreateInstance(value.GetType(), value));
                }
            }
            return copy;
        }

        internal override void DestroyNow()
        {
            if (m_destroyed) return;
            if (this is Transform)
            {
                Debug.LogError("Can't destroy Transform component");
                return;
            }
            Engine.DestroyComponent(this, m_gameObject.activeInHierarchy);
        }
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;
        internal bool m_awoken;
        internal bool m_started;
        internal bool m_enableCalled;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return m_enabled && gameObject.activeInHierarchy; }
        }

        internal override Component CloneFor(GameObject owner)
        {
            Behaviour copy = (Behaviour)base.CloneFor(owner);
            copy.m_awoken = copy.m_started = copy.m_enableCalled = false;
            return copy;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.done = true;
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }
}
