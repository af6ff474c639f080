/*
 * Bonus tile that, on its resolving hit, adds amount to the combo of each hammer ability on the
 * avatar's weapon, then stamps "+Inertia!".
 */
using System.Threading.Tasks;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Battle.TileModifiers
{
    /// <summary>
    /// Increases Inertia for a player's weapon.
    /// </summary>
    public class BonusInertiaModifier : BaseBonusModifier
    {
        [SerializeField] int amount = 2;
        
        protected override async Task OnDamaged(DamageRecord record)
        {
            if (isResolved)
                return;
            
            await base.OnDamaged(record);

            // A weapon with no hammer ability still gets the stamp but no gain.
            foreach (PlayerAbility playerAbility in FightManager.I.avatar.weapon.playerAbilities)
            {
                if (playerAbility is HammerAbility hammerAbility)
                {
                    // The gain is handed to AsyncUtils.FireAndForget instead of being awaited
                    // here, so the stamp follows without waiting for it.
                    AsyncUtils.FireAndForget(() => hammerAbility.combo.Gain(amount, false));
                }
            }
            
            SingletonManager<VoStampManager>.I.Stamp($"+Inertia!", Color.green,
                transform.position, VisualSettings.I.genericStamp, restrictBounds: FightManager.I.arena.bounds);
        }
    }
}
