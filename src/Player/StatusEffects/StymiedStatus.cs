/*
 * Has no listeners, so only the value and per-turn decay from the base class apply.
 */
namespace BeastBreaker.Player.StatusEffects
{
	public class StymiedStatus : StatusEffect
	{
		protected override void StartListeners()
		{
		}

		protected override void StopListeners()
		{
		}
	}
}
