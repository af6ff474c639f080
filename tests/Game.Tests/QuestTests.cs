/*
 * Plays whole fights through Play.Run from a scripted input and checks quest outcomes in two
 * places: the text log the run wrote, and the GlobalGameData singleton it left behind. Assertions
 * on GlobalGameData.I read state from the run just before them, so they only hold because the
 * assembly runs tests one at a time. Lines pulls out the log lines with a given prefix, so the
 * music and dialogue sequences can be compared as whole arrays in order.
 */
using System.Linq;
using BeastBreaker;
using Xunit;
using static Game.Tests.Play;

namespace Game.Tests
{
    public class QuestTests
    {
        /// <summary>
        /// Four rounds of choosing ability 1, aiming at the origin and firing, then waiting out the
        /// turn and confirming everything; MusicFollowsTheFight shows that this script ends the
        /// fight with BEAST_DIED.
        /// </summary>
        private const string WinInTwoTurns = "ability 1\naim 0 0\nfire\nability 1\naim 0 0\nfire\nability 1\naim 0 0\nfire\nability 1\naim 0 0\nfire\nwait-end\nconfirm-all";

        [Fact]
        public void ChainedQuestGoesOnToItsNextBattle()
        {
            var (result, log) = Play.Run(WinInTwoTurns, maxSeconds: 40f, quest: "chained");

            Assert.Contains("Quest \"Hunt\" completed", log);
            // Splitting on the line and subtracting one counts its occurrences: a log with two
            // transitions splits into three pieces, so 2 means the chained quest opened a second
            // battle.
            Assert.Equal(2, log.Split("Transition to scene Battle\n").Length - 1);
            Assert.Equal("Second Hunt", GlobalGameData.I.selectedExpedition.quest.name);
            // Unlike the lost quest below, which reports Town, the run is expected to report no
            // follow-up scene.
            Assert.Null(result.scene);
        }

        [Fact]
        public void LostQuestIsLeftUncompletedWithTheQuestFailedLine()
        {
            var (result, log) = Play.Run(Script("dialogue-lost"), level: 4, quest: "single", dialogue: true);

            Assert.Equal(EndCondition.AVATAR_DIED, result.endCondition);
            // The order matters here: the not-completed line comes before both dialogue lines.
            AssertInOrder(log, "Quest \"Hunt\" not completed", "Dialogue: Hunter: Let's see how that went.", "Dialogue: Hunter: Too strong for now. Back to town.");
            Assert.False(GlobalGameData.I.questManager.IsQuestComplete(GlobalGameData.I.selectedExpedition.quest));
            Assert.Equal(SceneID.Town, result.scene);
        }

        // The lines of the log that start with the prefix, the prefix cut off.
        private static string[] Lines(string log, string prefix)
        {
            // Lines without the prefix are dropped and the order of the rest is kept, so "Music:
            // Win" becomes "Win".
            return log.Split('\n').Where(l => l.StartsWith(prefix)).Select(l => l.Substring(prefix.Length)).ToArray();
        }

        [Fact]
        public void MusicFollowsTheFight()
        {
            var (result, log) = Play.Run(WinInTwoTurns, maxSeconds: 40f);

            Assert.Equal(EndCondition.BEAST_DIED, result.endCondition);
            // Each entry is one music change, in the order it was logged.
            Assert.Equal(new[] { "Overworld", "Expedition, Earth 1", "Win" }, Lines(log, "Music: "));
        }

        [Fact]
        public void BattleDialogueTriggersPlayTheirLines()
        {
            var (result, log) = Play.Run(Script("dialogue"), maxSeconds: 60f, beast: "tiger", dialogue: true);

            Assert.Equal(SceneID.Town, result.scene);
            // Every dialogue line in the log must match, in this order; an extra or missing
            // trigger fails the comparison.
            Assert.Equal(new[]
            {
                "Hunter: There it is. Mind its claws.", "Hunter: Break the scales, then the core.", "Hunter: Ouch! It hits hard.",
                "Hunter: That left a mark on it.", "Hunter: One core down!", "Hunter: Let's see how that went.", "Hunter: It's over. Back to town.",
            }, Lines(log, "Dialogue: "));
        }
    }
}
