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
			// Draw number of type int
			var drawnRoll = Mathf.RoundToInt(chance * 100);
			// Drawing from the avatar's deck instead of a plain random roll changes the deck's
			// state on every check.
			var whatCardGot = avatar.chanceDeck.Draw();
			var success = drawnRoll >= whatCardGot;

			Debug.Log($"[RandomChanceCondition] Chance:{drawnRoll} >= Deck:{whatCardGot} = {success}");

			return success;
		}
	}
}
