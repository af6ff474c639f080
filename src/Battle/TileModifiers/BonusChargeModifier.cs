/*
 * Bonus tile that, on its resolving hit, gives the avatar amount charge and stamps the gained
 * count in cyan.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Battle.TileModifiers
{
    /// <summary>
    /// Grants the player some amount of Charge.
    /// </summary>
    public class BonusChargeModifier : BaseBonusModifier
    {
        /// <summary>
        /// Default of 10 shows as "+10 Charge!"; one value drives both gain and text.
        /// </summary>
        [SerializeField] int amount = 10;
        
        protected override async Task OnDamaged(DamageRecord record)
        {
            if (isResolved)
                return;
            
            await base.OnDamaged(record);
            
            // Add Charge
            await FightManager.I.avatar.charge.Gain(amount, false);
            
            SingletonManager<VoStampManager>.I.Stamp($"+{amount} Charge!", Color.cyan,
                transform.position, VisualSettings.I.genericStamp, restrictBounds: FightManager.I.arena.bounds);
        }
    }
}
