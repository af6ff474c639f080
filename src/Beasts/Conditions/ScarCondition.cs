/*
 * Adds no event hooks; its instant effect lowers defense by the smaller of 3 and defense minus 1,
 * so defense 5 drops to 2, defense 2 drops to 1, and defense 1 loses nothing.
 */
using BeastBreaker.Data;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker.Beasts.Conditions
{
    public class ScarCondition : BeastCondition
    {
        public override BeastConditionType conditionType => BeastConditionType.Scar;
        protected override void StartEvents()
        {
        }
        protected override void StopEvents()
        {
        }
        public override async Task ApplyInstantEffect()
        {
            var defenseToLose = Mathf.Min(3, beast.stats.defense-1);
            await beast.stats.defense.Lose(defenseToLose);
        }
    }
}
