/*
 * Shows a fragile overlay on the tile until the part's entity dies, then removes itself; no damage
 * or reward logic runs here.
 */
using System.Threading.Tasks;
using BeastBreaker.Battle.Companions;
using BeastBreaker.Battle.Companions.Ghost;
using BeastBreaker.Powers;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Battle.TileModifiers
{
    /// <summary>
    /// Marks a tile as fragile with an overlay until the tile dies.
    /// </summary>
    public class FragileModifier : TileModifier
    {
        [SerializeField] Material material;

        [SerializeField] MeshGenerator meshGenerator;

        protected override void StartEvents()
        {
            CreateOverlay(meshGenerator);
            
            // Redirect entities get only the overlay, with no death hook and no unhooking in
            // StopEvents.
            if (!isRedirectEntity)
            {
                beastPart.entity.onDie += OnDied;

            }
        }

        protected override void StopEvents()
        {
            if (beastPart == null || isRedirectEntity)
                return;
            
            // Puts the tile's default material back when the modifier stops.
            beastPart.tile.ResetMaterial();

            beastPart.entity.onDie -= OnDied;
        }
        
        protected async Task OnDied(DeathRecord record)
        {
            beastPart.RemoveTileModifier(this);
        }
    }
}
