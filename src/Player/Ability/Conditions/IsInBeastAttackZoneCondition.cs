/*
 * Passes when the projectile's entity, or else the target avatar's entity, overlaps any active
 * attack of the fight's beast.
 */
using BeastBreaker.Beasts;

namespace BeastBreaker.Player.Ability.Conditions
{
	public class IsInBeastAttackZoneCondition : PlayerAbilityEffectCondition
	{
		//
		//  Overrides
		//

		protected override bool EvaluateCondition(CheckConditionData conditionData)
		{
			Entity e;
			
			// If projectile is null, assume the avatar
			if (conditionData.projectile != null)
				e = conditionData.projectile.entity;
			else
				e = conditionData.ability.targetAvatar.entity;


			foreach (var attack in FightManager.I.beast.GetAllActiveAttacks())
			{
				// Overlaps are recomputed for each attack just before it is queried, and the first
				// overlapping attack ends the loop.
				attack.EvaluateAllOverlappingEntities();
				
				if (attack.IsOverlappingEntity(e))
					return true;
			}

			return false;
		}
	}
}
