// Stand-in for UnityEngine.Object (engine not available here): names, destroyed-equals-null semantics, Instantiate (deep hierarchy clone
// with reference remapping), deferred Destroy and FindObjectsOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId = 1;

        private readonly int instanceId = nextInstanceId++;
        private string m_Name = "";

        // Set once the object is really destroyed (end of frame after Destroy, or DestroyImmediate).
        internal bool destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : m_Name; }
            set
            {
                if (this is Component c)
                {
                    c.gameObject.name = value;
                }
                else
                {
                    m_Name = value;
                }
            }
        }

        public int GetInstanceID() => instanceId;

        public override int GetHashCode() => instanceId;

        public override bool Equals(object other)
        {
            if (other != null && other is not Object)
            {
                return false;
            }
            return Compare(this, (Object)other);
        }

        public override string ToString() => destroyed ? "null" : name + " (" + GetType().FullName + ")";

        private static bool Compare(Object a, Object b)
        {
            bool aIsNull = a is null, bIsNull = b is null;
            if (aIsNull && bIsNull)
            {
                return true;
            }
            if (bIsNull)
            {
                return a.destroyed;
            }
            if (aIsNull)
            {
                return b.destroyed;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b) => Compare(a, b);
        public static bool operator !=(Object a, Object b) => !Compare(a, b);
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false, false, default, default);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays, false, default, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone(original, null, false, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Clone(original, parent, false, true, position, rotation);

        private static Object Clone(Object original, Transform parent, bool worldPositionStays, bool placed, Vector3 position, Quaternion rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                Object copy = FieldCopier.NewInstance(original.GetType());
                map[original] = copy;
                FieldCopier.CopyObjectFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            // 1) Build the empty copy of the hierarchy (no messages yet) so every reference can be remapped.
            GameObject root = Shell(srcRoot, map);
            // 2) Copy the fields of every component.
            foreach (var pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component sc && pair.Key is not Transform)
                {
                    var dc = (Component)pair.Value;
                    if (sc is Behaviour sb)
                    {
                        ((Behaviour)dc).m_Enabled = sb.m_Enabled;
                    }
                    FieldCopier.CopyObjectFields(sc, dc, map);
                }
                else if (pair.Key is RectTransform srt)
                {
                    FieldCopier.CopyObjectFields(srt, (RectTransform)pair.Value, map);
                }
            }
            root.name = srcRoot.name + "(Clone)";

            // 3) Place the root.
            Transform st = srcRoot.transform, rt = root.transform;
            if (placed)
            {
                rt.localScale = st.localScale;
                rt.SetParentRaw(parent);
                rt.position = position;
                rt.rotation = rotation;
            }
            else if (parent != null && !worldPositionStays)
            {
                rt.SetLocal(st.localPosition, st.localRotation, st.localScale);
                rt.SetParentRaw(parent);
            }
            else
            {
                rt.SetLocal(st.position, st.rotation, st.localScale);
                if (parent != null)
                {
                    rt.SetParent(parent, true);
                }
            }

            // 4) Wake it (Awake + OnEnable, parents first, components in order) if it is active.
            if (root.activeInHierarchy)
            {
                GameObject.Activate(root);
            }
            return (Object)map[original];
        }

        private static GameObject Shell(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, src.transform.GetType(), src.activeSelf);
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            Transform t = src.transform;
            go.transform.SetLocal(t.localPosition, t.localRotation, t.localScale);
            foreach (Component c in src.components)
            {
                if (c is not Transform)
                {
                    map[c] = go.AddComponentRaw(c.GetType());
                }
            }
            for (int i = 0; i < t.childCount; i++)
            {
                GameObject child = Shell(t.GetChild(i).gameObject, map);
                child.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        // ---- Destroy ----

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        // Deferred: the object dies at the end of the current frame (or after t seconds of game time).
        public static void Destroy(Object obj, float t)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed. Destroy the GameObject instead.");
                return;
            }
            EngineLoop.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    GameObject.DestroyHierarchy(go);
                    break;
                // DestroyImmediate on a Transform silently does nothing in this stub, unlike
                // Unity, which logs an error that the transform component cannot be destroyed.
                case Transform:
                    break;
                case Component c:
                    c.gameObject.DestroyComponent(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        // ---- Find ----

        // Live objects of the type on active GameObjects (inactive ones too when includeInactive), in creation order.
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var result = new List<T>();
            foreach (GameObject go in GameObject.registry)
            {
                if (go.destroyed || (!includeInactive && !go.activeInHierarchy))
                {
                    continue;
                }
                if (go is T g)
                {
                    result.Add(g);
                }
                foreach (Component c in go.components)
                {
                    if (c is T tc)
                    {
                        result.Add(tc);
                    }
                }
            }
            return result.ToArray();
        }
    }
}
