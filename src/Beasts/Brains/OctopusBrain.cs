/*
 * Picks one of the octopus's tentacle attacks each turn and sets its facing. PlanTurn alternates
 * side turns and top turns through sideTurn, chooses the attack from which tentacles are alive and
 * where the avatar stands, and records the wanted flips in doFlipH and doFlipV. SetupTurn must
 * follow it: it compares those wanted flips with the current flip constraint to tell the tile
 * transitioner which axes change, then applies them and fires an animator trigger named exactly
 * after the plan. A center attack overrides the alternation when the avatar is central and both
 * third tentacles live.
 */
using System.Threading.Tasks;
using BeastBreaker.Animation;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using UnityEngine;
using UnityEngine.Animations.Rigging;
using BeastBreaker.Visual;

namespace BeastBreaker.Beasts.Brains
{
	public class OctopusBrain : BeastBrain
    {
	    /// <summary>
	    /// Toggled at the start of every PlanTurn; it starts false, so the first planned turn is a
	    /// side turn.
	    /// </summary>
	    private bool sideTurn;

	    /// <summary>
	    /// Wanted flips computed in PlanTurn and applied in SetupTurn; both are reset to false each
	    /// plan.
	    /// </summary>
	    private bool doFlipH;
	    private bool doFlipV;

	    [RequireReference]
	    public TileData tentacleL1;
	    [RequireReference]
	    public TileData tentacleL2;
	    [RequireReference]
	    public TileData tentacleL3;
	    [RequireReference]
	    public TileData tentacleR1;
	    [RequireReference]
	    public TileData tentacleR2;
	    [RequireReference]
	    public TileData tentacleR3;

	    [RequireReference]
	    public FlipConstraint flipConstraint;

        public override async Task PlanTurn()
        {
	        // Toggled even when AttackCenter is chosen, so a center turn still uses up one
	        // side-or-top slot.
	        sideTurn = !sideTurn;
	        doFlipH=false;
	        doFlipV=false;
	        
            if (IsAvatarInArea(ArenaArea.CenterOfArena) && IsBeastPartAlive(tentacleL3) && IsBeastPartAlive(tentacleR3))
                plan = "AttackCenter";
            else if (sideTurn)
            {
                // Avatar to the west: the left tentacles attack unflipped. Otherwise the right
                // tentacles attack mirrored horizontally, and if neither pair's first or second
                // tentacle lives, the backup attack is mirrored horizontally and also vertically
                // when the avatar is north.
                if (IsAvatarInArea(ArenaArea.WestQuadrant))
                {
                    if (IsBeastPartAlive(tentacleL1) || IsBeastPartAlive(tentacleL2))
                        plan = "AttackLeft";
                    else if (IsBeastPartAlive(tentacleR1) || IsBeastPartAlive(tentacleR2))
                    {
                        plan = "AttackRight";
                        doFlipH = true;
                    }
                    else
                    {
                        plan = "AttackBackup";
                        doFlipH = true;

                        if (IsAvatarInArea(ArenaArea.NorthQuadrant))
                            doFlipV = true;
                    }
                }
                else
                {
                    // Mirror of the west case: the right tentacles attack unflipped, the left ones
                    // mirrored, and the backup attack is flipped only vertically when the avatar
                    // is north.
                    if (IsBeastPartAlive(tentacleR1) || IsBeastPartAlive(tentacleR2))
                        plan = "AttackRight";
                    else if (IsBeastPartAlive(tentacleL1) || IsBeastPartAlive(tentacleL2))
                    {
                        plan = "AttackLeft";
                        doFlipH = true;
                    }
                    else
                    {
                        plan = "AttackBackup";
                        if (IsAvatarInArea(ArenaArea.NorthQuadrant))
                            doFlipV = true;
                    }
                }
            }
            else
            {
                // The top attack needs both first tentacles alive and is flipped vertically toward
                // an avatar in the south. Otherwise the backup attack turns toward the avatar on
                // each axis.
                if (IsBeastPartAlive(tentacleL1) && IsBeastPartAlive(tentacleR1))
                {
                    plan = "AttackTop";
                    if (IsAvatarInArea(ArenaArea.SouthQuadrant))
                        doFlipV = true;
                }
                else
                {
                    plan = "AttackBackup";
                    if (IsAvatarInArea(ArenaArea.WestQuadrant))
                        doFlipH = true;
                    if (IsAvatarInArea(ArenaArea.NorthQuadrant))
                        doFlipV = true;
                }
            }
        }

        public override async Task SetupTurn()
        {
	        // Computed before the new flips are written so the comparison uses the previous state.
	        // For example, currently flipped horizontally with doFlipH false gives flipHorizontal
	        // true.
	        beast.tileTransitioner.flipHorizontal = (doFlipH != flipConstraint.data.flipHorizontally);
	        beast.tileTransitioner.flipVertical = (doFlipV != flipConstraint.data.flipVertically);
	        
            flipConstraint.data.flipHorizontally = doFlipH;
            flipConstraint.data.flipVertically = doFlipV;

            // The plan string is used directly as the trigger name, so every plan value must match
            // an animator trigger.
            beast.animator.SetTrigger(plan);
        }

		public override async Task ResolveTurn()
        {
        }

        protected override void OnGainCondition(BeastCondition condition)
        {
        }

        public override void Unflip()
        {
            flipConstraint.data.flipHorizontally = false;
            flipConstraint.data.flipVertically = false;
        }
    }
}
