/*
 * While present, marks every attack under the beast as drained, inactive ones included, and clears
 * the mark when the component is destroyed.
 */
using BeastBreaker.Data;
using System.Threading.Tasks;

namespace BeastBreaker
{
    namespace Beasts.Conditions
    {
        public class WeakCondition : BeastCondition
        {
            public override BeastConditionType conditionType => BeastConditionType.Weak;
            protected override void StartEvents()
            {
                foreach (var attack in transform.GetComponentsInChildren<BeastAttack>(true))
                {
                    attack.isDrained = true;
                }
            }
            protected override void StopEvents()
            {
                foreach (var attack in transform.GetComponentsInChildren<BeastAttack>(true))
                {
                    attack.isDrained = false;
                }
            }
            public override async Task ApplyInstantEffect()
            {
                // Strength only drops while above 1, so 3 becomes 2 but 1 stays 1.
                if (beast.stats.strength > 1)
                    await beast.stats.strength.Lose(1);
            }
        }
    }
}
