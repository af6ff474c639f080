/*
 * Records an entity's death: dealer, target, whether it came from a touch, and optionally the
 * DamageRecord behind it, which stays null when not passed.
 */
namespace BeastBreaker.Records
{
    public class DeathRecord
    {
        public IDamageDealer attacker;
        public Entity attackingEntity => attacker as Entity;
        public Entity targetEntity;
        public bool diedFromTouch;
        public DamageRecord damageRecord;

        public DeathRecord(IDamageDealer damageDealer, Entity target, bool fromTouch, DamageRecord damageRecord = null)
        {
            attacker = damageDealer;
            targetEntity = target;
            diedFromTouch = fromTouch;
            this.damageRecord = damageRecord;
        }
    }
}
