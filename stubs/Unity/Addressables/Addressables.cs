// Stand-in for Unity Addressables (engine not available here): asset references resolve through a catalog that the
// host fills (Addressables.catalog[key] = asset, key = the reference's GUID or the address); every operation completes at once.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed,
    }

    // A finished operation (this stand-in never loads in the background).
    public struct AsyncOperationHandle<TObject>
    {
        readonly bool valid;

        internal AsyncOperationHandle(TObject result, Exception error)
        {
            valid = true;
            Result = result;
            OperationException = error;
            Status = error == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
        }

        public TObject Result { get; }
        public AsyncOperationStatus Status { get; }
        public Exception OperationException { get; }
        public bool IsDone => valid;
        public float PercentComplete => valid ? 1f : 0f;
        public Task<TObject> Task => System.Threading.Tasks.Task.FromResult(Result);
        public bool IsValid() { return valid; }
        public TObject WaitForCompletion() { return Result; }

        // The operation is already done, so a new handler runs at once.
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { value(this); }
            remove { }
        }

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle)
        {
            return new AsyncOperationHandle(handle.valid, handle.Result, handle.OperationException);
        }
    }

    public struct AsyncOperationHandle
    {
        readonly bool valid;

        internal AsyncOperationHandle(bool valid, object result, Exception error)
        {
            this.valid = valid;
            Result = result;
            OperationException = error;
            Status = !valid ? AsyncOperationStatus.None : error == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
        }

        public object Result { get; }
        public AsyncOperationStatus Status { get; }
        public Exception OperationException { get; }
        public bool IsDone => valid;
        public Task<object> Task => System.Threading.Tasks.Task.FromResult(Result);
        public bool IsValid() { return valid; }

        public event Action<AsyncOperationHandle> Completed
        {
            add { value(this); }
            remove { }
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        // Filled by the host: key (GUID or address) -> asset (a prefab GameObject, Sprite, ScriptableObject...).
        public static readonly Dictionary<string, object> catalog = new Dictionary<string, object>();

        static string KeyOf(object key) { return key is AssetReference r ? r.RuntimeKey?.ToString() : key?.ToString(); }

        internal static AsyncOperationHandle<T> Load<T>(object key, out object asset)
        {
            string k = KeyOf(key);
            asset = k != null && catalog.TryGetValue(k, out var a) ? a : null;
            object result = asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T)) ? go.GetComponent(typeof(T)) : asset;
            if (result is T t)
            {
                return new AsyncOperationHandle<T>(t, null);
            }
            var error = new Exception($"InvalidKeyException: no {typeof(T).Name} in the Addressables catalog for key '{k}'");
            Debug.LogError(error.Message);
            return new AsyncOperationHandle<T>(default, error);
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            return Load<TObject>(key, out _);
        }

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false)
        {
            var load = Load<GameObject>(key, out _);
            if (load.Status != AsyncOperationStatus.Succeeded)
            {
                return load;
            }
            return new AsyncOperationHandle<GameObject>(parent != null ? Object.Instantiate(load.Result, parent, instantiateInWorldSpace) : Object.Instantiate(load.Result), null);
        }

        public static void Release<TObject>(TObject obj) { }
        public static void Release(AsyncOperationHandle handle) { }

        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance == null)
            {
                return false;
            }
            Object.Destroy(instance);
            return true;
        }
    }

    [Serializable]
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID = "";
        [NonSerialized] object asset;

        public AssetReference() { }
        public AssetReference(string guid) { m_AssetGUID = guid; }

        public string AssetGUID => m_AssetGUID;
        public virtual object RuntimeKey => m_AssetGUID;
        public Object Asset => asset as Object;
        public bool IsValid() { return asset != null; }
        public virtual bool RuntimeKeyIsValid() { return !string.IsNullOrEmpty(m_AssetGUID); }

        public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>()
        {
            var handle = Addressables.Load<TObject>(this, out object loaded);
            if (handle.Status == AsyncOperationStatus.Succeeded)
            {
                asset = loaded;
            }
            return handle;
        }

        public virtual AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false)
        {
            return Addressables.InstantiateAsync(this, parent, instantiateInWorldSpace);
        }

        public virtual void ReleaseAsset() { asset = null; }
        public virtual void ReleaseInstance(GameObject obj) { Addressables.ReleaseInstance(obj); }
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
