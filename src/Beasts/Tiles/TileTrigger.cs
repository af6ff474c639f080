/*
 * Conditions that trigger a tile, and the kinds of event fired.
 */
namespace BeastBreaker.Beasts.Tiles {
	public enum TriggerCondition {
		None,
		OnImpact,
		OnAttack,
		OnDamage,
		OnDeath,
		OnDamageDirectly
	}

	public enum TriggerEventType {
		None,
		CustomCallback
	}
}
