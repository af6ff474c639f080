/*
 * Lets a companion scan and mark every core of the current beast. After preDelay, it spawns a scan
 * effect and plays the scan sound at each living core in turn, pausing midDelay after each one.
 * Then it attaches a new tile modifier to each core and waits postDelay before the task completes.
 * Execute sets isUsed before its first await, so listeners see the companion as spent for the
 * whole sequence.
 */
using System.Threading.Tasks;
using BeastBreaker.Battle.TileModifiers;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Parts;
using FMODUnity;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker.Battle.Companions
{
    public class AlchemillaBattleCompanion : BattleCompanion
    {
        [EventRef]
        [SerializeField] private string scanSound;
        [SerializeField] private TileModifier tileModifierPrefab;
        [SerializeField] private GameObject scanEffectPrefab;
        [SerializeField] private float preDelay = 0.2f;
        [SerializeField] private float midDelay = 0.05f;
        [SerializeField] private float postDelay = 2.0f;

        #region Implementation of BattleCompanion

        public override async Task Execute()
        {
            isUsed = true;
            await Await.Seconds(preDelay);
            var beast = FightManager.I.beast;
            // Cores whose entity is not alive get no effect, no sound and no pause.
            foreach (BeastCore core in beast.allCores)
            {
                if (!core.entity.isAlive)
                {
                    continue;
                }
                Instantiate(scanEffectPrefab).transform.position = core.tile.GetCenter();
                SoundController.I.PlayOneShot(scanSound);
                await Await.Seconds(midDelay);
            }
            // This loop has no alive check, so dead cores receive a modifier too.
            foreach (BeastCore core in beast.allCores)
            {
                // Passing false parents the modifier to the core's entity while keeping its local
                // transform values, so it sits relative to that entity.
                TileModifier mod = Instantiate(tileModifierPrefab, core.entity.transform, false);
                core.AddTileModifier(mod);
            }
            
            await Await.Seconds(postDelay);
        }

        #endregion
    }
}
