using BeastBreaker;
using BeastBreaker.Battle.StatusFields;
using BeastBreaker.Beasts;
using Host;
using UnityEngine;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    // The beast's status fields with the effects chosen by --field (host/Fields.cs), laid by the frog's Spit in round 1
    // south-west of the avatar (at (-1800, 0), inside it; around (-1500, -800)). The debug tools stand in for the player.
    public class FieldTests
    {
        private const int MoveAvatar = 15;

        [Fact]
        public void TheReduceFieldsTakeAnActionAnArrowABlockAndFiveChargeFromTheAvatarChoosingInsideThem()
        {
            // Round 2: entered with the debug tools (2 actions, 3 arrows, 3 block) and a Shot (charge 30 -> 20).
            var (_, log) = Play.Run(Script("fields"), maxSeconds: 40f, level: 3, beast: "frog", weapon: "Bow",
                field: "ReduceActions,ReduceAmmo,ReduceBlock,ReduceCharge");

            int fired = log.IndexOf("Done firing ability \"Shot\"");
            Assert.True(fired > 0);
            string after = log.Substring(fired, log.IndexOf("== Round 3") - fired);
            Assert.Contains("Avatar actions: 1", after);
            Assert.Contains("Avatar ammo: 2", after);
            Assert.Contains("Avatar(Clone): health 10 -> 10, block 3 -> 2", after);
            Assert.Contains("charge 15/50", after);
        }

        [Fact]
        public void TheStatusFieldGivesTheAvatarItsStatusForTheBeastsStrength()
        {
            var (_, log) = Play.Run("wait 2\n" + EndTurn, maxSeconds: 12f, level: 2, beast: "frog", field: "ApplyStatus:Toxin");

            // In place of the burn.
            AssertInOrder(log, "Beast plan: Spit", "== Round 2", "Phase: Resolve Avatar Turn", "Avatar status: +Toxin 2");
            Assert.DoesNotContain("Avatar(Clone): health 10 -> 9", log);
        }

        // The Spit's preview of its field, shown at the beast's setup in round 1.
        private static (BeastAttack spit, GameObject preview) SpitPreview()
        {
            Play.Run("wait 2", maxSeconds: 5f, level: 3, beast: "frog");
            BeastAttack spit = FightManager.I.beast.GetAttack("Spit");
            return (spit, ((StatusField)spit.Get("statusFieldPreview")).gameObject);
        }

        [Fact]
        public void HidingTheSpitTakesItsPreviewOutOfTheScene()
        {
            var (spit, preview) = SpitPreview();

            spit.Hide();
            EngineLoop.RunFrame(1f / 60f);

            Assert.True(preview == null);
        }

        [Fact]
        public void ShowingTheSpitAgainReplacesItsPreview()
        {
            var (spit, preview) = SpitPreview();

            spit.Show();
            EngineLoop.RunFrame(1f / 60f);

            Assert.True(preview == null);
        }

        [Fact]
        public void AFieldStaysUntilItActsOnceThenTheFrogSpitsAgain()
        {
            // Out of the spit for round 2's start, into it (by the debug tool, no action begun) before round 2 ends.
            string script = Open + Click(MoveAvatar, (-1800, 1200)) + EndTurn + Click(MoveAvatar, (-1500, -800)) + EndTurn + EndTurn;
            var (_, log) = Play.Run(script, maxSeconds: 30f, level: 3, beast: "frog");

            // Round 3 keeps round 2's plan (the field is still out) and begins with the burn; round 4 spits again.
            AssertInOrder(log, "== Round 1", "Beast plan: Spit", "== Round 2", "Beast plan: AttackSide", "== Round 3",
                "Phase: Resolve Avatar Turn", "Avatar(Clone): health 7 -> 6", "== Round 4", "Beast plan: Spit");
            int round3 = log.IndexOf("== Round 3");
            Assert.DoesNotContain("Beast plan", log.Substring(round3, log.IndexOf("== Round 4") - round3));
        }
    }
}
