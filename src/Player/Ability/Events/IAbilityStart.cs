/*
 * An awaitable callback with no arguments, run when an ability starts.
 */
using System.Threading.Tasks;

namespace BeastBreaker.Player.Ability.Events {
	public interface IAbilityStart {
		Task OnAbilityStart();
	}
}
