/*
 * Bundles one attack's dealer, target, damage as a Resource and impact; attackingEntity casts the
 * dealer to Entity and is null when the dealer is not one.
 */
using BeastBreaker.Resources;

namespace BeastBreaker.Records
{
    public class AttackRecord
    {
        public IDamageDealer attacker;
        public Entity attackingEntity => attacker as Entity;
        public Entity targetEntity;
        public Resource damage;
        public ImpactRecord ImpactRecord;

        public AttackRecord(IDamageDealer damageDealer, Entity target, Resource damageResource, ImpactRecord impact)
        {
            attacker = damageDealer;
            targetEntity = target;
            damage = damageResource;
            ImpactRecord = impact;
        }
    }
}
