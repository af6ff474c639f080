using System;
using System.IO;
using System.Runtime.CompilerServices;
using BeastBreaker;
using Host;
using Xunit;

namespace Game.Tests
{
    // The battle tutorials (host/Tutorials.cs), each played through by its script in host/plays/tutorial-*.txt: the
    // phases, prompts and conversations come in order and the fight ends.
    public class TutorialTests
    {
        // The scripts live beside the host, found from this source file's own path (the build output is elsewhere).
        private static string Script(string name, [CallerFilePath] string here = "")
        {
            string path = Path.Combine(Path.GetDirectoryName(here), "..", "..", "host", "plays", "tutorial-" + name + ".txt");
            return File.ReadAllText(path);
        }

        // The tutorial ended with the beast dead and the game in Town, and nothing threw on the way.
        private static void WonCleanly(Session.Result result, string log)
        {
            Assert.DoesNotContain("[Exception]", log);
            Assert.Equal(EndCondition.BEAST_DIED, result.endCondition);
            Assert.Equal(SceneID.Town, result.scene);
        }

        private static void InOrder(string log, params string[] parts)
        {
            int at = 0;
            foreach (string part in parts)
            {
                int found = log.IndexOf(part, at, StringComparison.Ordinal);
                Assert.True(found >= 0, $"\"{part}\" not found after position {at} in the log:\n{log}");
                at = found + part.Length;
            }
        }

        [Fact]
        public void KnivesTutorialTalksThroughTheThrowAndThePickup()
        {
            var (result, log) = Play.Run(Script("knives"), weapon: "Dagger", tutorial: "knives");

            InOrder(log,
                "Dialogue: Mentor: Knives fly where you aim",
                "Dialogue: Mentor: Throw one at the beast.",
                "Firing ability \"Toss\"",
                "Dialogue: Mentor: A thrown knife is gone",
                "Firing ability \"Dash\"",
                "Dialogue: Mentor: Dash through your knives",
                "Quest \"Tutorial knives\" completed");
            Assert.Equal(EndCondition.BEAST_DIED, result.endCondition);
            Assert.Equal(SceneID.Town, result.scene);
        }

        [Fact]
        public void HammerTutorialPointsOutLostInertiaAfterTheFirstSmash()
        {
            var (result, log) = Play.Run(Script("hammer"), weapon: "Hammer", tutorial: "hammer");

            // Paying for the Smash makes the Slam lose inertia at 0 (a loss of 0 is still a loss), so the lost-inertia
            // line comes first and the momentum line never does.
            InOrder(log,
                "Dialogue: Mentor: The hammer swings you into the beast.",
                "Dialogue: Mentor: Give it a Smash.",
                "Firing ability \"Smash\"",
                "Dialogue: Mentor: Swinging something else costs",
                "Tutorial prompt \"Lose Inertia Prompt\" shown",
                "Tutorial prompt \"Lose Inertia Prompt\" hidden",
                "Firing ability \"Slam\"",
                "Quest \"Tutorial hammer\" completed");
            Assert.DoesNotContain("Each Smash builds inertia", log);
            Assert.Equal(EndCondition.BEAST_DIED, result.endCondition);
            Assert.Equal(SceneID.Town, result.scene);
        }

        [Fact]
        public void BowTutorialTeachesTheRollThenEndingTheTurnEarly()
        {
            var (result, log) = Play.Run(Script("bow"), weapon: "Bow", tutorial: "bow");

            InOrder(log,
                "Dialogue: Mentor: Spare arrows turn into charge",
                "Tutorial prompt \"Use Recharge Roll Prompt\" shown",
                "Tutorial prompt \"Use Recharge Roll Prompt\" hidden",
                "Firing ability \"RechargeRoll\"",
                "Dialogue: Mentor: The roll moved you",
                "Tutorial prompt \"After Recharge Roll Prompt\" shown",
                "Tutorial prompt \"After Recharge Roll Prompt\" hidden",
                "Firing ability \"Shot\"",
                "Dialogue: Mentor: You still hold an arrow",
                "Tutorial prompt \"End Turn Early Prompt\" shown",
                "Tutorial prompt \"End Turn Early Prompt\" hidden",
                "== Round 2",
                "Dialogue: Mentor: The arrows you kept became charge.",
                "Dialogue: Mentor: Out of charge",
                "Quest \"Tutorial bow\" completed");
            WonCleanly(result, log);
        }

