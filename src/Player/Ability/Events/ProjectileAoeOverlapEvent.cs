using System.Threading.Tasks;
using BeastBreaker.Records;

namespace BeastBreaker.Player.Ability.Events
{
    /// <summary>
    /// Turns one AoE overlap into a separate synthetic impact for each hit entity, and sends each
    /// one through conditions and effects.
    /// </summary>
    public class ProjectileAoeOverlapEvent : PlayerAbilityEvent<IProjectileAoeOverlap>
    {
        public override void OnProjectileAdded(Projectile projectile)
        {
            projectile.onAoeOverlap += OnProjectileAoeOverlap;
        }
        public override void OnProjectileRemoved(Projectile projectile)
        {
            projectile.onAoeOverlap -= OnProjectileAoeOverlap;
        }
        
        private async Task OnProjectileAoeOverlap(Projectile projectile, System.Collections.Generic.List<Entity> hitEntities)
        {
            foreach(Entity entity in hitEntities)
            {
                // Each record is built fresh for the one entity hit, with no pierce and no grind,
                // and is marked as an AoE overlap. It is placed at the projectile's position and
                // direction, with the normal facing back along the move.
                ImpactRecord impactRecord = new ImpactRecord(projectile, projectile.transform.position, 
                    projectile.moveDir, projectile.moveDir, -projectile.moveDir, 
                    numObjectsHit: 1, isPierce: false, isGrind: false, isAreaOfEffect: true);
                impactRecord.AddEntity(entity);
                
                CheckConditionData conditionData = new CheckConditionData(ability, projectile, impactRecord);
                // Entities are handled in list order; each one's effects finish before the next
                // entity is processed.
                foreach (IProjectileAoeOverlap e in effects)
                {
                    if ((e as PlayerAbilityEffect).CheckConditions(conditionData))
                        await e.OnProjectileAoeOverlap(projectile, impactRecord);
                }
            }
        }
    }
}
