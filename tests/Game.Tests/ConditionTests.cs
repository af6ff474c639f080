using System.Text.RegularExpressions;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    // The beast's conditions (level 3, so a buildup of 3 fills one): filled by "Set Beast Condition" during the first
    // turn, each applies at once, ticks down at the next two beast turns (after the regrowth) and is then removed,
    // its effect ending with it. The starter beast hits the avatar where it stands each round; the tiger is used
    // where a core must die while the beast lives. Stun is in BeastTests.
    public class ConditionTests
    {
        private const int SetBeastCondition = 11, KillBeastTile = 14;
        private const int Anger = 0, Scar = 1, Weak = 3;

        private static string Fill(int condition) => Choose(SetBeastCondition) + $"set {condition} Debug/Submit\npress Debug/Submit\nset 5 Debug/Submit\npress Debug/Submit\nwait 0.5\n";
        private static string Between(string log, string from, string to)
        {
            int start = log.IndexOf(from);
            int end = log.IndexOf(to, start);
            return log.Substring(start, (end < 0 ? log.Length : end) - start);
        }

        [Fact]
        public void AngerRaisesAggroAndHoldsTheRampageCounterUntilItIsRemoved()
        {
            // Angry, then the tiger's pelvis is killed: its death refills the counter to the raised aggro.
            var (_, log) = Play.Run(Open + Fill(Anger) + Click(KillBeastTile, (600, 0)) + EndTurn + EndTurn + EndTurn, maxSeconds: 30f, level: 3, beast: "tiger");

            AssertInOrder(log, "Beast conditions: Anger (2 left)", "Pelvis: health 2 -> 0", "Rampage counter: 4/3", "== Round 2",
                "Beast conditions: Anger (1 left)", "== Round 3", "Beast conditions: none", "== Round 4", "Rampage counter: 3/3");
            // The counter held through the first two rounds' ends.
            Assert.DoesNotContain("Rampage counter: 3/3", Between(log, "Rampage counter: 4/3", "Beast conditions: none"));
        }

        [Fact]
        public void ScarLowersDefenseAndStopsRegrowthUntilItIsRemoved()
        {
            // Three scales popped, then scarred: defense 3 -> 1.
            var (_, log) = Play.Run(Open + Click(KillBeastTile, (-300, 0), (300, 0), (0, 300)) + Fill(Scar) + EndTurn + EndTurn + EndTurn, maxSeconds: 30f, level: 3);

            AssertInOrder(log, "Beast conditions: Scar (2 left)", "== Round 2", "Beast conditions: Scar (1 left)", "== Round 3",
                "Beast conditions: none", "== Round 4", "health 0 -> 1");
            Assert.DoesNotContain("health 0 -> 1", Between(log, "== Round 1", "== Round 4"));
            Assert.Single(Regex.Matches(Between(log, "== Round 4", "== Round 5"), @"Scale -?\d,-?\d: health 0 -> 1"));
        }

        [Fact]
        public void WeakLowersStrengthAndDrainsTheAttacksUntilItIsRemoved()
        {
            var (_, log) = Play.Run(Open + Fill(Weak) + EndTurn + EndTurn + EndTurn, maxSeconds: 30f, level: 3);

            // Drained hits of 1 while weak; once removed, hits of the lowered strength (2).
            AssertInOrder(log, "Beast conditions: Weak (2 left)", "Avatar(Clone): health 10 -> 9", "== Round 2", "Beast conditions: Weak (1 left)",
                "Avatar(Clone): health 9 -> 8", "== Round 3", "Beast conditions: none", "Avatar(Clone): health 8 -> 6");
        }
    }
}
