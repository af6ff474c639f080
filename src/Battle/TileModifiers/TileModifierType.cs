/*
 * Kinds of tile modifier, with None as the zero default.
 */
namespace BeastBreaker.Battle.TileModifiers {
	public enum TileModifierType {
		None,
		BonusAction,
		BonusAmmo,
		BonusCharge,
		Cracked,
		Explosive,
		Fragile,
		Loot,
		Stunted,
		Unstable,
		WeakPoint,
		Decay
    }
}
