/*
 * An awaitable callback that receives the entity a dagger detaches from.
 */
using System.Threading.Tasks;

namespace BeastBreaker.Player.Ability.Events {
	public interface IDaggerDetach {
		Task OnDaggerDetach(Entity entity);
	}
}
