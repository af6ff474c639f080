/*
 * An awaitable callback that receives a projectile and its path when grinding begins.
 */
using System.Threading.Tasks;

namespace BeastBreaker.Player.Ability.Events {
	public interface IProjectileGrindBegin {
		Task OnProjectileGrindBegin(Projectile projectile, MovePath path);
    }
}
