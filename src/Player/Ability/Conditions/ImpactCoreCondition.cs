/*
 * Passes for beast-core entities. When onlyVitalCores is set, the core's TileData must also be
 * vital, and it is read only after the core check passes.
 */
namespace BeastBreaker.Player.Ability.Conditions
{
	public class ImpactCoreCondition : RestrictedTargetCondition
	{
		//
		//  Public Fields
		//

		public bool onlyVitalCores;
		
		//
		//  Overrides
		//

		protected override bool EvaluateCondition(Entity entity, CheckConditionData conditionData)
		{
			if(onlyVitalCores)
				return entity.isBeastCore && entity.GetComponent<Beasts.Tiles.TileData>().isVital;

			return entity.isBeastCore;
		}
	}
}
