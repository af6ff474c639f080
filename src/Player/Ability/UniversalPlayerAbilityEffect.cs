/*
 * Base effect that answers every ability and projectile trigger interface by funnelling each
 * callback into Execute, with a PlayerAbilityTrigger tag and whatever context that callback
 * carries. Subclasses override the parameterless Execute to react the same way to every trigger,
 * or the full overload to branch on the trigger and use the projectile, impact, path, area or step
 * count. By default the full overload ignores its arguments and calls the parameterless one.
 * Arguments a callback lacks keep their defaults: null, or a step count of zero.
 */
using System.Threading.Tasks;
using BeastBreaker.Player.Ability.Events;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Ability
{
    public abstract class UniversalPlayerAbilityEffect : PlayerAbilityEffect, IAbilityEnd, IAbilityStart, IDealtDamage, IProjectileAoeOverlap, IProjectileAoeSpawn, IProjectileStartMove, IProjectileEndMove, IProjectileImpact, IProjectileTakeStep, IProjectilePierce, IProjectileGrindBegin, IProjectileGrindEnd, IDaggerAttach, IDaggerDetach, IDaggerPickup, ITurnBegin
    {
        /// <summary>
        /// Names the callback that led to Execute; None is never passed by the callbacks here.
        /// </summary>
        protected enum PlayerAbilityTrigger
        {
            None,
            AbilityEnd,
            AbilityStart,
            DealtDamage,
            ProjectileAoeOverlap,
            ProjectileAoeSpawn,
            ProjectileEndMove,
            ProjectileImpact,
            ProjectileTakeStep,
            ProjectilePierce,
            ProjectileGrindBegin,
            ProjectileGrindEnd,
            DaggerAttach,
            DaggerDetach,
            DaggerPickup,
            TurnBegin
        }

        /// <summary>
        /// Empty by default, so a subclass that overrides neither Execute does nothing on any
        /// trigger.
        /// </summary>
        protected virtual async Task Execute()
        {
            
        }

        /// <summary>
        /// Overriding this without calling the base skips the parameterless Execute entirely.
        /// </summary>
        protected virtual async Task Execute(PlayerAbilityTrigger trigger, Projectile projectile = null, 
            ImpactRecord impact = null, MovePath path = null, AreaOfEffect aoe = null, int stepCount = 0)
        {
            await Execute();
        }
        
        public async Task OnAbilityEnd()
        {
            await Execute(PlayerAbilityTrigger.AbilityEnd);
        }
        
        public async Task OnAbilityStart()
        {
            await Execute(PlayerAbilityTrigger.AbilityStart);
        }

        public async Task OnDealtDamage(Projectile projectile, ImpactRecord impact)
        {
            await Execute(PlayerAbilityTrigger.DealtDamage, projectile, impact);
        }

        public async Task OnProjectileAoeOverlap(Projectile projectile, ImpactRecord impact)
        {
            await Execute(PlayerAbilityTrigger.ProjectileAoeOverlap, projectile, impact);
        }

        public async Task OnProjectileAoeSpawn(Projectile projectile, AreaOfEffect aoe)
        {
            // The area's own impact is passed as the impact argument as well as the area itself,
            // so impact-based logic also works for spawns.
            await Execute(PlayerAbilityTrigger.ProjectileAoeSpawn, projectile, aoe.impact, aoe: aoe);
        }
        
        public async Task OnProjectileStartMove(Projectile projectile)
        {
            await Execute(PlayerAbilityTrigger.ProjectileEndMove, projectile);
        }

        public async Task OnProjectileEndMove(Projectile projectile, MovePath path)
        {
            await Execute(PlayerAbilityTrigger.ProjectileEndMove, projectile, path: path);
        }

        public async Task OnProjectileImpact(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await Execute(PlayerAbilityTrigger.ProjectileImpact, projectile, impact, path);
        }
        
        public async Task OnProjectileTakeStep(Projectile projectile, int stepCount, MovePath path)
        {
            // The step count comes straight from the projectile's step callback, together with its
            // path, and no impact record is passed.
            await Execute(PlayerAbilityTrigger.ProjectileTakeStep, projectile, path: path, stepCount: stepCount);
        }

        /// <summary>
        /// Dagger attach and detach drop the entity, so Execute cannot tell which entity was
        /// involved.
        /// </summary>
        public async Task OnDaggerAttach(Entity entity)
        {
            await Execute(PlayerAbilityTrigger.DaggerAttach);
        }
        public async Task OnDaggerDetach(Entity entity)
        {
            await Execute(PlayerAbilityTrigger.DaggerDetach);
        }
        public async Task OnDaggerPickup()
        {
            await Execute(PlayerAbilityTrigger.DaggerPickup);
        }

        public async Task OnTurnBegin()
        {
            // Turn begin carries no context, only the tag.
            await Execute(PlayerAbilityTrigger.TurnBegin);
        }
        
        public async Task OnProjectilePierce(Projectile projectile, ImpactRecord impact, MovePath path)
        {
            await Execute(PlayerAbilityTrigger.ProjectilePierce, projectile, impact, path);
        }
        
        public async Task OnProjectileGrindBegin(Projectile projectile, MovePath path)
        {
            await Execute(PlayerAbilityTrigger.ProjectileGrindBegin, projectile, path: path);
        }
        
        public async Task OnProjectileGrindEnd(Projectile projectile, MovePath path)
        {
            await Execute(PlayerAbilityTrigger.ProjectileGrindEnd, projectile, path: path);
        }
    }
}
