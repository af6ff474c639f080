/*
 * Counts per-fight statistics in a StatTracker that allStats exposes. OnFightStart registers five
 * stats, then subscribes to round end, beast core death, beast condition gain and avatar pickup
 * collection, and each of these raises a counter. RoundsVsPar starts at the beast's par and drops
 * by one each round. For example, par 5 after 7 rounds gives -2.
 */
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Data;
using BeastBreaker.Pickups;
using BeastBreaker.Shared.StatTracking;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Battle
{
    public class BattleStatTracker : MonoBehaviour
    {
        private readonly StatTracker tracker = new StatTracker();
        public IEnumerable<StatData> allStats => tracker.allStats;

        /// <summary>
        /// Each core is counted once, and wasBeastAlive stops counting after the core death that
        /// leaves the beast dead.
        /// </summary>
        private HashSet<BeastCore> destroyedCores = new HashSet<BeastCore>();
        private bool wasBeastAlive = true;

        private void Start()
        {
            // Only the fight-start handler is added here, because the beast and avatar the other
            // handlers need are reached in OnFightStart.
            FightManager.I.onFightStart += OnFightStart;
        }

        private void OnDestroy()
        {
            // Unsubscribing from handlers that were never added is harmless; the beast and avatar
            // are only reached once a fight has set them up.
            if (FightManager.I == null)
            {
                return;
            }
            FightManager.I.onFightStart -= OnFightStart;
            FightManager.I.onRoundEnd -= OnRoundEnd;
            if (FightManager.I.beast == null || FightManager.I.avatar == null)
            {
                return;
            }
            FightManager.I.beast.onCoreDie -= OnBeastCoreDie;
            FightManager.I.beast.onGainCondition -= OnBeastConditionTriggered;
            FightManager.I.avatar.GetComponent<PickupCollector>().onPickupCollected -= OnPickupCollected;
        }

        private void OnFightStart()
        {
            tracker.RegisterStat(StatId.Rounds);
            tracker.RegisterStat(StatId.CoresDestroyed);
            tracker.RegisterStat(StatId.ConditionsTriggered);
            tracker.RegisterStat(StatId.PickupsCollected);
            tracker.RegisterStat(StatId.RoundsVsPar);

            FightManager.I.onRoundEnd += OnRoundEnd;
            FightManager.I.beast.onCoreDie += OnBeastCoreDie;
            FightManager.I.beast.onGainCondition += OnBeastConditionTriggered;
            FightManager.I.avatar.GetComponent<PickupCollector>().onPickupCollected += OnPickupCollected;

            // Initialize the otherwise unchanging par stat
            tracker.ModifyStat(StatId.RoundsVsPar, FightManager.I.beast.identity.par);
        }

        private async Task OnBeastCoreDie(BeastCore core)
        {
            // Sometimes core death can be called multiple times, so make sure we only count each core once
            if (destroyedCores.Add(core))
            {
                // The core death that kills the beast clears the flag and is still counted,
                // because ModifyStat runs afterwards; cores dying later are not counted.
                if (wasBeastAlive)
                {
                    if (!core.beast.isAlive)
                    {
                        wasBeastAlive = false;
                    }
                    tracker.ModifyStat(StatId.CoresDestroyed, 1);
                }
            }
        }

        private async Task OnBeastConditionTriggered(BeastCondition condition)
        {
            tracker.ModifyStat(StatId.ConditionsTriggered, 1);
        }

        private async Task OnRoundEnd()
        {
            // Round count and RoundsVsPar move together, one up and one down, each time a round
            // ends.
            tracker.ModifyStat(StatId.Rounds, 1);
            // This should only be negative
            tracker.ModifyStat(StatId.RoundsVsPar, -1);
        }

        private void OnPickupCollected(Pickup pickup)
        {
            tracker.ModifyStat(StatId.PickupsCollected, 1);
        }
    }
}
