/*
 * An awaitable callback that receives a projectile and an overlap impact record.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Ability.Events {
	public interface IProjectileAoeOverlap {
		Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact);
	}
}
