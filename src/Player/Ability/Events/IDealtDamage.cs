/*
 * An awaitable callback that receives the projectile and its impact record.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Ability.Events {
	public interface IDealtDamage {
		Task OnDealtDamage(Projectile projectile, ImpactRecord impact);
	}
}
