/*
 * Three serializable asset reference types, each binding AssetReferenceComponent to one component
 * type (Beast, Essence or Avatar) so fields can be typed per kind. Each constructor only forwards
 * the GUID string to the base.
 */
using UnityEngine.AddressableAssets;
using BeastBreaker.Beasts;
using System;
using BeastBreaker.Battle.Essences;
using BeastBreaker.Player;

namespace BeastBreaker.AssetManagement
{
    [Serializable]
    public class AssetReferenceBeast : AssetReferenceComponent<Beast>
    {
        public AssetReferenceBeast(string guid) : base(guid){}
    }

    [Serializable]
    public class AssetReferenceEssence : AssetReferenceComponent<Essence>
    {
        public AssetReferenceEssence(string guid) : base(guid){}
    }

    [Serializable]
    public class AssetReferenceAvatar : AssetReferenceComponent<Avatar>
    {
        public AssetReferenceAvatar(string guid) : base(guid){}
    }
}
