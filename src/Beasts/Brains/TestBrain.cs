/*
 * Chooses one of three attacks from the avatar's arena area and sets a turned-around flag, then
 * sends both to the animator at setup. The plan string is stored bare and only gets its "Play "
 * prefix when the trigger fires.
 */
using System.Threading.Tasks;


using Galnefen;
using UnityEngine;
using Galnefen.Numbers;

using BeastBreaker.Entities.Enemies;
using BeastBreaker.Utils;
using BeastBreaker.Beasts.Parts;
using BeastBreaker.Movement;
using BeastBreaker.Audio;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Parts;

namespace BeastBreaker.Beasts.Brains{
    public class TestBrain : BeastBrain{

        bool turnedAround = false;

        public override async Task PlanTurn()
        {
            // The avatar is turned around in the East or North triangle; West, South and Center
            // leave this false.
            turnedAround = IsAvatarInArea(ArenaArea.EastTriangle) || IsAvatarInArea(ArenaArea.NorthTriangle);
            
            // Center is checked first, so if another area check is also true, AttackCenter still
            // wins. Example: West gives AttackLeft and South gives AttackDown.
            if(IsAvatarInArea(ArenaArea.CenterOfArena)){
                plan = "AttackCenter";
            } else if(IsAvatarInArea(ArenaArea.WestTriangle) || IsAvatarInArea(ArenaArea.EastTriangle)){
                plan = "AttackLeft";
            } else {
                plan = "AttackDown";
            }
        }
        
        public override async Task SetupTurn()
        {
            // Example: plan "AttackLeft" fires the trigger "Play AttackLeft".
            string trigger = "Play "+ plan;

            beast.animator.SetTrigger(trigger);
            // Both bool spellings get the same value, so either parameter name in the animator
            // sees it.
            beast.animator.SetBool("Turned Around", turnedAround);
            beast.animator.SetBool("TurnAround", turnedAround);
        }

        public override async Task ResolveTurn()
        {
            
        }

        protected override void OnGainCondition(BeastCondition condition){
        }
    }
}
