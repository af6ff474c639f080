using UnityEngine;
using UnityEngine.AddressableAssets;

namespace BeastBreaker.Data
{
    // One kind of mote: its name and look, the pickup spawned in battle, and how many motes make
    // a spark.
    [CreateAssetMenu]
    public class SparkData : ScriptableObject
    {
        public Mote type;
        public string displayName;
        public Color stampColor = Color.white;
        public AssetReferenceSprite iconFull = new AssetReferenceSprite("");
        public AssetReferenceSprite iconEmpty = new AssetReferenceSprite("");
        public int motesPerSpark = 10;
        public AssetReferenceGameObject battleMotePrefab = new AssetReferenceGameObject("");
    }
}
