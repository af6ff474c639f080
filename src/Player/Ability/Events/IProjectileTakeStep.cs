/*
 * An awaitable callback that receives the projectile, its step count and its path.
 */
using System.Threading.Tasks;

namespace BeastBreaker.Player.Ability.Events {
	public interface IProjectileTakeStep {
		Task OnProjectileTakeStep(Projectile projectile, int stepCount, MovePath path);
	}
}
