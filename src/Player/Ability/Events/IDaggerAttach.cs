/*
 * An awaitable callback that receives the entity a dagger attaches to.
 */
using System.Threading.Tasks;

namespace BeastBreaker.Player.Ability.Events {
	public interface IDaggerAttach {
		Task OnDaggerAttach(Entity entity);
	}
}
