/*
 * Bonus tile that, on its resolving hit, gives the avatar amount ammo and stamps the gained count
 * at the tile.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Battle.TileModifiers
{
    /// <summary>
    /// Grants the player +X Ammo to their Pistol.
    /// </summary>
    public class BonusAmmoModifier : BaseBonusModifier
    {
        /// <summary>
        /// Default of 3 shows as "+3 Ammo!"; the same value feeds both the gain and the stamp text.
        /// </summary>
        [SerializeField] int amount = 3;
        
        protected override async Task OnDamaged(DamageRecord record)
        {
            if (isResolved)
                return;
            
            await base.OnDamaged(record);
            
            // Add Ammo
            await FightManager.I.avatar.ammo.Gain(amount, false);
            
            SingletonManager<VoStampManager>.I.Stamp($"+{amount} Ammo!", Color.yellow,
                transform.position, VisualSettings.I.genericStamp, restrictBounds: FightManager.I.arena.bounds);
        }
    }
}
