using System;
using System.Threading.Tasks;
using BeastBreaker.Data.Equipment;
using BeastBreaker.Player;
using BeastBreaker.Player.Ability;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Weapons {
	
	public class SpellbookViewController : WeaponViewController {

		public GameObject header;
		[RequireReference] public SpellbookComponent shuffleComponent;
		[RequireReference] public SpellbookComponent runComponent;

		/// <summary>
		/// -1 means no spread has been shown yet, so the first shuffle never deselects anything.
		/// </summary>
		private int currentSpread = -1;

		public override async Task EquipTo (Avatar avatar) {

			header.SetActive (false);
			// Run and shuffle components are placed at the front of the equipment list, ahead of
			// the base setup.
			this.equipment.Insert(0, runComponent);
			this.equipment.Insert(1, shuffleComponent);

			await base.EquipTo (avatar);

			AsyncUtils.FireAndForget(() => ShuffleSpread(false));
		}

		public override async Task ResolveTurn () {

			// Its abilities need an action (CanAffordAbility), so actions refill as for the sword.
			await avatar.actions.Gain (avatar.actions.max);
			await avatar.charge.FillToMax();
			await ShuffleSpread(false);

			await base.ResolveTurn ();
		}

		public async Task ShuffleSpread(bool guaranteeNewSpread) {

			var validSpreads = new System.Collections.Generic.List<int>();

			// Spreads start at index 2 and step by two, so each spread is a pair of abilities.
			// With 6 abilities the spreads are 2 and 4; a last ability without a partner starts none.
			for(int i = 2; i + 1 < this.playerAbilities.Count; i += 2) {
				validSpreads.Add(i);
			}

			int newSpread = VoHelp.PickRandom(validSpreads, index => guaranteeNewSpread ? index != currentSpread : true);

			// The selection is cleared only when the spread changes and the selected ability
			// belonged to the old pair.
			if(currentSpread != newSpread) {
				if(IsAbilityInSpread(this.selectedAbility, currentSpread)) {
					await DeselectAbility();
				}
			}

			currentSpread = newSpread;

			for(int i = 0; i < 2; i++) {
				// The pair is always shown in ability views 2 and 3.
				int viewIndex = i + 2;
				abilityViews[viewIndex].gameObject.SetActive(true);
				abilityViews[viewIndex].SetAbility(this.playerAbilities[currentSpread + i]);
			}
		}

		private bool IsAbilityInSpread(PlayerAbility ability, int spread) {

			// Out-of-range spreads, including the initial -1, count as holding no ability.
			if(spread < 0 || spread >= this.playerAbilities.Count || spread + 1 >= this.playerAbilities.Count) {
				return false;
			}

			return this.playerAbilities[spread] == ability || this.playerAbilities[spread + 1] == ability;
		}

		protected override bool CanAffordAbility(PlayerAbility ability) {
			return (int)avatar.actions > 0 && base.CanAffordAbility(ability);
		}
	}
}
