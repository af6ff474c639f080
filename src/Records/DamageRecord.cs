/*
 * Records one damage event against a target: dealer, flavor, impact, and health before and after.
 * The constructor fills only the identity fields; callers set health, applied damage, removed
 * block and isDueToCoreDeath.
 */
namespace BeastBreaker.Records
{
    public class DamageRecord
    {
        public IDamageDealer attacker;
        public Entity attackingEntity => attacker as Entity;
        public Entity targetEntity;
        public DamageFlavor flavor;
        /// <summary>
        /// Derived rather than stored: initialHealth 10 and resultHealth 4 give 6.
        /// </summary>
        public int damageRecieved => initialHealth - resultHealth;
        public int initialHealth;
        public int damageApplied;
        public int blockRemoved;
        public int resultHealth;
        public ImpactRecord ImpactRecord;
        public bool isDueToCoreDeath;
        
        public DamageRecord(IDamageDealer damageDealer, Entity target, ImpactRecord impact, DamageFlavor flavor = DamageFlavor.Normal)
        {
            attacker = damageDealer;
            targetEntity = target;
            ImpactRecord = impact;
            this.flavor = flavor;
        }
        
        public enum DamageFlavor
        {
            Normal = 0,
            PowerfulAreaOfEffect = 1,
            Pop = 2,
            LastVitalCoreDeath = 3,
        }
    }
}
