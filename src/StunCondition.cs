/*
 * Stun fades at end of turn. When applied, it hides each of the beast's attacks, runs the beast's
 * stun response, then has the avatar leave any overlap.
 */
using BeastBreaker.Data;
using System.Threading.Tasks;
using UnityEngine;

namespace BeastBreaker
{
    namespace Beasts.Conditions
    {
        public class StunCondition : BeastCondition
        {
            public override BeastConditionType conditionType => BeastConditionType.Stun;

            public override bool fadesAtEndOfTurn => true;
            protected override void StartEvents()
            {
            }
            protected override void StopEvents()
            {
            }
            public override async Task ApplyInstantEffect()
            {
                foreach (var attack in beast.GetAllAttacks())
                {
                    attack.Hide();
                }
                await beast.OnStunned();
                // Pushes transform changes to the 2D physics scene so the overlap check works from
                // current positions.
                Physics2D.SyncTransforms();
                await FightManager.I.avatar.LeaveOverlap();
            }
        }
    }
}
