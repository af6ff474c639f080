/*
 * Applies a -0.5 modifier to the avatar's steps while active. StopListeners removes that same
 * instance if the avatar still exists.
 */
namespace BeastBreaker.Player.StatusEffects
{
	public class SluggishStatus : StatusEffect
	{
        PlayerStatModifier modifier;
        protected override void StartListeners()
        {
            modifier = new PlayerStatModifier(-0.5f);
            avatar.avatarSteps.AddModifier(modifier);
        }

        protected override void StopListeners()
        {
			if(avatar!=null)
				avatar.avatarSteps.RemoveModifier(modifier);
        }
    }
}
