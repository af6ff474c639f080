using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Records;
using UnityAsync;
using UnityEngine;
using Vodeo;

namespace BeastBreaker.Battle.TileModifiers
{
    /// <summary>
    /// Marker that explodes when its part dies, damaging every entity the area of effect overlaps.
    /// </summary>
    public class UnstableModifier : TileModifier
    {
        [SerializeField] private MeshGenerator meshGenerator;
        [SerializeField] private float aoePreDelay = .1f;
        [SerializeField] private float aoePostDelay = .1f;
        [SerializeField] private float minDelay = .01f;
        [SerializeField] private float delayReductionMultiplier = .05f;
        [SerializeField] private AreaOfEffect aoePrefab;

        [SerializeField] [ColorUsage(true, true)]
        private Color flashColor;

        [SerializeField] private float flashTime = 1f;
        [SerializeField] private ShakeDefinition explodeShake;

        /// <summary>
        /// Shared by all instances so that chained explosions in one turn can tell which one came
        /// first. It is reset at each player turn start.
        /// </summary>
        private static int triggerCounter;

        protected override void StartEvents()
        {
            CreateOverlay(meshGenerator);

            // Redirect parts neither explode nor take part in the turn counter.
            if (!isRedirectEntity)
            {
                beastPart.entity.onDie += OnDied;
                VoSingleton<FightManager>.I.onPlayerTurnStart += OnPlayerTurnStart;
            }

            beastPart.tile.Flash(flashColor, flashTime);
        }

        private async Task OnPlayerTurnStart()
        {
            triggerCounter = 0;
        }

        protected override void StopEvents()
        {
            // beastPart is null if SetBeastPart never ran, and redirect parts never subscribed.
            if (beastPart == null || isRedirectEntity)
                return;

            beastPart.entity.onDie -= OnDied;
            if (VoSingleton<FightManager>.I != null)
                VoSingleton<FightManager>.I.onPlayerTurnStart -= OnPlayerTurnStart;
        }

        private async Task OnDied(DeathRecord record)
        {
            var aoe = Instantiate(aoePrefab, beastPart.tile.GetCenter(), Quaternion.identity);
            aoe.onAddEntities += OnAoeOverlapEntities;

            // The first explosion of the turn counts as 1. Explosions it chains into count 2 and
            // up, and play without pauses.
            // Kept locally, since explosions chained during the awaits below raise the shared count.
            int triggerIndex = ++triggerCounter;

            //only play pre-animation for the first bomb (triggers happen at the same time)
            if (triggerIndex <= 1)
                await Await.Seconds(aoePreDelay);

            VoSingleton<WorldCamera>.I.shaker.Shake(explodeShake, 1f);

            //for any additional triggered bombs they shouldn't have a freeze or a delay
            if (triggerIndex > 1)
            {
                aoe.freezeTime = 0f;
                aoe.destroyDelay = 0f;
            }

            await aoe.FlashAndDie();

            if (triggerIndex <= 1)
                await Await.Seconds(aoePostDelay);

            // Removed only after the explosion finishes, so this marker still exists while the
            // blast resolves.
            beastPart.RemoveTileModifier(this);
        }

        private async Task OnAoeOverlapEntities(List<Entity> entities)
        {
            foreach (Entity entity in entities)
            {
                // Each overlapped entity takes a fixed 2 indirect damage, one after another.
                await entity.Damage(2, null, flavor: DamageRecord.DamageFlavor.Normal);
            }
        }
    }
}
