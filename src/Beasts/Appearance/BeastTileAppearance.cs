/*
 * Holds the materials a tile's meshes use and applies them by setting each mesh's material and
 * regenerating it. OnPropagateMaterials fills only empty slots, so the first material given for
 * each slot sticks, while ApplyMaterials re-applies whatever is stored.
 */
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Beasts.Appearance
{
    [RequireComponent(typeof(Tile))]
    public class BeastTileAppearance : MonoBehaviour
    {
        public BeastTileMaterials materials;
        public Material exteriorMortarMaterial;
        public BeastAppearanceData appearanceData;

        public void OnPropagateMaterials(BeastTileMaterials newMaterials, 
            BeastAppearanceData appearanceData)
        {
            var tile = GetComponent<Tile>();
            // Created on demand so the null checks below can read the slots on the first call.
            materials ??= new BeastTileMaterials();

            // overrideing borrowed materials is not supported
            if(materials.innerMaterial == null && newMaterials.innerMaterial != null)
                ApplyMaterial(tile.innerTile, materials.innerMaterial = newMaterials.innerMaterial);

            // The slot is assigned inside the loop, so a tile with no interior mortars leaves
            // mortarMaterial null; the exterior slot below behaves the same.
            if (materials.mortarMaterial == null && newMaterials.mortarMaterial != null)
                foreach (var mortar in tile.interiorMortars)
                    ApplyMaterial(mortar, materials.mortarMaterial = newMaterials.mortarMaterial);
            if (exteriorMortarMaterial == null && appearanceData.exteriorMortarMaterial != null)
                foreach (var mortar in tile.exteriorMortars)
                    ApplyMaterial(mortar, exteriorMortarMaterial = appearanceData.exteriorMortarMaterial);
            // Unlike the materials, the appearance data is replaced on every call.
            this.appearanceData = appearanceData;
        }

        public void ApplyMaterials()
        {
            var tile = GetComponent<Tile>();
            ApplyMaterial(tile.innerTile, materials.innerMaterial);
            foreach (var mortar in tile.interiorMortars)
                ApplyMaterial(mortar, materials.mortarMaterial);
            foreach (var mortar in tile.exteriorMortars)
                ApplyMaterial(mortar, exteriorMortarMaterial);
        }
        private void ApplyMaterial(MeshGenerator tile, Material material)
        {
            tile.material = material;
            tile.Generate();
        }
    }
}
