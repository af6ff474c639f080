/*
 * Bonus tile that, on its resolving hit, gives the avatar one extra action and stamps "+1 Action!"
 * at the tile, kept inside the arena bounds.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Battle.TileModifiers
{
    /// <summary>
    /// Grants the player +1 Action to the Action bonus.
    /// </summary>
    public class BonusActionModifier : BaseBonusModifier
    {
        protected override async Task OnDamaged(DamageRecord record)
        {
            // Stops a later damage event from granting another action.
            if (isResolved)
                return;
            
            await base.OnDamaged(record);

            // Add one action
            await FightManager.I.avatar.actions.Gain(1, false);
            
            SingletonManager<VoStampManager>.I.Stamp("+1 Action!", Color.yellow,
                transform.position, VisualSettings.I.genericStamp, restrictBounds: FightManager.I.arena.bounds);
        }
    }
}
