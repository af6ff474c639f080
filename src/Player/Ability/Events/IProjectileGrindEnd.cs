/*
 * An awaitable callback that receives a projectile and its path when grinding ends.
 */
using System.Threading.Tasks;

namespace BeastBreaker.Player.Ability.Events {
	public interface IProjectileGrindEnd {
		Task OnProjectileGrindEnd(Projectile projectile, MovePath path);
    }
}
