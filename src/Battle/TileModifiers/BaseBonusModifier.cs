/*
 * Base for one-shot bonus tiles. While active on a non-redirect part, the tile shows a replacement
 * material, and damage to the part removes the modifier, plays the optional collect sound and
 * marks it resolved. Subclasses check isResolved, await this base and then grant their reward.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Battle.TileModifiers
{
    /// <summary>
    /// Bonuses grant the player random rewards.
    /// </summary>
    public abstract class BaseBonusModifier : TileModifier
    {
        [SerializeField] Material material;
        
        [SerializeField] [FMODUnity.EventRef] private string collectSound;

        /// <summary>
        /// Synchronous bool to indicate if the bonus has already been triggered.
        /// </summary>
        protected bool isResolved;
        
        protected override void StartEvents()
        {
            if (!isRedirectEntity)
            {
                beastPart.entity.onDamaged += OnDamaged;
                beastPart.tile.OverrideMaterial(material);
            }
        }

        protected override void StopEvents()
        {
            if (beastPart == null || isRedirectEntity)
                return;
            
            beastPart.entity.onDamaged -= OnDamaged;
            // Restores the look that StartEvents overrode.
            beastPart.tile.ResetMaterial();
        }
        
        protected virtual async Task OnDamaged(DamageRecord record)
        {
            beastPart.RemoveTileModifier(this);
            
            if (!string.IsNullOrEmpty(collectSound))
                SoundController.I.PlayOneShot(collectSound);

            // Subclasses test this before awaiting the base, so a repeated damage event grants no
            // second reward.
            isResolved = true;
        }
    }
}
