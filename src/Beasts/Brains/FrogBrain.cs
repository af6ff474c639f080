/*
 * Chooses and stages the frog beast's move each turn. PlanTurn picks a plan string from the core
 * tile's health percentage, a croak counter, the status-field count, the previous plan and the
 * avatar's arena area. SetupTurn then turns that plan into animator triggers and flip-constraint
 * settings, may replace AttackSide with Croak when no attacking foot is alive, and registers blink
 * reactions on the eyes. Setup ends by telling the tile transitioner which axes changed compared
 * with the flips in place before setup. ResolveTurn does nothing, and after resolution every
 * croaker tile is resurrected without being awaited.
 */
using System.Threading.Tasks;
using BeastBreaker.Animation;
using BeastBreaker.Arenas;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Tiles;
using BeastBreaker.Data;
using UnityEngine;
using BeastBreaker.Visual;
using System.Collections.Generic;
using UnityEngine.Animations.Rigging;
using Vodeo;
using static Vodeo.AsyncUtils;
using static UnityAsync.Await;

namespace BeastBreaker.Beasts.Brains
{
	public class FrogBrain : BeastBrain
    {
        public TileData mainCore;
        public TileData leftEye;
        public TileData rightEye;

        public TileData attackSideFoot;
        public TileData sideSwipeFootR;
        public TileData sideSwipeFootL;

        public List<TileData> croakers;

        public FlipConstraint flipConstraint;

        public TooltipData tooltipData;

        /// <summary>
        /// Counts the health thresholds (60%, 30%, 10%) already answered with a croak; it is only
        /// set inside the croak branch, always to a higher value, and can skip thresholds, e.g. a
        /// drop from 70% straight to 25% sets it to 2 so the 30% croak does not follow.
        /// </summary>
        int croakCount = 0;

		public override async Task PlanTurn()
        {
            // Croak outranks every other plan. Each clause pairs a threshold with the count
            // expected before it, and && binds tighter than ||, so the unparenthesised first
            // clause still reads as one pair. Example: health 25% with count 1 matches the middle
            // clause and the count becomes 2; the next turn at 25% with count 2 matches nothing.
            if(mainCore.entity.health.percent < 0.1f && croakCount == 2 || (mainCore.entity.health.percent < 0.3f && croakCount == 1) || (mainCore.entity.health.percent < 0.6f && croakCount == 0))
            {
                plan = "Croak";
                if(mainCore.entity.health.percent < 0.1f)
                {
                    croakCount = 3;
                }
                else if (mainCore.entity.health.percent < 0.3f)
                {
                    croakCount = 2;
                }
                else if (mainCore.entity.health.percent < 0.6f)
                {
                    croakCount = 1;
                }
            }
            else if(GetStatusFieldCount() == 0) // Do the first Spit
            {
                plan = "Spit";
            }
            else if(plan == "HopDown")
            {
                plan = "AttackSide";
            }
            else if (IsAvatarInArea(ArenaArea.NorthTriangle) || IsAvatarInArea(ArenaArea.SouthTriangle))
            {
                plan = "HopDown";
            }
            else
            {
                plan = "AttackSide";
            }
        }

        public override async Task SetupTurn()
        {
            // The flips in place before the reset below are kept so the end of setup can tell the
            // tile transitioner which axes actually changed.
            bool oldFlipH = flipConstraint.data.flipHorizontally;
            bool oldFlipV = flipConstraint.data.flipVertically;

            // Both flips are cleared each turn so a plan starts unflipped and only the branches
            // below set them.
            flipConstraint.data.flipHorizontally = false;
            flipConstraint.data.flipVertically = false;

            // Ensure eyes open unless stopped later
            beast.animator.SetTrigger("Open Left");
            beast.animator.SetTrigger("Open Right");

            if (plan == "Croak")
            {
                if(IsAvatarInArea(ArenaArea.WestQuadrant))
                {
                    flipConstraint.data.flipHorizontally = true;
                }

                beast.animator.SetTrigger("Play Croak");
            }
            else if (plan == "AttackSide")
            {
                if (IsAvatarInArea(ArenaArea.WestQuadrant))
                {
                    flipConstraint.data.flipHorizontally = true;
                }

                // Fallback order: the attack-side foot, then either side-swipe foot, else a croak.
                // The plan is rewritten to Croak so it names the animation that actually plays,
                // and PlanTurn's HopDown check on the next turn sees that value.
                if (IsBeastPartAlive(attackSideFoot))
                {
                    beast.animator.SetTrigger("Play AttackSide");
                }
                else if(IsBeastPartAlive(sideSwipeFootR) || IsBeastPartAlive(sideSwipeFootL))
                {
                    beast.animator.SetTrigger("Play SideSwipe");
                }
                else
                {
                    beast.animator.SetTrigger("Play Croak");
                    plan = "Croak";
                }
            }
            else if (plan == "HopDown")
            {
                if (IsAvatarInArea(ArenaArea.NorthQuadrant))
                {
                    flipConstraint.data.flipVertically = true;
                }
                beast.animator.SetTrigger("Play HopDown");
            }
            else
            {
                // Spit is the only other plan PlanTurn produces. The avatar in the south or west
                // triangle mirrors it on both axes.
                if(IsAvatarInArea(ArenaArea.SouthTriangle) || IsAvatarInArea(ArenaArea.WestTriangle))
                {
                    flipConstraint.data.flipVertically = true;
                    flipConstraint.data.flipHorizontally = true;
                }
                beast.animator.SetTrigger("Play Spit");
            }

            // Eye reactions are registered only when the eye reference is set. Damaging the eye
            // directly plays its blink and then waits half a second.
            if (leftEye)
            {
                AddTrigger(
                    leftEye,
                    async () =>
                    {
                        beast.animator.SetTrigger("Blink Left");
                        await Seconds(0.5f);
                    },
                    tooltipData,
                    TriggerCondition.OnDamageDirectly);
            }

            if (rightEye)
            {
                AddTrigger(
                    rightEye,
                    async () =>
                    {
                        beast.animator.SetTrigger("Blink Right");
                        await Seconds(0.5f);
                    },
                    tooltipData,
                    TriggerCondition.OnDamageDirectly);
            }

            // An axis is flagged only when its final flip differs from the pre-setup value. For
            // example, two west-side AttackSide turns in a row give old true and new true, so
            // horizontal is false.
            beast.tileTransitioner.flipHorizontal = (oldFlipH != flipConstraint.data.flipHorizontally);
            beast.tileTransitioner.flipVertical = (oldFlipV != flipConstraint.data.flipVertically);
        }

        public override async Task ResolveTurn()
        {
        }

        /// <summary>
        /// Clears both flip axes without updating the tile transitioner.
        /// </summary>
        public override void Unflip()
        {
            flipConstraint.data.flipHorizontally = false;
            flipConstraint.data.flipVertically = false;
        }

        protected override void OnPostResolve()
        {
            // After each resolve, every croaker tile is resurrected. Each resurrection is fired
            // without awaiting it, so the hook returns immediately.
            foreach(var tile in croakers)
            {
                FireAndForget(() => tile.entity.Resurrect());
            }
        }

        protected override void OnGainCondition(BeastCondition condition)
        {
		}
	}
}
