/*
 * Projectile repeat modes and angle shapes, each defaulting to None.
 */
namespace BeastBreaker.Player.Ability {

	public enum ProjectileRepeatMode {
		None,
		Fixed,
		Actions,
		WeaponResource,
		Charge,
		Variable
	}

	public enum ProjectileAngleShape {
		None,
		Cone,
		Circle
	}
}
