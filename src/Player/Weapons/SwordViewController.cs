/*
 * Gives the sword an action budget shown in actionsDisplay. Each turn refills actions to their max
 * and adds per-turn charge, every non-consumable ability spends one action, and ending the turn
 * drops all remaining actions.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Resources;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Weapons {
	
	public class SwordViewController : WeaponViewController {

		[RequireReference] public ResourceView actionsDisplay;

		public override async Task EquipTo (Avatar avatar) {

			actionsDisplay.gameObject.SetActive (true);
			actionsDisplay.SetResource(avatar.actions);

			await base.EquipTo (avatar);
		}

		public override async Task ResolveTurn () {

			await avatar.actions.Gain (avatar.actions.max);
			await avatar.charge.Gain ((int)avatar.chargePerTurn);

			await base.ResolveTurn ();
		}

		protected override bool CanAffordAbility(PlayerAbility ability) {
			// With zero actions no ability is affordable, whatever the base check says.
			return (int)avatar.actions > 0 && base.CanAffordAbility(ability);
		}

		protected override void PayForAbility(PlayerAbility ability) {

			// Consumable abilities skip the action cost but still go through the base payment
			// below.
			if(!(ability is ConsumableAbility)) {
				AsyncUtils.FireAndForget(() => avatar.actions.Lose(1));
			}

			base.PayForAbility(ability);
		}

		public override async Task EndTurn () {
			await avatar.actions.LoseAll ();
			await base.EndTurn ();
		}
	}
}
