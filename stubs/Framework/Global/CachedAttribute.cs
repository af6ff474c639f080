// Stand-in for the studio framework's [Cached] attribute (framework not available here): the editor fills a [Cached]
// component field from the object itself or its children and saves it with the prefab. FillIn is that editor step for
// objects the host builds in code. Global namespace: the game uses it under both Galnefen.Attributes and
// Vodeo.Attributes.
using System;
using System.Reflection;
using UnityEngine;

public enum CacheMode
{
    SELF,
    GetComponentInChildren
}

[AttributeUsage(AttributeTargets.Field)]
public class CachedAttribute : Attribute
{
    public readonly CacheMode mode;

    public CachedAttribute(CacheMode mode = CacheMode.SELF)
    {
        this.mode = mode;
    }

    // Fills every empty [Cached] component field of the behaviours under root (inactive ones too).
    public static void FillIn(GameObject root)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
        {
            for (Type type = behaviour.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(flags))
                {
                    CachedAttribute cached = field.GetCustomAttribute<CachedAttribute>();
                    if (cached == null || !typeof(Component).IsAssignableFrom(field.FieldType)
                        || field.GetValue(behaviour) as Component != null)
                    {
                        continue;
                    }
                    field.SetValue(behaviour, cached.Find(behaviour, field.FieldType));
                }
            }
        }
    }

    private Component Find(Component owner, Type type)
    {
        Component[] candidates = mode == CacheMode.SELF
            ? owner.GetComponents<Component>()
            : owner.GetComponentsInChildren<Component>(true);
        foreach (Component candidate in candidates)
        {
            if (type.IsInstanceOfType(candidate))
            {
                return candidate;
            }
        }
        return null;
    }
}
