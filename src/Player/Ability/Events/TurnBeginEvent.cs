/*
 * Runs this ability's turn-begin effects at the start of each of the avatar's turns, skipping
 * effects whose conditions fail.
 */
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Player.Ability.Events
{
	public class TurnBeginEvent : PlayerAbilityEvent<ITurnBegin>
	{
		#region Event Methods

		public override void Initialize(PlayerAbility ability)
		{
			base.Initialize(ability);
			// Subscribed only after base initialization has run.
			ability.targetAvatar.onTurnBegin += OnTurnBegin;
		}

		private void OnDestroy()
		{
			// Detaching here stops the avatar from calling a destroyed event.
			ability.targetAvatar.onTurnBegin -= OnTurnBegin;
		}

		private async Task OnTurnBegin()
		{
			// Only the ability is known at turn start, so conditions get no projectile, impact or
			// path.
			var conditionData = new CheckConditionData(ability);

			foreach (var e in effects)
			{
				if ((e as PlayerAbilityEffect).CheckConditions(conditionData)) await e.OnTurnBegin();
			}
		}

		#endregion
	}
}
