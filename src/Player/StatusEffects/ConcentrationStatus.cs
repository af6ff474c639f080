using BeastBreaker.Player.Ability;
using UnityAsync;

namespace BeastBreaker.Player.StatusEffects
{
	/// <summary>
	/// While active, every player ability costs no charge; removing the effect puts each cost back
	/// to its start amount.
	/// </summary>
	public class ConcentrationStatus : StatusEffect
	{
		// on start: set the charge cost of playerabilities to 0
		// on stop: restore the charge cost to initial value
        protected override async void StartListeners()
        {
			// The method is async void, so callers do not wait for all costs to reach zero.
			foreach(PlayerAbility ability in avatar.weapon.playerAbilities)
			{
				await ability.chargeCost.SetAmount(0);
			}
        }

        protected override async void StopListeners()
        {
			foreach (PlayerAbility ability in avatar.weapon.playerAbilities)
			{
				await ability.chargeCost.SetAmount(ability.chargeCost.startAmount);
			}
        }
    }
}
