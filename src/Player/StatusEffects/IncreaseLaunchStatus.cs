/*
 * Adds a 0.5 modifier to the avatar's projectile steps while active, and removes that same
 * instance when listeners stop unless value or avatar is null.
 */
namespace BeastBreaker.Player.StatusEffects
{
	public class IncreaseLaunchStatus : StatusEffect
	{
		// changes to how many steps projectiles have
        private PlayerStatModifier modifier;
		protected override void StartListeners()
		{
			modifier = new PlayerStatModifier(0.5f);
			avatar.projectileSteps.AddModifier(modifier);
		}

		protected override void StopListeners()
		{
			if (value == null || avatar == null) return;
			avatar.projectileSteps.RemoveModifier(modifier);
		}
	}
}
