/*
 * Each test plays one battle tutorial from its script with a set weapon, and sometimes a beast or
 * a level. It then checks the run's log for a chain of dialogue, prompt, tooltip, ability and
 * health lines. Play.Run returns both the Session.Result and the whole log, so the order check and
 * the end check read the same run. Every test finishes in WonCleanly, so a tutorial that matches
 * its lines but then loses, throws or ends away from Town still fails.
 */
using BeastBreaker;
using Host;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    // The battle tutorials (host/Tutorials.cs), each played through by its script in host/plays/tutorial-*.txt: the
    // phases, prompts and conversations come in order and the fight ends.
    public class TutorialTests
    {
        // The tutorial ended with the beast dead and the game in Town, and nothing threw on the way.
        private static void WonCleanly(Session.Result result, string log)
        {
            // This check comes first, so an exception in the run is reported as one. Otherwise it
            // would surface as a wrong end condition or scene.
            Assert.DoesNotContain("[Exception]", log);
            // Only BEAST_DIED passes. Any other end condition fails the tutorial, even when every
            // expected line appeared.
            Assert.Equal(EndCondition.BEAST_DIED, result.endCondition);
            // The scene is checked as well as the end condition, so a win that leaves the game
            // outside Town still fails.
            Assert.Equal(SceneID.Town, result.scene);
        }

        [Fact]
        public void KnivesTutorialTalksThroughTheThrowAndThePickup()
        {
            // The script name, the weapon and the tutorial key are passed separately and must
            // agree. The Toss and Dash in the log come from the Dagger given here.
            var (result, log) = Play.Run(Script("tutorial-knives"), weapon: "Dagger", tutorial: "knives");

            // Each mentor line sits between the actions it explains. The pickup line must come
            // after the Dash fires, and the line about a lost knife must come after the Toss, so a
            // conversation firing early breaks the order.
            AssertInOrder(log,
                "Dialogue: Mentor: Knives fly where you aim",
                "Dialogue: Mentor: Throw one at the beast.",
                "Firing ability \"Toss\"",
                "Dialogue: Mentor: A thrown knife is gone",
                "Firing ability \"Dash\"",
                "Dialogue: Mentor: Dash through your knives",
                "Quest \"Tutorial knives\" completed");
            WonCleanly(result, log);
        }

        [Fact]
        public void HammerTutorialPointsOutInertiaGainedThenLost()
        {
            // Smash and Slam are the Hammer's first two abilities, the same pair whose combos
            // WeaponTests reads.
            var (result, log) = Play.Run(Script("tutorial-hammer"), weapon: "Hammer", tutorial: "hammer");

            // Paying for the first Smash takes nothing from the Slam's empty combo, so the momentum line comes first;
            // the Slam then costs the Smash its inertia.
            AssertInOrder(log,
                "Dialogue: Mentor: The hammer swings you into the beast.",
                "Dialogue: Mentor: Give it a Smash.",
                "Firing ability \"Smash\"",
                "Dialogue: Mentor: Each Smash builds inertia",
                "Tutorial prompt \"Gain Inertia Prompt\" shown",
                "Firing ability \"Slam\"",
                "Dialogue: Mentor: Swinging something else costs",
                "Tutorial prompt \"Lose Inertia Prompt\" shown",
                "Quest \"Tutorial hammer\" completed");
            // The prompts are only checked as shown here. This test does not require them to be
            // hidden before the fight ends.
            WonCleanly(result, log);
        }

        [Fact]
        public void BowTutorialTeachesTheRollThenEndingTheTurnEarly()
        {
            // The Bow is needed for the recharge roll and for the spare arrows that the round 2
            // lines speak of.
            var (result, log) = Play.Run(Script("tutorial-bow"), weapon: "Bow", tutorial: "bow");

            // Each prompt must be shown and then hidden before the ability it introduces fires. A
            // prompt still open at the Shot would push its hidden line past the Firing line and
            // fail the order. The line about kept arrows must follow the round 2 marker, so it is
            // checked at the next turn rather than at the end of the first.
            AssertInOrder(log,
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
            // Tutorial four is run with the Sword and no beast argument. Its only phase covers
            // both the potion handover and the core kill.
            var (result, log) = Play.Run(Script("tutorial-four"), weapon: "Sword", tutorial: "four");

            // The consumable prompt may only hide after the ChargePotion tooltip line. The health
            // potion dialogue may only come after the core falls from 1 to 0 in round 2.
            AssertInOrder(log,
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
        public void TutorialFourAwaitsTheResurrectionOfADeadAvatar()
        {
            // The avatar stops at (-1200, 0) and dies there, then comes back to 10 health. Setting
            // off from (-1800, 0) in round 3 shows it was moved back to its spawn point rather
            // than left where it fell. The revive must also finish before the round 3 marker.
            var (result, log) = Play.Run(Script("tutorial-four-revive"), weapon: "Sword", level: 3, tutorial: "four");

            // Unlike tutorial 1's, its revive awaits the resurrection, then moves the avatar back to its spawn point.
            AssertInOrder(log, "Avatar stops at (-1200, 0)", "Avatar(Clone): health 1 -> 0", "Avatar(Clone): health 0 -> 10",
                "== Round 3", "Avatar sets off from (-1800, 0)", "Quest \"Tutorial four\" completed");
            // The avatar's death does not end this fight, so WonCleanly still expects the beast's
            // death.
            WonCleanly(result, log);
        }

        [Fact]
        public void ConditionsTutorialBuildsUpScarThenWaitsForItsTooltip()
        {
            // This tutorial is run at level 2 and tutorial four's revive at level 3. Each script
            // is written against that setup.
            var (result, log) = Play.Run(Script("tutorial-conditions"), weapon: "Sword", level: 2, tutorial: "conditions");

            // Two Slashes are needed: the first only builds Scar, and the second brings the
            // scarred line. Phase 3 and its Scar prompt open only after that. The prompt hides
            // only once the Scar tooltip has appeared.
            AssertInOrder(log,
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
            // This tutorial is run against the tiger beast, whose pelvis and heart lines appear
            // below.
            var (result, log) = Play.Run(Script("tutorial-three"), weapon: "Sword", beast: "tiger", tutorial: "three");

            // The phase 3 and phase 4 lines both fall before the round 3 marker, so the motes
            // prompt is shown and hidden within round 2. The shield bash and flaw lessons then
            // take one round each, and the heart falls in round 4.
            AssertInOrder(log,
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
        public void TutorialOneRunsItsTenPhasesThroughToTheEnd()
        {
            // This tutorial is run against the tutorial beast, whose head core and heart the lines
            // below follow.
            var (result, log) = Play.Run(Script("tutorial-one"), weapon: "Sword", beast: "tutorial", tutorial: "one");

            // The tutorial beast only poses while its head core lives and attacks once it is broken. A dead avatar
            // does not lose the fight: it is revived at its spawn point.
            AssertInOrder(log,
                "Tutorial: phase 1 of 10 (Tutorial1Phase1)",
                "Tutorial: phase 2 of 10 (Tutorial1Phase2)",
                "Tutorial: phase 3 of 10 (Tutorial1Phase3)",
                "Tutorial prompt \"Select Ability Prompt\" shown",
                "Tutorial prompt \"Use Ability Prompt\" shown",
                "Firing ability \"Slash\"",
                "Tutorial: phase 4 of 10 (Tutorial1Phase4)",
                "Tutorial prompt \"Core Prompt\" shown",
                "Tutorial prompt \"Core Prompt\" hidden",
                "Tutorial prompt \"Scale Prompt\" shown",
                "Tutorial prompt \"Scale Prompt\" hidden",
                "Tutorial: phase 5 of 10 (Tutorial1Phase5)",
                "Head: health 2 -> 1",
                "Tutorial prompt \"End Turn Prompt\" shown",
                "Tutorial: phase 6 of 10 (Tutorial1Phase6)",
                "Beast plan: TutPose",
                "Tutorial prompt \"Defense Prompt\" shown",
                "Tooltip \"DefenseStat\" hidden",
                "Tutorial: phase 7 of 10 (Tutorial1Phase7)",
                "Tutorial prompt \"Attack Prompt\" shown",
                "Head: health 1 -> 0",
                "Tutorial: phase 8 of 10 (Tutorial1Phase8)",
                "Dialogue: Granny: A core down!",
                "Tutorial: phase 9 of 10 (Tutorial1Phase9)",
                "== Round 3",
                "Beast plan: SideAttack",
                "Tutorial prompt \"Strength Prompt\" shown",
                "Tooltip \"StrengthStat\" hidden",
                "Tutorial: phase 10 of 10 (Tutorial1Phase10)",
                "Dialogue: Granny: Finish it.",
                "Tutorial prompt \"Finish Prompt\" shown",
                "Avatar(Clone): health 1 -> 0",
                "Avatar(Clone): health 0 -> 10",
                "== Round 4",
                "Avatar sets off from (-1800, 0)",
                "Heart: health 1 -> 0",
                "Quest \"Tutorial one\" completed");
            // The avatar's death from 1 to 0 is logged just before the final heart kill, yet the
            // result must still be a win.
            WonCleanly(result, log);
        }

        [Fact]
        public void TutorialTwoRefillsAnEmptyRampageAndShieldsTheHeart()
        {
            // The final heart blow in round 4 comes from the Instant Win debug tool. This test
            // covers the meter refill and the shielded heart, not the finishing attack.
            var (result, log) = Play.Run(Script("tutorial-two-rampage"), weapon: "Sword", beast: "tiger", tutorial: "two");

            // Round 2 ends on an empty rampage meter: the fight goes on with the meter refilled. A lethal Slash on the
            // heart while the pelvis lives deals nothing, so the fight lasts into round 4.
            AssertInOrder(log,
                "Tutorial: phase 3 of 3 (Tutorial2Phase3)",
                "Heart: health 2 -> 1",
                "Rampage counter: 1/1",
                "Dialogue: Granny: Its rampage ran out",
                "== Round 3",
                "Dialogue: Granny: Not the heart yet!",
                "== Round 4",
                "Debug tool: Instant Win",
                "Heart: health 1 -> 0",
                "Quest \"Tutorial two\" completed");
            // Even with the debug win, the quest must complete and the game must reach Town.
            WonCleanly(result, log);
        }

        [Fact]
        public void TutorialTwoRunsItsThreePhasesThroughToTheEnd()
        {
            // This test uses the plain tutorial-two script and the same tiger beast as the rampage
            // variant.
            var (result, log) = Play.Run(Script("tutorial-two"), weapon: "Sword", beast: "tiger", tutorial: "two");

            // The pelvis must fall before the Heavy Slash takes the heart from 2 to 0 in one blow.
            // The rampage test shows a lethal Slash on the heart doing nothing while the pelvis
            // lives.
            AssertInOrder(log,
                "Tutorial: phase 1 of 3 (Tutorial2Phase1)",
                "Banner: AMBUSHED",
                "Tutorial: phase 2 of 3 (Tutorial2Phase2)",
                "Dialogue: Granny: Your strongest blows cost charge.",
                "Tutorial prompt \"Generate Charge Prompt\" shown",
                // The mouse points at nothing: the prompt stays up until the Slash is clicked.
                "> wait 1",
                "Tutorial prompt \"Generate Charge Prompt\" hidden",
                "Selected ability \"Slash\"",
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
