// Stand-in for UnityEngine's GameObject, Component and Behaviour (engine not available here): components, active state with
// Awake/OnEnable/OnDisable propagation, tags and layers, and the registry of live GameObjects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each GameObject's components in a list that starts with its Transform, and answers
    /// activeInHierarchy and the InChildren and InParent lookups by walking the Transform parent
    /// and child links. While Activator.CreateInstance runs, the thread-static constructing slot
    /// holds the owner, so a Component constructor already sees its gameObject. SetActive and other
    /// callers go through ActivationChanged, which compares activeInHierarchy before and after the
    /// change. It then calls Activate (Wake, parents first) or Deactivate (stop coroutines,
    /// Disable) down the subtree. DestroyHierarchy marks the subtree dying, disables it, sends the
    /// destroy message, then marks it destroyed and detaches it from its parent; the registry drops
    /// destroyed entries lazily when all is read.
    /// </summary>
    public sealed class GameObject : Object
    {
        // Registry of every live (not yet destroyed) GameObject in creation order, prefabs included.
        // Other stand-ins and the host may enumerate GameObject.all (copy it first if the loop creates or destroys objects).
        // Prefabs kept by the host should sit under an inactive root before components are added, so they never wake.
        internal static readonly List<GameObject> registry = new List<GameObject>();
        private static bool registryDirty;

        [ThreadStatic]
        internal static GameObject constructing;

        internal readonly List<Component> components = new List<Component>();
        private readonly HashSet<Type> adding = new HashSet<Type>();
        internal bool m_ActiveSelf = true;
        private bool dying;
        private Transform m_Transform;

        /// <summary>
        /// Unity's GameObject has no such static property. This returns the internal list itself,
        /// after removing entries destroyed since the last read.
        /// </summary>
        public static IReadOnlyList<GameObject> all
        {
            get
            {
                CompactRegistry();
                return registry;
            }
        }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, typeof(Transform), true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        internal GameObject(string name, Type transformType, bool active)
        {
            this.name = name;
            m_ActiveSelf = active;
            m_Transform = (Transform)CreateComponent(transformType);
            components.Add(m_Transform);
            registry.Add(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws when the tag is not defined in
        /// the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here, unlike Unity, which rejects a layer outside 0 to 31 with an
        /// error.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.gameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return !destroyed;
            }
        }

        /// <summary>
        /// Only compares strings, so an undefined tag simply gives false, unlike Unity, which also
        /// reports an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            ActivationChanged(this, wasActive);
        }

        // ---- Components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        // Adds the [RequireComponent] types first, fills null serialized fields the way Unity's serializer does,
        // then runs Awake and OnEnable at once if the object is active.
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && m_Transform is not RectTransform)
                {
                    ReplaceTransform();
                }
                return m_Transform;
            }
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("Cannot add component of type " + componentType.Name + " to " + name);
                return null;
            }
            // A requirement on a type that is itself being added here (a cycle) counts as met.
            adding.Add(componentType);
            try
            {
                foreach (RequireComponent rc in componentType.GetCustomAttributes<RequireComponent>(true))
                {
                    foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    {
                        if (req != null && !req.IsAbstract && GetComponent(req) == null && !adding.Any(req.IsAssignableFrom))
                        {
                            AddComponent(req);
                        }
                    }
                }
            }
            finally
            {
                adding.Remove(componentType);
            }
            Component c = AddComponentRaw(componentType);
            FieldCopier.InitSerializedDefaults(c);
            if (c is MonoBehaviour mb && activeInHierarchy)
            {
                mb.Wake();
            }
            return c;
        }

        internal Component AddComponentRaw(Type t)
        {
            Component c = CreateComponent(t);
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                EngineLoop.behaviours.Add(mb);
            }
            return c;
        }

        private Component CreateComponent(Type t)
        {
            GameObject prev = constructing;
            constructing = this;
            try
            {
                var c = (Component)Activator.CreateInstance(t, true);
                c.gameObject = this;
                return c;
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            finally
            {
                constructing = prev;
            }
        }

        private void ReplaceTransform()
        {
            Transform old = m_Transform;
            var rt = (RectTransform)CreateComponent(typeof(RectTransform));
            rt.SetLocal(old.localPosition, old.localRotation, old.localScale);
            rt.m_Parent = old.m_Parent;
            rt.children.AddRange(old.children);
            foreach (Transform child in old.children)
            {
                child.m_Parent = rt;
            }
            if (old.m_Parent != null)
            {
                old.m_Parent.children[old.m_Parent.children.IndexOf(old)] = rt;
            }
            components[0] = rt;
            m_Transform = rt;
            old.destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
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

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            Collect(list, false);
            return list.ToArray();
        }

        private void Collect<T>(List<T> list, bool firstOnly)
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    list.Add(t);
                    if (firstOnly)
                    {
                        return;
                    }
                }
            }
        }

        private void CollectInChildren<T>(List<T> list, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            Collect(list, firstOnly);
            foreach (Transform child in m_Transform.children)
            {
                if (firstOnly && list.Count > 0)
                {
                    return;
                }
                child.gameObject.CollectInChildren(list, includeInactive, firstOnly);
            }
        }

        private void CollectInParent<T>(List<T> list, bool includeInactive, bool firstOnly)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                t.gameObject.Collect(list, firstOnly);
                if (firstOnly && list.Count > 0)
                {
                    return;
                }
            }
        }

        // Depth first, self included; only active objects unless includeInactive.
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive, false);
            return list.ToArray();
        }

        // Self first, then the parents; only active objects unless includeInactive.
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectInParent(list, includeInactive, true);
            return list.Count > 0 ? list[0] : default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            CollectInParent(list, includeInactive, false);
            return list.ToArray();
        }

        // ---- Activation ----

        // Runs Awake/OnEnable or OnDisable after a change that may have changed activeInHierarchy of go's subtree.
        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now && !wasActive)
            {
                Activate(go);
            }
            else if (!now && wasActive)
            {
                Deactivate(go);
            }
        }

        // Parents before children, components in order: Awake (first time) then OnEnable for each behaviour.
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    mb.Wake();
                }
            }
            foreach (Transform child in go.m_Transform.children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf && go.activeInHierarchy && child.m_Parent == go.m_Transform)
                {
                    Activate(child.gameObject);
                }
            }
        }

        // Stops the coroutines and calls OnDisable on enabled behaviours, parents before children.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    mb.Disable();
                }
            }
            foreach (Transform child in go.m_Transform.children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        // ---- Destruction ----

        // OnDisable (if active), then OnDestroy on the whole hierarchy; the objects count as destroyed only afterwards.
        internal static void DestroyHierarchy(GameObject go)
        {
            if (go.dying)
            {
                return;
            }
            MarkDying(go);
            if (go.activeInHierarchy)
            {
                Deactivate(go);
            }
            SendDestroy(go);
            MarkDestroyed(go);
            Transform t = go.m_Transform;
            t.m_Parent?.children.Remove(t);
            t.m_Parent = null;
        }

        private static void MarkDying(GameObject go)
        {
            go.dying = true;
            foreach (Transform child in go.m_Transform.children)
            {
                MarkDying(child.gameObject);
            }
        }

        private static void SendDestroy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    mb.SendDestroyMessage();
                }
            }
            foreach (Transform child in go.m_Transform.children.ToArray())
            {
                if (!child.gameObject.destroyed)
                {
                    SendDestroy(child.gameObject);
                }
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            registryDirty = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
            }
            foreach (Transform child in go.m_Transform.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }

        internal void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                mb.Disable();
                mb.SendDestroyMessage();
            }
            components.Remove(c);
            c.destroyed = true;
        }

        internal static void CompactRegistry()
        {
            if (registryDirty)
            {
                registry.RemoveAll(g => g.destroyed);
                registryDirty = false;
            }
        }
    }

    public class Component : Object
    {
        protected Component()
        {
            gameObject = GameObject.constructing;
        }

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObject.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        // For MonoBehaviours the setter runs OnEnable/OnDisable when the object is active.
        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (this is MonoBehaviour mb && !destroyed && gameObject.activeInHierarchy)
                {
                    if (value)
                    {
                        mb.Wake();
                    }
                    else
                    {
                        mb.Disable();
                    }
                }
            }
        }

        // A MonoBehaviour counts from just before OnEnable until just before OnDisable.
        public bool isActiveAndEnabled => this is MonoBehaviour mb ? mb.isEnabledState : m_Enabled && !destroyed && gameObject.activeInHierarchy;
    }
}
