/*
 * Runs the Noble companion's attack: it drops a ring of area-of-effect zones around the arena
 * centre in shuffled order, damaging the entities each zone overlaps. The upgraded version then
 * adds a large poison buildup to the beast. For each zone, Execute plays the sound, waits
 * aoePreDelay, spawns the zone and starts its flash without awaiting it. The damage comes from
 * OnAoeOverlapEntities.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using BeastBreaker.Records;
using UnityEngine;
using UnityAsync;
using Galnefen;

namespace BeastBreaker.Battle.Companions
{
    public class NobleBattleCompanion : BattleCompanion, IDamageDealer
    {
        [SerializeField]
        private int aoeCount = 5;

        [SerializeField]
        private int damage = 4;

        [SerializeField]
        private AreaOfEffect aoePrefab;

        [SerializeField]
        private float aoePreDelay = 1f;

        [SerializeField]
        private float aoePostDelay = .1f;

        [SerializeField, FMODUnity.EventRef]
        private string hitSound;

        [SerializeField]
        private bool isUpgraded;

        public string damageDealerName => name;

        public override async Task Execute()
        {
            isUsed = true;
            var area = FightManager.I.arena.bounds;

            var picksLeft = new List<int>();
            for (int i = 0; i < aoeCount; i++)
            {
                picksLeft.Add(i);
            }

            // The indices 0 to aoeCount-1 are shuffled, so every slot on the ring is used once but
            // in random order.
            VoHelp.Shuffle(ref picksLeft);

            foreach (var index in picksLeft)
            {
                var angleStep = 360f / aoeCount;
                var angle = angleStep * index;
                // With 5 zones the step is 72°, and each angle is jittered by up to ±14.4°. Sin
                // gives x and cos gives y, so 0° points up and angles turn clockwise. A 20×12
                // arena places zones min(10, 6)/2 = 3 units from the origin.
                angle += Random.Range(-angleStep * .2f, angleStep * .2f);
                var distance = Mathf.Min(area.width / 2, area.height / 2) / 2;
                var pos = new Vector2(Mathf.Sin(angle * Mathf.Deg2Rad), Mathf.Cos(angle * Mathf.Deg2Rad)) * distance;
                SoundController.I.PlayOneShot(hitSound);
                // The sound plays first, and the zone appears only after aoePreDelay.
                await Await.Seconds(aoePreDelay);
                var aoe = Instantiate(aoePrefab, pos, Quaternion.identity);
                aoe.onAddEntities += OnAoeOverlapEntities;
                AsyncUtils.FireAndForget(() => aoe.FlashAndDie());
                await Await.Seconds(aoePostDelay);
            }

            if (isUpgraded)
            {
                await FightManager.I.beast.AddConditionBuildup(BeastConditionType.Poison, 99999);    
            }
            
            await Await.Seconds(1f);
            TileAfterImage.FadeAllAfterImages();
        }

        /// <summary>
        /// Deals the configured damage to each overlapped entity in turn. A beast core that is one
        /// of the beast's vital entities, with health at or below damage, takes health − 1 instead.
        /// With damage 4, a vital core at 3 health takes 2 and is left at 1.
        /// </summary>
        private async Task OnAoeOverlapEntities(List<Entity> entities)
        {
            foreach (var entity in entities)
            {
                var realDamage = damage;
                if (entity.isBeastCore)
                {
                    if (FightManager.I.beast.vitalEntities.Contains(entity) && entity.health <= damage)
                    {
                        realDamage = entity.health - 1;
                    }
                }

                await entity.Damage(realDamage, this, null, false, DamageRecord.DamageFlavor.Normal);
            }
        }
    }
}
