/*
 * Picks an attack each turn from where the avatar stands and whether the pelvis core tile is still
 * alive, then fires the plan as an animator trigger at setup. The turned-around flag is set for
 * the East or North triangle, but only when the avatar is not also reported in the center.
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
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Parts;

namespace BeastBreaker.Beasts.Brains{
    public class TigerBrain : BeastBrain{

        [RequireReference]
        public TileData corePelvis;

        bool turnedAround = false;

        public override async Task PlanTurn()
        {

            // The center test is excluded here so that a center attack is never flagged as turned
            // around.
            turnedAround = !IsAvatarInArea(ArenaArea.CenterOfArena) && (IsAvatarInArea(ArenaArea.EastTriangle) || IsAvatarInArea(ArenaArea.NorthTriangle));
            
            if(IsAvatarInArea(ArenaArea.CenterOfArena)){
                // The center attack changes to its second form once the pelvis core is gone, so
                // center attacks depend on this core's state.
                if(IsBeastPartAlive(corePelvis)){
                    plan = "CenterAttack";
                } else {
                    plan = "CenterAttack2";
                }
                
            } else if(IsAvatarInArea(ArenaArea.EastTriangle) || IsAvatarInArea(ArenaArea.WestTriangle)){
                plan = "SideRush";
            } else {
                plan = "BottomBat";
            }
        }
        
        public override async Task SetupTurn()
        {
            beast.animator.SetTrigger(plan);
            beast.animator.SetBool("Turned Around", turnedAround);
        }

        public override async Task ResolveTurn()
        {
            
        }

        protected override void OnGainCondition(BeastCondition condition){
        }
    }
}
