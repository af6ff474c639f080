/*
 * Sets the avatar's isDazed flag while the effect is active and clears it again when listeners
 * stop.
 */
namespace BeastBreaker.Player.StatusEffects
{
	public class DazedStatus : StatusEffect
	{
        protected override void StartListeners()
        {
			avatar.isDazed = true;
        }

        protected override void StopListeners()
        {
			avatar.isDazed = false;
		}
	}
}
