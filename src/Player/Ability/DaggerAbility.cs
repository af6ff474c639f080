/*
 * Dagger ability that tracks a knife count as a Resource and relays the dagger item's pickup,
 * attach and detach callbacks through its own async callbacks. Initialize builds the count from
 * the upgrade-dependent base count, so the count only exists after it runs. Each fired projectile
 * that carries a DaggerItem is linked back to this ability. A pickup adds one to the count before
 * listeners on onDaggerPickup run.
 */
using System.Threading.Tasks;
using BeastBreaker.Data;
using BeastBreaker.Pickups;
using BeastBreaker.Resources;
using UnityEngine;

namespace BeastBreaker.Player.Ability
{
    public class DaggerAbility : PlayerAbility
    {
        public AsyncCallback onDaggerPickup = new AsyncCallback();
        public AsyncCallback<Entity> onDaggerAttach = new AsyncCallback<Entity>();
        public AsyncCallback<Entity> onDaggerDetach = new AsyncCallback<Entity>();

        [Header("Dagger")]
        public bool usesAllCount;

        /// <summary>
        /// A base count of zero or less means the dagger has no count to show, and the views hide
        /// it.
        /// </summary>
        public bool hasCount => baseCount > 0;
        
        public Resource count { get; set; }

        public int baseCount
        {
            get
            {
                if (!isUpgraded)
                    return abilityData.baseKnifeCount;
                return abilityData.upgradedKnifeCount;
            }
        }

        public override void Initialize(Avatar avatar, bool isUpgraded, AbilityVariableData variableData)
        {
            base.Initialize(avatar, isUpgraded, variableData);
            
            count = new Resource(baseCount, -1, false);
        }

        public override int GetWeaponResourceCount()
        {
            return (int)count;
        }

        #region Callbacks
        protected override void RegisterProjectileEvents(Projectile projectile)
        {
            base.RegisterProjectileEvents(projectile);

            if (projectile.TryGetComponent(out DaggerItem item))
            {
                item.ability = this;
                item.onPickup += OnDaggerPickup;
                item.onAttach += OnDaggerAttach;
                item.onDetach += OnDaggerDetach;
            }
        }
        protected override void UnregisterProjectileEvents(Projectile projectile)
        {
            base.UnregisterProjectileEvents(projectile);

            // Dagger handlers are removed only when the projectile has no shooter; while it has
            // one, they stay hooked.
            if (projectile.shooter == null && projectile.TryGetComponent(out DaggerItem item))
            {
                item.onPickup -= OnDaggerPickup;
                item.onAttach -= OnDaggerAttach;
                item.onDetach -= OnDaggerDetach;
            }
        }
        /// <summary>
        /// The count is raised and awaited first, so pickup listeners already see the new value.
        /// </summary>
        private async Task OnDaggerPickup()
        {
            await count.Gain(1);
            await onDaggerPickup.Invoke();
        }
        private async Task OnDaggerAttach(Entity entity)
        {
            await onDaggerAttach.Invoke(entity);
        }
        private async Task OnDaggerDetach(Entity entity)
        {
            await onDaggerDetach.Invoke(entity);
        }
        #endregion
    }
}
