/*
 * Runs the Mallow companion's attack: it throws a few projectiles inward from the arena border at
 * slightly random angles. Execute casts one ray per evenly spaced angle from the origin and spawns
 * a projectile near the first arena edge the ray crosses. It cycles through the projectileData
 * entries and collects every Shoot task, then returns only when all have finished. OnBounce plays
 * a sound on each impact until OnEndMove detaches both handlers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using BeastBreaker.Player.Ability;
using BeastBreaker.Records;
using UnityEngine;
using UnityAsync;
using Galnefen;

namespace BeastBreaker.Battle.Companions
{
    public class MallowBattleCompanion : BattleCompanion
    {
        public delegate Task MyFunction();

        [SerializeField]
        private int throwSteps = 10;

        [SerializeField]
        private int projectileCount = 3;

        [SerializeField]
        private PlayerAbilityProjectile[] projectileData;

        [SerializeField]
        private float preDelay = .2f;

        [SerializeField]
        private float midDelay = .05f;

        [SerializeField, FMODUnity.EventRef]
        private string shootSound;

        [SerializeField, FMODUnity.EventRef]
        private string hitSound;
        public override async Task Execute()
        {
            isUsed = true;
            var area = FightManager.I.arena.bounds;
            var p1 = area.min;
            var p2 = area.min + Vector2.right * area.width;
            var p3 = area.max;
            var p4 = area.max - Vector2.right * area.width;

            var segments = new[]
            {
                (p1, p2), (p2, p3), (p3, p4), (p4, p1)
            };

            await Await.Seconds(preDelay);
            var tasks = new List<Task>();
            // The default of 3 projectiles puts 120° between rays: 0°, 120° and 240°.
            var angleStep = 360f / projectileCount;
            for (int i = 0; i < projectileCount; i++)
            {
                var rayPoint = VoHelp2D.GetVector(i * angleStep, 100000f);

                for (int j = 0; j < 4; j++)
                {
                    var hit = VoHelp2D.GetLineIntersection(Vector2.zero, rayPoint, segments[j].Item1, segments[j].Item2);
                    if (hit != null)
                    {
                        // The loop index is passed through VoHelp.WrapCount with the array length
                        // to choose which projectileData entry each throw uses.
                        var useProjectile = projectileData[VoHelp.WrapCount(i, projectileData.Length)];
                        var projectileObj = Instantiate(useProjectile.prefab);
                        projectileObj.speedMultiplier = useProjectile.speedMultiplier;
                        // Each projectile starts with throwSteps in stepsRemaining, taken from
                        // this component rather than from the projectile data.
                        projectileObj.stepsRemaining = throwSteps;
                        projectileObj.transform.position = Vector2.MoveTowards(hit.Value, Vector2.zero, 100f);
                        var shootAngle = VoHelp2D.GetAngleDiff(Vector2.zero, projectileObj.transform.position);
                        // The ±10° jitter spreads the throws. A ray at 120° can fire anywhere from
                        // 110° to 130°.
                        shootAngle += Random.Range(-10f, 10f);
                        AsyncUtils.FireAndForget(() => projectileObj.Aim(VoHelp2D.GetVector(shootAngle, 1f), useProjectile));
                        projectileObj.onImpact += OnBounce;
                        projectileObj.onEndMove += OnEndMove;
                        // The Shoot tasks are gathered so the final Task.WhenAll keeps Execute
                        // running until every projectile has finished.
                        tasks.Add(projectileObj.Shoot(null));
                        SoundController.I.PlayOneShot(shootSound);
                        await Await.Seconds(midDelay);
                        break;
                    }
                }
            }
            
            TileAfterImage.FadeAllAfterImages();
            await Task.WhenAll(tasks);
        }

        private async Task OnBounce(Projectile projectile, ImpactRecord impact, MovePath movePath)
        {
            SoundController.I.PlayOneShot(hitSound);
        }

        /// <summary>
        /// Once a projectile stops moving, both handlers are removed from it, so later impacts on
        /// that instance play no hit sound.
        /// </summary>
        private async Task OnEndMove(Projectile projectile, MovePath movePath)
        {
            projectile.onImpact -= OnBounce;
            projectile.onEndMove -= OnEndMove;
        }
    }
}
