using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BeastBreaker.Beasts;
using UnityEngine;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    // The rigged beasts (host/Beasts.Rigged.cs): the boar's and the shark's plans, the shark's trigger scales, and the
    // parts on the shark: its Fin Thorn, its breakable Jaw, its barrier Tail Fin and its linked back and tail bones.
    // The avatar starts at (-1800, 0); the debug tools move it and kill tiles.
    public class RiggedTests
    {
        private const int KillBeastTile = 14, MoveAvatar = 15;

        private static string Slash(int x, int y) => $"wait 1\nability 1\naim {x} {y}\nfire\nwait 3\n";

        private static int Hits(string log) => Regex.Matches(log, @"Avatar\(Clone\): health").Count;

        [Fact]
        public void TheBoarPlansByTheAvatarsAreaTurnedAroundInTheSouth()
        {
            // Moved to the South edge in the first turn, left there for the second, moved to the center in the third.
            string script = Open + Click(MoveAvatar, (0, -1700)) + EndTurn + EndTurn + Click(MoveAvatar, (-900, 0)) + EndTurn;
            var (_, log) = Play.Run(script, maxSeconds: 30f, level: 3, beast: "boar");

            // West: Swipe Side (dodged); South: Lunge Top turned round into the south, which lands; center: Impale Center.
            AssertInOrder(log, "== Round 1", "Beast plan: Swipe Side", "== Round 2", "Beast plan: Lunge Top", "Avatar(Clone): health 10 -> 7",
                "== Round 3", "== Round 4", "Beast plan: Impale Center");
            Assert.Equal(1, Hits(log));
        }

        [Fact]
        public void TheSharkPlansByAreaAndFallsBackToCrossAttackWhenTheCoreOrItsBoneIsDead()
        {
            // West, then South-West, then the center (south of the axis) where the Back Core is killed, then North-West.
            string script = Open + Click(MoveAvatar, (-1800, -1500)) + EndTurn + Click(MoveAvatar, (-900, -300)) + EndTurn
                + Click(KillBeastTile, (300, 0)) + EndTurn + Click(MoveAvatar, (-1800, 1200)) + EndTurn + EndTurn;
            var (_, log) = Play.Run(script, maxSeconds: 40f, level: 3, beast: "shark");

            AssertInOrder(log, "== Round 1", "Beast plan: Tail Strike", "== Round 2", "Beast plan: Corner Bite", "== Round 3", "Beast plan: Center Snaps",
                "Back Core: health 2 -> 0", "== Round 4", "Beast plan: Cross Attack", "== Round 5", "Triggering attack", "Avatar(Clone): health 10 -> 7");
            // The Back Core's bone is linked to the tail bone: the tail's core, scale and barrier fin fall with it, so the
            // North gives a Cross Attack too, flipped vertically into the north-west where it lands; the front bone lives.
            AssertInOrder(log, "Back Core: health 2 -> 0", "Tail Core: health 2 -> 0", "== Round 4");
            AssertInOrder(log, "Back Core: health 2 -> 0", "Tail Fin falls", "== Round 4");
            AssertInOrder(log, "Back Core: health 2 -> 0", "Tail Scale: health 1 -> 0", "== Round 4");
            Assert.DoesNotContain("Beast plan: Tail Strike", log.Substring(log.IndexOf("== Round 4")));
            Assert.DoesNotContain("Front Core: health", log);
            Assert.Equal(1, Hits(log));
        }

        [Fact]
        public async Task BonesLinkedToEachOtherBothDieOnce()
        {
            BeastBone back = new GameObject("Back Bone").AddComponent<BeastBone>(), tail = new GameObject("Tail Bone").AddComponent<BeastBone>();
            back.linkedBones = new List<BeastBone> { tail };
            tail.linkedBones = new List<BeastBone> { back };

            await back.Die(null);

            Assert.False(back.isAlive);
            Assert.False(tail.isAlive);
        }

        [Fact]
        public void HittingTheHeldAttacksTriggerScaleGivesTheActionBackAndTheScaleIsBackAtTheNextSetup()
        {
            // During the Tail Strike, a slash from the north-east down onto its highlighted Tail Scale.
            string script = Open + Click(MoveAvatar, (900, 1200)) + Slash(900, 0) + EndTurn;
            var (_, log) = Play.Run(script, maxSeconds: 20f, level: 3, beast: "shark");

            AssertInOrder(log, "Beast plan: Tail Strike", "Avatar sets off from (900, 1200)", "Avatar actions: 1", "Avatar actions: 2",
                "Tail Scale: health 1 -> 0", "Done firing ability", "Phase: Play Beast Setup Animation", "Tail Scale: health 0 -> 1",
                "Received Beast Turn Set Up Signal");
        }

        [Fact]
        public void TheFinThornShootsAtEachBeastTurnBeforeTheAttackThenDiesAndRegrows()
        {
            // Under the thorn, out of both Tail Strikes (flipped into the north-west, then into the north-east).
            var (_, log) = Play.Run(Open + Click(MoveAvatar, (0, 1500)) + EndTurn + EndTurn, maxSeconds: 20f, level: 3, beast: "shark");

            AssertInOrder(log, "Phase: Resolve Beast Attack", "Avatar(Clone): health 10 -> 7", "Triggering attack", "== Round 2",
                "Phase: Resolve Beast Attack", "Avatar(Clone): health 7 -> 4", "Triggering attack");
            AssertInOrder(log, "Phase: Resolve Beast Attack", "Fin Thorn: health 1 -> 0", "== Round 2", "Fin Thorn: health 0 -> 1",
                "Phase: Resolve Beast Attack", "Fin Thorn: health 1 -> 0");
        }

        [Fact]
        public void TheBarrierTailFinTurnsAShotBackUnhurt()
        {
            var (_, log) = Play.Run(Open + Click(MoveAvatar, (2000, 0)) + Slash(0, 0), maxSeconds: 10f, level: 3, beast: "shark");

            // The slash west meets the fin's east side (x 1350) and comes back; neither the fin nor the core behind it is hurt.
            AssertInOrder(log, "Avatar sets off from (2000, 0)", "Avatar stops at (2095, ");
            Assert.DoesNotContain("Tail Fin", log);
            Assert.DoesNotContain("Tail Core: health", log);
        }

        [Fact]
        public void TheBrokenJawNeverRegrowsSoTheCenterSnapsCannotLand()
        {
            // In the center, the Jaw and a belly scale killed in the first turn.
            string script = Open + Click(MoveAvatar, (-900, 0)) + Click(KillBeastTile, (-600, 0)) + Click(KillBeastTile, (0, -300)) + EndTurn + EndTurn;
            var (_, log) = Play.Run(script, maxSeconds: 20f, level: 3, beast: "shark");

            AssertInOrder(log, "Jaw: health 2 -> 0", "== Round 2", "Beast plan: Center Snaps", "Scale 0,-1: health 0 -> 1", "Phase: Resolve Beast Attack",
                "Triggering attack", "== Round 3");
            Assert.DoesNotContain("Jaw: health 0", log);
            Assert.Equal(0, Hits(log));
        }
    }
}
