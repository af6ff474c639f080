/*
 * Defines the base for effects placed under ability event components, together with the data
 * bundle that their conditions read. An effect gets its parent event in Initialize, collects the
 * condition components on its own GameObject, and combines them under All or Any. DealDamage
 * damages entities and then reports to the ability so that onDealtDamage can fire.
 * RestrictedTargetCondition tests each hit entity on its own and can narrow the impact down to the
 * entities that passed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeastBreaker.Records;
using UnityEngine;

namespace BeastBreaker.Player.Ability
{
    /// <summary>
    /// Only ability is always supplied, so projectile, impact and movePath may be null.
    /// </summary>
    public struct CheckConditionData
    {
        public readonly PlayerAbility ability;
        public readonly Projectile projectile;
        public readonly ImpactRecord impact;
        public readonly MovePath movePath;

        public CheckConditionData(PlayerAbility ability, Projectile projectile = null, ImpactRecord impact = null,
            MovePath movePath = null)
        {
            this.ability = ability;
            this.projectile = projectile;
            this.impact = impact;
            this.movePath = movePath;
        }
    }

    public abstract class PlayerAbilityEffect : MonoBehaviour
    {
        public enum ConditionMode
        {
            All,
            Any
        }

        public ConditionMode conditionMode = ConditionMode.All;

        protected PlayerAbilityEvent parentEvent;
        /// <summary>
        /// Valid only after Initialize has set parentEvent.
        /// </summary>
        protected PlayerAbility ability => parentEvent.ability;

        private PlayerAbilityEffectCondition[] conditions;

        public void Initialize(PlayerAbilityEvent abilityEvent)
        {
            parentEvent = abilityEvent;
            // Uses GetComponents, so only conditions on this same GameObject count, not those on
            // its children.
            conditions = GetComponents<PlayerAbilityEffectCondition>();
        }

        public virtual void Cleanup()
        {
        }

        public bool CheckConditions(CheckConditionData conditionData)
        {
            // An effect with no conditions always passes.
            if (conditions.Length == 0)
            {
                return true;
            }

            switch (conditionMode)
            {
                case ConditionMode.All:
                    return conditions.All(x => x.CheckCondition(conditionData));
                case ConditionMode.Any:
                    return conditions.Any(x => x.CheckCondition(conditionData));
            }

            // Reached only if conditionMode holds a value outside the enum.
            throw new System.ArgumentOutOfRangeException(nameof(conditionMode));
        }

        /// <summary>
        /// Runs in order: the entity is damaged first, and the ability is then told so its callback
        /// fires.
        /// </summary>
        protected async Task DealDamage(int damage, Projectile projectile, ImpactRecord impact, Entity entity,
            DamageRecord.DamageFlavor flavor = DamageRecord.DamageFlavor.Normal)
        {
            await entity.Damage(damage, projectile.entity, impact, flavor: flavor);
            await ability.OnDealtDamage(damage, projectile, impact);
        }

        protected async Task DealDamage(int damage, Projectile projectile, ImpactRecord impact,
            List<Entity> targetEntities, DamageRecord.DamageFlavor flavor = DamageRecord.DamageFlavor.Normal)
        {
            // Starts damage on all targets together and finishes when every one of them is done.
            await Task.WhenAll(targetEntities.Select(entity =>
                DealDamage(damage, projectile, impact, entity, flavor)));
        }

        public bool IsParentValid()
        {
            // Universal effects are valid under any event. Any other effect must sit under a
            // PlayerAbilityEvent whose interface type it implements.
            if (this is UniversalPlayerAbilityEffect)
                return true;

            PlayerAbilityEvent abilityEvent = GetComponentInParent<PlayerAbilityEvent>();
            return abilityEvent != null && abilityEvent.eventInterfaceType.IsInstanceOfType(this);
        }
    }

    public abstract class RestrictedTargetCondition : PlayerAbilityEffectCondition
    {
        public bool filterImpactedEntities = true;

        protected abstract bool EvaluateCondition(Entity entity, CheckConditionData conditionData);

        public override bool CheckCondition(CheckConditionData conditionData)
        {
            // With no projectile or no impact this check fails, and opposite does not turn the
            // result around.
            if (conditionData.projectile == null || conditionData.impact == null)
            {
                return false;
            }

            // opposite is applied to each entity. For example, with opposite set, if A matches and
            // B does not, then B passes, the check succeeds and the impact is narrowed to B.
            if (conditionData.impact.hitEntities.Any(x => EvaluateCondition(x, conditionData) != opposite))
            {
                if (filterImpactedEntities)
                {
                    // SetEntities changes the shared impact, so later conditions and effects see
                    // only the entities that passed.
                    conditionData.impact.SetEntities(conditionData.impact.hitEntities
                        .Where(x => EvaluateCondition(x, conditionData) != opposite).ToList());
                }

                return true;
            }

            return false;
        }

        protected override bool EvaluateCondition(CheckConditionData conditionData)
        {
            var impact = conditionData.impact;
            if (impact == null)
                return false;

            // Tests the hit entities without opposite and without filtering, and fails when there
            // is no impact.
            return impact.hitEntities.Any(x => EvaluateCondition(x, conditionData));
        }
    }
}
