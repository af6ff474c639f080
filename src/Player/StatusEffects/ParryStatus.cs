/*
 * Cancels incoming attacks. Every attack on the avatar's entity has its damage set to zero, then
 * the trigger sound plays and a cyan PARRIED stamp appears at the avatar, kept inside the arena
 * bounds.
 */
using BeastBreaker.Records;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Player.StatusEffects
{
	public class ParryStatus : StatusEffect
	{
		protected override void StartListeners()
		{
			avatar.entity.onAttacked += OnAttacked;
		}

        protected override void StopListeners()
        {
			avatar.entity.onAttacked -= OnAttacked;
        }

        private async Task OnAttacked(AttackRecord record)
		{
			await record.damage.SetAmount(0);
			PlayActivateSound();
            SingletonManager<VoStampManager>.I.Stamp("PARRIED", Color.cyan, avatar.transform.position, VisualSettings.I.genericStamp, null, null, VoSingleton<FightManager>.I.arena.bounds);
		}
	}
}
