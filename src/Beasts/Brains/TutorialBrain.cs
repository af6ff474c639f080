/*
 * Acts as a two-phase tutorial beast. While its head core is alive it only plays pose animations,
 * and once the core is destroyed it switches to real attacks. In both phases, East or West picks
 * the side version and any other area picks the up version. A turn-around flag for the East or
 * South triangle goes to the animator together with the plan trigger.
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
    public class TutorialBrain : BeastBrain{

        [RequireReference]
        public TileData headCore;
        
        bool turnAround = false;

        public override async Task PlanTurn()
        {
            turnAround = IsAvatarInArea(ArenaArea.EastTriangle) || IsAvatarInArea(ArenaArea.SouthTriangle);
            
            // The head core's state picks the phase: alive gives poses, destroyed gives attacks.
            if(IsBeastPartAlive(headCore)){
                if(IsAvatarInArea(ArenaArea.EastTriangle) || IsAvatarInArea(ArenaArea.WestTriangle)){
                plan = "TutPose";
                } else {
                    plan = "TutPoseUp";
                }
            } else if(IsAvatarInArea(ArenaArea.EastTriangle) || IsAvatarInArea(ArenaArea.WestTriangle)){
                plan = "SideAttack";
            } else {
                plan = "UpAttack";
            }
        }
        
        public override async Task SetupTurn()
        {
            beast.animator.SetTrigger(plan);
            beast.animator.SetBool("TurnAround", turnAround);
        }

        public override async Task ResolveTurn()
        {
            
        }

        protected override void OnGainCondition(BeastCondition condition){
        }
    }
}