        [Fact]
        public void TutorialFourHandsOverPotionsAndWaitsForTheTooltip()
        {
            var (result, log) = Play.Run(Script("four"), weapon: "Sword", tutorial: "four");

            InOrder(log,
                "Tutorial: phase 1 of 1 (Tutorial4Phase1)",
                "Dialogue: Mentor: Potions help when the fight turns.",
                "Dialogue: Mentor: Here, take this one.",
                "Tutorial prompt \"Consumable Prompt\" shown",
                "Tooltip \"ConsumableSlotView(Clone)\" shown: ChargePotion - Gain 10 charge.",
                "Tutorial prompt \"Consumable Prompt\" hidden",
                "Firing ability \"Slash\"",
                "== Round 2",
                "Core: health 1 -> 0",
                "Dialogue: Mentor: A core down! Have a health potion",
                "Quest \"Tutorial four\" completed");
            WonCleanly(result, log);
        }

        [Fact]
        public void ConditionsTutorialBuildsUpScarThenWaitsForItsTooltip()
        {
            var (result, log) = Play.Run(Script("conditions"), weapon: "Sword", level: 2, tutorial: "conditions");

            InOrder(log,
                "Tutorial: phase 1 of 3 (ConditionsTutorialPhase1)",
                "Tutorial: phase 2 of 3 (ConditionsTutorialPhase2)",
                "Dialogue: Mentor: Slash the beast to build up Scar.",
                "Firing ability \"Slash\"",
                "Dialogue: Mentor: The Scar is building up.",
                "Firing ability \"Slash\"",
                "Dialogue: Mentor: The beast is scarred!",
                "Tutorial: phase 3 of 3 (ConditionsTutorialPhase3)",
                "Tutorial prompt \"Scar Prompt\" shown",
                "Tooltip \"Scar\" shown: Scar",
                "Tutorial prompt \"Scar Prompt\" hidden",
                "Dialogue: Mentor: Now finish it.",
                "Core: health 1 -> 0",
                "Quest \"Tutorial conditions\" completed");
            WonCleanly(result, log);
        }

        [Fact]
        public void TutorialThreeRunsItsFourPhasesThroughToTheEnd()
        {
            var (result, log) = Play.Run(Script("three"), weapon: "Sword", beast: "tiger", tutorial: "three");

            InOrder(log,
                "Tutorial: phase 1 of 4 (Tutorial3Phase1)",
                "Dialogue: Granny: The beast's tiles hold modifiers.",
                "Tutorial prompt \"Modifiers Prompt\" shown",
                "Tooltip \"Modifiers\" shown: Modifiers",
                "Tutorial prompt \"Modifiers Prompt\" hidden",
                "Firing ability \"Slash\"",
                "== Round 2",
                "Dialogue: Granny: Now go for a core.",
                "Tutorial: phase 2 of 4 (Tutorial3Phase2)",
                "Pelvis: health 2 -> 0",
                "Firing ability \"Slash\"",
                "Dialogue: Granny: A core down!",
                "Tutorial: phase 3 of 4 (Tutorial3Phase3)",
                "Tutorial prompt \"Motes Prompt\" shown",
                "Tutorial prompt \"Motes Prompt\" hidden",
                "Tutorial: phase 4 of 4 (Tutorial3Phase4)",
                "== Round 3",
                "Dialogue: Granny: A shield bash stops the beast short.",
                "== Round 4",
                "Dialogue: Granny: Spot the flaw and strike it.",
                "Heart: health 1 -> 0",
                "Quest \"Tutorial three\" completed");
            WonCleanly(result, log);
        }

        [Fact]
        public void TutorialTwoRunsItsThreePhasesThroughToTheEnd()
        {
            var (result, log) = Play.Run(Script("two"), weapon: "Sword", beast: "tiger", tutorial: "two");

            InOrder(log,
                "Tutorial: phase 1 of 3 (Tutorial2Phase1)",
                "Banner: AMBUSHED",
                "Tutorial: phase 2 of 3 (Tutorial2Phase2)",
                "Dialogue: Granny: Your strongest blows cost charge.",
                "Tutorial prompt \"Generate Charge Prompt\" shown",
                "Firing ability \"Slash\"",
                "Dialogue: Granny: Charged! Spend it on a Heavy Slash.",
                "Tutorial prompt \"Spend Charge Prompt\" shown",
                "Tutorial: phase 3 of 3 (Tutorial2Phase3)",
                "== Round 2",
                "Dialogue: Granny: The beast will not wait forever.",
                "Tutorial prompt \"Rampage Counter Prompt\" shown",
                "Tooltip \"RampageCounter\" shown",
                "Tutorial prompt \"Rampage Counter Prompt\" hidden",
                "Pelvis: health 2 -> 0",
                "Firing ability \"Slash\"",
                "Dialogue: Granny: A core down!",
                "Tutorial prompt \"Rampage Stat Prompt\" shown",
                "Tooltip \"RampageStat\" shown",
                "Tutorial prompt \"Rampage Stat Prompt\" hidden",
                "Dialogue: Granny: Now finish it.",
                "Firing ability \"Heavy Slash\"",
                "Heart: health 2 -> 0",
                "Quest \"Tutorial two\" completed");
            WonCleanly(result, log);
        }
    }
}
