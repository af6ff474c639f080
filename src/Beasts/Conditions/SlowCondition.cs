/*
 * Adds no event hooks and no instant effect, so it only carries the Slow type through the base
 * class's duration and removal.
 */
using BeastBreaker.Data;
using System.Threading.Tasks;

namespace BeastBreaker.Beasts.Conditions
{
    public class SlowCondition : BeastCondition
    {
        public override BeastConditionType conditionType => BeastConditionType.Slow;
        protected override void StartEvents()
        {
        }
        protected override void StopEvents()
        {
        }
        public override async Task ApplyInstantEffect()
        {
        }
    }
}
