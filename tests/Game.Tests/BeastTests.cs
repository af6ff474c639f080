using System;
using System.Linq;
using System.Text.RegularExpressions;
using BeastBreaker;
using BeastBreaker.Beasts;
using BeastBreaker.Beasts.Conditions;
using BeastBreaker.Beasts.Parts;
using UnityEngine;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    // The beast's side of the fight: its brain's plan, its attacks, its regrowth and its conditions. The starter beast
    // (3x3 tiles around the origin, the avatar at (-1800, 0) in its "Left" zone) unless the test names the tiger or turtle
    // (host/Beasts.cs). The debug tools stand in for the player where aiming would be long-winded.
    public class BeastTests
    {
        private const int SetAvatarBlock = 3, SetBeastCondition = 11, KillBeastTile = 14, MoveAvatar = 15;


        // The tiger: moved south after its first plan, to the center after its second, its pelvis killed after its third.
        private const string TigerRounds = Open
            + "set 15 Debug/Choose Tool\npress Debug/Choose Tool\naim 0 -1700\npress UI/Click\nwait 0.5\npress Debug/Choose Tool\n" + EndTurn
            + "set 15 Debug/Choose Tool\npress Debug/Choose Tool\naim -900 0\npress UI/Click\nwait 0.5\npress Debug/Choose Tool\n" + EndTurn
            + "set 14 Debug/Choose Tool\npress Debug/Choose Tool\naim 600 0\npress UI/Click\nwait 0.5\npress Debug/Choose Tool\n" + EndTurn;

        [Fact]
        public void TheTigerPlansByTheAvatarsAreaAndItsPelvis()
        {
            var (_, log) = Play.Run(TigerRounds, maxSeconds: 30f, level: 3, beast: "tiger");

            // West edge: SideRush; South edge: BottomBat; center: CenterAttack, CenterAttack2 once the pelvis is dead.
            AssertInOrder(log, "== Round 1", "Beast plan: SideRush", "== Round 2", "Beast plan: BottomBat",
                "== Round 3", "Beast plan: CenterAttack\n", "Pelvis: health 2 -> 0", "== Round 4", "Beast plan: CenterAttack2");
            // Each move left the zone of the attack planned, and the center attack died with the pelvis.
            Assert.DoesNotContain("Avatar(Clone): health", log);
        }

        [Fact]
        public void TheTurtlePlansByTheAvatarsAreaAndRetractsOnItsThirdTurn()
        {
            // Moved into the North triangle's west half during the first turn, then left standing there.
            string script = Open + $"set {MoveAvatar} Debug/Choose Tool\npress Debug/Choose Tool\naim -300 1500\npress UI/Click\nwait 0.5\npress Debug/Choose Tool\n"
                + EndTurn + EndTurn + EndTurn;
            var (_, log) = Play.Run(script, maxSeconds: 30f, level: 3, beast: "turtle");

            // West edge: AttackLeft (dodged); North-West: AttackUp_L, which lands; third turn: HeadRetract.
            AssertInOrder(log, "== Round 1", "Beast plan: AttackLeft", "== Round 2", "Beast plan: AttackUp_L",
                "Avatar(Clone): health 10 -> 7", "== Round 3", "Beast plan: HeadRetract");
            Assert.Equal(1, Regex.Matches(log, "Avatar\\(Clone\\): health").Count);
        }

        [Fact]
        public void TheStatusFieldAttackBurnsTheAvatarStandingInItWhenItsNextTurnBegins()
        {
            var (_, log) = Play.Run(TigerRounds + EndTurn, maxSeconds: 40f, level: 3, beast: "tiger");

            AssertInOrder(log, "Beast plan: CenterAttack2", "Phase: Resolve Beast Attack", "Triggering attack",
                "== Round 5", "Phase: Resolve Avatar Turn", "Avatar(Clone): health 10 -> 9, block 0 -> 0");
        }

        [Fact]
        public void TheBeastHitsForItsStrengthAndBlockSoaksTheHit()
        {
            var (_, hit) = Play.Run(EndTurn, maxSeconds: 15f, level: 2);
            Assert.Contains("Avatar(Clone): health 10 -> 8, block 0 -> 0", hit);

            var (_, blocked) = Play.Run(Open + Choose(SetAvatarBlock) + Submit(1) + EndTurn, maxSeconds: 15f, level: 2);
            Assert.Contains("Avatar(Clone): health 10 -> 9, block 1 -> 0", blocked);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void PoppedScalesRegrowAtTheNextBeastTurnAtMostDefenseOfThem(int level)
        {
            string popThree = Choose(KillBeastTile) + "aim -300 0\npress UI/Click\nwait 0.2\naim 300 0\npress UI/Click\nwait 0.2\n"
                + "aim 0 300\npress UI/Click\nwait 0.2\n" + Choose(KillBeastTile);
            var (_, log) = Play.Run(Open + popThree + EndTurn, maxSeconds: 15f, level: level);

            int round2 = log.IndexOf("== Round 2");
            Assert.True(round2 > 0);
            Assert.Equal(3, Regex.Matches(log, @"Scale -?\d,-?\d: health 1 -> 0").Count);
            Assert.DoesNotMatch(@"health 0 -> 1", log.Substring(0, round2));
            Assert.Equal(level, Regex.Matches(log.Substring(round2), @"Scale -?\d,-?\d: health 0 -> 1").Count);
        }

        [Fact]
        public void AStartDeadScaleStaysDeadInTheFirstRoundBesideAScaleThatRegrows()
        {
            // Before the first regrowth, the scale west of the core dies and the one north of it, marked start-dead, too.
            bool killed = false;
            Action kill = () =>
            {
                Beast beast = FightManager.I == null ? null : FightManager.I.beast;
                if (killed || beast == null) return;
                killed = true;
                BeastScale[] scales = beast.GetComponentsInChildren<BeastScale>();
                BeastScale west = scales.Single(s => s.name == "Scale -1,0"), northWest = scales.Single(s => s.name == "Scale -1,1");
                northWest.startDead = true;
                _ = west.entity.Die(west.entity, false);
                _ = northWest.entity.Die(northWest.entity, false);
            };
            EngineLoop.onUpdate += kill;
            string log;
            try
            {
                (_, log) = Play.Run("wait 2", maxSeconds: 5f, level: 2);
            }
            finally
            {
                EngineLoop.onUpdate -= kill;
            }

            AssertInOrder(log, "Scale -1,0: health 0 -> 1", "Phase: Start Player Turn");
            Assert.DoesNotContain("Scale -1,1: health 0 -> 1", log);
        }

        [Fact]
        public void AStunnedBeastSkipsItsAttackAndTheNextTurnThenTheStunWearsOff()
        {
            // Stun (choice 2) filled at once during the player's first turn; level 3 so the beast stays 3 rounds.
            string stun = Open + Choose(SetBeastCondition) + Submit(2) + Submit(100) + "wait 1\n";
            var (_, log) = Play.Run(stun + EndTurn + EndTurn + EndTurn, maxSeconds: 40f, level: 3);

            Beast beast = FightManager.I.beast;
            const string resolve = "Phase: Resolve Beast Attack";
            int resolve1 = log.IndexOf(resolve), resolve2 = log.IndexOf(resolve, resolve1 + 1), resolve3 = log.IndexOf(resolve, resolve2 + 1);
            Assert.True(log.IndexOf("Received Beast Stunned Signal") is int stunned && stunned > 0 && stunned < resolve1);
            // Round 1 resolves nothing, and round 2 plans and sets up nothing.
            string round1To2 = log.Substring(resolve1, resolve2 - resolve1);
            Assert.DoesNotContain("Waiting for Resolve Signal", round1To2);
            Assert.DoesNotContain("Waiting for Setup Signal", round1To2);
            // Round 2 only finishes the stunned clip; the stun is gone at its end and round 3 sets up again.
            string round2To3 = log.Substring(resolve2, resolve3 - resolve2);
            AssertInOrder(round2To3, "Received Beast Turn Resolved Signal", "Waiting for Setup Signal");
            Assert.DoesNotContain("Triggering attack", round2To3);
            AssertInOrder(log.Substring(resolve3), "Triggering attack", "Avatar(Clone): health 10 -> 7");
            Assert.DoesNotContain("Avatar(Clone): health", log.Substring(0, resolve3));
            Assert.Null(beast.GetComponent<StunCondition>());
            Assert.False(beast.isStunned);
        }

        [Fact]
        public void ASlashMeetingTheTurtlesShellAtAShallowAngleGrindsAlongIt()
        {
            // Placed north-west of the shell, then a slash aimed about 13 degrees down onto its grindable north-west scale.
            string script = Open + Click(MoveAvatar, (-1500, 800)) + "wait 1\nability 1\naim 0 450\nfire\nwait 3\n";
            var (_, log) = Play.Run(script, maxSeconds: 10f, level: 3, beast: "turtle");

            // It slides east along the shell's top (y 450 plus the avatar's radius) instead of bouncing off, over the
            // Shell L core without hurting it, and keeps the rest of its distance.
            AssertInOrder(log, "Avatar sets off from (-1500, 800)", "Avatar starts grinding at (-81, 501)", "Avatar stops at (467, 501)");
            Assert.DoesNotContain("Shell L: health", log);
            Assert.DoesNotContain("Scale -1,1: health", log);
        }
    }
}
