/*
 * Rejects negative status effects: when the avatar gains an effect marked Negative, the trigger
 * sound plays and that effect is removed on the next update. Positive effects pass through
 * untouched.
 */
using System;
using System.Threading.Tasks;
using UnityAsync;

namespace BeastBreaker.Player.StatusEffects
{
	public class ProtectionStatus : StatusEffect
	{
		protected override void StartListeners()
		{
			avatar.onStatusEffectAdded += OnStatusEffectAdded;
		}

		protected override void StopListeners()
		{
			avatar.onStatusEffectAdded -= OnStatusEffectAdded;
		}

		private async Task OnStatusEffectAdded(StatusEffect statusEffect)
		{
			if(statusEffect.effectType != EffectType.Negative) return;
			
			//	Block negative effects
			PlayActivateSound();
			RemoveStatusNextFrame(statusEffect);
		}

		/// <summary>
		/// Removal waits one update, so the blocked effect stays on the avatar until then.
		/// </summary>
		private async void RemoveStatusNextFrame(StatusEffect statusEffect)
		{
			await Await.NextUpdate();
			avatar.RemoveStatusEffect(statusEffect);
		}
	}
}
