/*
 * An awaitable callback with no arguments, run on dagger pickup.
 */
using System.Threading.Tasks;

namespace BeastBreaker.Player.Ability.Events {
	public interface IDaggerPickup {
		Task OnDaggerPickup();
	}
}
