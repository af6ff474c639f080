/*
 * An awaitable callback that receives a projectile and its finished move path.
 */
using System.Threading.Tasks;

namespace BeastBreaker.Player.Ability.Events {
	public interface IProjectileEndMove {
		Task OnProjectileEndMove(Projectile projectile, MovePath path);
    }
}
