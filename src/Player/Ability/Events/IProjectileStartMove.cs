/*
 * An awaitable callback that receives only the projectile starting its move.
 */
using System.Threading.Tasks;

namespace BeastBreaker.Player.Ability.Events {
	public interface IProjectileStartMove {
		Task OnProjectileStartMove(Projectile projectile);
	}
}
