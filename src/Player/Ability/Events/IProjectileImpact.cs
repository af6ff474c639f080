/*
 * An awaitable callback that receives the projectile, its impact record and its current move path.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Ability.Events {
	public interface IProjectileImpact {
		Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path);
	}
}
