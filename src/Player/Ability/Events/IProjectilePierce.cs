/*
 * An awaitable callback that receives the projectile, its pierce impact record and its move path.
 */
using System.Threading.Tasks;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Ability.Events {
	public interface IProjectilePierce {
		Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path);
    }
}
