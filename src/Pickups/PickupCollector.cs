/*
 * Collects pickups around the avatar as its projectile moves. The component's enabled flag follows
 * the projectile, turning on when it starts moving and off when it stops. On every step it queries
 * a circle of the current pickup radius for colliders on the pickup mask and picks each one up in
 * turn. When an ability ends, it syncs the physics transforms so later queries see the objects
 * that moved.
 */
using BeastBreaker.Records;
using DG.Tweening;
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Pickups
{
    public class PickupCollector : MonoBehaviour
    {
        public LayerMask pickupMask;
        public event Action<Pickup> onPickupCollected;

        private BeastBreaker.Player.Avatar avatar;
        private Collider2D[] overlap;

        /// <summary>
        /// The radius in grid steps: the avatar's starting radius after its modifiers are applied.
        /// </summary>
        public int pickupRadius => avatar.pickupRadius.Calculate(avatar.startingPickupRadius);

        /// <summary>
        /// Converts the radius to world units; a radius of 3 steps with a step size of 100 gives
        /// 300.
        /// </summary>
        public float worldRadius => pickupRadius * GameSettings.I.stepSize;

        private void Awake()
        {
            avatar = GetComponent<BeastBreaker.Player.Avatar>();
            avatar.projectile.onStartMove += OnProjectileStartMove;
            avatar.projectile.onEndMove += OnProjectileEndMove;
            avatar.projectile.onTakeStep += OnProjectileTakeStep;
            avatar.onAbilityEnd += OnAbilityEnd;
            overlap = new Collider2D[10]; // should be enough for a set
            enabled = false;
        }

        private void OnDestroy()
        {
            avatar.projectile.onStartMove -= OnProjectileStartMove;
            avatar.projectile.onEndMove -= OnProjectileEndMove;
            avatar.projectile.onTakeStep -= OnProjectileTakeStep;
            avatar.onAbilityEnd -= OnAbilityEnd;
        }

        private void OnProjectileStartMove(Projectile projectile)
        {
            enabled = true;
        }

        private void OnProjectileEndMove(Projectile projectile, MovePath movePath)
        {
            enabled = false;
        }

        private async Task OnAbilityEnd(Player.Ability.PlayerAbility ability)
        {
            Physics2D.SyncTransforms();
        }

        private async Task OnProjectileTakeStep(Projectile projectile, int stepsMoved, MovePath movePath)
        {
            await TryPickup();
        }

        public async Task TryPickup()
        {
            // Fills the reusable buffer without allocating; any hits beyond the buffer's length
            // are not reported.
            int overlapCount = Physics2D.OverlapCircleNonAlloc(
                                                (Vector2)transform.position,
                                                worldRadius,
                                                overlap,
                                                pickupMask.value);


            if (overlapCount > 0)
            {
                for (int i = 0; i < overlapCount; i++)
                {
                    var pickup = overlap[i].gameObject.GetComponent<Pickup>();

                    if (pickup != null)
                    {
                        // Each pickup is awaited before the next one. onPickupCollected is raised
                        // after every PickUp call, whether or not CanPickup let it through.
                        await pickup.PickUp(avatar.entity);
                        onPickupCollected?.Invoke(pickup);
                    }
                }
            }
        }
    }
}
