/*
 * An awaitable callback with no arguments, run at turn start.
 */
using System.Threading.Tasks;

namespace BeastBreaker.Player.Ability.Events {
	public interface ITurnBegin {
		Task OnTurnBegin();
	}
}
