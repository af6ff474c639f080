// Stand-in for Unity Addressables (engine not available here): asset references resolve through a catalog that the
// host fills (Addressables.catalog[key] = asset, key = the reference's GUID or the address); as in the engine, an
// operation completes on a later frame (the next frame's update), so components made meanwhile have had their Start.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    // The work of one operation (it gives the result or throws), run on the next frame's update.
    internal sealed class AsyncOperation<TObject>
    {
        readonly Func<TObject> work;
        readonly int frame = Time.frameCount;
        internal readonly TaskCompletionSource<TObject> source = new TaskCompletionSource<TObject>();

        static readonly List<Action> pending = new List<Action>();

        static AsyncOperation()
        {
            EngineLoop.onUpdate += () =>
            {
                Action[] batch = pending.ToArray();
                pending.Clear();
                foreach (Action complete in batch)
                {
                    complete();
                }
            };
        }

        internal AsyncOperation(Func<TObject> work)
        {
            this.work = work;
            pending.Add(Complete);
        }

        void Complete()
        {
            // Queued in this frame's update, it waits for the next one; after a world reset (the frame count went
            // back) it is dropped.
            if (Time.frameCount == frame)
            {
                pending.Add(Complete);
                return;
            }
            if (Time.frameCount < frame)
            {
                return;
            }
            try
            {
                source.SetResult(work());
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                // As in the engine, a failed operation's task gives the default result.
                source.SetResult(default);
            }
        }
    }

    public struct AsyncOperationHandle<TObject>
    {
        readonly AsyncOperation<TObject> operation;

        internal AsyncOperationHandle(Func<TObject> work)
        {
            operation = new AsyncOperation<TObject>(work);
        }

        public Task<TObject> Task => operation.source.Task;
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        // Filled by the host: key (GUID or address) -> asset (a prefab GameObject, Sprite, ScriptableObject...).
        public static readonly Dictionary<string, object> catalog = new Dictionary<string, object>();

        static string KeyOf(object key) { return key is AssetReference r ? r.RuntimeKey?.ToString() : key?.ToString(); }

        // Looks the key up when the operation completes; a missing asset fails it.
        static T Find<T>(string key)
        {
            object asset = key != null && catalog.TryGetValue(key, out var a) ? a : null;
            object result = asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)) ? go.GetComponent(typeof(T)) : asset;
            if (result is T t)
            {
                return t;
            }
            throw new Exception($"InvalidKeyException: no {typeof(T).Name} in the Addressables catalog for key '{key}'");
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            string k = KeyOf(key);
            return new AsyncOperationHandle<TObject>(() => Find<TObject>(k));
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false)
        {
            string k = KeyOf(key);
            return new AsyncOperationHandle<GameObject>(() => parent != null ? Object.Instantiate(Find<GameObject>(k), parent, instantiateInWorldSpace) : Object.Instantiate(Find<GameObject>(k)));
        }
    }

    [Serializable]
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID = "";

        public AssetReference() { }
        public AssetReference(string guid) { m_AssetGUID = guid; }

        public virtual object RuntimeKey => m_AssetGUID;
        public virtual bool RuntimeKeyIsValid() { return !string.IsNullOrEmpty(m_AssetGUID); }

        public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            return Addressables.LoadAssetAsync<TObject>(this);
        }

        public virtual AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false)
        {
            return Addressables.InstantiateAsync(this, parent, instantiateInWorldSpace);
        }

        public override string ToString() { return "[" + m_AssetGUID + "]"; }
    }

    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid) { }
        public virtual AsyncOperationHandle<TObject> LoadAssetAsync() { return LoadAssetAsync<TObject>(); }
    }

    // A reference to a prefab whose root carries TComponent (typed references of the game derive from it).
    [Serializable]
    public class AssetReferenceComponent<TComponent> : AssetReference where TComponent : Component
    {
        public AssetReferenceComponent(string guid) : base(guid) { }
    }

    [Serializable]
    public class AssetReferenceGameObject : AssetReferenceT<GameObject>
    {
        public AssetReferenceGameObject(string guid) : base(guid) { }
    }

    [Serializable]
    public class AssetReferenceSprite : AssetReferenceT<Sprite>
    {
        public AssetReferenceSprite(string guid) : base(guid) { }
    }
}
