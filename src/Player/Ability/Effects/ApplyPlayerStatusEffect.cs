/*
 * Gives the ability's target avatar a status effect from statusEffectPrefab, with a quantity read
 * from the amount variable, whenever the universal effect executes.
 */
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using BeastBreaker.Items;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;
using StatusEffect = BeastBreaker.Player.StatusEffects.StatusEffect;

namespace BeastBreaker.Player.Ability.Effects
{
	public class ApplyPlayerStatusEffect : UniversalPlayerAbilityEffect
	{
		public StatusEffect statusEffectPrefab;
		public VariableReference amount;

		#region Effect Methods

		protected override async Task Execute()
		{
			// The quantity depends on the ability's variable data and upgrade state;
			// AddStatusEffect is not awaited.
			ability.targetAvatar.AddStatusEffect(statusEffectPrefab, amount.GetValue(ability.variableData, ability.isUpgraded));
		}
		#endregion
	}
}
