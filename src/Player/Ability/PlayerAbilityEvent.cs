/*
 * Defines ability event components that link a PlayerAbility to its child effects. The ability
 * calls Initialize, then StartListeners and StopListeners, reports projectiles as they are added
 * or removed, and calls Cleanup when it ends. The generic form gathers child components of its
 * interface type T and passes Initialize and Cleanup on to those that are PlayerAbilityEffects.
 */
using System;
using UnityEngine;

namespace BeastBreaker.Player.Ability
{
    public abstract class PlayerAbilityEvent : MonoBehaviour
    {
        public PlayerAbility ability { get; private set; }

        public virtual void Initialize(PlayerAbility ability)
        {
            this.ability = ability;
        }

        public virtual void Cleanup()
        {
        }

        public virtual void StartListeners()
        {
        }

        public virtual void StopListeners()
        {
        }

        public virtual void OnProjectileAdded(Projectile projectile)
        {
        }

        public virtual void OnProjectileRemoved(Projectile projectile)
        {
        }

        /// <summary>
        /// PlayerAbilityEffect.IsParentValid uses this type to check that an effect implements the
        /// interface of its parent event.
        /// </summary>
        public abstract Type eventInterfaceType { get; }
    }

    public abstract class PlayerAbilityEvent<T> : PlayerAbilityEvent
    {
        protected T[] effects;

        public override Type eventInterfaceType => typeof(T);

        public override void Initialize(PlayerAbility ability)
        {
            base.Initialize(ability);
            // Collected once here, so effects added later are not seen until Initialize runs
            // again.
            effects = GetComponentsInChildren<T>();
            foreach (T effect in effects)
            {
                // A T that is not a PlayerAbilityEffect is still listed in effects but is not
                // initialized or cleaned up here.
                if (effect is PlayerAbilityEffect playerAbilityEffect)
                {
                    playerAbilityEffect.Initialize(this);
                }
            }
        }

        public override void Cleanup()
        {
            foreach (T effect in effects)
            {
                if (effect is PlayerAbilityEffect playerAbilityEffect)
                {
                    playerAbilityEffect.Cleanup();
                }
            }
        }
    }
}
