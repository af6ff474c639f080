/*
 * Picks the turtle's attack from the avatar's area and shell core state. Between turns it keeps a
 * turn counter and a retract-readiness flag, and every few turns these allow a head retract.
 * PlanTurn reads the counter and SetupTurn advances it, so the retract timing assumes each plan is
 * followed by one setup.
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
    public class TurtleBrain : BeastBrain
    {

        [RequireReference]
        public TileData headCore;
        [RequireReference]
        public TileData shellLCore;
        [RequireReference]
        public TileData shellRCore;
        
        /// <summary>
        /// turnCount counts setups; readyRetract is -1 just after a retract or at start, 0 while
        /// waiting and 1 when armed.
        /// </summary>
        bool turnAround = false;
        int turnCount = 0;
        int readyRetract = -1;
        public override async Task PlanTurn()
        {
            turnAround = IsAvatarInArea(ArenaArea.EastTriangle) || IsAvatarInArea(ArenaArea.SouthTriangle);
            Debug.Log("Turn around: "+turnAround);
            Debug.Log("Turn Count: "+turnCount);
            // Trace: turn 1 (count 0) moves -1 to 0; turn 2 (count 1, odd) stays 0; turn 3 (count
            // 2) arms to 1. After a retract the cycle starts again from -1.
            if(readyRetract == -1){
                readyRetract = 0;
            } else if (turnCount%2 == 0){
                readyRetract = 1;
                Debug.Log("Ready to retract!");
            }

            // A center attack takes priority over the retract, and an armed flag stays at 1 until
            // a retract actually happens.
            if(IsAvatarInArea(ArenaArea.CenterOfArena)){
                plan = "AttackCenter";
            } else if (readyRetract == 1 && IsBeastPartAlive(shellLCore) && IsBeastPartAlive(shellRCore)){
                // Facing is forced forward for the retract, whatever the avatar's position.
                turnAround = false;
                plan = "HeadRetract";
                readyRetract = -1;
                
            } else if (IsAvatarInArea(ArenaArea.NorthTriangle)){
                if(IsAvatarInArea(ArenaArea.EastQuadrant)){
                    plan = "AttackUp_R";
                } else {
                    plan = "AttackUp_L";
                }
            } else if (IsAvatarInArea(ArenaArea.SouthTriangle)){
                // In the South triangle the quadrant mapping is mirrored: West gives _R here,
                // while in the North triangle East does.
                if(IsAvatarInArea(ArenaArea.WestQuadrant)){
                    plan = "AttackUp_R";
                } else {
                    plan = "AttackUp_L";
                }
            }
            else {
                plan = "AttackLeft";
            }
        }
        
        public override async Task SetupTurn()
        {
            beast.animator.SetTrigger(plan);
            beast.animator.SetBool("TurnAround", turnAround);
            // Counting here, after the plan is sent, makes the next PlanTurn see the updated
            // parity.
            turnCount ++;
        }

        public override async Task ResolveTurn()
        {
            
        }

        protected override void OnGainCondition(BeastCondition condition){
        }
    }
}
