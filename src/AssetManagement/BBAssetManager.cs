using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Object = UnityEngine.Object;

namespace BeastBreaker.AssetManagement
{
    // Loads assets through Addressables and keeps track of the loads per group, so that a caller
    // can wait until everything queued in a group has arrived.
    public class BBAssetManager : MonoBehaviour
    {
        public static BBAssetManager I { get; private set; }

        private class Group
        {
            public readonly List<Task> pending = new List<Task>();
            public int loadedCount;
        }

        private readonly Dictionary<BBAssetGroup, Group> groups = new Dictionary<BBAssetGroup, Group>();

        private void Awake()
        {
            I = this;
        }

        private void OnDestroy()
        {
            if (I == this)
            {
                I = null;
            }
        }

        // Queues a load; the callback runs once the asset has arrived (at the latest before
        // WaitUntilLoaded for the group completes).
        public void Load<T>(AssetReference reference, Action<T> onLoaded, BBAssetGroup group, string debugPurpose)
        {
            Task load = LoadWithCallback(reference, onLoaded, group, debugPurpose);
            GetGroup(group).pending.Add(load);
        }

        public void Load<T>(AssetReferenceT<T> reference, Action<T> onLoaded, BBAssetGroup group, string debugPurpose) where T : Object
        {
            Load<T>((AssetReference)reference, onLoaded, group, debugPurpose);
        }

        // Queues a load whose asset is added to the collection.
        public void LoadInto<T>(AssetReference reference, ICollection<T> collection, BBAssetGroup group, string debugPurpose)
        {
            Load<T>(reference, asset => collection.Add(asset), group, debugPurpose);
        }

        public Task<T> Load<T>(AssetReference reference, BBAssetGroup group, string debugPurpose)
        {
            return Track(LoadAsset<T>(reference == null ? null : reference.RuntimeKey, group, debugPurpose), group);
        }

        // Loads by address.
        public Task<T> Load<T>(string key, BBAssetGroup group, string debugPurpose)
        {
            return Track(LoadAsset<T>(key, group, debugPurpose), group);
        }

        // Completes once every load queued in the group so far (and any queued meanwhile) has
        // finished; returns how many assets the group has loaded.
        public async Task<int> WaitUntilLoaded(BBAssetGroup group)
        {
            Group entry = GetGroup(group);
            while (entry.pending.Count > 0)
            {
                Task[] waiting = entry.pending.ToArray();
                try
                {
                    await Task.WhenAll(waiting);
                }
                catch (Exception)
                {
                    // Failed loads were already logged.
                }
                foreach (Task task in waiting)
                {
                    entry.pending.Remove(task);
                }
            }
            return entry.loadedCount;
        }

        // Forgets the group's loads; the assets stay with the catalog.
        public void Unload(BBAssetGroup group)
        {
            groups.Remove(group);
        }

        private Group GetGroup(BBAssetGroup group)
        {
            if (!groups.TryGetValue(group, out Group entry))
            {
                entry = new Group();
                groups.Add(group, entry);
            }
            return entry;
        }

        private Task<T> Track<T>(Task<T> load, BBAssetGroup group)
        {
            GetGroup(group).pending.Add(load);
            return load;
        }

        private async Task LoadWithCallback<T>(AssetReference reference, Action<T> onLoaded, BBAssetGroup group, string debugPurpose)
        {
            T asset;
            try
            {
                asset = await LoadAsset<T>(reference == null ? null : reference.RuntimeKey, group, debugPurpose);
            }
            catch (Exception)
            {
                return;
            }
            onLoaded?.Invoke(asset);
        }

        private async Task<T> LoadAsset<T>(object key, BBAssetGroup group, string debugPurpose)
        {
            if (key == null || (key is string address && address.Length == 0))
            {
                string message = $"Could not load {debugPurpose} ({group}): the reference is empty";
                Debug.LogError(message);
                throw new Exception(message);
            }
            try
            {
                T asset = await Addressables.LoadAssetAsync<T>(key).Task;
                if (asset == null)
                {
                    throw new Exception($"Nothing found for key \"{key}\"");
                }
                GetGroup(group).loadedCount++;
                return asset;
            }
            catch (Exception e)
            {
                Debug.LogError($"Could not load {debugPurpose} ({group}): {e.Message}");
                throw;
            }
        }
    }
}
