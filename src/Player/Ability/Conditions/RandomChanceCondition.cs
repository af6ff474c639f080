/*
 * Decides by drawing a card from the target avatar's chance deck rather than a fresh random
 * number, and logs every comparison.
 */
using UnityEngine;

namespace BeastBreaker.Player.Ability.Conditions
{
	public class RandomChanceCondition : PlayerAbilityEffectCondition
	{
		//
		//  Public Fields
		//
		
		[Range(0, 1)]
		public float chance;
		
		//
		//  Overrides
		//

		protected override bool EvaluateCondition(CheckConditionData conditionData)
		{
			var avatar = conditionData.ability.targetAvatar;
			// The chance as a whole percent
			var chancePercent = Mathf.RoundToInt(chance * 100);
			var drawnCard = avatar.chanceDeck.Draw();
			// Example: a chance of 0.25 rounds to 25, which passes against a drawn 25 or lower but
			// fails against 26.
			var success = chancePercent >= drawnCard;

			Debug.Log($"[RandomChanceCondition] Chance:{chancePercent} >= Deck:{drawnCard} = {success}");

			return success;
		}
	}
}
