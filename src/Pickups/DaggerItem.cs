/*
 * A pickup that can ride on another entity and, when collected, grants charge, health or a
 * consumable, and announces an ability name. Attaching records a parent and listens for its death.
 * Either the parent dying or a pickup while attached runs Detach, which fires onDetach, drops the
 * death listener and unparents the transform. Picking it up queues a suck-in task on the avatar.
 * When that task arrives, OnSuckedUp applies each configured bonus in turn and then invokes
 * onPickup. CanPickup gates collection on the avatar's charge, health and room for consumables.
 */
using BeastBreaker.AssetManagement;
using BeastBreaker.Battle.Consumables;
using BeastBreaker.Battle;
using BeastBreaker.Beasts;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;
using static VoApplication;
using FMODUnity;
using DG.Tweening;
using Galnefen;

namespace BeastBreaker.Pickups
{
    public class DaggerItem : Pickup
    {
        /// <summary>
        /// When set, its display name is stamped on collection; nothing else in this class reads
        /// it.
        /// </summary>
        public DaggerAbility ability { get; set; }

        public bool canOnlyPickupIfNotFullCharge;
        public int chargeBonusOnPickup;
        public bool canOnlyPickupIfNotFullHealth;
        public int healthBonusOnPickup;
        public ConsumableData consumableOnPickup;

        /// <summary>
        /// Hooks for other code: onPickup fires after every bonus has been applied, and onAttach
        /// and onDetach receive the parent entity.
        /// </summary>
        public AsyncCallback onPickup = new();
        public AsyncCallback<Entity> onAttach = new();
        public AsyncCallback<Entity> onDetach = new();

        /// <summary>
        /// Passed to the health gain so that, when true, the bonus may push health past its
        /// maximum.
        /// </summary>
        public bool healthBonusCanGoOverMax;

        private Entity parent;
        /// <summary>
        /// Time of the last "no room" stamp, used to show that message at most about once per
        /// second.
        /// </summary>
        private float lastWarning;

        protected override async Task OnPickup(Entity entity)
        {
            // Detaching first unparents the dagger so its transform no longer follows the parent
            // while it is sucked toward the collector.
            if (parent != null)
            {
                await Detach();
            }

            // The suck-in runs as a queued avatar shoot task; the bonuses are applied only when
            // the dagger reaches the collector.
            FightManager.I.avatar.AddShootTask(SuckTowards(entity.transform));
        }

        

        protected override bool CanPickup()
        {
            // The checks run in order and the first one that fails rejects the pickup; only the
            // consumable check shows a message.
            if (canOnlyPickupIfNotFullCharge && FightManager.I.avatar.charge.isAtMax)
            {
                return false;
            }

            if (canOnlyPickupIfNotFullHealth && FightManager.I.avatar.entity.health.isAtMax)
            {
                return false;
            }

            if (consumableOnPickup != null && !FightManager.I.avatar.hasRoomForConsumables)
            {
                // Throttles the stamp: if lastWarning is 3.0, the next one can appear only once
                // Time.time passes 4.0.
                if (Time.time > lastWarning + 1)
                {
                    VoStampManager.I.Stamp(
                        "No room to pickup!",
                        Color.green,
                        transform.position,
                        VisualSettings.I.genericStamp,
                        null,
                        null,
                        FightManager.I.arena.bounds);
                    lastWarning = Time.time;
                }
                
                return false;
            }

            return true;
        }

        protected override async Task OnSuckedUp()
        {
            // Each bonus stamps its text and then awaits its gain before the next bonus starts.
            // Amounts of zero or less are skipped.
            if (chargeBonusOnPickup > 0)
            {
                VoStampManager.I.Stamp(
                    $"+{chargeBonusOnPickup} Charge",
                    VoHelp.HexToColor("1DBFD2"),
                    transform.position,
                    VisualSettings.I.genericStamp,
                    null,
                    null,
                    FightManager.I.arena.bounds);
                await FightManager.I.avatar.charge.Gain(chargeBonusOnPickup);
            }

            if (healthBonusOnPickup > 0)
            {
                VoStampManager.I.Stamp(
                    $"+{healthBonusOnPickup} Health",
                    Color.red,
                    transform.position,
                    VisualSettings.I.genericStamp,
                    null,
                    null,
                    FightManager.I.arena.bounds);
                await FightManager.I.avatar.entity.health.Gain(healthBonusOnPickup, healthBonusCanGoOverMax);
            }

            if (consumableOnPickup != null)
            {
                VoStampManager.I.Stamp(
                    "+" + consumableOnPickup.shortName,
                    Color.green,
                    transform.position,
                    VisualSettings.I.genericStamp,
                    null,
                    null,
                    FightManager.I.arena.bounds);

                // The consumable's battle prefab is loaded through the asset manager before its
                // Consumable component is handed to the avatar.
                var consumablePrefab = await BBAssetManager.I.Load<GameObject>(
                    consumableOnPickup.battlePrefab,
                    BBAssetGroup.Battle,
                    $"battle prefab for consumable \"{consumableOnPickup.name}\"");
                FightManager.I.avatar.AddConsumable(consumablePrefab.GetComponent<Consumable>());
            }

            if (ability != null)
            {
                VoStampManager.I.Stamp(
                    "+" + ability.abilityData.GetDisplayName(false),
                    Color.green,
                    transform.position,
                    VisualSettings.I.genericStamp,
                    null,
                    null,
                    FightManager.I.arena.bounds);
            }

            await onPickup.Invoke();
        }

        /// <summary>
        /// Sets the parent that Detach later reads. Both callers of Detach run only after a parent
        /// has been set: the death handler and the pickup check on parent.
        /// </summary>
        public async Task OnAttachToObject(Entity entity)
        {
            parent = entity;
            parent.onDie += OnParentDied;
            await onAttach.Invoke(parent);
        }

        private async Task OnParentDied(DeathRecord record)
        {
            await Detach();
        }

        private async Task Detach()
        {
            await onDetach.Invoke(parent);
            // The handler is removed from the parent and the parent cleared here, so a later
            // pickup does not detach the dagger a second time.
            parent.onDie -= OnParentDied;
            parent = null;
            // The object may have been destroyed while the awaited handlers ran; Unity's null
            // check guards the transform access.
            if (this != null)
            {
                transform.SetParent(null);
            }

        }
    }
}
