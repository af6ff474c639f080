/*
 * Refills actions to max and adds per-turn charge each turn, empties actions at turn end, and
 * requires an action for any ability. A non-consumable ability costs one action and one combo from
 * every unselected hammer ability, and a finished hammer ability gains one combo.
 */
using System;
using System.Threading.Tasks;
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using BeastBreaker.Resources;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Weapons {
	
	public class HammerViewController : WeaponViewController {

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
			// The action count is checked before base.CanAffordAbility, so with zero actions the
			// base check is never reached.
			return (int)avatar.actions > 0 && base.CanAffordAbility(ability);
		}

		protected override void PayForAbility(PlayerAbility ability) {

			if(!(ability is ConsumableAbility)) {

				AsyncUtils.FireAndForget(() => avatar.actions.Lose(1));

				foreach(PlayerAbility playerAbility in playerAbilities) {

					// The selected ability is skipped, so it keeps its combo while the others
					// drop; with three hammer abilities, the two unselected ones each lose one.
					if(playerAbility != selectedAbility) {

						if(playerAbility is HammerAbility hammerAbility) {
							AsyncUtils.FireAndForget(() => hammerAbility.combo.Lose(1));
						}

					}
				}
			}

			base.PayForAbility(ability);
		}

		protected override void OnAbilityEnd(PlayerAbility ability) {

			if(ability is HammerAbility hammerAbility) {
				AsyncUtils.FireAndForget(() => hammerAbility.combo.Gain(1));
			}

			base.OnAbilityEnd(ability);
		}

		public override async Task EndTurn () {
			await avatar.actions.LoseAll ();
			await base.EndTurn ();
		}
	}
}
