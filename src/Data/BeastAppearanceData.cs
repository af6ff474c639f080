/*
 * Materials and colors for drawing a beast's tiles. Each tile kind (scale, thorn, core, breakable)
 * gets an inner and a mortar material. Barriers and the exterior get mortars of their own. Tints
 * cover scale health and barriers. BiomeData picks one set per beast element.
 */
using System;
using UnityEngine;

namespace BeastBreaker.Data
{
    [Serializable]
    public class BeastTileMaterials
    {
        public Material innerMaterial;
        public Material mortarMaterial;
    }

    public class BeastAppearanceData : ScriptableObject
    {
        public BeastTileMaterials scaleMaterials = new BeastTileMaterials();
        public BeastTileMaterials thornMaterials = new BeastTileMaterials();
        public BeastTileMaterials coreMaterials = new BeastTileMaterials();
        public BeastTileMaterials breakableMaterials = new BeastTileMaterials();
        public Material barrierMortarMaterial;
        public Material exteriorMortarMaterial;
        public Color scaleHealthColor = Color.white;
        public Color barrierTint = Color.white;
    }
}
