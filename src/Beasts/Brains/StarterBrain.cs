/*
 * Gives the beast a single fixed move: every plan is "AttackLeft", and setup fires that same
 * string as the animator trigger. Resolving a turn and gaining a condition do nothing.
 */
using Galnefen;

using UnityEngine;
using DG.Tweening;


using Galnefen.Numbers;

using BeastBreaker.Entities.Enemies;
using BeastBreaker.Utils;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Movement;
using System.Threading.Tasks;
using BeastBreaker.Arenas;
using BeastBreaker.Audio;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Parts;
using BeastBreaker.Battle.Projectiles;
using BeastBreaker.Beasts.Conditions;

namespace BeastBreaker.Beasts.Brains{
    public class StarterBrain : BeastBrain{
        public override async Task PlanTurn()
        {
            // The avatar's position is never read, so the plan stays the same on every turn.
            plan = "AttackLeft";
        }
        
        public override async Task SetupTurn()
        {
            beast.animator.SetTrigger(plan);
        }

        public override async Task ResolveTurn()
        {
            
        }

        protected override void OnGainCondition(BeastCondition condition){
        }
    }
}
