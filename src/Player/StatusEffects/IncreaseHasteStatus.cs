/*
 * Adds a 0.50001 modifier to the avatar's steps while active, and removes that same instance when
 * listeners stop unless value or avatar is null.
 */
namespace BeastBreaker.Player.StatusEffects
{
	public class IncreaseHasteStatus : StatusEffect
	{
		// changes to how many steps you can take
        private PlayerStatModifier modifier;
		protected override void StartListeners()
		{
			modifier = new PlayerStatModifier(0.50001f);
			avatar.avatarSteps.AddModifier(modifier);
		}

		protected override void StopListeners()
		{
			if (value == null || avatar == null) return;
			avatar.avatarSteps.RemoveModifier(modifier);
		}
	}
}
