/*
 * A serializable Addressables reference, built from an asset GUID, that accepts only
 * DialogueDataObj assets.
 */
using System;
using BeastBreaker.Data;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.AssetManagement
{
    [Serializable]
    public class AssetReferenceDialogueData : AssetReferenceT<DialogueDataObj>
    {
        public AssetReferenceDialogueData(string guid) : base(guid) {}
    }
}
