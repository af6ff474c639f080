/*
 * Checks one entity for one configured tile modifier. The entity must carry a BeastBreakable
 * component, and the enum value picks which modifier type to ask it about. Entities without that
 * component fail, and so does any enum value not listed in the switch.
 */
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Beasts.Parts;

namespace BeastBreaker.Player.Ability.Conditions
{
	public class HasTileModifierCondition : RestrictedTargetCondition
	{
		
		//
		//  Public Fields
		//
		
		public TileModifierType modifier;
		
		// 
		//  Overrides
		// 

		protected override bool EvaluateCondition(Entity entity, CheckConditionData conditionData)
		{
			if (entity.TryGetComponent(out BeastBreakable bb))
			{
				switch (modifier)
				{
					// A case matches only when its guard also holds. If the tile lacks the chosen
					// modifier, control leaves the switch and reaches the false return instead of
					// trying another case.
					case TileModifierType.BonusAction when bb.HasTileModifier<BonusActionModifier>():
					case TileModifierType.BonusAmmo when bb.HasTileModifier<BonusAmmoModifier>():
					case TileModifierType.BonusCharge when bb.HasTileModifier<BonusChargeModifier>():
					case TileModifierType.Cracked when bb.HasTileModifier<CrackedModifier>():
					case TileModifierType.Explosive when bb.HasTileModifier<ExplosiveModifier>():
					case TileModifierType.Fragile when bb.HasTileModifier<FragileModifier>():
					case TileModifierType.Loot when bb.HasTileModifier<LootModifier>():
					case TileModifierType.Stunted when bb.HasTileModifier<StuntedModifier>():
					case TileModifierType.Unstable when bb.HasTileModifier<UnstableModifier>():
					case TileModifierType.WeakPoint when bb.HasTileModifier<WeakPointModifier>():
					case TileModifierType.Decay when bb.HasTileModifier<DecayModifier>():
						return true;
				}
			}

			return false;
		}
	}
}
