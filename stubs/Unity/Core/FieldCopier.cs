// Stand-in for the copying done by UnityEngine's serializer (engine not available here): field copy for Instantiate and the
// default values Unity gives serialized fields.
//   - Game types (outside this assembly) copy the fields Unity would serialize by their declaration: public or
//     [SerializeField], not readonly, not [NonSerialized]. Other fields keep their constructor values, as in Unity.
//     (Unlike Unity the field's type is not checked, so a data class missing [Serializable] is still copied.)
//   - Stand-in types (this assembly) copy every instance field (their state stands for the engine's native data).
//   - References to objects inside the copied hierarchy are remapped; other UnityEngine.Objects stay shared;
//     plain objects, arrays and lists are deep-copied (all fields of a plain class without [Serializable]);
//     delegates are never copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class FieldCopier
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        private static readonly Dictionary<Type, bool> plainStructCache = new Dictionary<Type, bool>();
        private static readonly Assembly stubs = typeof(Object).Assembly;

        private static bool IsCoreBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(object);
        }

        private static bool IsStub(Type t) => t.Assembly == stubs;
        private static bool IsSystem(Type t) => t.Assembly == typeof(object).Assembly || (t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);

        internal static Object NewInstance(Type t)
        {
            try
            {
                return (Object)Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return (Object)RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        // The fields to copy, from the most derived type up to (not including) the core base classes.
        private static FieldInfo[] FieldsOf(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] result))
            {
                return result;
            }
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsCoreBase(t); t = t.BaseType)
            {
                bool stub = IsStub(t) || IsSystem(t);
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsLiteral)
                    {
                        continue;
                    }
                    if (stub || IsDeclaredSerialized(f))
                    {
                        list.Add(f);
                    }
                }
            }
            result = list.ToArray();
            fieldCache[type] = result;
            return result;
        }

        private static bool IsDeclaredSerialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null);
        }

        private static bool IsSerialized(FieldInfo f) => IsDeclaredSerialized(f) && IsSerializableType(f.FieldType, true);

        private static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
            }
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer || IsSystem(t))
            {
                return false;
            }
            return IsStub(t) || t.IsSerializable;
        }

        internal static void CopyObjectFields(Object src, Object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in FieldsOf(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object uo)
            {
                return map.TryGetValue(uo, out object mapped) ? mapped : uo;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is MemberInfo || value is Assembly || value is Pointer
                || value is System.Threading.Tasks.Task || value is WeakReference || value is System.Threading.SynchronizationContext
                || value is System.Threading.CancellationTokenSource || value is System.Threading.Thread)
            {
                return value;
            }
            if (value is Delegate)
            {
                return null;
            }
            if (t.IsValueType)
            {
                if (IsPlainStruct(t))
                {
                    return value;
                }
                object boxed = RuntimeHelpers.GetUninitializedObject(t);
                CopyAllFields(value, boxed, t, map);
                return boxed;
            }
            if (map.TryGetValue(value, out object done))
            {
                return done;
            }
            if (value is Array array)
            {
                Type et = t.GetElementType();
                if (et.IsPrimitive || et.IsEnum || (et.IsValueType && IsPlainStruct(et)))
                {
                    object clone = array.Clone();
                    map[value] = clone;
                    return clone;
                }
                var copy = Array.CreateInstance(et, LengthsOf(array));
                map[value] = copy;
                if (array.Rank == 1)
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                }
                else
                {
                    Array.Copy(array, copy, array.Length);
                }
                return copy;
            }
            // Plain classes not marked [Serializable] are not Unity data; copy all their state.
            if (IsStub(t) || IsSystem(t) || !t.IsSerializable)
            {
                object o = RuntimeHelpers.GetUninitializedObject(t);
                map[value] = o;
                CopyAllFields(value, o, t, map);
                return o;
            }
            object inst = NewPlain(t);
            map[value] = inst;
            foreach (FieldInfo f in FieldsOf(t))
            {
                f.SetValue(inst, CopyValue(f.GetValue(value), map));
            }
            return inst;
        }

        private static int[] LengthsOf(Array a)
        {
            var lengths = new int[a.Rank];
            for (int i = 0; i < lengths.Length; i++)
            {
                lengths[i] = a.GetLength(i);
            }
            return lengths;
        }

        private static void CopyAllFields(object src, object dst, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (!f.IsLiteral)
                    {
                        f.SetValue(dst, CopyValue(f.GetValue(src), map));
                    }
                }
            }
        }

        // A struct without reference fields can be copied by value.
        private static bool IsPlainStruct(Type t)
        {
            if (plainStructCache.TryGetValue(t, out bool plain))
            {
                return plain;
            }
            plainStructCache[t] = true;
            plain = true;
            foreach (FieldInfo f in t.GetFields(Declared))
            {
                Type ft = f.FieldType;
                if (!(ft.IsPrimitive || ft.IsEnum || (ft.IsValueType && IsPlainStruct(ft))))
                {
                    plain = false;
                }
            }
            plainStructCache[t] = plain;
            return plain;
        }

        private static object NewPlain(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }

        // Unity's serializer never leaves a serialized string, array, list or [Serializable] class field null.
        internal static void InitSerializedDefaults(object target) => InitDefaults(target, 0);

        private static void InitDefaults(object target, int depth)
        {
            // Unity's serializer reaches ten levels of nesting, but this stub stops after depth 7.
            // The target is depth 0, so objects created at depth 7 are not descended into, and
            // their null fields stay null.
            if (depth > 7)
            {
                return;
            }
            for (Type t = target.GetType(); t != null && !IsCoreBase(t) && !IsStub(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (!IsSerialized(f) || f.FieldType.IsValueType)
                    {
                        continue;
                    }
                    Type ft = f.FieldType;
                    object v = f.GetValue(target);
                    if (v == null)
                    {
                        if (ft == typeof(string))
                        {
                            v = "";
                        }
                        else if (ft.IsArray)
                        {
                            v = Array.CreateInstance(ft.GetElementType(), 0);
                        }
                        else if (typeof(Object).IsAssignableFrom(ft))
                        {
                            continue;
                        }
                        else if (!ft.IsAbstract)
                        {
                            v = NewPlain(ft);
                        }
                        f.SetValue(target, v);
                    }
                    if (v != null && !(v is string) && !(v is IList) && !(v is Object) && !IsStub(ft))
                    {
                        InitDefaults(v, depth + 1);
                    }
                }
            }
        }
    }
}
