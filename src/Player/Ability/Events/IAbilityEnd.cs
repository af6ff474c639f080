/*
 * An awaitable callback with no arguments, run when an ability ends.
 */
using System.Threading.Tasks;

namespace BeastBreaker.Player.Ability.Events {
	public interface IAbilityEnd {
		Task OnAbilityEnd();
	}
}
