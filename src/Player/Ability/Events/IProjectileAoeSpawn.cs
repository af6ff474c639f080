/*
 * An awaitable callback that receives a projectile and its spawned area effect.
 */
using System.Threading.Tasks;

namespace BeastBreaker.Player.Ability.Events {
	public interface IProjectileAoeSpawn {
		Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe);
	}
}
