/*
 * Passes when the entity has a BeastCore whose beast has an enabled, uncancelled attack listing
 * that entity among its attackers; non-cores fail.
 */
using System.Linq;
using BeastBreaker.Beasts.Parts;

namespace BeastBreaker.Player.Ability.Conditions
{
	public class ImpactAttackingCoreCondition : RestrictedTargetCondition
	{
		//
		//  Overrides
		//

		protected override bool EvaluateCondition(Entity entity, CheckConditionData conditionData)
		{
			var core = entity.GetComponent<BeastCore>();

			return core != null && core.beast.GetAllAttacks()
				.Any(attack => attack.isActiveAndEnabled && !attack.wasCancelled && attack.attackingEntities.Contains(entity));
		}
	}
}
