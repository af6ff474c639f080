/*
 * Adds buildup toward a beast condition whenever the universal effect fires, and stamps the amount
 * in pink. Execute picks the stamp spot: the avatar when there is no impact, the impact point for
 * a single hit, or each hit tile's center for several hits. In the several-hit case all the
 * buildups run at once. TriggerBuildUp works out the amount from a fixed variable or the beast's
 * level times a factor, then always calls AddConditionBuildup on the fight's beast.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.Player.Ability.Effects
{
	public class BuildupConditionEffect : UniversalPlayerAbilityEffect
	{
		/// <summary>
		/// Fixed reads buildupAmountFixed; LevelRelative scales the beast's level by
		/// buildupAmountRelative.
		/// </summary>
		public enum AmountMode
		{
			Fixed,
			LevelRelative
		}


		public BeastConditionType conditionType;
		public AmountMode amountMode;
		public VariableReference buildupAmountFixed;
		public float buildupAmountRelative = 1;

		#region Effect Methods

		protected override async Task Execute(PlayerAbilityTrigger trigger, Projectile projectile = null, ImpactRecord impact = null, MovePath path = null, AreaOfEffect aoe = null, int stepCount = 0)
		{
			// A null impact means no hit position, so the stamp goes at the target avatar.
			if (impact == null)
				await TriggerBuildUp(ability.targetAvatar.transform.position);
			else if (impact.hitEntities.Count == 1)
				await TriggerBuildUp(impact.pos);
			else
			{
				// Zero or several hit entities land here: each entity starts its own buildup, so
				// the beast receives the amount once per entity, and an empty list adds nothing.
				// Every hit entity is expected to carry a Tile component.
				var tasks = new List<Task>();

				foreach (var entity in impact.hitEntities)
				{
					tasks.Add(TriggerBuildUp(entity.GetComponent<Beasts.Tiles.Tile>().GetCenter()));
				}

				await Task.WhenAll(tasks);
			}
		}

		private async Task TriggerBuildUp(Vector2 stampPosition)
		{
			var amount = 0;
			switch (amountMode)
			{
				case AmountMode.Fixed:
					amount = buildupAmountFixed.GetValue(ability.variableData, ability.isUpgraded);
					break;
				case AmountMode.LevelRelative:
					// Example: beast level 7 with buildupAmountRelative 1.5 gives FloorToInt(10.5)
					// = 10.
					amount = Mathf.FloorToInt((float)VoSingleton<FightManager>.I.beast.stats.level * buildupAmountRelative);
					break;
			}

			var alreadyActive = false;
			// Stays "Unknown" for a condition type with no case below, and alreadyActive then
			// stays false, so the stamp still shows.
			var conditionName = "Unknown";
			
			switch (conditionType)
			{
				case BeastConditionType.Anger:
					conditionName = "Taunt";
					alreadyActive = VoSingleton<FightManager>.I.beast.isAngry;
					break;
				case BeastConditionType.Scar:
					conditionName = "Scar";
					alreadyActive = VoSingleton<FightManager>.I.beast.isScarred;
					break;
				case BeastConditionType.Stun:
					conditionName = "Stun";
					alreadyActive = VoSingleton<FightManager>.I.beast.isStunned;
					break;
				case BeastConditionType.Weak:
					conditionName = "Drain";
					alreadyActive = VoSingleton<FightManager>.I.beast.isWeakened;
					break;
			}
			// The stamp is skipped while the condition is already active, but the buildup below is
			// added either way.
			if (!alreadyActive)
				SingletonManager<VoStampManager>.I.Stamp($"+{amount} {conditionName}", VoHelp.HexToColor("C61D6B"), stampPosition, VisualSettings.I.genericStamp, null, null, VoSingleton<FightManager>.I.arena.bounds);
			
			await VoSingleton<FightManager>.I.beast.AddConditionBuildup(conditionType, amount);
		}
		#endregion
	}
}
