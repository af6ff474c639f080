/*
 * A collectible spark that wiggles in place. Once sucked into the avatar, it adds one to the
 * fight's count for its data. Motes dropped on death start out uncollectable: OnJustSpawned
 * disables the collider and radius view and subscribes to the avatar's ability-end and turn-begin
 * events. Whichever event fires first runs EnablePickup, which restores both and unsubscribes both
 * handlers. OnPickup starts the suck-in at most once per instance.
 */
using BeastBreaker.Data;
using DG.Tweening;
using System;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;
using UnityEngine.TextCore;
using static VoApplication;
using Galnefen;
using BeastBreaker.Player.Ability;

namespace BeastBreaker.Pickups
{
    public class MotePickup : Pickup
    {
        public SparkData data;
        public float fadeOutDuration = 0.4f;
        [Tooltip("Distance from the avatar the pickup is actually collected")]
        public float collectRadius = 10f;
        [Tooltip("The time it takes for this object to reach the avatar once picked up")]
        public float attractDuration = 0.4f;
        public Transform spriteTransform;
        public float spriteWiggleSpeed = 1;
        public float spriteWiggleDist = 50;

        private SpriteRenderer[] sprites;
        private float seed;
        /// <summary>
        /// Cleared on the first pickup so later overlaps while the mote is flying in do not queue
        /// another suck-in.
        /// </summary>
        private bool enablePickup = true;

        /// <summary>
        /// True from OnJustSpawned until EnablePickup; OnDestroy checks it to know whether the
        /// avatar handlers are still attached.
        /// </summary>
        public bool wasJustSpawned { get; private set; }

        private void Awake()
        {
            sprites = GetComponentsInChildren<SpriteRenderer>();
            foreach (var sprite in sprites)
            {
                // Each sprite tweens from white back to its own color over half a second.
                sprite.DOColor(Color.white, 0.5f).From();
            }

            // A random phase offset keeps motes spawned together from wiggling in step.
            seed = UnityEngine.Random.value * 100000;
        }

        private void OnDestroy()
        {
            if (wasJustSpawned && FightManager.I != null)
            {
                // Both handlers are unsubscribed here too, as in EnablePickup.
                FightManager.I.avatar.onAbilityEnd -= OnPlayerAbilityComplete;
                FightManager.I.avatar.onTurnBegin -= EnablePickup;
            }
        }

        private void Update()
        {
            // Circles the sprite around the pickup's origin; one lap takes 2π divided by
            // spriteWiggleSpeed seconds, about 6.3 at the default speed of 1.
            spriteTransform.localPosition = new Vector3(
                Mathf.Cos(seed + Time.time * spriteWiggleSpeed) * spriteWiggleDist,
                Mathf.Sin(seed + Time.time * spriteWiggleSpeed) * spriteWiggleDist);
        }

        public void OnJustSpawned()
        {
            GetComponent<Collider2D>().enabled = false;
            var pickupRadiusView = GetComponentInChildren<PickupRadiusView>();
            if (pickupRadiusView != null)
            {
                pickupRadiusView.gameObject.SetActive(false);
            }

            wasJustSpawned = true;
            FightManager.I.avatar.onAbilityEnd += OnPlayerAbilityComplete;
            FightManager.I.avatar.onTurnBegin += EnablePickup;
            
        }

        private void OnPlayerAbilityComplete(PlayerAbility ability)
        {
            EnablePickup();
        }

        private void EnablePickup()
        {
            GetComponent<Collider2D>().enabled = true;

            Debug.Log("Re-enable");

            // The view was deactivated in OnJustSpawned, so inactive children must be included to
            // find it again.
            var pickupRadiusView = GetComponentInChildren<PickupRadiusView>(true);
            if (pickupRadiusView != null)
            {
                Debug.Log("Re-enable!!");
                pickupRadiusView.gameObject.SetActive(true);
            }
            wasJustSpawned = false;
            FightManager.I.avatar.onAbilityEnd -= OnPlayerAbilityComplete;
            FightManager.I.avatar.onTurnBegin -= EnablePickup;
        }

        protected override async Task OnPickup(Entity entity)
        {
            if (!enablePickup) return;

            enablePickup = false;

            FightManager.I.avatar.AddShootTask(SuckTowards(entity.transform));
        }

        protected override async Task OnSuckedUp()
        {
            VoStampManager.I.Stamp(
                "+" + data.displayName,
                data.stampColor,
                transform.position,
                VisualSettings.I.sparkStamp,
                null,
                null,
                FightManager.I.arena.bounds);

            // The first mote of a given data sets its count to 1, and each later one adds 1.
            if (FightManager.I.collectedMotes.ContainsKey(data))
            {
                FightManager.I.collectedMotes[data] += 1;
            }
            else
            {
                FightManager.I.collectedMotes[data] = 1;
            }

            Destroy(gameObject);
        }
    }

   
}
