/*
 * Turns damage into block: each time the avatar's entity is damaged, its block grows by the damage
 * actually applied, and then the trigger sound plays.
 */
using BeastBreaker.Records;
using System.Threading.Tasks;

namespace BeastBreaker.Player.StatusEffects
{
	public class HardenedStatus : StatusEffect
	{
		protected override void StartListeners()
		{
			avatar.entity.onDamaged += OnDamaged;
		}

        protected override void StopListeners()
        {
			avatar.entity.onDamaged -= OnDamaged;
        }

        private async Task OnDamaged(DamageRecord record)
		{
			await avatar.entity.block.Gain(record.damageApplied, false);
			PlayActivateSound();
		}
	}
}
