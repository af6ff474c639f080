/*
 * Rewards being attacked with an extra action. Any attack on the avatar's entity sets a flag and
 * shows a RIPOSTE stamp. At the next player turn start, actions are set to max plus one and the
 * flag clears.
 */
using BeastBreaker.Records;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Player.StatusEffects
{
	public class RiposteStatus : StatusEffect
	{
		private bool wasAttacked;
		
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
			wasAttacked = true;
			PlayActivateSound();
			SingletonManager<VoStampManager>.I.Stamp("RIPOSTE", Color.cyan, avatar.transform.position, VisualSettings.I.genericStamp, null, null, VoSingleton<FightManager>.I.arena.bounds);
		}

        protected override async Task OnPlayerTurnStart()
        {
            if (wasAttacked)
            {
				await avatar.actions.SetAmount(avatar.actions.max + 1);
				wasAttacked = false;
			}
            // The base per-turn decay runs after the bonus, and it can remove this effect once its
            // value is empty.
            await base.OnPlayerTurnStart();
		}
	}
}
