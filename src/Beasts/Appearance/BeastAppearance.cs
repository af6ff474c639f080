/*
 * Applies a beast's appearance data to its tiles by attaching or reusing a per-tile appearance
 * component and giving it the material set that matches the tile's type. PropagateAllMaterials
 * walks the tile data under this object and routes each tile through PropagateMaterials.
 */
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using UnityEngine;

namespace BeastBreaker.Beasts.Appearance
{
    public class BeastAppearance : MonoBehaviour
    {
        public BeastAppearanceData data;
        public Material barrierMaterial;

        /// <summary>
        /// Built anew on each read, pairing this component's barrier material with the data's
        /// barrier mortar.
        /// </summary>
        public BeastTileMaterials barrierMaterials => new BeastTileMaterials()
        {
            innerMaterial = barrierMaterial,
            mortarMaterial = data.barrierMortarMaterial
        };
        public void PropagateMaterials(Tile tile, 
            BeastTileMaterials materials)
        {
            // A tile keeps a single appearance component: an existing one is reused, otherwise one
            // is added, and either way it receives the same call.
            if (tile.TryGetComponent(out BeastTileAppearance existingAppearance))
            {
                existingAppearance.OnPropagateMaterials(materials, data);
            }
            else
            {
                var addedAppearance = tile.gameObject.
                    AddComponent<BeastTileAppearance>();
                addedAppearance.OnPropagateMaterials(materials, data);
            }
        }
        public void PropagateAllMaterials()
        {
            // Only active objects are searched, since includeInactive is not passed, and entries
            // whose tile is missing or destroyed are skipped.
            foreach (var tileData in GetComponentsInChildren<TileData>())
            {
                var tile = tileData.tile;
                if (!tile)
                    continue;
                // Scale tiles also get the data's health text color; tile types without a case
                // keep their materials.
                switch(tileData.type)
                {
                    case TileType.Scale:
                        {
                            PropagateMaterials(tile, data.scaleMaterials);
                            var health = tile.healthDisplay;
                            if (health)
                                health.text.color = data.scaleHealthColor;
                            break;
                        }

                    case TileType.Thorn:
                        PropagateMaterials(tile, data.thornMaterials);
                        break;
                    case TileType.Core:
                        PropagateMaterials(tile, data.coreMaterials);
                        break;
                    case TileType.Barrier:
                        PropagateMaterials(tile, barrierMaterials);
                        break;
                    case TileType.Breakable:
                        PropagateMaterials(tile, data.breakableMaterials);
                        break;
                }
            }
        }
    }
}
